/*
 * Checks the argument list on frmMain's third panel. Each Apply checks the column, map-to,
 * indicator and punctuation boxes, then adds a line of the form "column  map-to  flag" to
 * P3_lst_args, and arr_args keeps the matching T_Fields entries in the same order. Editing,
 * deleting, moving, generating from the first row, and loading or saving a template all change
 * that list. Some tests then finish the translation to check the written .mrk.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace me_tabbed64.Tests
{
public class ArgumentTests
{
    private static object[] Listed(frmMain objForm)
    {
        return Ui.Get<ListBox>(objForm, "P3_lst_args").Items.Cast<object>().ToArray();
    }

    [Fact]
    public void AddArgument_ListsTabFieldAndConstant()
    {
        frmMain objForm = Ui.Preview(Ui.TextFile("Title\tAuthor"));

        // The listed line leaves out the indicators and the punctuation, and Apply empties the
        // map-to box for the next argument.
        Ui.AddArgument(objForm, 0, "245$a", "10", ".");
        Ui.AddArgument(objForm, 1, "100$a", "", "");

        Assert.Equal(new object[] { "0  245$a  0", "1  100$a  0" }, Listed(objForm));
        Assert.Equal("", Ui.Get<TextBox>(objForm, "P3_txt_mapto").Text);
        objForm.Close();
    }

    [Fact]
    public void AddArgument_RefusesWithItsMessages()
    {
        frmMain objForm = Ui.Preview(Ui.TextFile("Title\tAuthor"));
        // Each refusal opens a message box, and Modal answers it with OK. In order, the four cases
        // are: no column, no map-to, a tag with no subfield, and a subfield with no $.
        using (Modal objModal = new Modal())
        {
            Ui.AddArgument(objForm, -1, "245$a", "", "");
            Ui.AddArgument(objForm, 0, "", "", "");
            Ui.AddArgument(objForm, 0, "245", "", "");
            Ui.AddArgument(objForm, 0, "245a", "", "");

            Assert.Equal("Field cannot be left undefined.", objModal.Messages[0]);
            Assert.Equal("Map to field cannot be left undefined.", objModal.Messages[1]);
            Assert.Equal("MARC fields greater than 10 must define a subfield code.", objModal.Messages[2]);
            Assert.StartsWith("Field/Subfield combinations must be defined at: 245$a", objModal.Messages[3]);
        }
        // None of the four refused arguments reaches the list.
        Assert.Empty(Listed(objForm));
        objForm.Close();
    }

    [Fact]
    public void EditDeleteAndMove_ChangeTheListAndTheArguments()
    {
        frmMain objForm = Ui.Preview(Ui.TextFile("Title\tAuthor\t1908"));
        Ui.AddArgument(objForm, 0, "245$a", "10", "");
        Ui.AddArgument(objForm, 1, "100$a", "", "");
        Ui.AddArgument(objForm, 2, "260$c", "", "");
        ListBox objArgs = Ui.Get<ListBox>(objForm, "P3_lst_args");

        // Trace: the list starts as 245$a, 100$a, 260$c. The edit turns the second into 700$a,
        // moving the third up gives 245$a, 260$c, 700$a, deleting the third leaves 245$a, 260$c,
        // and moving the first down gives 260$c, 245$a.
        objArgs.SelectedIndex = 1;
        Ui.Click(objForm, "editItemToolStripMenuItem_Click");
        Assert.Equal(1, Ui.Get<ComboBox>(objForm, "P3_lst_fields").SelectedIndex);
        Ui.Get<TextBox>(objForm, "P3_txt_mapto").Text = "700$a";
        Ui.Get<Button>(objForm, "P3_cmd_Apply").PerformClick();

        objArgs.SelectedIndex = 2;
        Ui.Click(objForm, "pictUp_Click");
        // ClearSelected makes sure the delete acts on the third line alone.
        objArgs.ClearSelected();
        objArgs.SelectedIndex = 2;
        Ui.Click(objForm, "deleteItemsToolStripMenuItem_Click");
        objArgs.SelectedIndex = 0;
        Ui.Click(objForm, "pictDown_Click");

        Assert.Equal(new object[] { "2  260$c  0", "0  245$a  0" }, Listed(objForm));
        Assert.Equal(new string[] { "260$c", "245$a" }, Ui.Get<ArrayList>(objForm, "arr_args").Cast<frmMain.T_Fields>().Select(a => a.str_MARC_Field));
        objForm.Close();
    }

    [Fact]
    public void AutoGenerate_MapsEachColumnFromTheFirstRowAndSkipsIt()
    {
        // The first row holds each column's map-to text, with indicators and punctuation after it:
        // 245$a10. gives indicators 10 and a closing period.
        frmMain objForm = Ui.Preview(Ui.TextFile("245$a10.\t100$a\t260$c", "Title\tAuthor\t1908"));

        Ui.Click(objForm, "lnkAuto_LinkClicked");

        Assert.Equal(new object[] { "0  245$a  0", "1  100$a  0", "2  260$c  0" }, Listed(objForm));
        string str_mrk = Ui.Finish(objForm);
        // A single =LDR means a single record, so the mapping row is not translated. Empty
        // indicators come out as two backslashes.
        Assert.Equal(1, str_mrk.Split(new string[] { "=LDR  " }, StringSplitOptions.None).Length - 1);
        Assert.Contains("=100  \\\\$aAuthor\n=245  10$aTitle.\n=260  \\\\$c1908\n", str_mrk);
    }

    [Fact]
    public void LoadTemplate_ListsItsArguments()
    {
        string str_template = Path.Combine(Ui.NewFolder(), "books.mrd");
        char RS = (char)30;
        // The template has one line split by char 30 and one split by tabs. Both are read, and
        // together they replace the 650$a argument added before loading.
        File.WriteAllText(str_template, "0" + RS + "10" + RS + "245$a" + RS + "." + RS + "0" + RS + "0\r\n\r\n1\t\\\\\t100$a\t\t0\t0\r\n");
        frmMain objForm = Ui.Preview(Ui.TextFile("Title\tAuthor"));
        Ui.AddArgument(objForm, 0, "650$a", "", "");

        using (new Modal(Modal.Choose(str_template)))
        {
            Ui.Get<Button>(objForm, "P3_cmd_load").PerformClick();
        }

        Assert.Equal(new object[] { "0  245$a  0", "1  100$a  0" }, Listed(objForm));
        Assert.Contains("=245  10$aTitle.\n", Ui.Finish(objForm));
    }

    [Fact]
    public void SaveTemplate_WritesTheArgumentsSplitByChar30()
    {
        string str_template = Path.Combine(Ui.NewFolder(), "books.mrd");
        frmMain objForm = Ui.Preview(Ui.TextFile("Title\tAuthor"));
        Ui.AddArgument(objForm, 0, "245$a", "10", ".");
        // The box is ticked after the first Apply, so only the second argument is saved with a
        // last field of 1. Its empty indicators are saved as two backslashes and its empty
        // punctuation as an empty field.
        Ui.Get<CheckBox>(objForm, "ck_Repeatable").Checked = true;
        Ui.AddArgument(objForm, 1, "100$a", "", "");
        Ui.Get<CheckBox>(objForm, "P3_ck_save_args").Checked = true;

        using (Modal objModal = new Modal(Modal.Choose(str_template)))
        {
            objForm.P3_cmd_finish.PerformClick();
        }

        char RS = (char)30;
        Assert.Equal(
            new string[] { "0" + RS + "10" + RS + "245$a" + RS + "." + RS + "0" + RS + "0", "1" + RS + "\\\\" + RS + "100$a" + RS + RS + "0" + RS + "1" },
            File.ReadAllLines(str_template).Where(l => l.Length > 0));
    }
}

}
