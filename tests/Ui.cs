using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace me_tabbed64.Tests
{
// Drives the translator's window as a user does.
internal static class Ui
{
    private const BindingFlags ANY = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

    static Ui()
    {
        // keep the settings and the user data folder of the tests apart from the user's
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", NewFolder());
    }

    public static string NewFolder()
    {
        // A GUID gives each call a fresh folder. The folders are never deleted.
        string str_folder = Path.Combine(Path.GetTempPath(), "me_tabbed_tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(str_folder);
        return str_folder;
    }

    // A Windows text file (CRLF line ends), as the translator expects.
    public static string TextFile(params string[] arr_lines)
    {
        string str_file = Path.Combine(NewFolder(), "source.txt");
        // The last line also ends with CRLF.
        File.WriteAllText(str_file, string.Join("\r\n", arr_lines) + "\r\n");
        return str_file;
    }

    public static T Get<T>(frmMain objForm, string str_name)
    {
        // Controls are reached by their private field names, so renaming one in the designer
        // breaks these tests only when they run.
        return (T)typeof(frmMain).GetField(str_name, ANY).GetValue(objForm);
    }

    // Runs the handler that a click on the control runs.
    public static void Click(frmMain objForm, string str_handler)
    {
        try
        {
            // Handlers take sender and EventArgs. Null serves as the args, and the handlers shown
            // here never read them.
            typeof(frmMain).GetMethod(str_handler, ANY).Invoke(objForm, new object[] { objForm, null });
        }
        catch (TargetInvocationException objError)
        {
            // The handler's own exception is rethrown, so a test sees it rather than the
            // reflection wrapper.
            throw objError.InnerException;
        }
    }

    public static frmMain Open()
    {
        frmMain objForm = new frmMain();
        objForm.Show();
        // Lets the window finish showing before a test drives it.
        Application.DoEvents();
        return objForm;
    }

    // Next on the source and output files.
    public static frmMain Next(frmMain objForm, string str_source, string str_output)
    {
        objForm.P2_txt_import.Text = str_source;
        objForm.P2_txt_Output.Text = str_output;
        Click(objForm, "P2_cmd_Next_Click");
        return objForm;
    }

    // A new window on its second panel.
    public static frmMain Preview(string str_source)
    {
        return Next(Open(), str_source, Path.Combine(NewFolder(), "output.mrk"));
    }

    public static void AddArgument(frmMain objForm, int lng_field, string str_mapto, string str_indicators, string str_punct)
    {
        // -1 leaves no field selected, as a constant needs.
        Get<ComboBox>(objForm, "P3_lst_fields").SelectedIndex = lng_field;
        Get<TextBox>(objForm, "P3_txt_mapto").Text = str_mapto;
        Get<TextBox>(objForm, "P3_txt_indicators").Text = str_indicators;
        Get<TextBox>(objForm, "P3_txt_punct").Text = str_punct;
        Get<Button>(objForm, "P3_cmd_Apply").PerformClick();
    }

    // Finish, with its closing message answered; the .mrk that it wrote.
    public static string Finish(frmMain objForm)
    {
        using (Modal objModal = new Modal())
        {
            objForm.P3_cmd_finish.PerformClick();
            // The last message is checked, because a template save can bring up a dialog first.
            Assert.Contains("Process has been finished", objModal.Messages[objModal.Messages.Count - 1]);
        }
        Assert.True(objForm.IsDisposed);
        // gDest is still readable after Finish has disposed the window.
        return File.ReadAllText(objForm.gDest);
    }
}

}
