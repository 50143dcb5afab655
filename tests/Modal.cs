using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace me_tabbed64.Tests
{
// Answers the modal windows that frmMain opens, as a user would: a Windows Forms timer
// ticks inside the modal loop and hands each new modal window to the next answer.
// What each window said is kept in Messages (the text of a message box, else its title).
internal class Modal : IDisposable
{
    public readonly List<string> Messages = new List<string>();

    private readonly Timer objTimer = new Timer();
    private readonly Queue<Action<Form>> arr_answers;
    private readonly List<Form> arr_seen = new List<Form>();

    public Modal(params Action<Form>[] answers)
    {
        arr_answers = new Queue<Action<Form>>(answers);
        // Tick only acts inside a running message loop, such as the loop of a modal window.
        objTimer.Interval = 50;
        objTimer.Tick += Tick;
        objTimer.Start();
    }

    // Presses the button that shows this text.
    public static Action<Form> Press(string str_button)
    {
        return objForm => FindButton(objForm, str_button).PerformClick();
    }

    // Types the path into a file dialog's name box and presses Open or Save.
    public static Action<Form> Choose(string str_path)
    {
        return objForm =>
        {
            ((ComboBox)objForm.ActiveControl).Text = str_path;
            (FindButton(objForm, "Open") ?? FindButton(objForm, "Save")).PerformClick();
        };
    }

    private static Button FindButton(Form objForm, string str_text)
    {
        // The "&" of a mnemonic is dropped so that "&Open" matches "Open". Hidden buttons are
        // skipped.
        return objForm.Controls.OfType<Button>().FirstOrDefault(b => b.Visible && b.Text.Replace("&", "") == str_text);
    }

    private void Tick(object sender, EventArgs e)
    {
        // The array is a copy, because answering a window can close it and change OpenForms.
        foreach (Form objForm in Application.OpenForms.Cast<Form>().ToArray())
        {
            // A window stays open for a moment after it is answered, so it is answered only once.
            if (!objForm.Modal || !objForm.Visible || arr_seen.Contains(objForm))
            {
                continue;
            }
            arr_seen.Add(objForm);
            // Mono's message box keeps its text in this field
            FieldInfo objText = objForm.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
            Messages.Add(objText != null ? (string)objText.GetValue(objForm) : objForm.Text);
            // When no answers are left, the window gets OK, which is enough for message boxes.
            Action<Form> objAnswer = arr_answers.Count > 0 ? arr_answers.Dequeue() : Press("OK");
            objAnswer(objForm);
        }
    }

    public void Dispose()
    {
        objTimer.Stop();
        objTimer.Dispose();
    }
}

}
