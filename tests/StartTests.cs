/*
 * Runs the program through its own Main. A timer acts on the window once cglobal.gfrmMain holds a
 * visible frmMain. The tests check the start-up panel, the message shown for an unexpected error,
 * and the two Cancel buttons.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace me_tabbed64.Tests
{
public class StartTests
{
    // Starts the program as a user does; once its window shows, runs the step inside its
    // message loop, and closes the window when done says so.
    private static void RunMain(Action<frmMain> objStep, Func<bool> objDone)
    {
        // The step runs once, on the first tick that finds the window visible; later ticks only
        // poll objDone.
        bool b_started = false;
        Timer objTimer = new Timer();
        objTimer.Interval = 50;
        objTimer.Tick += delegate
        {
            frmMain objForm = cglobal.gfrmMain;
            if (objForm == null || !objForm.Visible)
            {
                return;
            }
            if (!b_started)
            {
                b_started = true;
                objStep(objForm);
            }
            else if (objDone())
            {
                objTimer.Stop();
                objForm.Close();
            }
        };
        // Clearing the global first stops the timer from acting on a window left by an earlier
        // test.
        cglobal.gfrmMain = null;
        objTimer.Start();
        // Main is not public, so it is called by reflection. The timer is started first because
        // its ticks are what run the step and close the window.
        typeof(frmMain).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
        objTimer.Dispose();
    }

    [Fact]
    public void Main_OpensTheSourcePanelWithTab()
    {
        string str_delimiter = null;
        bool b_source = false;

        RunMain(objForm => { str_delimiter = (string)objForm.P2_Delimiter.SelectedItem; b_source = objForm.P2_txt_import.Visible; }, () => true);

        Assert.Equal("Tab", str_delimiter);
        Assert.True(b_source);
    }

    [Fact]
    public void UnexpectedError_ShowsItsMessage()
    {
        using (Modal objModal = new Modal())
        {
            RunMain(objForm =>
            {
                // This source file does not exist, so Next fails with a FileNotFoundException,
                // which the asserts below expect inside the DisplayMessage text.
                objForm.P2_txt_import.Text = Path.Combine(Ui.NewFolder(), "missing.txt");
                objForm.P2_txt_Output.Text = "out.mrk";
                // clicked from a message that the loop dispatches, as a user's click is
                Button objNext = Ui.Get<Button>(objForm, "P2_cmd_Next");
                bool b_clicked = false;
                // b_clicked stops later repaints from clicking again; Invalidate followed by
                // Update forces the first paint.
                objNext.Paint += delegate { if (!b_clicked) { b_clicked = true; objNext.PerformClick(); } };
                objNext.Invalidate();
                objNext.Update();
            }, () => objModal.Messages.Count > 0);

            Assert.StartsWith("An unexpected error has occurred.", objModal.Messages[0]);
            Assert.Contains("FileNotFoundException", objModal.Messages[0]);
        }
    }

    [Fact]
    public void Cancel_ClosesTheWindowOnEitherPanel()
    {
        frmMain objForm = Ui.Open();
        Ui.Get<Button>(objForm, "P2_cmd_Cancel").PerformClick();
        Assert.True(objForm.IsDisposed);

        objForm = Ui.Preview(Ui.TextFile("Title\tAuthor"));
        Ui.Get<Button>(objForm, "P3_cmd_Cancel").PerformClick();
        Assert.True(objForm.IsDisposed);
    }
}

}
