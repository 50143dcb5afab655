/*
 * A dialog whose OK button copies its two text boxes into the parent frmMain's LDR and con_008 and
 * then closes; Cancel or Esc closes it without writing anything.
 */
using System;
using System.Windows.Forms;

namespace me_tabbed
{
// Edits the LDR and the 008 (the part after its date) that each translated record carries.
public class frmldr : Form
{
    internal me_tabbed64.frmMain objParent;

    private System.Windows.Forms.Label lb_LDR;
    internal System.Windows.Forms.TextBox txt_LDR;
    private System.Windows.Forms.Label lb_008;
    internal System.Windows.Forms.TextBox txt_008;
    private System.Windows.Forms.Button cmd_OK;
    private System.Windows.Forms.Button cmd_Cancel;

    public frmldr()
    {
        InitializeComponent();
    }

    #region Windows Form Designer generated code

    private void InitializeComponent()
    {
        this.lb_LDR = new System.Windows.Forms.Label();
        this.txt_LDR = new System.Windows.Forms.TextBox();
        this.lb_008 = new System.Windows.Forms.Label();
        this.txt_008 = new System.Windows.Forms.TextBox();
        this.cmd_OK = new System.Windows.Forms.Button();
        this.cmd_Cancel = new System.Windows.Forms.Button();
        this.SuspendLayout();
        // 
        // lb_LDR
        // 
        this.lb_LDR.AutoSize = true;
        this.lb_LDR.Location = new System.Drawing.Point(12, 15);
        this.lb_LDR.Name = "lb_LDR";
        this.lb_LDR.TabIndex = 0;
        this.lb_LDR.Text = "LDR:";
        // 
        // txt_LDR
        // 
        this.txt_LDR.Location = new System.Drawing.Point(60, 12);
        this.txt_LDR.Name = "txt_LDR";
        this.txt_LDR.Size = new System.Drawing.Size(380, 23);
        this.txt_LDR.TabIndex = 1;
        // 
        // lb_008
        // 
        this.lb_008.AutoSize = true;
        this.lb_008.Location = new System.Drawing.Point(12, 50);
        this.lb_008.Name = "lb_008";
        this.lb_008.TabIndex = 2;
        this.lb_008.Text = "008:";
        // 
        // txt_008
        // 
        this.txt_008.Location = new System.Drawing.Point(60, 47);
        this.txt_008.Name = "txt_008";
        this.txt_008.Size = new System.Drawing.Size(380, 23);
        this.txt_008.TabIndex = 3;
        // 
        // cmd_OK
        // 
        this.cmd_OK.Location = new System.Drawing.Point(284, 85);
        this.cmd_OK.Name = "cmd_OK";
        this.cmd_OK.Size = new System.Drawing.Size(75, 28);
        this.cmd_OK.TabIndex = 4;
        this.cmd_OK.Text = "OK";
        this.cmd_OK.Click += new System.EventHandler(this.cmd_OK_Click);
        // 
        // cmd_Cancel
        // 
        this.cmd_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        this.cmd_Cancel.Location = new System.Drawing.Point(365, 85);
        this.cmd_Cancel.Name = "cmd_Cancel";
        this.cmd_Cancel.Size = new System.Drawing.Size(75, 28);
        this.cmd_Cancel.TabIndex = 5;
        this.cmd_Cancel.Text = "Cancel";
        // 
        // frmldr
        // 
        this.AcceptButton = this.cmd_OK;
        this.CancelButton = this.cmd_Cancel;
        this.ClientSize = new System.Drawing.Size(454, 125);
        this.Controls.Add(this.lb_LDR);
        this.Controls.Add(this.txt_LDR);
        this.Controls.Add(this.lb_008);
        this.Controls.Add(this.txt_008);
        this.Controls.Add(this.cmd_OK);
        this.Controls.Add(this.cmd_Cancel);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "frmldr";
        this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
        this.Text = "Edit LDR/008";
        this.ResumeLayout(false);
        this.PerformLayout();
    }
    #endregion

    private void cmd_OK_Click(object sender, EventArgs e)
    {
        // objParent must be set before OK is pressed, or this line throws; "LDR  " is prepended
        // here, so an entry of "00000nam" is stored as "LDR  00000nam".
        objParent.LDR = "LDR  " + txt_LDR.Text;
        objParent.con_008 = txt_008.Text;
        Close();
    }
}

}
