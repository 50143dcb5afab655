/*
 * Builds the paths the translator uses, under the user's application-data folder and the program's
 * own folder, each ending in a separator so file names can be appended directly. It also shows
 * open and save dialogs and message boxes under one caption, and widens labels to fit their text.
 * UserDataPath creates its folder when it is missing, so XMLPath, which builds on it, has that
 * side effect too.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace me_tabbed64
{
// Paths, file dialogs and message boxes used throughout the translator.
public class mglobal
{
    public const string MESSAGE_CAPTION = "MarcEdit Delimited Text Translator";

    public static Encoding gEncoding = Encoding.GetEncoding(1252);
    public static char gslash = Path.DirectorySeparatorChar;

    // The user's data folder, created when missing.
    public string UserDataPath()
    {
        string str_path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + gslash + "me_tabbed" + gslash;
        if (!Directory.Exists(str_path))
        {
            Directory.CreateDirectory(str_path);
        }
        return str_path;
    }

    // The program's own folder.
    public string AppPath()
    {
        // TrimEnd and then adding one separator gives exactly one trailing separator either way:
        // "C:\app" and "C:\app\" both become "C:\app\".
        return AppDomain.CurrentDomain.BaseDirectory.TrimEnd(gslash) + gslash;
    }

    // The settings file.
    public string XMLPath()
    {
        return UserDataPath() + "settings.xml";
    }

    // A language pack, by file name.
    public string LangPath(string str_file)
    {
        return AppPath() + "language" + gslash + str_file;
    }

    // Widens each label on the form to the width its text needs.
    public void SizeLabels(Control objParent)
    {
        foreach (Control objControl in objParent.Controls)
        {
            Label objLabel = objControl as Label;
            if (objLabel != null && objLabel.PreferredWidth > objLabel.Width)
            {
                objLabel.Width = objLabel.PreferredWidth;
            }
            // Recurses into every child, so labels inside panels and group boxes are reached as
            // well; a label is only ever widened, never narrowed.
            SizeLabels(objControl);
        }
    }

    // The chosen file, or "" when the dialog is cancelled.
    public string OpenFile(string str_path, string str_filter, string str_ext, string str_title)
    {
        OpenFileDialog objDialog = new OpenFileDialog();
        return ShowFileDialog(objDialog, str_path, str_filter, str_ext, str_title);
    }

    public string SaveFile(string str_path, string str_filter, string str_ext, string str_title)
    {
        SaveFileDialog objDialog = new SaveFileDialog();
        return ShowFileDialog(objDialog, str_path, str_filter, str_ext, str_title);
    }

    /// <summary>
    /// Shared by OpenFile and SaveFile; it disposes the dialog it is given, so each call needs a
    /// new one.
    /// </summary>
    private string ShowFileDialog(FileDialog objDialog, string str_path, string str_filter, string str_ext, string str_title)
    {
        objDialog.InitialDirectory = str_path;
        objDialog.Filter = str_filter;
        objDialog.DefaultExt = str_ext;
        objDialog.Title = str_title;
        string str_file = "";
        if (objDialog.ShowDialog() == DialogResult.OK)
        {
            str_file = objDialog.FileName;
        }
        objDialog.Dispose();
        return str_file;
    }

    public void RaiseMessage(string str_message)
    {
        MessageBox.Show(str_message, MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Information);
    }

    public void RaiseError(string str_message)
    {
        RaiseError(str_message, MessageBoxButtons.OK);
    }

    // The button pressed, as the DialogResult's number.
    public int RaiseError(string str_message, MessageBoxButtons objButtons)
    {
        // Convert.ToInt32 gives the enum's number, for example 6 for Yes and 7 for No.
        return Convert.ToInt32(MessageBox.Show(str_message, MESSAGE_CAPTION, objButtons, MessageBoxIcon.Error));
    }

    public bool IsNumeric(string str_value)
    {
        int lng_value;
        // Only whole numbers in the Int32 range pass: "12" and "-3" give true, while "1.5", "" and
        // "3000000000" give false.
        return int.TryParse(str_value, out lng_value);
    }
}

}
