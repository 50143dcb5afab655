/*
 * Checks the .mrk text that Finish writes: one record per source line, each made of a leader, an
 * 008 and one field per argument. Indicators, punctuation, nonfiling counts, constants, joined
 * arguments, Unicode and sort order are all applied. Each test builds its arguments through Ui and
 * reads the file back through Ui.Finish.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace me_tabbed64.Tests
{
public class TranslateTests
{
    private static string Books()
    {
        return Ui.TextFile("The wind in the willows\tGrahame, Kenneth\t1908", "A tale of two cities\tDickens, Charles\t1859");
    }

    [Fact]
    public void Finish_WritesOneRecordPerLine()
    {
        // Finish rewrites the source; translating it again gives the same records
        string str_source = Books();
        for (int i = 0; i < 2; i++)
        {
            frmMain objForm = Ui.Preview(str_source);
            Ui.AddArgument(objForm, 0, "245$a", "10", ".");
            Ui.AddArgument(objForm, 1, "100$a", "1", "");
            Ui.AddArgument(objForm, 2, "260$c", "", "");

            string str_mrk = Ui.Finish(objForm);

            // The head is the same for both records; only the date part of the 008 changes from
            // day to day.
            string str_head = "=LDR  00000nam  2200000Ia 45e0\n=008  " + DateTime.Now.ToString("yyMMdd") + "s9999\\\\\\\\xx\\\\\\\\\\\\\\\\\\\\\\\\000\\0\\und\\d\n";
            // With 245 indicators 10, the second indicator becomes the count of leading article
            // characters: 4 for "The " and 2 for "A ". The 100 indicator 1 is padded with a
            // backslash, and the fields come out sorted by tag.
            Assert.Equal(
                str_head + "=100  1\\$aGrahame, Kenneth\n=245  14$aThe wind in the willows.\n=260  \\\\$c1908\n\n" +
                str_head + "=100  1\\$aDickens, Charles\n=245  12$aA tale of two cities.\n=260  \\\\$c1859\n\n",
                str_mrk.Replace("\r\n", "\n"));
        }
    }

    [Fact]
    public void ConstantWithoutField_IsWrittenInEveryRecordAndCanBeEdited()
    {
        frmMain objForm = Ui.Preview(Books());
        Ui.AddArgument(objForm, 0, "245$a", "00", "");
        Ui.Get<CheckBox>(objForm, "P3_ck_constant").Checked = true;
        // With the constant box ticked, column -1 is accepted and the map-to text is the whole
        // field; the list ends the line with 1.
        Ui.AddArgument(objForm, -1, "040$aXYZ", "", "");
        ListBox objArgs = Ui.Get<ListBox>(objForm, "P3_lst_args");
        Assert.Equal("-1  040$aXYZ  1", objArgs.Items[1]);

        objArgs.SelectedIndex = 1;
        Ui.Click(objForm, "editItemToolStripMenuItem_Click");
        Assert.Equal(-1, Ui.Get<ComboBox>(objForm, "P3_lst_fields").SelectedIndex);
        Assert.Equal("040$aXYZ", Ui.Get<TextBox>(objForm, "P3_txt_mapto").Text);
        Ui.Get<Button>(objForm, "P3_cmd_Apply").PerformClick();
        // joined, it keeps its tag
        Ui.Get<CheckBox>(objForm, "P3_ck_constant").Checked = true;
        Ui.AddArgument(objForm, -1, "500$aNote", "", "");
        objArgs.SetSelected(2, true);
        Ui.Click(objForm, "joinItemsToolStripMenuItem_Click");

        string str_mrk = Ui.Finish(objForm);

        // Each constant appears once in each of the two records.
        Assert.Equal(2, str_mrk.Split(new string[] { "=040  \\\\$aXYZ\n" }, StringSplitOptions.None).Length - 1);
        Assert.Equal(2, str_mrk.Split(new string[] { "=500  \\\\$aNote\n" }, StringSplitOptions.None).Length - 1);
    }

    [Fact]
    public void NonfilingIndicator_IsCountedOnlyWhenTicked()
    {
        foreach (bool b_ticked in new bool[] { true, false })
        {
            frmMain objForm = Ui.Preview(Books());
            Ui.Get<CheckBox>(objForm, "ck_filing_characters").Checked = b_ticked;
            Ui.AddArgument(objForm, 0, "245$a", "10", "");

            string str_mrk = Ui.Finish(objForm);

            // When the box is unticked, the typed indicators 10 are written unchanged.
            Assert.Contains(b_ticked ? "=245  14$aThe wind in the willows\n" : "=245  10$aThe wind in the willows\n", str_mrk);
            Assert.Contains(b_ticked ? "=245  12$aA tale of two cities\n" : "=245  10$aA tale of two cities\n", str_mrk);
        }
    }

    [Fact]
    public void Utf8AndUnsorted_MarkTheLeaderAndKeepTheArgumentOrder()
    {
        frmMain objForm = Ui.Open();
        Ui.Get<CheckBox>(objForm, "ck_unicode").Checked = true;
        Ui.Next(objForm, Ui.TextFile("Gr\u00fcn\t1908"), System.IO.Path.Combine(Ui.NewFolder(), "out.mrk"));
        Ui.Get<CheckBox>(objForm, "ck_sort").Checked = false;
        Ui.AddArgument(objForm, 1, "260$c", "", "");
        Ui.AddArgument(objForm, 0, "245$a", "00", "");

        string str_mrk = Ui.Finish(objForm);

        // The leader has an a where the default has a space after nam. With sorting off, the
        // fields keep the argument order, 260 before 245, and the 008 comes after them.
        Assert.StartsWith("=LDR  00000nam a2200000Ia 45e0\n=260  \\\\$c1908\n=245  00$aGr\u00fcn\n=008  ", str_mrk);
    }

    [Fact]
    public void JoinedArguments_AreWrittenAsOneField()
    {
        frmMain objForm = Ui.Preview(Books());
        Ui.AddArgument(objForm, 0, "245$a", "10", "");
        Ui.AddArgument(objForm, 1, "245$c", "10", "");
        ListBox objArgs = Ui.Get<ListBox>(objForm, "P3_lst_args");
        objArgs.SetSelected(0, true);
        objArgs.SetSelected(1, true);
        Ui.Click(objForm, "joinItemsToolStripMenuItem_Click");
        // Joined lines are marked with a star before the map-to text.
        Assert.Equal(new object[] { "0  *245$a  0", "1  *245$c  0" }, objArgs.Items.Cast<object>().ToArray());

        string str_mrk = Ui.Finish(objForm);

        // The joined arguments make one 245 field with both subfields in list order, and its
        // indicators are counted from the first argument's value.
        Assert.Contains("=245  14$aThe wind in the willows$cGrahame, Kenneth\n", str_mrk);
    }
}

}
