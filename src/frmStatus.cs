/*
 * A fixed white 320 by 80 window, centred, kept off the taskbar and without a control box, filled
 * by the centred label lbCaption.
 */
using System;
using System.Windows.Forms;

namespace me_tabbed64
{
// The small window shown while a file is being translated.
public class frmStatus : Form
{
    internal System.Windows.Forms.Label lbCaption;

    public frmStatus()
    {
        InitializeComponent();
    }

    #region Windows Form Designer generated code

    private void InitializeComponent()
    {
        this.lbCaption = new System.Windows.Forms.Label();
        this.SuspendLayout();
        // 
        // lbCaption
        // 
        this.lbCaption.Dock = System.Windows.Forms.DockStyle.Fill;
        this.lbCaption.Name = "lbCaption";
        this.lbCaption.TabIndex = 0;
        this.lbCaption.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
        // 
        // frmStatus
        // 
        this.BackColor = System.Drawing.Color.White;
        this.ClientSize = new System.Drawing.Size(320, 80);
        this.ControlBox = false;
        this.Controls.Add(this.lbCaption);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
        this.Name = "frmStatus";
        this.ShowInTaskbar = false;
        this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
        this.Text = "MarcEdit Delimited Text Translator";
        this.ResumeLayout(false);
    }
    #endregion
}

}
