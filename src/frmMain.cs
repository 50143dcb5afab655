/*
 * Converts a delimited text file into MARC text records whose lines begin with '='. Spreadsheet or
 * database input (.xls, .xlsx, .mdb) is first flattened to a temporary tab-delimited file. The
 * form has two panels. The first collects source, output, delimiter, qualifier and encoding, and
 * previews up to five lines. The second builds an ordered list of T_Fields arguments that tie a
 * column, or constant text, to a field and subfield with indicators and punctuation. On Finish,
 * ProcessFile applies the arguments in order to each non-blank source line, adds a dated 008 (or
 * 100) line when none was mapped, and writes one record per line; gSource, gDest, gDelimiter,
 * gQual, arr_args and mglobal.gEncoding carry the state between the steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.OleDb;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Resources;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using System.Xml;


namespace me_tabbed64
{
public class frmMain : Form
{
    public const string HELP_PATH = "http://help.example/marcedit/html/new help/html/";
    /// <summary>
    /// Column separator written between cells when a spreadsheet or database table is flattened
    /// into the temporary file. gDelimiter is then set to the same tab so ParseDelimited splits
    /// that file correctly.
    /// </summary>
    internal const string STATIC_DELIMITER = "\t";

    private System.Windows.Forms.Panel P_Two;
    private System.Windows.Forms.Label P2_Import;
    internal System.Windows.Forms.TextBox P2_txt_import;
    private System.Windows.Forms.PictureBox cmd_Save;
    internal System.Windows.Forms.TextBox P2_txt_Output;
    private System.Windows.Forms.Label P2_lb_output;
    private System.Windows.Forms.Button P2_cmd_Next;
    private System.Windows.Forms.Button P2_cmd_Cancel;
    private System.Windows.Forms.Panel P_Three;
    private System.Windows.Forms.ListView listview_preview;
    internal System.Windows.Forms.Button P3_cmd_finish;
    private System.Windows.Forms.Button P3_cmd_Cancel;
    private System.Windows.Forms.OpenFileDialog OD;
    private System.Windows.Forms.SaveFileDialog SD;
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
    private System.Windows.Forms.ToolStripMenuItem deleteItemsToolStripMenuItem;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
    private System.Windows.Forms.ToolStripMenuItem joinItemsToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem editItemToolStripMenuItem;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
    private System.Windows.Forms.Label lbSheet;
    private System.Windows.Forms.TextBox txt_Sheet;
    private System.Windows.Forms.PictureBox cmd_open;
    private System.Windows.Forms.PictureBox pictureBox1;
    private System.Windows.Forms.GroupBox groupBox2;
    private System.Windows.Forms.LinkLabel lnkAuto;
    private System.Windows.Forms.CheckBox ck_filing_characters;
    private System.Windows.Forms.CheckBox ck_sort;
    private System.Windows.Forms.CheckBox P3_ck_save_args;
    private System.Windows.Forms.Button P3_cmd_load;
    private System.Windows.Forms.ListBox P3_lst_args;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.GroupBox groupBox1;
    private System.Windows.Forms.ComboBox P3_lst_fields;
    private System.Windows.Forms.CheckBox ck_Repeatable;
    private System.Windows.Forms.CheckBox P3_ck_constant;
    private System.Windows.Forms.Button P3_cmd_Apply;
    private System.Windows.Forms.TextBox P3_txt_punct;
    private System.Windows.Forms.Label P3_lb_punct;
    private System.Windows.Forms.TextBox P3_txt_indicators;
    private System.Windows.Forms.Label P3_lb_indicators;
    private System.Windows.Forms.TextBox P3_txt_mapto;
    private System.Windows.Forms.Label P3_mapto;
    private System.Windows.Forms.Label P3_lb_select;
    private System.Windows.Forms.GroupBox groupBox4;
    private System.Windows.Forms.CheckBox ck_unicode;
    private System.Windows.Forms.LinkLabel lnkLDR;
    private System.Windows.Forms.GroupBox groupBox3;
    private System.Windows.Forms.TextBox P2_txt_Char;
    private System.Windows.Forms.Label P2_lb_Other;
    internal System.Windows.Forms.ComboBox P2_Delimiter;
    private System.Windows.Forms.Label P2_lb_Delimiter;
    private System.Windows.Forms.TextBox P2_txt_qual;
    private System.Windows.Forms.Label P2_lb_qualifier;
    private System.Windows.Forms.PictureBox pictDown;
    private System.Windows.Forms.PictureBox pictUp;

    /// <summary>
    /// Clipboard contents captured when leaving the first panel. P3_cmd_finish puts them back
    /// because the spreadsheet path overwrites the clipboard with the temporary file name.
    /// </summary>
    private System.Windows.Forms.IDataObject oldClipData;
    /// <summary>
    /// Chooses which date line ProcessFile builds: false gives an 008 line, true gives a 100 line
    /// with an eight-digit date after $a.
    /// </summary>
    internal bool b_unimarc;
    /// <summary>
    /// Default leader line, including its 'LDR' tag and two spaces, written when no column is
    /// mapped to LDR. lnkLDR_LinkClicked strips the prefix before editing, and ProcessFile may
    /// overwrite one character with 'a' for UTF-8 output.
    /// </summary>
    internal string LDR = "LDR  00000nam  2200000Ia 45e0";
    /// <summary>
    /// Fixed tail appended after the generated date in the 008 (or 100) line; each doubled
    /// backslash in the literal is one backslash character in the value. If it contains a {260$c}
    /// or {264$c} placeholder, ProcessFile fills that placeholder separately for each record.
    /// </summary>
    internal string con_008 = "s9999\\\\\\\\xx\\\\\\\\\\\\\\\\\\\\\\\\000\\0\\und\\d";
    /// <summary>
    /// Leading words that ProcessFiling counts toward the 245 second indicator. ProcessFile fills
    /// the list from the user config file or from a four-word fallback.
    /// </summary>
    private ArrayList filing_values = new ArrayList();
    /// <summary>
    /// A value of -1 makes BuildArgument append a new argument. Any other value is the arr_args
    /// index being edited; editItemToolStripMenuItem_Click sets it, and each build resets it.
    /// </summary>
    private int internal_pointer = -1;
    /// <summary>
    /// Separator that ParseDelimited splits on. P2_cmd_Next_Click sets it from P2_Delimiter, and
    /// forces it to tab for flattened spreadsheet input.
    /// </summary>
    internal string gDelimiter = "\t";
    /// <summary>
    /// Text qualifier; an empty value means a plain split with no quoting rules.
    /// </summary>
    internal string gQual = "";
    /// <summary>
    /// Path read by ProcessFile, which Normalize_File rewrites in place. For spreadsheet input it
    /// is the temporary flattened file, not the file the user chose.
    /// </summary>
    internal string gSource = "";
    /// <summary>
    /// Output path; when it is empty, ProcessFile falls back to tabbed_results.mrk in the user data
    /// folder.
    /// </summary>
    internal string gDest = "";
    /// <summary>
    /// Ordered mapping arguments stored as boxed T_Fields values. P3_lst_args holds one display
    /// line per entry at the same index, so every insert, move, edit and delete must change both
    /// lists together. ProcessFile applies the arguments in this order.
    /// </summary>
    private ArrayList arr_args = new ArrayList();

    #region Constructors

    /// <summary>
    /// Shared globals are set up before InitializeComponent. The constructor registers this form in
    /// cglobal, creates the settings and helper objects, and reads the language pack name from the
    /// settings file (default us-english.xml). Its dictionary is loaded into cglobal.objDoc, which
    /// every later LoadDictionary call reads for captions and messages.
    /// </summary>
    public frmMain()
    {
        string str = "";

        cglobal.gfrmMain = this;

        cglobal.mglobal = new mglobal();
        cglobal.cxmlini = new cxmlini();
        
        cglobal.cxmlini.GetSettings(cglobal.mglobal.XMLPath(), "settings", "language_pack", "us-english.xml", ref str);
        cglobal.Lang_Path = str;
        cglobal.gLanguage = "us-english";
        
        cglobal.objDoc = cglobal.cxmlini.LoadDictionary(cglobal.mglobal.LangPath(cglobal.Lang_Path));
        
        InitializeComponent();
        LoadForm();
        Application.EnableVisualStyles();
        Application.DoEvents();
    }
    #endregion

    #region Windows Form Designer generated code

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Designer layout. P_Two holds the file, delimiter and option settings; P_Three holds the
    /// preview, argument editor and argument list. Both panels cover the same area and start
    /// hidden, and SetPanelVisible shows one at a time. Event handlers below are attached here.
    /// </summary>
    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMain));
        this.P_Two = new System.Windows.Forms.Panel();
        this.groupBox4 = new System.Windows.Forms.GroupBox();
        this.ck_unicode = new System.Windows.Forms.CheckBox();
        this.lnkLDR = new System.Windows.Forms.LinkLabel();
        this.groupBox3 = new System.Windows.Forms.GroupBox();
        this.P2_txt_Char = new System.Windows.Forms.TextBox();
        this.P2_lb_Other = new System.Windows.Forms.Label();
        this.P2_Delimiter = new System.Windows.Forms.ComboBox();
        this.P2_lb_Delimiter = new System.Windows.Forms.Label();
        this.P2_txt_qual = new System.Windows.Forms.TextBox();
        this.P2_lb_qualifier = new System.Windows.Forms.Label();
        this.pictureBox1 = new System.Windows.Forms.PictureBox();
        this.cmd_open = new System.Windows.Forms.PictureBox();
        this.txt_Sheet = new System.Windows.Forms.TextBox();
        this.lbSheet = new System.Windows.Forms.Label();
        this.P2_cmd_Cancel = new System.Windows.Forms.Button();
        this.P2_cmd_Next = new System.Windows.Forms.Button();
        this.cmd_Save = new System.Windows.Forms.PictureBox();
        this.P2_txt_Output = new System.Windows.Forms.TextBox();
        this.P2_lb_output = new System.Windows.Forms.Label();
        this.P2_txt_import = new System.Windows.Forms.TextBox();
        this.P2_Import = new System.Windows.Forms.Label();
        this.P_Three = new System.Windows.Forms.Panel();
        this.groupBox2 = new System.Windows.Forms.GroupBox();
        this.pictDown = new System.Windows.Forms.PictureBox();
        this.pictUp = new System.Windows.Forms.PictureBox();
        this.lnkAuto = new System.Windows.Forms.LinkLabel();
        this.ck_filing_characters = new System.Windows.Forms.CheckBox();
        this.ck_sort = new System.Windows.Forms.CheckBox();
        this.P3_ck_save_args = new System.Windows.Forms.CheckBox();
        this.P3_cmd_load = new System.Windows.Forms.Button();
        this.P3_lst_args = new System.Windows.Forms.ListBox();
        this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
        this.editItemToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
        this.deleteItemsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
        this.joinItemsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        this.label1 = new System.Windows.Forms.Label();
        this.groupBox1 = new System.Windows.Forms.GroupBox();
        this.P3_lst_fields = new System.Windows.Forms.ComboBox();
        this.ck_Repeatable = new System.Windows.Forms.CheckBox();
        this.P3_ck_constant = new System.Windows.Forms.CheckBox();
        this.P3_cmd_Apply = new System.Windows.Forms.Button();
        this.P3_txt_punct = new System.Windows.Forms.TextBox();
        this.P3_lb_punct = new System.Windows.Forms.Label();
        this.P3_txt_indicators = new System.Windows.Forms.TextBox();
        this.P3_lb_indicators = new System.Windows.Forms.Label();
        this.P3_txt_mapto = new System.Windows.Forms.TextBox();
        this.P3_mapto = new System.Windows.Forms.Label();
        this.P3_lb_select = new System.Windows.Forms.Label();
        this.P3_cmd_Cancel = new System.Windows.Forms.Button();
        this.P3_cmd_finish = new System.Windows.Forms.Button();
        this.listview_preview = new System.Windows.Forms.ListView();
        this.OD = new System.Windows.Forms.OpenFileDialog();
        this.SD = new System.Windows.Forms.SaveFileDialog();
        this.P_Two.SuspendLayout();
        this.groupBox4.SuspendLayout();
        this.groupBox3.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.cmd_open)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.cmd_Save)).BeginInit();
        this.P_Three.SuspendLayout();
        this.groupBox2.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.pictDown)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.pictUp)).BeginInit();
        this.contextMenuStrip1.SuspendLayout();
        this.groupBox1.SuspendLayout();
        this.SuspendLayout();
        // 
        // P_Two
        // 
        this.P_Two.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left)));
        this.P_Two.Controls.Add(this.groupBox4);
        this.P_Two.Controls.Add(this.groupBox3);
        this.P_Two.Controls.Add(this.pictureBox1);
        this.P_Two.Controls.Add(this.cmd_open);
        this.P_Two.Controls.Add(this.txt_Sheet);
        this.P_Two.Controls.Add(this.lbSheet);
        this.P_Two.Controls.Add(this.P2_cmd_Cancel);
        this.P_Two.Controls.Add(this.P2_cmd_Next);
        this.P_Two.Controls.Add(this.cmd_Save);
        this.P_Two.Controls.Add(this.P2_txt_Output);
        this.P_Two.Controls.Add(this.P2_lb_output);
        this.P_Two.Controls.Add(this.P2_txt_import);
        this.P_Two.Controls.Add(this.P2_Import);
        this.P_Two.Location = new System.Drawing.Point(0, 1);
        this.P_Two.Name = "P_Two";
        this.P_Two.Size = new System.Drawing.Size(712, 606);
        this.P_Two.TabIndex = 2;
        this.P_Two.Visible = false;
        this.P_Two.Paint += new System.Windows.Forms.PaintEventHandler(this.P_Two_Paint);
        this.P_Two.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.P_Two_PreviewKeyDown);
        // 
        // groupBox4
        // 
        this.groupBox4.Controls.Add(this.ck_unicode);
        this.groupBox4.Controls.Add(this.lnkLDR);
        this.groupBox4.Location = new System.Drawing.Point(50, 405);
        this.groupBox4.Name = "groupBox4";
        this.groupBox4.Size = new System.Drawing.Size(427, 105);
        this.groupBox4.TabIndex = 22;
        this.groupBox4.TabStop = false;
        this.groupBox4.Text = "Options";
        // 
        // ck_unicode
        // 
        this.ck_unicode.Location = new System.Drawing.Point(18, 66);
        this.ck_unicode.Name = "ck_unicode";
        this.ck_unicode.Size = new System.Drawing.Size(204, 30);
        this.ck_unicode.TabIndex = 17;
        this.ck_unicode.Text = "UTF-8 Encoded";
        // 
        // lnkLDR
        // 
        this.lnkLDR.AutoSize = true;
        this.lnkLDR.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
        this.lnkLDR.Location = new System.Drawing.Point(14, 35);
        this.lnkLDR.Name = "lnkLDR";
        this.lnkLDR.Size = new System.Drawing.Size(108, 23);
        this.lnkLDR.TabIndex = 16;
        this.lnkLDR.TabStop = true;
        this.lnkLDR.Text = "Edit LDR/008";
        this.lnkLDR.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkLDR_LinkClicked);
        // 
        // groupBox3
        // 
        this.groupBox3.Controls.Add(this.P2_txt_Char);
        this.groupBox3.Controls.Add(this.P2_lb_Other);
        this.groupBox3.Controls.Add(this.P2_Delimiter);
        this.groupBox3.Controls.Add(this.P2_lb_Delimiter);
        this.groupBox3.Controls.Add(this.P2_txt_qual);
        this.groupBox3.Controls.Add(this.P2_lb_qualifier);
        this.groupBox3.Location = new System.Drawing.Point(48, 248);
        this.groupBox3.Name = "groupBox3";
        this.groupBox3.Size = new System.Drawing.Size(430, 136);
        this.groupBox3.TabIndex = 21;
        this.groupBox3.TabStop = false;
        this.groupBox3.Text = "Delimiter Values";
        // 
        // P2_txt_Char
        // 
        this.P2_txt_Char.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        this.P2_txt_Char.Enabled = false;
        this.P2_txt_Char.Location = new System.Drawing.Point(164, 79);
        this.P2_txt_Char.Name = "P2_txt_Char";
        this.P2_txt_Char.Size = new System.Drawing.Size(53, 30);
        this.P2_txt_Char.TabIndex = 15;
        // 
        // P2_lb_Other
        // 
        this.P2_lb_Other.AutoSize = true;
        this.P2_lb_Other.Enabled = false;
        this.P2_lb_Other.Location = new System.Drawing.Point(163, 52);
        this.P2_lb_Other.Name = "P2_lb_Other";
        this.P2_lb_Other.Size = new System.Drawing.Size(89, 23);
        this.P2_lb_Other.TabIndex = 14;
        this.P2_lb_Other.Text = "Character:";
        // 
        // P2_Delimiter
        // 
        this.P2_Delimiter.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.P2_Delimiter.Items.AddRange(new object[] {
        "Tab",
        "Comma",
        "Semicolon",
        "Pipe",
        "Other"});
        this.P2_Delimiter.Location = new System.Drawing.Point(16, 79);
        this.P2_Delimiter.Name = "P2_Delimiter";
        this.P2_Delimiter.Size = new System.Drawing.Size(115, 31);
        this.P2_Delimiter.TabIndex = 13;
        this.P2_Delimiter.SelectedIndexChanged += new System.EventHandler(this.P2_Delimiter_SelectedValueChanged);
        // 
        // P2_lb_Delimiter
        // 
        this.P2_lb_Delimiter.AutoSize = true;
        this.P2_lb_Delimiter.Location = new System.Drawing.Point(16, 48);
        this.P2_lb_Delimiter.Name = "P2_lb_Delimiter";
        this.P2_lb_Delimiter.Size = new System.Drawing.Size(79, 23);
        this.P2_lb_Delimiter.TabIndex = 12;
        this.P2_lb_Delimiter.Text = "Delimiter:";
        // 
        // P2_txt_qual
        // 
        this.P2_txt_qual.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        this.P2_txt_qual.Location = new System.Drawing.Point(275, 77);
        this.P2_txt_qual.Name = "P2_txt_qual";
        this.P2_txt_qual.Size = new System.Drawing.Size(62, 30);
        this.P2_txt_qual.TabIndex = 17;
        // 
        // P2_lb_qualifier
        // 
        this.P2_lb_qualifier.AutoSize = true;
        this.P2_lb_qualifier.Location = new System.Drawing.Point(269, 52);
        this.P2_lb_qualifier.Name = "P2_lb_qualifier";
        this.P2_lb_qualifier.Size = new System.Drawing.Size(70, 23);
        this.P2_lb_qualifier.TabIndex = 16;
        this.P2_lb_qualifier.Text = "Qualifier";
        // 
        // pictureBox1
        // 
        this.pictureBox1.Image = global::me_tabbed.Properties.Resources.verticle_line;
        this.pictureBox1.Location = new System.Drawing.Point(548, 34);
        this.pictureBox1.Name = "pictureBox1";
        this.pictureBox1.Size = new System.Drawing.Size(2, 530);
        this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
        this.pictureBox1.TabIndex = 20;
        this.pictureBox1.TabStop = false;
        // 
        // cmd_open
        // 
        this.cmd_open.Cursor = System.Windows.Forms.Cursors.Hand;
        this.cmd_open.Image = ((System.Drawing.Image)(resources.GetObject("cmd_open.Image")));
        this.cmd_open.Location = new System.Drawing.Point(493, 46);
        this.cmd_open.Name = "cmd_open";
        this.cmd_open.Size = new System.Drawing.Size(30, 30);
        this.cmd_open.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
        this.cmd_open.TabIndex = 19;
        this.cmd_open.TabStop = false;
        this.cmd_open.Click += new System.EventHandler(this.cmd_open_Click);
        // 
        // txt_Sheet
        // 
        this.txt_Sheet.Enabled = false;
        this.txt_Sheet.Location = new System.Drawing.Point(207, 175);
        this.txt_Sheet.Name = "txt_Sheet";
        this.txt_Sheet.Size = new System.Drawing.Size(272, 30);
        this.txt_Sheet.TabIndex = 17;
        // 
        // lbSheet
        // 
        this.lbSheet.AutoSize = true;
        this.lbSheet.Enabled = false;
        this.lbSheet.Location = new System.Drawing.Point(48, 179);
        this.lbSheet.Name = "lbSheet";
        this.lbSheet.Size = new System.Drawing.Size(153, 23);
        this.lbSheet.TabIndex = 16;
        this.lbSheet.Text = "Excel Sheet Name:";
        // 
        // P2_cmd_Cancel
        // 
        this.P2_cmd_Cancel.BackColor = System.Drawing.Color.LightGray;
        this.P2_cmd_Cancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
        this.P2_cmd_Cancel.Location = new System.Drawing.Point(579, 83);
        this.P2_cmd_Cancel.Name = "P2_cmd_Cancel";
        this.P2_cmd_Cancel.Size = new System.Drawing.Size(115, 37);
        this.P2_cmd_Cancel.TabIndex = 13;
        this.P2_cmd_Cancel.Text = "Cancel";
        this.P2_cmd_Cancel.UseVisualStyleBackColor = false;
        this.P2_cmd_Cancel.Click += new System.EventHandler(this.P2_cmd_Cancel_Click);
        // 
        // P2_cmd_Next
        // 
        this.P2_cmd_Next.BackColor = System.Drawing.Color.LightGray;
        this.P2_cmd_Next.FlatStyle = System.Windows.Forms.FlatStyle.System;
        this.P2_cmd_Next.Location = new System.Drawing.Point(579, 34);
        this.P2_cmd_Next.Name = "P2_cmd_Next";
        this.P2_cmd_Next.Size = new System.Drawing.Size(115, 37);
        this.P2_cmd_Next.TabIndex = 12;
        this.P2_cmd_Next.Text = "Next";
        this.P2_cmd_Next.UseVisualStyleBackColor = false;
        this.P2_cmd_Next.Click += new System.EventHandler(this.P2_cmd_Next_Click);
        // 
        // cmd_Save
        // 
        this.cmd_Save.Cursor = System.Windows.Forms.Cursors.Hand;
        this.cmd_Save.Image = ((System.Drawing.Image)(resources.GetObject("cmd_Save.Image")));
        this.cmd_Save.Location = new System.Drawing.Point(493, 116);
        this.cmd_Save.Name = "cmd_Save";
        this.cmd_Save.Size = new System.Drawing.Size(30, 30);
        this.cmd_Save.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
        this.cmd_Save.TabIndex = 5;
        this.cmd_Save.TabStop = false;
        this.cmd_Save.Click += new System.EventHandler(this.cmd_Save_Click);
        // 
        // P2_txt_Output
        // 
        this.P2_txt_Output.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        this.P2_txt_Output.Location = new System.Drawing.Point(52, 116);
        this.P2_txt_Output.Name = "P2_txt_Output";
        this.P2_txt_Output.Size = new System.Drawing.Size(427, 30);
        this.P2_txt_Output.TabIndex = 4;
        // 
        // P2_lb_output
        // 
        this.P2_lb_output.AutoSize = true;
        this.P2_lb_output.Location = new System.Drawing.Point(48, 90);
        this.P2_lb_output.Name = "P2_lb_output";
        this.P2_lb_output.Size = new System.Drawing.Size(95, 23);
        this.P2_lb_output.TabIndex = 3;
        this.P2_lb_output.Text = "Output File:";
        // 
        // P2_txt_import
        // 
        this.P2_txt_import.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        this.P2_txt_import.Location = new System.Drawing.Point(52, 46);
        this.P2_txt_import.Name = "P2_txt_import";
        this.P2_txt_import.Size = new System.Drawing.Size(427, 30);
        this.P2_txt_import.TabIndex = 1;
        // 
        // P2_Import
        // 
        this.P2_Import.AutoSize = true;
        this.P2_Import.Location = new System.Drawing.Point(52, 18);
        this.P2_Import.Name = "P2_Import";
        this.P2_Import.Size = new System.Drawing.Size(98, 23);
        this.P2_Import.TabIndex = 0;
        this.P2_Import.Text = "Source File:";
        // 
        // P_Three
        // 
        this.P_Three.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left)));
        this.P_Three.AutoScroll = true;
        this.P_Three.Controls.Add(this.groupBox2);
        this.P_Three.Controls.Add(this.label1);
        this.P_Three.Controls.Add(this.groupBox1);
        this.P_Three.Controls.Add(this.P3_cmd_Cancel);
        this.P_Three.Controls.Add(this.P3_cmd_finish);
        this.P_Three.Controls.Add(this.listview_preview);
        this.P_Three.Location = new System.Drawing.Point(0, 4);
        this.P_Three.Name = "P_Three";
        this.P_Three.Size = new System.Drawing.Size(712, 606);
        this.P_Three.TabIndex = 3;
        this.P_Three.Visible = false;
        this.P_Three.Paint += new System.Windows.Forms.PaintEventHandler(this.P_Three_Paint);
        // 
        // groupBox2
        // 
        this.groupBox2.Controls.Add(this.pictDown);
        this.groupBox2.Controls.Add(this.pictUp);
        this.groupBox2.Controls.Add(this.lnkAuto);
        this.groupBox2.Controls.Add(this.ck_filing_characters);
        this.groupBox2.Controls.Add(this.ck_sort);
        this.groupBox2.Controls.Add(this.P3_ck_save_args);
        this.groupBox2.Controls.Add(this.P3_cmd_load);
        this.groupBox2.Controls.Add(this.P3_lst_args);
        this.groupBox2.Location = new System.Drawing.Point(25, 358);
        this.groupBox2.Name = "groupBox2";
        this.groupBox2.Size = new System.Drawing.Size(528, 234);
        this.groupBox2.TabIndex = 25;
        this.groupBox2.TabStop = false;
        this.groupBox2.Text = "Arguments";
        // 
        // pictDown
        // 
        this.pictDown.Cursor = System.Windows.Forms.Cursors.Hand;
        this.pictDown.Image = ((System.Drawing.Image)(resources.GetObject("pictDown.Image")));
        this.pictDown.Location = new System.Drawing.Point(485, 88);
        this.pictDown.Name = "pictDown";
        this.pictDown.Size = new System.Drawing.Size(32, 32);
        this.pictDown.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
        this.pictDown.TabIndex = 30;
        this.pictDown.TabStop = false;
        this.pictDown.Click += new System.EventHandler(this.pictDown_Click);
        // 
        // pictUp
        // 
        this.pictUp.Cursor = System.Windows.Forms.Cursors.Hand;
        this.pictUp.Image = ((System.Drawing.Image)(resources.GetObject("pictUp.Image")));
        this.pictUp.Location = new System.Drawing.Point(485, 38);
        this.pictUp.Name = "pictUp";
        this.pictUp.Size = new System.Drawing.Size(32, 32);
        this.pictUp.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
        this.pictUp.TabIndex = 29;
        this.pictUp.TabStop = false;
        this.pictUp.Click += new System.EventHandler(this.pictUp_Click);
        // 
        // lnkAuto
        // 
        this.lnkAuto.AutoSize = true;
        this.lnkAuto.Location = new System.Drawing.Point(380, 152);
        this.lnkAuto.Name = "lnkAuto";
        this.lnkAuto.Size = new System.Drawing.Size(118, 23);
        this.lnkAuto.TabIndex = 28;
        this.lnkAuto.TabStop = true;
        this.lnkAuto.Text = "Auto Generate";
        this.lnkAuto.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkAuto_LinkClicked);
        // 
        // ck_filing_characters
        // 
        this.ck_filing_characters.Checked = true;
        this.ck_filing_characters.CheckState = System.Windows.Forms.CheckState.Checked;
        this.ck_filing_characters.Location = new System.Drawing.Point(17, 203);
        this.ck_filing_characters.Name = "ck_filing_characters";
        this.ck_filing_characters.Size = new System.Drawing.Size(345, 28);
        this.ck_filing_characters.TabIndex = 52;
        this.ck_filing_characters.Text = "Calculate common nonfiling data";
        // 
        // ck_sort
        // 
        this.ck_sort.Checked = true;
        this.ck_sort.CheckState = System.Windows.Forms.CheckState.Checked;
        this.ck_sort.Location = new System.Drawing.Point(17, 175);
        this.ck_sort.Name = "ck_sort";
        this.ck_sort.Size = new System.Drawing.Size(231, 28);
        this.ck_sort.TabIndex = 51;
        this.ck_sort.Text = "Sort Fields";
        // 
        // P3_ck_save_args
        // 
        this.P3_ck_save_args.Location = new System.Drawing.Point(15, 147);
        this.P3_ck_save_args.Name = "P3_ck_save_args";
        this.P3_ck_save_args.Size = new System.Drawing.Size(231, 28);
        this.P3_ck_save_args.TabIndex = 50;
        this.P3_ck_save_args.Text = "Save Template";
        // 
        // P3_cmd_load
        // 
        this.P3_cmd_load.Location = new System.Drawing.Point(377, 181);
        this.P3_cmd_load.Name = "P3_cmd_load";
        this.P3_cmd_load.Size = new System.Drawing.Size(133, 38);
        this.P3_cmd_load.TabIndex = 53;
        this.P3_cmd_load.Text = "&Load Template";
        this.P3_cmd_load.Click += new System.EventHandler(this.P3_cmd_load_Click);
        // 
        // P3_lst_args
        // 
        this.P3_lst_args.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
        this.P3_lst_args.ContextMenuStrip = this.contextMenuStrip1;
        this.P3_lst_args.ItemHeight = 23;
        this.P3_lst_args.Location = new System.Drawing.Point(11, 29);
        this.P3_lst_args.Name = "P3_lst_args";
        this.P3_lst_args.SelectionMode = System.Windows.Forms.SelectionMode.MultiSimple;
        this.P3_lst_args.Size = new System.Drawing.Size(468, 96);
        this.P3_lst_args.TabIndex = 22;
        this.P3_lst_args.TabStop = false;
        // 
        // contextMenuStrip1
        // 
        this.contextMenuStrip1.Font = new System.Drawing.Font("Arial Unicode MS", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.contextMenuStrip1.ImageScalingSize = new System.Drawing.Size(20, 20);
        this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
        this.editItemToolStripMenuItem,
        this.toolStripSeparator1,
        this.deleteItemsToolStripMenuItem,
        this.toolStripSeparator2,
        this.joinItemsToolStripMenuItem});
        this.contextMenuStrip1.Name = "contextMenuStrip1";
        this.contextMenuStrip1.Size = new System.Drawing.Size(167, 94);
        // 
        // editItemToolStripMenuItem
        // 
        this.editItemToolStripMenuItem.Name = "editItemToolStripMenuItem";
        this.editItemToolStripMenuItem.Size = new System.Drawing.Size(166, 26);
        this.editItemToolStripMenuItem.Text = "Edit Item";
        this.editItemToolStripMenuItem.Click += new System.EventHandler(this.editItemToolStripMenuItem_Click);
        // 
        // toolStripSeparator1
        // 
        this.toolStripSeparator1.Name = "toolStripSeparator1";
        this.toolStripSeparator1.Size = new System.Drawing.Size(163, 6);
        // 
        // deleteItemsToolStripMenuItem
        // 
        this.deleteItemsToolStripMenuItem.Name = "deleteItemsToolStripMenuItem";
        this.deleteItemsToolStripMenuItem.Size = new System.Drawing.Size(166, 26);
        this.deleteItemsToolStripMenuItem.Text = "Delete Items";
        this.deleteItemsToolStripMenuItem.Click += new System.EventHandler(this.deleteItemsToolStripMenuItem_Click);
        // 
        // toolStripSeparator2
        // 
        this.toolStripSeparator2.Name = "toolStripSeparator2";
        this.toolStripSeparator2.Size = new System.Drawing.Size(163, 6);
        // 
        // joinItemsToolStripMenuItem
        // 
        this.joinItemsToolStripMenuItem.Name = "joinItemsToolStripMenuItem";
        this.joinItemsToolStripMenuItem.Size = new System.Drawing.Size(166, 26);
        this.joinItemsToolStripMenuItem.Text = "Join Items";
        this.joinItemsToolStripMenuItem.Click += new System.EventHandler(this.joinItemsToolStripMenuItem_Click);
        // 
        // label1
        // 
        this.label1.AutoSize = true;
        this.label1.Font = new System.Drawing.Font("Arial Unicode MS", 10.2F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.label1.Location = new System.Drawing.Point(23, 15);
        this.label1.Name = "label1";
        this.label1.Size = new System.Drawing.Size(133, 23);
        this.label1.TabIndex = 24;
        this.label1.Text = "Data Snapshot";
        // 
        // groupBox1
        // 
        this.groupBox1.Controls.Add(this.P3_lst_fields);
        this.groupBox1.Controls.Add(this.ck_Repeatable);
        this.groupBox1.Controls.Add(this.P3_ck_constant);
        this.groupBox1.Controls.Add(this.P3_cmd_Apply);
        this.groupBox1.Controls.Add(this.P3_txt_punct);
        this.groupBox1.Controls.Add(this.P3_lb_punct);
        this.groupBox1.Controls.Add(this.P3_txt_indicators);
        this.groupBox1.Controls.Add(this.P3_lb_indicators);
        this.groupBox1.Controls.Add(this.P3_txt_mapto);
        this.groupBox1.Controls.Add(this.P3_mapto);
        this.groupBox1.Controls.Add(this.P3_lb_select);
        this.groupBox1.Location = new System.Drawing.Point(25, 160);
        this.groupBox1.Name = "groupBox1";
        this.groupBox1.Size = new System.Drawing.Size(528, 188);
        this.groupBox1.TabIndex = 23;
        this.groupBox1.TabStop = false;
        this.groupBox1.Text = "Settings";
        // 
        // P3_lst_fields
        // 
        this.P3_lst_fields.FormattingEnabled = true;
        this.P3_lst_fields.Location = new System.Drawing.Point(13, 58);
        this.P3_lst_fields.Name = "P3_lst_fields";
        this.P3_lst_fields.Size = new System.Drawing.Size(121, 31);
        this.P3_lst_fields.TabIndex = 31;
        // 
        // ck_Repeatable
        // 
        this.ck_Repeatable.Location = new System.Drawing.Point(13, 139);
        this.ck_Repeatable.Name = "ck_Repeatable";
        this.ck_Repeatable.Size = new System.Drawing.Size(214, 28);
        this.ck_Repeatable.TabIndex = 36;
        this.ck_Repeatable.Text = "Repeatable Subfield";
        // 
        // P3_ck_constant
        // 
        this.P3_ck_constant.Location = new System.Drawing.Point(13, 112);
        this.P3_ck_constant.Name = "P3_ck_constant";
        this.P3_ck_constant.Size = new System.Drawing.Size(213, 30);
        this.P3_ck_constant.TabIndex = 35;
        this.P3_ck_constant.Text = "Constant Data";
        // 
        // P3_cmd_Apply
        // 
        this.P3_cmd_Apply.Location = new System.Drawing.Point(366, 133);
        this.P3_cmd_Apply.Name = "P3_cmd_Apply";
        this.P3_cmd_Apply.Size = new System.Drawing.Size(138, 38);
        this.P3_cmd_Apply.TabIndex = 37;
        this.P3_cmd_Apply.Text = "&Add Argument";
        this.P3_cmd_Apply.Click += new System.EventHandler(this.P3_cmd_Apply_Click);
        // 
        // P3_txt_punct
        // 
        this.P3_txt_punct.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        this.P3_txt_punct.Location = new System.Drawing.Point(370, 60);
        this.P3_txt_punct.Name = "P3_txt_punct";
        this.P3_txt_punct.Size = new System.Drawing.Size(44, 30);
        this.P3_txt_punct.TabIndex = 34;
        // 
        // P3_lb_punct
        // 
        this.P3_lb_punct.AutoSize = true;
        this.P3_lb_punct.Location = new System.Drawing.Point(370, 33);
        this.P3_lb_punct.Name = "P3_lb_punct";
        this.P3_lb_punct.Size = new System.Drawing.Size(151, 23);
        this.P3_lb_punct.TabIndex = 27;
        this.P3_lb_punct.Text = "Term. Punctuation:";
        // 
        // P3_txt_indicators
        // 
        this.P3_txt_indicators.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        this.P3_txt_indicators.Location = new System.Drawing.Point(277, 59);
        this.P3_txt_indicators.Name = "P3_txt_indicators";
        this.P3_txt_indicators.Size = new System.Drawing.Size(44, 30);
        this.P3_txt_indicators.TabIndex = 33;
        this.P3_txt_indicators.Text = "\\\\";
        // 
        // P3_lb_indicators
        // 
        this.P3_lb_indicators.AutoSize = true;
        this.P3_lb_indicators.Location = new System.Drawing.Point(277, 33);
        this.P3_lb_indicators.Name = "P3_lb_indicators";
        this.P3_lb_indicators.Size = new System.Drawing.Size(87, 23);
        this.P3_lb_indicators.TabIndex = 25;
        this.P3_lb_indicators.Text = "Indicators:";
        // 
        // P3_txt_mapto
        // 
        this.P3_txt_mapto.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        this.P3_txt_mapto.Location = new System.Drawing.Point(155, 59);
        this.P3_txt_mapto.Name = "P3_txt_mapto";
        this.P3_txt_mapto.Size = new System.Drawing.Size(89, 30);
        this.P3_txt_mapto.TabIndex = 32;
        // 
        // P3_mapto
        // 
        this.P3_mapto.AutoSize = true;
        this.P3_mapto.Location = new System.Drawing.Point(155, 33);
        this.P3_mapto.Name = "P3_mapto";
        this.P3_mapto.Size = new System.Drawing.Size(71, 23);
        this.P3_mapto.TabIndex = 23;
        this.P3_mapto.Text = "Map To:";
        // 
        // P3_lb_select
        // 
        this.P3_lb_select.AutoSize = true;
        this.P3_lb_select.Location = new System.Drawing.Point(13, 32);
        this.P3_lb_select.Name = "P3_lb_select";
        this.P3_lb_select.Size = new System.Drawing.Size(61, 23);
        this.P3_lb_select.TabIndex = 22;
        this.P3_lb_select.Text = "Select:";
        // 
        // P3_cmd_Cancel
        // 
        this.P3_cmd_Cancel.Location = new System.Drawing.Point(579, 101);
        this.P3_cmd_Cancel.Name = "P3_cmd_Cancel";
        this.P3_cmd_Cancel.Size = new System.Drawing.Size(103, 37);
        this.P3_cmd_Cancel.TabIndex = 39;
        this.P3_cmd_Cancel.Text = "&Cancel";
        this.P3_cmd_Cancel.Click += new System.EventHandler(this.P3_cmd_Cancel_Click);
        // 
        // P3_cmd_finish
        // 
        this.P3_cmd_finish.Location = new System.Drawing.Point(579, 43);
        this.P3_cmd_finish.Name = "P3_cmd_finish";
        this.P3_cmd_finish.Size = new System.Drawing.Size(103, 37);
        this.P3_cmd_finish.TabIndex = 38;
        this.P3_cmd_finish.Text = "&Finish";
        this.P3_cmd_finish.Click += new System.EventHandler(this.P3_cmd_finish_Click);
        // 
        // listview_preview
        // 
        this.listview_preview.GridLines = true;
        this.listview_preview.Location = new System.Drawing.Point(25, 43);
        this.listview_preview.Name = "listview_preview";
        this.listview_preview.Size = new System.Drawing.Size(528, 98);
        this.listview_preview.TabIndex = 0;
        this.listview_preview.UseCompatibleStateImageBehavior = false;
        this.listview_preview.View = System.Windows.Forms.View.Details;
        // 
        // frmMain
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(10F, 23F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.BackColor = System.Drawing.Color.White;
        this.ClientSize = new System.Drawing.Size(712, 608);
        this.Controls.Add(this.P_Three);
        this.Controls.Add(this.P_Two);
        this.Font = new System.Drawing.Font("Arial Unicode MS", 10.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.Name = "frmMain";
        this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
        this.Text = "MarcEdit Delimited Text Translator";
        this.Load += new System.EventHandler(this.frmMain_Load);
        this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.frmMain_KeyDown);
        this.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.frmMain_PreviewKeyDown);
        this.P_Two.ResumeLayout(false);
        this.P_Two.PerformLayout();
        this.groupBox4.ResumeLayout(false);
        this.groupBox4.PerformLayout();
        this.groupBox3.ResumeLayout(false);
        this.groupBox3.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.cmd_open)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.cmd_Save)).EndInit();
        this.P_Three.ResumeLayout(false);
        this.P_Three.PerformLayout();
        this.groupBox2.ResumeLayout(false);
        this.groupBox2.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)(this.pictDown)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.pictUp)).EndInit();
        this.contextMenuStrip1.ResumeLayout(false);
        this.groupBox1.ResumeLayout(false);
        this.groupBox1.PerformLayout();
        this.ResumeLayout(false);
    }
    #endregion

    #region Methods

    /// <summary>
    /// Entry point on a single-threaded apartment thread, which the clipboard and the common file
    /// dialogs used by this form require. Unhandled UI-thread exceptions are routed to
    /// Application_ThreadException before the form starts.
    /// </summary>
    [STAThread]
    static void Main()
    {
        Application.ThreadException += new ThreadExceptionEventHandler(Application_ThreadException);
        Application.Run(new frmMain());
    }

    /// <summary>
    /// Shows the exception as formatted by MyException.DisplayMessage instead of the default crash
    /// dialog. With this handler attached, the message loop keeps running after the message is
    /// closed.
    /// </summary>
    private static void Application_ThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
    {
          MessageBox.Show (MyException.DisplayMessage (e.Exception));
        
    }
    
    private void LoadForm()
    {
        SuspendLayout();
        ResumeLayout(false);

    }
    #endregion
    #region P1 Events
    private void P1cmd_Cancel_Click(System.Object sender, System.EventArgs e)
    {
        Close();
    }

    private void P1cmd_Next_Click(System.Object sender, System.EventArgs e)
    {
    }


    #endregion
    #region P2 Events

    /// <summary>
    /// Sizes labels through mglobal, shows the first panel, and selects Tab. Setting SelectedIndex
    /// raises SelectedIndexChanged, so P2_Delimiter_SelectedValueChanged runs and disables the
    /// custom character box.
    /// </summary>
    private void frmMain_Load(System.Object sender, System.EventArgs e)
    {
        cglobal.mglobal.SizeLabels(this);
        SetPanelVisible(P_Two);
        P2_Delimiter.SelectedIndex = 0;
    }



    private void P2_cmd_Cancel_Click(System.Object sender, System.EventArgs e)
    {
        Close();
    }
    #endregion
    #region P3 Events


    #endregion

 

    private void P3_lb_punct_Click(object sender, EventArgs e)
    {
    }
 
    private void P3_lb_indicators_Click(object sender, EventArgs e)
    {
    }


    private void P3_mapto_Click(object sender, EventArgs e)
    {
    }


    private void P3_cmd_Cancel_Click(object sender, EventArgs e)
    {
        Close();
    }

    /// <summary>
    /// Returns the index of the last entry that contains s anywhere in its text, or -1 when none
    /// does. IndexOf of an empty string is 0, so an empty s returns Count - 1 for a non-empty list
    /// (three entries give 2), and ProcessFile then starts scanning at the newest line.
    /// </summary>
    private int FindLast(ArrayList a, string s)
    {
        int idx = -1;
        for (int i = 0; i < a.Count; i++)
        {
            string val = ((string)a[i]);
            if (val.IndexOf(s) > -1)
            {
                idx = i;
            }
        }
        return idx;
    }

    private void P3_cmd_finish_Click(object sender, EventArgs e)
    {
        T_Fields udtFields = new T_Fields();

        // Restores the clipboard saved in P2_cmd_Next_Click. Any clipboard failure is ignored so
        // finishing does not stop here.
        if (oldClipData != null)
        {
            try
            {
                Clipboard.SetDataObject(oldClipData);
            }
            catch
            {
            }
        }


      
        
        // finally open the files, and merge everything together and save it out....

        int intLoopControl;

        string str_save_file;
        string str_filter;
        string str_open_path = "";
        string str_record;

        // The template dialog starts in the folder stored under the 'open' setting, or in the user
        // data folder when none is stored.
        cglobal.cxmlini.GetSettings(cglobal.mglobal.XMLPath(), "settings", "open", cglobal.mglobal.UserDataPath(), ref str_open_path);
 
        // save template file first
 
        
        if (P3_ck_save_args.Checked == true)
        {
            str_filter = "Delimited Text Translator Template (*.mrd)|*.mrd|All Files|*.*";
            str_save_file = cglobal.mglobal.SaveFile(str_open_path, str_filter, "mrd", cglobal.cxmlini.LoadDictionary(cglobal.objDoc, "global", "tooltip/save", "Save File"));
            // A returned name of 'untitled' is treated as no choice, so no template is written.
            if (str_save_file.ToLower() == "untitled")
            {
                str_save_file = "";
            }

            

            if (str_save_file.Trim().Length != 0)
            {
                // Writes one argument per line in Windows-1252, with six values joined by the 0x1E
                // character: column index, indicators, map-to text, punctuation, constant flag and
                // repeatable flag. For example, column 2 mapped to 245$a with indicators 10 and
                // punctuation '.' becomes 2, 10, 245$a, ., 0, 0 with that separator. LoadTemplate
                // reads the values in the same order.
                FileStream x_template = new System.IO.FileStream(str_save_file, FileMode.Create, FileAccess.Write);
                StreamWriter a_template = new System.IO.StreamWriter(x_template, System.Text.Encoding.GetEncoding(1252));

                for (intLoopControl = 0; intLoopControl <= arr_args.Count - 1; intLoopControl++)
                {
                    // traverse a templete...
                    udtFields = (T_Fields) arr_args[intLoopControl];
                    str_record = udtFields.lng_Tab.ToString() + (char) 30;
                    str_record = str_record + udtFields.str_Indicators + (char) 30;
                    str_record = str_record + udtFields.str_MARC_Field + (char) 30;
                    str_record = str_record + udtFields.str_Punc + (char) 30;
                    str_record = str_record + udtFields.lng_Constant.ToString() + (char) 30;
                    // The record already ends in a newline and WriteLine adds another, so
                    // arguments are separated by blank lines. LoadTemplate skips blank lines, so
                    // the file still loads back.
                    str_record = str_record + udtFields.lng_Repeatable.ToString() + Environment.NewLine;

                    a_template.WriteLine(str_record);
                    Application.DoEvents();
                }

                a_template.Close();
                x_template.Close();
                
          }
        }
        // Conversion runs whether or not a template was saved.
        ProcessFile();
        return;
    }

    /// <summary>
    /// Converts gSource to gDest using arr_args. It loads the nonfiling words, prepares the output
    /// path and the date line, and normalizes the source. Then it reads the source line by line:
    /// each argument adds to or extends lines in arr_FileResults, join markers are stripped, lines
    /// are optionally sorted, and the record is written with its leader first. It finishes by
    /// closing this form.
    /// </summary>
    internal void ProcessFile()
    {
        // now you can use the data....
        StreamReader filingChars;
        string ln;
        // The user copy of the nonfiling word list is preferred; the copy under the application's
        // shadow folder is the one the application ships with.
        string userFilingFile = cglobal.mglobal.UserDataPath() + "configs" + Path.DirectorySeparatorChar + "delimited_filing_chars.txt";
        string shadowFilingFile = cglobal.mglobal.AppPath() + "shadow" + Path.DirectorySeparatorChar + "configs" + Path.DirectorySeparatorChar + "delimited_filing_chars.txt";
        bool filingLoaded = false;
        // If the user file exists, it is read and the loop ends. Otherwise the shadow file is
        // copied to the user path and the loop repeats to read the copy. A missing shadow file or
        // a failed copy ends the loop without loading anything.
        while (true)
        {
            if (File.Exists(userFilingFile))
            {
                // Byte-order-mark detection is on, with UTF-8 as the fallback; empty lines are not
                // added.
                filingChars = new StreamReader(userFilingFile, Encoding.UTF8, true);
                while (filingChars.Peek() > -1)
                {
                    ln = filingChars.ReadLine();
                    if (!string.IsNullOrEmpty(ln))
                    {
                        filing_values.Add(ln);
                    }
                }
                filingChars.Close();
                filingLoaded = true;
                break;
            }
            // copy the shipped list into the user's configs folder and read it from there
            if (!File.Exists(shadowFilingFile))
            {
                break;
            }
            try
            {
                File.Copy(shadowFilingFile, userFilingFile, true);
            }
            catch
            {
                break;
            }
        }
        // Fallback list used when no file could be read.
        if (!filingLoaded)
        {
            filing_values.Add("a");
            filing_values.Add("an");
            filing_values.Add("and");
            filing_values.Add("the");
        }
        // the template has already been processed....
        T_Fields udtFields = new T_Fields();
        string tmpParse;
        string tmpFormatting;
        string temp;
        ArrayList arr_FileResults = new ArrayList();
        bool passed ;
        bool applicable_data ;
        string str_Final008 ;
        string str_Working008 ;
        string x_strline ;
        string x_strLocationIndicator ;
        string str_LOC ;
        string str_record ;
        string str_working_ind = "";
        int working_ind;
        string str_working_mfield;
        string str_working_ind2;
        int intLoopControl ;
        int int_Location ;
        frmStatus objfrmStatus;
        int intpointer;
        int jointloop;
        int intctrlpointer;
       
        

#region "processing file"
        
        objfrmStatus = new frmStatus();
        // The status window is shown only when messages are not suppressed. It is created either
        // way, so the Close call at the end always has an object.
        if (!suppress_messages)
        {
            objfrmStatus.lbCaption.Text = cglobal.cxmlini.LoadDictionary(cglobal.objDoc, "global", "messages/status_bar", "Processing file...Please wait.");
            objfrmStatus.Owner = this;
            objfrmStatus.Show();
        }
        
        // make sure that the outputfile is unique....
        if (gDest.Length > 0)
        {
            // An existing output file is deleted first. If deletion fails, the run ends here with
            // a message (unless suppressed) and nothing is written.
            if (File.Exists(gDest))
            {
                try
                {
                    File.Delete(gDest);
                }
                catch
                {
                    if (!suppress_messages)
                    {
                        cglobal.mglobal.RaiseMessage(cglobal.cxmlini.LoadDictionary(cglobal.objDoc, "me_tabbed", "messages/no_save", "Template file could not be written...Quitting."));
                    }
                    return;
                }

            }
        }
        else
        {
            // With no output path, any previous default result file is removed and
            // tabbed_results.mrk in the user data folder becomes gDest.
            if (File.Exists (cglobal.mglobal.UserDataPath() + "tabbed_results.mrk"))
                {
                    try { File.Delete (cglobal.mglobal.UserDataPath() + "tabbed_results.mrk"); }
                    catch {} 
                }
            gDest = cglobal.mglobal.UserDataPath() + "tabbed_results.mrk";
        }

        // start building....

        // Set the current date in the 008

        temp = Convert.ToString(System.DateTime.Now.Year);
        // Keeps the last two digits of the four-digit year, for the six-digit 008 date.
        str_LOC = temp.Substring(2);
        
        
        if (b_unimarc == false)
        {
            // The 008 line is '008', two spaces, a yyMMdd date, then con_008.
            str_Final008 = "008  " + str_LOC + System.DateTime.Now.Month.ToString("00") + System.DateTime.Now.Day.ToString("00") + con_008;
        }
        else
        {
            // The 100 line has two backslash indicators (written '\\\\' in the literal), then $a,
            // a yyyyMMdd date and con_008.
            str_Final008 = "100  \\\\$a" + System.DateTime.Now.Year.ToString("0000") + System.DateTime.Now.Month.ToString("00") + System.DateTime.Now.Day.ToString("00") + con_008;
        }


        // INITIALIZE LOCATION FOR FIELDS
        int_Location = 1;

        // count the number of fields/subfields that have been
        // mapped against the data...
        str_LOC = "";

        // Different, but I only want to count the number of mapped
        // values in the UDT.  Not the parameters invoked with args.
        int_Location = 1;


        // This function opens and reformats the input file ...Notice when
        // processing an array, the original data must be retained.
 
        Normalize_File(gSource);

        // Normalize_File has already rewritten gSource in place by this point. Both it and these
        // streams use mglobal.gEncoding, which P2_cmd_Next_Click set.
        FileStream x_source = new System.IO.FileStream(gSource, FileMode.Open, FileAccess.Read);
        StreamReader a_source = new System.IO.StreamReader (x_source, mglobal.gEncoding);

        // FileMode.Create truncates any existing output.
        FileStream x_dest = new System.IO.FileStream(gDest, FileMode.Create, FileAccess.Write);
        StreamWriter a_dest = new System.IO.StreamWriter(x_dest, mglobal.gEncoding);

        // Reset variables for the next loop
       passed = false;

        // Define boolean for reporting that the 008 was created
        applicable_data = false;

        // Reset location counter, since we're only interested
        // in the location where data should be mapped, not
        // merely the count
        int_Location = 0;

        // Characters ignored when deciding whether a line is blank.
        char[] breakers = { '\0', ' ', '\r', '\n', '\t' };
        int header_skipped;


        header_skipped = 0;
        bool jointn = false;

        while (a_source.Peek() > -1)
        {
            x_strline = a_source.ReadLine();

            // After Auto Generate, the first non-blank line holds the mapping codes rather than
            // data. It is blanked once, so the blank test below skips it.
            if (x_strline.Trim(breakers).Length != 0 && isAutogenerated && header_skipped == 0)
            {
                header_skipped = 1;
                x_strline = "";
            }

            if (x_strline.Trim(breakers).Length != 0)
            {
                x_strline = x_strline.Replace("\r", "");
                x_strline = x_strline.Replace("\n", "");


                // begin breaking down fields....

                string[] output_array = ParseDelimited(x_strline, gDelimiter, gQual);

                // Working copy for this record, so filling the {260$c} or {264$c} placeholder
                // never alters str_Final008 for later records.
                str_Working008 = str_Final008;

                for (intLoopControl = 0; intLoopControl <= arr_args.Count - 1; intLoopControl++)
                {
                    udtFields = (T_Fields) arr_args[intLoopControl];

                    // A leading '*' marks a joined argument. The location indicator is the stars
                    // plus the first three alphanumerics, so '**245$b' gives '**245', and
                    // arguments sharing that exact indicator write into the same output line.
                    // str_working_ind becomes the two characters after the indicator ('$b' here),
                    // or two backslashes when the text is too short.
                    if (udtFields.str_MARC_Field.StartsWith("*") == true)
                    {
                        jointn = true;
                        x_strLocationIndicator = Regex.Match(udtFields.str_MARC_Field, @"\*{0,}[0-9a-zA-Z]{3}").Groups[0].Value;

                        string w = udtFields.str_MARC_Field.Replace("*", "").Substring(0, 3);

                        if (udtFields.str_MARC_Field.Length < x_strLocationIndicator.Length + 2)
                        {
                            str_working_ind = "\\\\";
                        }
                        else
                        {
                            str_working_ind = udtFields.str_MARC_Field.Substring(x_strLocationIndicator.Length, 2);
                        }
                    }
                    else
                    {
                        str_working_ind2 = udtFields.str_MARC_Field.Trim().Length != 0 ? udtFields.str_MARC_Field.Substring(0, 3) : "";
                        // Unjoined arguments use an empty location indicator.
                        jointn = false;
                        x_strLocationIndicator = "";
                    }
                    // The argument is used only if the column exists in this line and the map-to
                    // text is non-blank. Constants without a column (lng_Tab -1) also pass this
                    // test. Otherwise the argument adds nothing to this record.
                    if ((udtFields.lng_Tab < output_array.Length && udtFields.str_MARC_Field.Trim().Length != 0))
                    {
                        // traverse the mappings
                        passed = false;
                        // The scan starts at the last result line containing the indicator, or at
                        // the newest line when the indicator is empty.
                        intpointer = FindLast(arr_FileResults, x_strLocationIndicator);
                        if (intpointer < 0) { intpointer = 0; }
                        for (jointloop = intpointer; jointloop < arr_FileResults.Count; jointloop++)
                        {

                            // Arguments without a column never extend existing lines; they reach
                            // the append branch below.
                            if (udtFields.lng_Tab >= 0)
                            {
                                passed = false;
                                // tmpParse is the stars-plus-tag prefix of the result line, found
                                // with the same pattern as the indicator. An empty indicator
                                // matches only a line with no run of three alphanumerics, so
                                // unjoined arguments normally go straight to the append branch.
                                tmpParse = Regex.Match((string)arr_FileResults[jointloop], @"\*{0,}[0-9a-zA-Z]{3}").Groups[0].Value;
                                tmpFormatting = (string)arr_FileResults[jointloop];
                               
                                if (tmpParse == x_strLocationIndicator)
                                {

#region "Program traverses each output_array"

                                    if (udtFields.lng_Constant != 1)
                                    {
                                        if (udtFields.str_MARC_Field == "LDR")
                                        {
                                            // A leader taken from a column is held in str_LOC
                                            // rather than in the result lines, and is later
                                            // written first in place of the LDR default.
                                            str_LOC = udtFields.str_MARC_Field + "  " + output_array[udtFields.lng_Tab];
                                        }
                                        else if (udtFields.str_MARC_Field.Length == 3)
                                        {
                                            // For a bare three-character tag such as 008, the raw
                                            // column value is appended to its line. Setting
                                            // applicable_data stops the generated date line from
                                            // being added.
                                            if (udtFields.str_MARC_Field == "008")
                                            {
                                                applicable_data = true;
                                            }
                                            arr_FileResults[jointloop] = tmpFormatting + output_array[udtFields.lng_Tab];
                                            passed = true;
                                            break;

                                        }
                                        else if (tmpFormatting.IndexOf(str_working_ind) == -1 || jointn == true || udtFields.lng_Repeatable == 1)
                                        {

                                            // Reached when the line lacks str_working_ind, the
                                            // argument is joined, or it is repeatable. A blank
                                            // column value adds nothing, and the scan moves on to
                                            // the next line.
                                            if (output_array[udtFields.lng_Tab].Trim().Length == 0) continue;
                                            if (jointn == true)
                                            {
                                                // For joined arguments, str_Punc is left off when
                                                // the value already ends with it; value 'Title.'
                                                // with punctuation '.' stays 'Title.'. An empty
                                                // punctuation string also counts as a match here.
                                                if (output_array[udtFields.lng_Tab].EndsWith(udtFields.str_Punc) == true)
                                                {
                                                    // needs punctuation
                                                    if (((string) arr_FileResults[jointloop]).IndexOf(udtFields.str_MARC_Field.Substring(x_strLocationIndicator.Length)) < 0)
                                                    {
                                                        // The subfield text after the indicator ('$b' for
                                                        // '*245$b') is written only if the line does not
                                                        // contain it yet. Later values for that subfield are
                                                        // appended without a new code unless the argument is
                                                        // repeatable.
                                                        arr_FileResults[jointloop] = tmpFormatting + udtFields.str_MARC_Field.Substring(x_strLocationIndicator.Length) + output_array[udtFields.lng_Tab];
                                                    }
                                                    else if (udtFields.lng_Repeatable == 1)
                                                    {
                                                        // For a repeatable argument the subfield code is
                                                        // written again, cut from its first '$' so anything
                                                        // before it is dropped.
                                                        string x = udtFields.str_MARC_Field.Substring(x_strLocationIndicator.Length);
                                                        if (x.IndexOf("$") > -1) x = x.Substring(x.IndexOf("$"));
                                                            arr_FileResults[jointloop] = tmpFormatting + x + output_array[udtFields.lng_Tab];
                                                        }
                                                    else
                                                    {
                                                        arr_FileResults[jointloop] = tmpFormatting + output_array[udtFields.lng_Tab];
                                                    }
                                                }
                                                else
                                                {
                                                   
                                                    if (((string) arr_FileResults[jointloop]).IndexOf(udtFields.str_MARC_Field.Substring(x_strLocationIndicator.Length)) < 0)
                                                    {
                                                        arr_FileResults[jointloop] = tmpFormatting + udtFields.str_MARC_Field.Substring(x_strLocationIndicator.Length) + output_array[udtFields.lng_Tab] + udtFields.str_Punc;
                                                    }
                                                    else if (udtFields.lng_Repeatable == 1)
                                                    {
                                                        string ax = udtFields.str_MARC_Field.Substring(x_strLocationIndicator.Length) ;
                                                        if (ax.IndexOf("$") > -1) ax = ax.Substring(ax.IndexOf("$"));
                                                        arr_FileResults[jointloop] = tmpFormatting + ax + output_array[udtFields.lng_Tab] + udtFields.str_Punc;
                                                    }
                                                    else
                                                    {
                                                        arr_FileResults[jointloop] = tmpFormatting + output_array[udtFields.lng_Tab] + udtFields.str_Punc;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // An unjoined extension appends the map-to text
                                                // after its three-character tag (for example '$a'
                                                // from '245$a'), then the value and the punctuation.
                                                arr_FileResults[jointloop] = tmpFormatting + udtFields.str_MARC_Field.Substring(3) + output_array[udtFields.lng_Tab] + udtFields.str_Punc;
                                            }
                                            passed = true;
                                            break;

                                        }
                                        else
                                        {
                                            if (output_array[udtFields.lng_Tab].Trim().Length == 0) continue;
                                            // Starts a new output line: tag, two spaces,
                                            // indicators, the rest of the map-to text, value and
                                            // punctuation. '245$a' with indicators 10, value
                                            // 'Title' and '.' gives '245  10$aTitle.'.
                                            arr_FileResults.Add(udtFields.str_MARC_Field.Substring(0, 3) + "  " + udtFields.str_Indicators + udtFields.str_MARC_Field.Substring(3) + output_array[udtFields.lng_Tab] + udtFields.str_Punc);
                                            tmpFormatting = "";
                                            int_Location++;
                                            passed = true;
                                            break;
                                        }

                                    }
                                    else
                                    {
                                        // Constant arguments tied to a column only act when the
                                        // column value and the target line are non-blank. For
                                        // fields longer than a bare tag, the text appended comes
                                        // from the map-to text itself, not from the column value.
                                        if (output_array[udtFields.lng_Tab].Trim().Length != 0 && tmpFormatting.Trim().Length != 0)
                                        {
                                            if (udtFields.str_MARC_Field == "LDR")
                                            {
                                                str_LOC = udtFields.str_MARC_Field + "  " + output_array[udtFields.lng_Tab];
                                            }
                                            else if (udtFields.str_MARC_Field.Length == 3)
                                            {
                                                if (udtFields.str_MARC_Field == "008")
                                                {
                                                    applicable_data = true;
                                                }
                                                arr_FileResults[jointloop] = tmpFormatting + output_array[udtFields.lng_Tab];
                                                passed = true;
                                                break;

                                            }
                                            else if (tmpFormatting.IndexOf(udtFields.str_MARC_Field.Substring(3, 2)) == -1 || jointn == true || udtFields.lng_Repeatable == 1)
                                            {
                                                // Appended text starts at the first '$' of the
                                                // map-to text, or after the three-character tag when
                                                // there is no '$'; '500$aNote' appends '$aNote'.
                                                working_ind = udtFields.str_MARC_Field.IndexOf("$");

                                                if (working_ind == -1)
                                                {
                                                    working_ind = 3;
                                                }
                                                arr_FileResults[jointloop] = tmpFormatting + udtFields.str_MARC_Field.Substring(working_ind) + udtFields.str_Punc;
                                                passed = true;
                                                break;
                                            }
                                        }
                                    }

#endregion
                                }
                            }
                        }


                        // No existing line accepted the argument, so a new line is appended.
                        if (passed == false)
                        {
                            // Test to see if is constant...No?  Then
                            // go ahead and add a arr_FileResults...
                            if (udtFields.lng_Tab < 0)
                            {
                                // A constant without a column turns its whole map-to text into a
                                // line, split after the tag or after the longer join indicator.
                                // '500$aBook' with indicators \\ gives '500  \\$aBook'.
                                arr_FileResults.Add(udtFields.str_MARC_Field.Substring(0, Math.Max(3, x_strLocationIndicator.Length)) + "  " + udtFields.str_Indicators + udtFields.str_MARC_Field.Substring(Math.Max(3, x_strLocationIndicator.Length)) + udtFields.str_Punc);
                                passed = true;
                                int_Location++;
                            }
                            else if (udtFields.lng_Constant != 1)
                            {
                                // If the column is present and non-blank, an LDR mapping again
                                // only sets str_LOC. Other fields are appended as new lines,
                                // keeping any join stars in the tag part until they are stripped
                                // after the loop.
                                if (output_array.Length - 1 >= udtFields.lng_Tab)
                                {
                                    if (output_array[udtFields.lng_Tab].Trim().Length != 0)
                                    {
                                        if (udtFields.str_MARC_Field == "LDR")
                                        {
                                            str_LOC = udtFields.str_MARC_Field + "  " + output_array[udtFields.lng_Tab];
                                        }
                                        else if (udtFields.str_MARC_Field.Length > 0)
                                        {
                                            if (udtFields.str_MARC_Field == "008")
                                            {
                                                applicable_data = true;
                                            }
                                            
                                            if (udtFields.str_MARC_Field.StartsWith("*"))
                                            {
                                                arr_FileResults.Add(udtFields.str_MARC_Field.Substring(0, x_strLocationIndicator.Length) + "  " + udtFields.str_Indicators + udtFields.str_MARC_Field.Substring(x_strLocationIndicator.Length) + output_array[udtFields.lng_Tab] + udtFields.str_Punc);
                                            }
                                            else
                                            {
                                                arr_FileResults.Add(udtFields.str_MARC_Field.Substring(0, 3) + "  " + udtFields.str_Indicators + udtFields.str_MARC_Field.Substring(3) + output_array[udtFields.lng_Tab] + udtFields.str_Punc);
                                            }
                                         
                                            passed = true;
                                            int_Location++;
                                        }
                                    }
                                }
                            }
                            else if (udtFields.lng_Constant == 1)
                            {
                                // A constant with a column, and no line that accepted it, is
                                // written without the column value.
                                if (udtFields.str_MARC_Field.StartsWith("*") == true)
                                {
                                    arr_FileResults.Add(udtFields.str_MARC_Field.Substring(0, x_strLocationIndicator.Length) + "  " + udtFields.str_Indicators + udtFields.str_MARC_Field.Substring(x_strLocationIndicator.Length) + udtFields.str_Punc);
                                }
                                else
                                {
                                    arr_FileResults.Add(udtFields.str_MARC_Field.Substring(0, 3) + "  " + udtFields.str_Indicators + udtFields.str_MARC_Field.Substring(3) + udtFields.str_Punc);
                                }
                                passed = true;
                                int_Location++;

                            }
                        }
                        else
                        {
                            passed = false;

                        }


                    }
                    // DoEvents keeps the main window and the status form responsive while long
                    // files are processed.
                    System.Windows.Forms.Application.DoEvents();
                }

                System.Windows.Forms.Application.DoEvents();

                
                // When no argument mapped an 008, the generated date line is added. A {260$c}
                // placeholder is filled from the last $c found in 260 lines, keeping only digits.
                // Anything other than exactly four digits becomes 9999, so '$c[19--?]' gives '19'
                // and then 9999. Only one placeholder kind is replaced per record.
                if (applicable_data == false)
                {
                    if (str_Working008.IndexOf("{260$c}") > -1)
                    {
                        string td = "9999";
                        foreach (string sf in arr_FileResults)
                        {
                            if (sf.IndexOf("260  ") > -1)
                            {
                                // Splitting on '$' leaves each subfield with its code first, so
                                // the segments starting with 'c' are the $c values.
                                string[] segments = sf.Split("$".ToCharArray());
                                foreach (string s1 in segments)
                                {
                                    if (s1.StartsWith("c"))
                                    {
                                        td = s1.Substring(1);
                                    }
                                }
                            }
                        }
                        Regex nd = new Regex("[^0-9]");
                        td = nd.Replace(td, "");
                        if (td.Length != 4) { td = "9999"; }

                        str_Working008 = str_Working008.Replace("{260$c}", td);
                    }
                    else if (str_Working008.IndexOf("{264$c}") > -1)
                    {
                        // Same procedure as the 260 case, applied to 264 lines.
                        string td2 = "9999";
                        foreach (string sf in arr_FileResults)
                        {
                            if (sf.IndexOf("264  ") > -1)
                            {
                                string[] segments = sf.Split("$".ToCharArray());
                                foreach (string s1 in segments)
                                {
                                    if (s1.StartsWith("c"))
                                    {
                                        td2 = s1.Substring(1);
                                    }
                                }
                            }
                        }
                        Regex nd = new Regex("[^0-9]");
                        td2 = nd.Replace(td2, "");
                        if (td2.Length != 4) { td2 = "9999"; }

                        str_Working008 = str_Working008.Replace("{264$c}", td2);
                    }
                    

                    // add 008 here after all fields have been analyzed...
                    arr_FileResults.Add(str_Working008);
                }

                // Removes leading join stars so the tags are plain: '**245  10$a...' becomes '245
                // 10$a...'. The pattern is anchored, so a '*' inside the data is kept.
                for (intctrlpointer = 0; intctrlpointer < arr_FileResults.Count; intctrlpointer++)
                {
                    if (((string)arr_FileResults[intctrlpointer]).IndexOf("*") > -1)
                    {
                        arr_FileResults[intctrlpointer] = Regex.Replace(((string)arr_FileResults[intctrlpointer]), @"^\*{0,}([0-9a-zA-Z]{3})", "$1");
                    }
                }

                // ArrayList.Sort compares whole lines as strings, so lines are ordered by their
                // tag text and the added 008 ends up among them rather than at the end.
                if (ck_sort.Checked) { arr_FileResults.Sort(); }


                // A leader from the data (str_LOC) takes precedence over the default LDR.
                if (str_LOC.Length > 0)
                {
                    // For UTF-8 output, index 14 is set to 'a'. That index is the five-character
                    // 'LDR  ' prefix plus leader position 9, the character coding scheme. Because
                    // the else branch changes the LDR field itself, the change carries over to
                    // later records.
                    if (ck_unicode.Checked && str_LOC.Length > 15) { str_LOC = str_LOC.Substring(0, 14) + "a" + str_LOC.Substring(15); }
                    str_record = "=" + str_LOC + Environment.NewLine;
                }
                else
                {
                    if (ck_unicode.Checked && LDR.Length > 15) { LDR = LDR.Substring(0, 14) + "a" + LDR.Substring(15); }
                    str_record = "=" + LDR + Environment.NewLine;
                }


                for (intLoopControl = 0; intLoopControl <= arr_FileResults.Count - 1; intLoopControl++)
                {
                    str_working_mfield = (string) arr_FileResults[intLoopControl];

                    // Only 245 lines have their nonfiling indicator adjusted, and only when the
                    // option is checked.
                    if (ck_filing_characters.Checked && str_working_mfield.StartsWith("245") == true)
                        {
                            str_working_mfield = ProcessFiling(str_working_mfield);
                        }
                    
                    str_record = str_record + "=" + str_working_mfield + Environment.NewLine;
                    
                }

                // WriteLine after the record's own trailing newline leaves a blank line between
                // records.
                a_dest.WriteLine(str_record);

                // Per-record state is reset; arr_FileResults must be empty before the next source
                // line is mapped.
                passed = false;
                str_record = "";
                arr_FileResults.Clear();
                int_Location = 1;
                applicable_data = false;
                str_LOC = "";
            }
        }

        a_source.Close();
        a_dest.Close();
        x_source.Close();
        x_dest.Close();
        // After closing the status form and reporting the output path, this form closes. When it
        // is the form passed to Application.Run, that ends the program.
        objfrmStatus.Close();
        MessageBox.Show("Process has been finished.  Records saved to: \n" + gDest, "MarcEdit Delimited Text Translator", MessageBoxButtons.OK);
        Close();
#endregion
    }

    /// <summary>
    /// Recomputes the second indicator of a 245 line from its leading nonfiling words. The layout
    /// is: tag, two spaces, indicator 1 at index 5, indicator 2 at index 6, then '$a' and the text
    /// from index 7. A non-numeric second indicator counts as 0. Each leading word from
    /// filing_values followed by a space adds its length plus one, so '245  10$aThe title' becomes
    /// '245  14$aThe title'.
    /// </summary>
    private string ProcessFiling(string tmp_string)
    {
        //'* 245 10$aGone with the wind is the title of this$bbook$cMargaret Mitchell
       
        string tmp_245 = "";
        string tmp_ind = "";
        string tmp_245_ind2 = "";
        string tmp_245_chars;
        int new_ind2 = 0;
        
   
        tmp_245 = tmp_string.Substring(0, 3);
        tmp_ind = tmp_string.Substring(5,1);
        tmp_245_ind2 = tmp_string.Substring(6, 1);

        if(cglobal.mglobal.IsNumeric(tmp_245_ind2))
        {
            new_ind2 = Convert.ToInt32(tmp_245_ind2);
        }
       
        tmp_245_chars = tmp_string.Substring(7);

        //'* 75$aGone with the wind $bis the title of this$bbook$cMargaret Mitchell
        string basic_filing_string = tmp_245_chars.Substring(2);
       
        // The scan restarts after each stripped word, so stacked words such as 'a the ' count 2 +
        // 4 = 6. In each round, the first matching word in list order wins.
        bool stripped = true;
        while (stripped)
        {
            stripped = false;
            foreach (string l in filing_values)
            {
                if (basic_filing_string.ToLower().StartsWith(l + " "))
                {
                    new_ind2 = new_ind2 + ((l + " ").Length);
                    basic_filing_string = basic_filing_string.Substring(l.Length + 1);
                    stripped = true;
                    break;
                }
            }
        }

        return tmp_245 + "  " + tmp_ind + new_ind2 + tmp_245_chars;
    }
    

    /// <summary>
    /// Flattens a spreadsheet cell so it fits on one tab-delimited line. CR, LF and tab become
    /// spaces, and a doubled quote becomes a single quote.
    /// </summary>
    private string Normalize(string s)
    {
        string returnstring = s.Replace("\r\n", " ");
        returnstring = returnstring.Replace("\r", " ");
        returnstring = returnstring.Replace("\n", " ");
        returnstring = returnstring.Replace("\t", " ");
        returnstring = returnstring.Replace(@"""""", @"""");
        return returnstring;
    }

    /// <summary>
    /// Leaves the first panel. It flattens spreadsheet or database input, resolves the delimiter
    /// and qualifier, and sets gSource, gDest and the shared encoding. It then previews up to five
    /// lines and fills the column list, clears arr_args and shows the mapping panel.
    /// </summary>
    private void P2_cmd_Next_Click(System.Object sender, System.EventArgs e)
    {
        // declare....
        string[] arr_preview = new string[5];
        int intStatus = 0;
        string strTmp = "";
        string[] tmpParse;


        // Turn control to panel 3...
        // Need error checking first. 
        // validate....


        string import = P2_txt_import.Text;
        string output = P2_txt_Output.Text;

        try
            {
                // Saved so P3_cmd_finish can restore it; the spreadsheet path below replaces the
                // clipboard with the temporary file name.
                oldClipData = Clipboard.GetDataObject();
            }
            catch
            {}


        Encoding myEncoding;
        // The temporary file is written in UTF-8 without a byte order mark when the box is
        // checked, otherwise in Windows-1252.
        if (ck_unicode.Checked == true)
        {
            myEncoding = new UTF8Encoding(false);
        }
        else
        {
            myEncoding = System.Text.Encoding.GetEncoding(1252);
        }

        // Files ending in xls, xlsx or mdb are read row by row through ExcelDb, which returns an
        // OleDbDataReader.
        if ((import.ToLower().EndsWith("xls")) || (import.ToLower().EndsWith("mdb")) || (import.ToLower().EndsWith("xlsx")))
        {
            string filename = System.IO.Path.GetTempFileName();

            System.IO.StreamWriter x_temp = new System.IO.StreamWriter(filename, false, myEncoding);
            x_temp.NewLine = "\r\n";
            string strLine = "";

            ExcelDb x_excel = new ExcelDb();

            // A trailing '$' is added to the sheet name, the form OLE DB uses for worksheet names;
            // 'Sheet1' becomes 'Sheet1$'.
            if (txt_Sheet.Text.EndsWith("$") == false)
                {
                    txt_Sheet.Text = txt_Sheet.Text + "$";
                }
            
            x_excel.SheetName = txt_Sheet.Text;

            try
            {
                x_excel.ExcelConnect(import);
                OleDbDataReader x_DR;
                x_DR = x_excel.ExcelRead();
                while (x_DR.Read())
                {
                    strLine = "";
                    // Each row becomes one line: every cell is normalized and followed by a tab,
                    // then the final tab is cut. Cells a, b and c give a, b and c separated by
                    // single tabs.
                    for (int intLoopControl = 0; intLoopControl <= (x_DR.FieldCount - 1); intLoopControl++)
                    {
                        //eliminate control characters...
                        if (Normalize(x_DR.GetValue(intLoopControl).ToString()).Trim() == "") {
                            strLine = strLine + Normalize("") + STATIC_DELIMITER;
                        }
                        else {
                            strLine = strLine + Normalize(x_DR.GetValue(intLoopControl).ToString()) + STATIC_DELIMITER;
                           }
                    }

                    strLine = strLine.Substring(0, strLine.Length - STATIC_DELIMITER.Length);

                    x_temp.WriteLine(strLine);
                }
                x_temp.Close();
                x_excel.ExcelClose();
                // The temporary file now stands in for the source. Selecting index 0 (Tab) makes
                // the delimiter switch below keep the tab.
                gDelimiter = "\t";
                import = filename;
                gSource = filename;
                P2_Delimiter.SelectedIndex = 0;
                try
                {
                    // The temporary file path is put on the clipboard; failures are ignored.
                    Clipboard.SetText(gSource);
                }
                catch {}
            }
            catch (Exception objError)
            {
                MessageBox.Show(objError.ToString());
                MessageBox.Show("Unable to process the Excel file.  Stopping.");
                return;
            }

        }


            gQual = P2_txt_qual.Text;
        // Maps the delimiter choice to a string. 'Other' accepts either literal text or a
        // character code in braces, so '{124}' becomes '|'.
        switch (P2_Delimiter.SelectedItem.ToString().ToLower())
            {
                case "tab":
                    gDelimiter = "\t";
                    break;
                case "comma":
                    gDelimiter = ",";
                    break;
                case "semicolon":
                    gDelimiter = ";";
                    break;
                case "pipe":
                    gDelimiter = "|";
                    break;
                case "other":
                    if (P2_txt_Char.Text.IndexOf("{") > -1)
                    {
                        strTmp = P2_txt_Char.Text.Replace("{", "");
                        strTmp = strTmp.Replace("}", "");
                        strTmp = strTmp.Trim();
                        gDelimiter = System.Convert.ToString((char) System.Convert.ToInt32( strTmp));
                    }
                    else
                    {
                        gDelimiter = P2_txt_Char.Text;
                    }
                    break;
                default:
                    gDelimiter = "";
                    break;

            }
            // An empty source path ends the handler here with a message.
            if (import.Trim().Length == 0)
            {
                cglobal.mglobal.RaiseMessage(cglobal.cxmlini.LoadDictionary(cglobal.objDoc, "messages", "general/source_undefined", "Source/Input file cannot be left undefined."));
                return;
               
               
            }
            if (output.Trim().Length == 0)
            {
                cglobal.mglobal.RaiseMessage(cglobal.cxmlini.LoadDictionary(cglobal.objDoc, "messages", "general/output_undefined", "Destination/Output file cannot be left undefined."));
            }
            
            
            gSource = import;
            gDest = output;
            
            //Test the input...
            FileStream x_source = new FileStream(@gSource, FileMode.Open, System.IO.FileAccess.Read);
            StreamReader a_source;

            // Sets mglobal.gEncoding, which Normalize_File and ProcessFile later use for reading
            // and writing: UTF-8 without a byte order mark, or Windows-1252.
            if (ck_unicode.Checked == true)
            {
                a_source = new StreamReader(x_source, new System.Text.UTF8Encoding(false));
                mglobal.gEncoding = new System.Text.UTF8Encoding(false);
            }
            else
            {
                a_source = new StreamReader(x_source, System.Text.Encoding.GetEncoding(1252));
                mglobal.gEncoding = a_source.CurrentEncoding;
            }

            // Reads at most five lines. Missing lines become empty strings, which end the preview
            // loop below.
            for (int y = 0; y < 5; y++)
            {
                if (a_source.Peek() > -1)
                {
                    arr_preview[y] = a_source.ReadLine();
                }
                else {
                    arr_preview[y] = "";
                }
            }

            a_source.Close();
            x_source.Close();
            
            if (arr_preview[0] == null)
           {
                cglobal.mglobal.RaiseError("Unable to process this file.");
                return;
            }
            // If the first line lacks the delimiter, the user is asked whether to continue anyway.
            if (arr_preview[0].IndexOf(gDelimiter) == -1)
            {
                intStatus = cglobal.mglobal.RaiseError (cglobal.cxmlini.LoadDictionary(cglobal.objDoc, "me_tabbed", "messages/not_compatible", "The file format seems to be incompatible with this utility. Do you wish to continue anyway?"), MessageBoxButtons.YesNo);
                if (intStatus == Convert.ToInt32(DialogResult.No))
                {
                    return;
                }
            }

        P3_lst_fields.Items.Clear();
        listview_preview.Clear();

        int intloopControl = 0;

        // Builds the preview from non-blank lines up to the first blank one. Column headers and
        // P3_lst_fields entries come only from the first line. A column's position in
        // P3_lst_fields therefore equals its index in the split line, which BuildArgument stores
        // as lng_Tab.
        foreach (string line1 in arr_preview)
        {
            if (line1.Trim().Length == 0)
            {
                break;
            }
            else
            {
                tmpParse = ParseDelimited(line1, gDelimiter, gQual);
                ColumnHeader[] header = new ColumnHeader[tmpParse.Length];
                ListViewItem lvItem = new ListViewItem();
                // ghiIndex is set to the column count of the line being previewed.
                ghiIndex = tmpParse.Length;

                strTmp = cglobal.cxmlini.LoadDictionary(cglobal.objDoc, "me_tabbed", "label/field", "Field");
                for (int intLoopControl = 0; intLoopControl <= tmpParse.Length - 1; intLoopControl++)
                {
                    if (intloopControl == 0) {
                        header[intLoopControl] = new ColumnHeader();
                        header[intLoopControl].Text = strTmp + " " + intLoopControl.ToString();
                        listview_preview.Columns.Add(header[intLoopControl]);
                        P3_lst_fields.Items.Add(strTmp + " " + intLoopControl.ToString());
                    }
                    // gisset records whether this row's ListViewItem has been added yet. The first
                    // cell sets the item text; later cells become subitems. The flag is cleared
                    // after each row.
                    if (!gisset)
                    {
                        lvItem.Text = tmpParse[intLoopControl];
                        listview_preview.Items.Add(lvItem);
                        gisset = true;
                    }
                    else
                    {
                        lvItem.SubItems.Add(tmpParse[intLoopControl]);
                    }
                }
                intloopControl++;
                gisset = false;
            }
        }

            // Arguments from an earlier visit are dropped before the mapping panel is shown.
            arr_args.Clear();
            SetPanelVisible(P_Three);
           

    }

    #region P3 Events

   

    #endregion
    /// <summary>
    /// Picks the source file, starting from the stored 'open' folder. Spreadsheet and .mdb choices
    /// enable the sheet or table name box. The chosen folder, up to and including the last
    /// separator, is saved back as 'open'.
    /// </summary>
    private void cmd_open_Click(object sender, System.EventArgs e)
    {
        string x = "";
        string str_open_path = "";
        
        cglobal.cxmlini.GetSettings(cglobal.mglobal.XMLPath(), "settings", "open", Application.StartupPath, ref str_open_path);
        x = cglobal.mglobal.OpenFile(str_open_path, "Text File (*.txt)|*.txt|Excel File (*.xls)|*.xls|Excel XML File (*.xlsx)|*.xlsx|MS Access (*.mdb)|*.mdb|All Files (*.*)|*.*", ".txt", cglobal.cxmlini.LoadDictionary(cglobal.objDoc, "global", "tooltip/open", "Open File"));
        if (x.Length > 0)
        {
            P2_txt_import.Text = x;
            if ((x.ToLower().EndsWith(".xls")) || ((x.ToLower()).EndsWith(".xlsx")))
            {
                lbSheet.Text = "Excel Sheet Name:";
                lbSheet.Enabled = true;
                txt_Sheet.Enabled = true;
            }
            else if (x.ToLower().EndsWith(".mdb"))
            {
                lbSheet.Text = "Access Table Name:";
                lbSheet.Enabled = true;
                txt_Sheet.Enabled = true;
            }
            if ((x.LastIndexOf(mglobal.gslash) > -1))
            {
                x = x.Substring(0, x.LastIndexOf(mglobal.gslash) + 1);
                cglobal.cxmlini.SaveSettings(cglobal.mglobal.XMLPath(), "settings", "open", x);
            }
        }

    }

    /// <summary>
    /// Same pattern for the output path, using the 'save' setting.
    /// </summary>
    private void cmd_Save_Click(object sender, System.EventArgs e)
    {
        string x = "";
        string str_save_path = "";

        cglobal.cxmlini.GetSettings(cglobal.mglobal.XMLPath(), "settings", "save", Application.StartupPath, ref str_save_path);

        x = cglobal.mglobal.SaveFile(str_save_path, "MARC Text File (*.mrk)|*.mrk|MARC UTF-8 Text File (*.mrk8)|*.mrk8|Text Files (*.txt)|*.txt|MARC21XML (*.xml)|*.xml|All Files (*.*)|*.*", ".mrk", cglobal.cxmlini.LoadDictionary(cglobal.objDoc, "global", "tooltip/save", "Save File"));
        if (x.Length > 0)
        {
            P2_txt_Output.Text = x;
            if ((x.LastIndexOf(mglobal.gslash) > -1))
            {
                x = x.Substring(0, x.LastIndexOf(mglobal.gslash) + 1);
                cglobal.cxmlini.SaveSettings(cglobal.mglobal.XMLPath(), "settings", "save", x);
            }
        }

    }

    /// <summary>
    /// Enables the custom character box only while 'Other' is selected.
    /// </summary>
    private void P2_Delimiter_SelectedValueChanged(System.Object sender, System.EventArgs e)
    {
        if (P2_Delimiter.SelectedItem.ToString().ToLower() == "other")
        {
            P2_lb_Other.Enabled = true;
            P2_txt_Char.Enabled = true;
        }
        else
        {
            P2_lb_Other.Enabled = false;
            P2_txt_Char.Enabled = false;
        }
    }

    // Create a helper function

    private string[] ParseDelimited(string str1, string del, string qual)
     {
        
            // Splits one line into columns using the delimiter and the optional qualifier.
            string[] output_array1 ;

                // Parse....
            if (qual != "")
                {
                    // Splits on the delimiter only where an even number of qualifier characters
                    // follows up to the end of the line, that is, outside qualified text. The
                    // Replace call applies only to the lookahead literal, so the escaped delimiter
                    // is untouched. With ',' and '"', the line a,"b,c",d splits into a, "b,c" and
                    // d.
                    string delimparser = Regex.Escape(del) + "(?=(?:[^\"]*\"[^\"]*\")*(?![^\"]*\"))".Replace("\"", Regex.Escape(qual));
                    Regex parsethis = new Regex(delimparser);
                    output_array1 = parsethis.Split(str1);
                    string qualcontrol;
                    qualcontrol = " " + "\n" + "\r" + qual;
                    if (qual != "")
                    {
                        for (int y = 0; y < output_array1.Length; y++)
                        {
                            // Trims spaces, CR, LF and the qualifier from both ends of each column
                            // and collapses doubled qualifiers, so "b,c" becomes b,c.
                            output_array1[y] = output_array1[y].Trim(qualcontrol.ToCharArray());
                            output_array1[y] = output_array1[y].Replace(qual + qual, qual);
                        }
                    }
                }
                else
                {
                // Without a qualifier, each character of del is its own separator, so a
                // multi-character custom delimiter splits on any one of its characters.
                output_array1 = str1.Split(del.ToCharArray());
                }

                return output_array1;
            }
   


    private string CTrim(string str1, string str2)
    {
        string tmp = "";
        for (int y = 0; y <= str1.Length; y++)
        {
            if (str1.Substring(y, 1) != str2)
            {
                tmp = str1.Substring(y);
                break;
            }
        }
        str1 = tmp;
    
        for (int y = str1.Length-1; y >= 0; y += -1)
        {
            if (str1.Substring(y, 1) != str2)
            {
                tmp = str1.Substring(1, y);
                break;
            }
        }

        return str1;
    }

    /// <summary>
    /// Adds or updates an argument with the field/subfield warning enabled.
    /// </summary>
    private void P3_cmd_Apply_Click(object sender, System.EventArgs e)
    {
        BuildArgument(false);
    }

    /// <summary>
    /// Validates the argument editor and stores one T_Fields, replacing the entry at
    /// internal_pointer or appending a new one, then clears the editor. gSuppress is true when
    /// called from Auto Generate, which skips the field/subfield warning.
    /// </summary>
    private void BuildArgument(bool gSuppress){
        
        bool gmsg = gSuppress;
        int lngpos = 0;
        string strMARC = "";
        string strsub = "";
        string strind = "";
        string strpunc = "";
        string control = "";
        T_Fields udtFields = new T_Fields();

        // validation...
        if (P3_lst_fields.SelectedIndex < 0)
        {
            // With no column selected, only a constant is allowed. It is stored as column -1, so
            // ProcessFile writes it without data.
            if (P3_ck_constant.Checked == true)
            {
                lngpos = -1;
            }
            else
            {
                cglobal.mglobal.RaiseMessage(cglobal.cxmlini.LoadDictionary(cglobal.objDoc, "messages", "general/field_undefined", "Field cannot be left undefined."));
                return ;
            }
        }
        else
        {
            lngpos = P3_lst_fields.SelectedIndex;
        }

        if (P3_txt_mapto.Text.Trim().Length == 0)
        {
            cglobal.mglobal.RaiseMessage(cglobal.cxmlini.LoadDictionary(cglobal.objDoc, "me_tabbed", "messages/map_to_undefined", "Map to field cannot be left undefined."));
            return;
        }

        // strMARC is the tag before the first '$', with join stars removed: '*245$a' gives '245'.
        // strsub is the text after that tag's length plus one, and is only tested for being empty.
        if (P3_txt_mapto.Text.IndexOf("$") > -1)
        {
            strMARC = P3_txt_mapto.Text.Substring(0, P3_txt_mapto.Text.IndexOf("$"));
            strMARC = strMARC.Replace("*", "");
            strsub = P3_txt_mapto.Text.Substring(strMARC.Length + 1);
        }
        else
        {
            strMARC = P3_txt_mapto.Text;
            strMARC = strMARC.Replace("*", "");
        }
        
        // The stored map-to text keeps the stars and subfield exactly as typed.
        control = P3_txt_mapto.Text;

        // now test for numeric....
        if (cglobal.mglobal.IsNumeric(strMARC) == true)
        {
            // Numeric tags of 10 and above are data fields. They need a subfield, and their
            // indicators are padded to two characters with backslashes, so '1' becomes '1\'. Lower
            // numeric tags get no indicators.
            if (System.Convert.ToInt32(strMARC) >= 10)
            {

                if (strsub.Length == 0)
                {
                    cglobal.mglobal.RaiseMessage(cglobal.cxmlini.LoadDictionary(cglobal.objDoc, "me_tabbed", "messages/subfield_undefined", "MARC fields greater than 10 must define a subfield code."));
                    return ;
                }
                else
                {
                   strind = P3_txt_indicators.Text;
                   strind = strind.PadRight(2, '\\');
                }
            }
            else
            {
               strind = ""; 
            }
        }
        else if (strMARC.ToUpper() == "LDR")
        {
            strind = "";
        }
        else if (strMARC.Length > 3 && gmsg == false)
        {
            // MessageBox icon field/subfield pair is required.
            DialogResult response;
            // OK returns so the user can fix the mapping; Cancel keeps the mapping as typed.
            response = MessageBox.Show("Field/Subfield combinations must be defined at: 245$a\n" + "It appears that your intention is to create such a pair.  If that's the case,please click OK, and update the mapping.  If your data is not a field/subfield pair, click cancel to ignore this, as well as future messages.", "Mapping Error", MessageBoxButtons.OKCancel);
            
            if (response == System.Windows.Forms.DialogResult.OK)
            {
                return;
            }
            else
            {
                gmsg = true;
            }
        }






        //always required
        strpunc = P3_txt_punct.Text;
        

        udtFields.lng_Tab = lngpos;
        udtFields.str_MARC_Field = control;
        udtFields.str_Indicators = strind;
        udtFields.str_Punc = strpunc;
        if (P3_ck_constant.Checked == true)
        {
            udtFields.lng_Constant = 1;
        }
        else
        {
            udtFields.lng_Constant = 0;
        }
        if (ck_Repeatable.Checked == true)
        {
            udtFields.lng_Repeatable = 1;
        }
        else
        {
            udtFields.lng_Repeatable = 0;
        }
               

        // Editing keeps the entry's position in both lists. The display line is the column, the
        // map-to text and the constant flag, separated by two spaces.
        if (internal_pointer > -1)
        {
            arr_args[internal_pointer] = udtFields;
            P3_lst_args.Items[internal_pointer] = udtFields.lng_Tab.ToString() + "  " + udtFields.str_MARC_Field + "  " + udtFields.lng_Constant.ToString();
        }
        else
        {
            arr_args.Add(udtFields);
            P3_lst_args.Items.Add(udtFields.lng_Tab.ToString() + "  " + udtFields.str_MARC_Field + "  " + udtFields.lng_Constant.ToString());
        }

        // clear input...
        P3_txt_mapto.Text = "";
        P3_txt_indicators.Text = @"\\";
        // need a default here.
        P3_txt_punct.Text = "";
        P3_lst_fields.SelectedIndex = -1;
        P3_ck_constant.Checked = false;
        ck_Repeatable.Checked = false;
        // Back to append mode for the next build.
        internal_pointer = -1;

        return;

    }

/// <summary>
/// Rewrites a file in place so that only CR LF ends a line: a lone LF becomes a space. The file is
/// copied to a temporary file, read from the copy in 8000-character blocks, and written back to the
/// original path in mglobal.gEncoding.
/// </summary>
private void Normalize_File(string sFile)
{
        string strBuffer;
      
        char[] octet = new char[8000];
      
       
        string tempFile = System.IO.Path.GetTempFileName();
        System.IO.File.Copy(sFile, tempFile, true);

        StreamReader temp_read;
        StreamWriter temp_write;

        temp_read = new System.IO.StreamReader(tempFile, mglobal.gEncoding);
        temp_write = new System.IO.StreamWriter(sFile, false, mglobal.gEncoding);

        string leftbit = "";
        int x;

        while (temp_read.Peek() > -1)
        {
            x = temp_read.ReadBlock(octet, 0, octet.Length);
            strBuffer = new String(octet, 0, x);

            if (leftbit != "") {
                strBuffer = leftbit + strBuffer;
                leftbit = "";
                    }

            // A block ending in CR has that CR held back and prefixed to the next block, so a CR
            // LF pair split across two blocks is still recognized as a line end.
            if (strBuffer.EndsWith("\r"))
            {
                leftbit = "\r";
                strBuffer = strBuffer.Substring(0, strBuffer.Length - 1);
            }

            // The placeholder protects CR LF pairs while lone LFs are replaced, so text a, LF, b,
            // CR, LF becomes 'a b' followed by CR LF.
            strBuffer = strBuffer.Replace("\r\n", "{mynewline}");
            strBuffer = strBuffer.Replace("\n", " ");
            strBuffer = strBuffer.Replace("{mynewline}", "\r\n");
            temp_write.Write (strBuffer);
        }
        temp_write.Close();
        temp_read.Close ();
        // The temporary copy is removed; a failure to delete it is ignored.
        try {
            File.Delete(tempFile);}
        catch {;}
    }

    private string TestData(string s, StreamReader reader)
    {
        return s;
    }

    /// <summary>
    /// The current arguments are cleared before the template dialog opens, so cancelling leaves the
    /// list empty. A returned name of 'untitled' counts as no file.
    /// </summary>
    private void P3_cmd_load_Click(object sender, EventArgs e)
    {
        string strFilter;
        string strReturn;
        string str_open_path = "";

        cglobal.cxmlini.GetSettings(cglobal.mglobal.XMLPath(), "settings", "open", Application.StartupPath, ref str_open_path);
        arr_args.Clear();
        P3_lst_args.Items.Clear();

        strFilter = "Delimited Text Translator (*.mrd)|*.mrd|All Files (*.*)|*.*";
        strReturn = cglobal.mglobal.OpenFile(str_open_path, strFilter, "mrd", cglobal.cxmlini.LoadDictionary(cglobal.objDoc, "global", "tooltip/open", "Open File"));
        if (strReturn.Trim().ToLower() == "untitled")
        {
            strReturn = "";
        }

        if (strReturn.Trim().Length != 0)
        {
            LoadTemplate(strReturn);
        }

        return;

    }

    /// <summary>
    /// Appends one argument per non-blank template line, read in Windows-1252. A line of exactly
    /// '***Repeatable' only ticks the repeatable box. Other lines are split on 0x1E, or on tab when
    /// no 0x1E is present, into column, indicators, map-to text, punctuation and optional constant
    /// and repeatable flags; missing flags become 0. A line needs at least four parts.
    /// </summary>
    internal void LoadTemplate(string str_OpenFile)
    {
        
        int lngLoader;
        T_Fields udtFields = new T_Fields();

        string record;
        string[] str_Parse;

        FileStream x_template = new System.IO.FileStream(str_OpenFile, FileMode.Open, FileAccess.Read);
        StreamReader a_template = new System.IO.StreamReader(x_template, System.Text.Encoding.GetEncoding(1252));

        lngLoader = 0;
        while (a_template.Peek() > -1)
        {
            record = a_template.ReadLine();
            if (record.Trim().Length != 0)
            {
                if (record == "***Repeatable") {
                    ck_Repeatable.Checked = true;
                }
                else
                {
                    if (record.IndexOf((char)30) > -1)
                    {
                        str_Parse = record.Split((char) 30);
                    }
                    else if (record.IndexOf((char)9) > -1)
                    {
                        str_Parse = record.Split((char)9);
                    }
                    else
                    {
                        str_Parse = record.Split((char)30);
                    }

                    // ghiIndex is raised to the largest column index the template uses.
                    if (ghiIndex < Convert.ToInt32(str_Parse[0]))
                    {
                        ghiIndex = Convert.ToInt32(str_Parse[0]);
                    }

                    udtFields.lng_Tab = Convert.ToInt32(str_Parse[0]);
                    udtFields.str_Indicators = str_Parse[1];
                    udtFields.str_MARC_Field = str_Parse[2];
                    udtFields.str_Punc = str_Parse[3];
                    if (str_Parse.Length > 4)
                    {
                        udtFields.lng_Constant = Convert.ToInt32(str_Parse[4]);
                    }
                    else
                    {
                        udtFields.lng_Constant = 0;
                    }
                    if (str_Parse.Length > 5)
                    {
                        udtFields.lng_Repeatable = Convert.ToInt32(str_Parse[5]);
                    }
                    else
                    {
                        udtFields.lng_Repeatable = 0;
                    }

                    arr_args.Add(udtFields);
                    P3_lst_args.Items.Add(udtFields.lng_Tab.ToString() + "  " + udtFields.str_MARC_Field + "  " + udtFields.lng_Constant.ToString());
                }

                lngLoader++;
                Application.DoEvents();
            }
        }
        
        a_template.Close();
        x_template.Close();
    }

    private void P3_lst_args_SelectedValueChanged(object sender, EventArgs e)
    {
        
    }


    private void lnkLDR_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
        // Opens the LDR/008 dialog modally, with the leader minus its 'LDR  ' prefix and with
        // con_008, and passes this form as objParent.
        me_tabbed.frmldr objfrmldr = new me_tabbed.frmldr();
        objfrmldr.objParent = this;
        objfrmldr.txt_LDR.Text = LDR.Replace("LDR  ", "");
        objfrmldr.txt_008.Text = con_008;
        objfrmldr.ShowDialog();
    }

    private void P3_lst_args_SelectedIndexChanged(object sender, EventArgs e)
    {

    }

    /// <summary>
    /// Copies the selected indices and removes entries from the highest index down, so lower
    /// indices stay valid. arr_args is cut at the same index to stay aligned with the list.
    /// </summary>
    private void deleteItemsToolStripMenuItem_Click(object sender, EventArgs e)
    {
        //Test items selected...
        ArrayList indexes = new ArrayList(P3_lst_args.SelectedIndices);
        for (int index = indexes.Count - 1; index >= 0; index--)
        {
            P3_lst_args.Items.RemoveAt((int)indexes[index]);
            arr_args.RemoveAt((int)indexes[index]);

        }
    }
    /// <summary>
    /// Counts join operations. Each join marks its arguments with that many stars, which gives
    /// every group a distinct location indicator in ProcessFile.
    /// </summary>
    int join_level = 0;
    private void joinItemsToolStripMenuItem_Click(object sender, EventArgs e)
    {
        join_level += 1;
        //Test items selected...
        ArrayList indexes = new ArrayList(P3_lst_args.SelectedIndices);
        T_Fields udt;
        // '*'.PadRight(n, '*') yields n stars, so a second join turns '245$b' into '**245$b'. The
        // display line gets the same stars after its first two-space gap. T_Fields is copied out
        // of arr_args, so the changed copy must be stored back.
        for (int index = 0; index < indexes.Count; index++)
        {
            udt = (T_Fields)arr_args[(int)indexes[index]];
            udt.str_MARC_Field = "*".PadRight(join_level, '*') + udt.str_MARC_Field;
            arr_args[(int)indexes[index]] = udt;
            string str_item = (string)P3_lst_args.Items[(int)indexes[index]];
            str_item = str_item.Insert(str_item.IndexOf("  ") + 2, "*".PadRight(join_level, '*'));
            P3_lst_args.Items.RemoveAt((int)indexes[index]);
            P3_lst_args.Items.Insert((int)indexes[index], str_item);

        }
    }
    private void toolStripComboBox1_Click(object sender, EventArgs e)
    {
    }
     /// <summary>
     /// When true, ProcessFile skips its status window and its delete-failure message.
     /// </summary>
     internal bool suppress_messages = false;
    /// <summary>
    /// Loads the selected argument into the editor and remembers its index, so the next
    /// BuildArgument replaces it. A constant without a column sets the column list to -1, which
    /// clears it. The list selection is then cleared.
    /// </summary>
    private void editItemToolStripMenuItem_Click(object sender, EventArgs e)
    {
        //Edit the selected item....
        //Copy values to the edit screen..

        if (P3_lst_args.SelectedIndex > -1)
        {
            internal_pointer = P3_lst_args.SelectedIndex;
            T_Fields udt = (T_Fields)arr_args[P3_lst_args.SelectedIndex];
            P3_lst_fields.SelectedIndex = udt.lng_Tab;
            P3_txt_mapto.Text = udt.str_MARC_Field;
            P3_txt_indicators.Text = udt.str_Indicators;
            P3_txt_punct.Text = udt.str_Punc;
            ck_Repeatable.Checked = Convert.ToBoolean(udt.lng_Repeatable);
            P3_ck_constant.Checked = Convert.ToBoolean(udt.lng_Constant);
            P3_lst_args.SelectedIndex = -1;
        }

    }

    private void P_Two_Paint(object sender, PaintEventArgs e)
    {

    }

    private void frmMain_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
    {

    }

    /// <summary>
    /// Ctrl+O and Ctrl+S on the first panel act like the open and save icons.
    /// </summary>
    private void P_Two_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
    {
        if (e.Control == true && e.KeyCode == Keys.O)
        {
            this.cmd_open_Click(sender, new EventArgs());
        }
        else if (e.Control == true && e.KeyCode == Keys.S)
        {
            this.cmd_Save_Click(sender, new EventArgs());
        }
    }

    private void frmMain_KeyDown(object sender, KeyEventArgs e)
    {
        
    }

    private void openToolStripMenuItem_Click(object sender, EventArgs e)
    {
        this.cmd_open_Click(sender, new EventArgs());
    }

    private void saveToolStripMenuItem_Click(object sender, EventArgs e)
    {
        this.cmd_Save_Click(sender, new EventArgs());
    }

    /// <summary>
    /// Column count from the preview, raised by LoadTemplate to the highest column index a template
    /// uses.
    /// </summary>
    int ghiIndex = 0;
    /// <summary>
    /// Row flag used while filling the preview in P2_cmd_Next_Click.
    /// </summary>
    bool gisset = false;
    /// <summary>
    /// Shows p, hides the other panel, and brings p to the front, since both panels share one area.
    /// </summary>
    private void SetPanelVisible(Panel p)
    {
        Panel[] paneldisplay = { P_Two, P_Three };
        foreach (Panel tmp in paneldisplay){
            if(tmp == p)
            {
                tmp.Visible = true;
            }
            else
            {
                tmp.Visible = false;
            }
        }
        p.BringToFront();
    }

    private void P_Three_Paint(object sender, PaintEventArgs e)
    {

    }

    /// <summary>
    /// Set by Auto Generate. It tells ProcessFile that the first non-blank source line is the
    /// mapping header and must be skipped.
    /// </summary>
    bool isAutogenerated = false;
    /// <summary>
    /// Builds one argument per column from the first previewed row, read as map-to codes. A cell
    /// without '$' must be a number no greater than 10, or generation stops with an error;
    /// arguments already built stay. The cell is split into map-to text (stars, tag, '$' and code),
    /// two indicators and trailing punctuation, so '245$a10.' gives 245$a, 10 and '.'.
    /// BuildArgument(true) stores each argument.
    /// </summary>
    private void lnkAuto_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
        if (this.listview_preview.Items.Count > 0)
        {
            int count = 0;
            for (int index = 0; index < P3_lst_fields.Items.Count; index++)
            {
                // The column index equals the subitem index, because subitem 0 is the item text.
                string data = this.listview_preview.Items[0].SubItems[index].Text;
            
                data = data.TrimEnd();
                if (data.IndexOf("$") == -1)
                {
                    if(!(cglobal.mglobal.IsNumeric(data)) || Convert.ToInt32(data) > 10)
                    {
                        cglobal.mglobal.RaiseError("Unable to autogenerate arguments.  The first line format must be as follows:\n" +
                            "field$subfield or field$subfieldindicators; i.e.: 245$a or 245$a10");
                        return;
                    }
                }

                // joinIndex is the number of leading characters up to the last star. For '*245$b'
                // it is 1; that cell is only six characters long, so it becomes the whole map-to
                // text with two backslash indicators.
                int joinIndex = data.LastIndexOf("*") + 1;
                

                if (data.Length > 5 + joinIndex)
                {
      
                    this.P3_txt_mapto.Text = data.Substring(0, 5 + joinIndex);
                    if (data.Length > 7 + joinIndex)
                    {
                        this.P3_txt_indicators.Text = data.Substring(5 + joinIndex, 2);
                        this.P3_txt_punct.Text = data.Substring(7 + joinIndex);
                    }
                    else if (data.Length == 7 + joinIndex)
                    {
                        this.P3_txt_indicators.Text = data.Substring(5 + joinIndex, 2);
                    }
                    else
                    {
                        this.P3_txt_indicators.Text = @"\\";
                    }
                }
                else
                {
                    this.P3_txt_mapto.Text = data;
                    this.P3_txt_indicators.Text = @"\\";
                }
                this.P3_lst_fields.SelectedIndex = count;
                count++;
                this.BuildArgument(true);
            }
            isAutogenerated = true;
        }
    }

    /// <summary>
    /// Moves the selected argument up one place in both the display list and arr_args, keeping them
    /// aligned, and keeps it selected.
    /// </summary>
    private void pictUp_Click(object sender, EventArgs e)
    {
        if (P3_lst_args.SelectedIndex > -1)
        {
            string uptmp = "";
            int index = P3_lst_args.SelectedIndex;
            if (index > -1 )
            {
                if (index > 0)
                {
                    uptmp = P3_lst_args.Items[index].ToString();
                    P3_lst_args.Items.RemoveAt(index);
                    P3_lst_args.Items.Insert(index - 1,uptmp);
                    object upArg = arr_args[index];
                    arr_args.RemoveAt(index);
                    arr_args.Insert(index - 1, upArg);
                    P3_lst_args.SelectedIndex = index - 1;
                }
                else
                {
                    cglobal.mglobal.RaiseMessage("Item cannot be raised higher.");
                }
            }
        }
        else
        {
            cglobal.mglobal.RaiseMessage("You must select an argument to move.");
        }
    }

    /// <summary>
    /// Same as pictUp_Click, moving downward; the last entry cannot move.
    /// </summary>
    private void pictDown_Click(object sender, EventArgs e)
    {
        if (P3_lst_args.SelectedIndex > -1)
        {
            string dwntmp = "";
            int index = P3_lst_args.SelectedIndex;
            if (index > -1)
            {
                if (index != P3_lst_args.Items.Count - 1)
                {
                    dwntmp = P3_lst_args.Items[index].ToString();
                    P3_lst_args.Items.RemoveAt(index);
                    P3_lst_args.Items.Insert(index + 1, dwntmp);
                    object dwnArg = arr_args[index];
                    arr_args.RemoveAt(index);
                    arr_args.Insert(index + 1, dwnArg);
                    P3_lst_args.SelectedIndex = index + 1;
                }
                else
                {
                    cglobal.mglobal.RaiseMessage("Item cannot be moved lower");
                }
            }
        }
        else
        {
            cglobal.mglobal.RaiseMessage("You must select an argument to move.");
        }
    }


    #region Structures

    /// <summary>
    /// One mapping argument. lng_Tab is the column index, or -1 for a constant without a column.
    /// str_MARC_Field is the map-to text as typed, possibly with join stars, such as '*245$a'.
    /// str_Indicators is two characters, or empty for control fields and LDR; lng_Constant and
    /// lng_Repeatable are 0 or 1. Because this is a struct, a copy taken out of arr_args must be
    /// stored back after changes.
    /// </summary>
    public struct T_Fields
    {
        public int lng_Tab;
        public string str_MARC_Field;
        public string str_Indicators;
        public string str_Punc;
        public int lng_Constant;
        public int lng_Repeatable;
        public int lng_group;
        public T_Fields (int plng_Tab, string pstr_MARC_Field, string pstr_Indicators, string pstr_Punct, int plng_Constant, int plng_Repeatable, int plng_group)
        {
            lng_Tab = plng_Tab;
            str_MARC_Field = pstr_MARC_Field;
            str_Indicators = pstr_Indicators;
            str_Punc = pstr_Punct;
            lng_Constant = plng_Constant;
            lng_Repeatable = plng_Repeatable;
            lng_group = plng_group;

        }
    }
    #endregion



}

}
