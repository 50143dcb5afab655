/*
 * Checks frmMain's second panel: picking the source and output through file dialogs, splitting
 * lines by the chosen delimiter and qualifier, and previewing the first rows. It also covers
 * refusing a missing source or an unlikely format, falling back to a default output, editing the
 * leader and 008 through frmldr, and reading an Excel sheet. Modal answers each dialog and message
 * box. Setting reads back what the form stored in the settings section of the XML settings file.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace me_tabbed64.Tests
{
public class SourceTests
{
    private static string Setting(string str_key)
    {
        string str_value = "";
        // GetSettings starts from the default, so this returns an empty string when the file or
        // the key is absent.
        cglobal.cxmlini.GetSettings(cglobal.mglobal.XMLPath(), "settings", str_key, "", ref str_value);
        return str_value;
    }

    private static string[] Row(frmMain objForm, int lng_row)
    {
        return Ui.Get<ListView>(objForm, "listview_preview").Items[lng_row].SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text).ToArray();
    }

    [Fact]
    public void OpenPicture_SetsTheSourceAndRemembersItsFolder()
    {
        string str_folder = Ui.NewFolder() + Path.DirectorySeparatorChar;
        // An empty file is enough for the open dialog to accept the path. The .xlsx ending is what
        // enables the sheet box.
        File.WriteAllText(str_folder + "books.xlsx", "");
        frmMain objForm = Ui.Open();

        using (new Modal(Modal.Choose(str_folder + "books.xlsx")))
        {
            Ui.Click(objForm, "cmd_open_Click");
        }

        Assert.Equal(str_folder + "books.xlsx", objForm.P2_txt_import.Text);
        Assert.True(Ui.Get<TextBox>(objForm, "txt_Sheet").Enabled);
        // The folder is stored with its trailing separator, under the key open.
        Assert.Equal(str_folder, Setting("open"));
        objForm.Close();
    }

    [Fact]
    public void SavePicture_SetsTheOutputAndRemembersItsFolder()
    {
        string str_folder = Ui.NewFolder() + Path.DirectorySeparatorChar;
        frmMain objForm = Ui.Open();

        using (new Modal(Modal.Choose(str_folder + "books.mrk")))
        {
            Ui.Click(objForm, "cmd_Save_Click");
        }

        Assert.Equal(str_folder + "books.mrk", objForm.P2_txt_Output.Text);
        Assert.Equal(str_folder, Setting("save"));
        objForm.Close();
    }

    [Fact]
    public void OtherDelimiterAndQualifier_SplitTheSnapshot()
    {
        foreach (string str_qual in new string[] { "\"", "'" })
        {
            frmMain objForm = Ui.Open();
            objForm.P2_Delimiter.SelectedItem = "Other";
            Assert.True(Ui.Get<TextBox>(objForm, "P2_txt_Char").Enabled);
            // The delimiter is written as a character code in braces; 124 is the vertical bar that
            // separates the values in the file.
            Ui.Get<TextBox>(objForm, "P2_txt_Char").Text = "{124}";
            Ui.Get<TextBox>(objForm, "P2_txt_qual").Text = str_qual;

            Ui.Next(objForm, Ui.TextFile(str_qual + "Grahame|Kenneth" + str_qual + "|" + str_qual + "1908" + str_qual), Path.Combine(Ui.NewFolder(), "out.mrk"));

            // The qualifier stops the bar inside the first value from splitting it, and it is
            // dropped from both values, for double and single quotes alike.
            Assert.Equal(new string[] { "Grahame|Kenneth", "1908" }, Row(objForm, 0));
            objForm.Close();
        }
    }

    [Fact]
    public void Next_ShowsTheFirstFiveLinesAndTheirFields()
    {
        frmMain objForm = Ui.Preview(Ui.TextFile("a1\tb1", "a2\tb2", "a3\tb3", "a4\tb4", "a5\tb5", "a6\tb6"));

        Assert.True(Ui.Get<Panel>(objForm, "P_Three").Visible);
        // Six source lines give only five preview rows, and the fields list has one Field entry
        // per column.
        Assert.Equal(5, Ui.Get<ListView>(objForm, "listview_preview").Items.Count);
        Assert.Equal(new string[] { "a5", "b5" }, Row(objForm, 4));
        Assert.Equal(new object[] { "Field 0", "Field 1" }, Ui.Get<ComboBox>(objForm, "P3_lst_fields").Items.Cast<object>().ToArray());
        objForm.Close();
    }

    [Fact]
    public void Next_StopsOnNoSourceOrWhenTheDelimiterIsMissingAndRefused()
    {
        frmMain objForm = Ui.Open();
        // The first answer closes the missing-source message. The second refuses to go on with a
        // line that holds no tab.
        using (Modal objModal = new Modal(Modal.Press("OK"), Modal.Press("No")))
        {
            Ui.Next(objForm, "", Path.Combine(Ui.NewFolder(), "out.mrk"));
            Ui.Next(objForm, Ui.TextFile("no delimiter here"), Path.Combine(Ui.NewFolder(), "out.mrk"));

            Assert.Equal(new string[] { "Source/Input file cannot be left undefined.", "The file format seems to be incompatible with this utility. Do you wish to continue anyway?" }, objModal.Messages);
        }
        Assert.False(Ui.Get<Panel>(objForm, "P_Three").Visible);
        objForm.Close();
    }

    [Fact]
    public void Next_WithoutOutput_TranslatesIntoTheUserDataFolder()
    {
        frmMain objForm = Ui.Open();
        using (Modal objModal = new Modal())
        {
            // After the missing-output message is answered, the panel still moves on. The argument
            // below can then be added, and Finish writes to tabbed_results.mrk in the user data
            // folder.
            Ui.Next(objForm, Ui.TextFile("Title\t1908"), "");
            Assert.Equal(new string[] { "Destination/Output file cannot be left undefined." }, objModal.Messages);
        }
        Ui.AddArgument(objForm, 0, "245$a", "00", "");

        string str_mrk = Ui.Finish(objForm);

        Assert.Equal(cglobal.mglobal.UserDataPath() + "tabbed_results.mrk", objForm.gDest);
        Assert.Contains("=245  00$aTitle\n", str_mrk);
    }

    [Fact]
    public void EditLdr008_CancelKeepsAndOkGivesEveryRecordTheEdit()
    {
        frmMain objForm = Ui.Open();
        string str_opened = null;
        // The first opening changes the leader and cancels. The second reads the leader the dialog
        // opens with, which must still be the default. It then sets a leader and an 008 whose
        // {260$c} is filled from each record.
        using (new Modal(
            objDialog => { ((me_tabbed.frmldr)objDialog).txt_LDR.Text = "changed"; Modal.Press("Cancel")(objDialog); },
            objDialog =>
            {
                me_tabbed.frmldr objLdr = (me_tabbed.frmldr)objDialog;
                str_opened = objLdr.txt_LDR.Text;
                objLdr.txt_LDR.Text = "00000cam  2200000 a 4500";
                objLdr.txt_008.Text = "s{260$c}    xx            000 0 eng d";
                Modal.Press("OK")(objDialog);
            }))
        {
            Ui.Click(objForm, "lnkLDR_LinkClicked");
            Ui.Click(objForm, "lnkLDR_LinkClicked");
        }
        Assert.Equal("00000nam  2200000Ia 45e0", str_opened);

        Ui.Next(objForm, Ui.TextFile("Title one\t1908", "Title two\t[c1859]"), Path.Combine(Ui.NewFolder(), "out.mrk"));
        Ui.AddArgument(objForm, 0, "245$a", "00", "");
        Ui.AddArgument(objForm, 1, "260$c", "", "");
        string str_mrk = Ui.Finish(objForm);

        // The 008 starts with today's date as yyMMdd. For [c1859] only 1859 fills the placeholder,
        // while the 260 field keeps the text unchanged.
        string str_008 = "=008  " + DateTime.Now.ToString("yyMMdd") + "s{0}    xx            000 0 eng d\n";
        Assert.Equal(
            "=LDR  00000cam  2200000 a 4500\n" + string.Format(str_008, "1908") + "=245  00$aTitle one\n=260  \\\\$c1908\n\n" +
            "=LDR  00000cam  2200000 a 4500\n" + string.Format(str_008, "1859") + "=245  00$aTitle two\n=260  \\\\$c[c1859]\n\n",
            str_mrk);
    }

    [Fact]
    public void Next_ReadsTheExcelSheet()
    {
        // The workbook comes from the data folder beside the test assembly. Its sheet Books gives
        // two rows, and an empty cell comes through as an empty string.
        string str_workbook = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "books.xlsx");
        frmMain objForm = Ui.Open();
        Ui.Get<TextBox>(objForm, "txt_Sheet").Text = "Books";

        Ui.Next(objForm, str_workbook, Path.Combine(Ui.NewFolder(), "out.mrk"));

        Assert.Equal(new string[] { "The wind in the willows", "Grahame, Kenneth", "1908" }, Row(objForm, 0));
        Assert.Equal(new string[] { "A tale of two cities", "", "1859" }, Row(objForm, 1));
        Ui.AddArgument(objForm, 0, "245$a", "00", "");
        string str_mrk = Ui.Finish(objForm);
        // Two =LDR lines mean both rows become records; with HDR=NO, no row is taken as a header.
        Assert.Equal(2, str_mrk.Split(new string[] { "=LDR  " }, StringSplitOptions.None).Length - 1);
    }

    [Fact]
    public void Next_StopsOnASheetThatIsNotInTheWorkbook()
    {
        string str_workbook = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "books.xlsx");
        frmMain objForm = Ui.Open();
        Ui.Get<TextBox>(objForm, "txt_Sheet").Text = "Films";

        using (Modal objModal = new Modal())
        {
            Ui.Next(objForm, str_workbook, Path.Combine(Ui.NewFolder(), "out.mrk"));
            // An unknown sheet ends with this message, and the preview panel stays hidden.
            Assert.Equal("Unable to process the Excel file.  Stopping.", objModal.Messages.Last());
        }
        Assert.False(Ui.Get<Panel>(objForm, "P_Three").Visible);
        objForm.Close();
    }
}

}
