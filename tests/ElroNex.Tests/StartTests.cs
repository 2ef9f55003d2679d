using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using ElroNex;
using Xunit;

namespace ElroNex.Tests
{
    /// <summary>
    /// The start: FormMain in an empty folder. Needs MONO_IOMAP=all (FormMain builds its paths
    /// with backslashes) and the user32 stand-in from stubs/ on LD_LIBRARY_PATH.
    /// </summary>
    public class StartTests
    {
        [Fact]
        public void StartInEmptyFolderWritesConfigAndShowsConnectionPage()
        {
            string strDir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(strDir);
            string strOldDir = Environment.CurrentDirectory;
            Environment.CurrentDirectory = strDir;
            try
            {
                FormMain obForm = new FormMain();
                // Creates the window handle, which runs the system menu code.
                obForm.Show();
                Application.DoEvents();

                Assert.True(File.Exists(Path.Combine(strDir, "config.xml")));
                Panel panel = (Panel)obForm.Controls["panel1"];
                FormConnection obPage = panel.Controls.OfType<FormConnection>().Single();
                Assert.True(obPage.Visible);
                Assert.True(obPage.Width <= panel.Width && obPage.Height <= panel.Height);
                Assert.EndsWith("2.0.7)", obForm.Text);
                obForm.Hide();
            }
            finally
            {
                Environment.CurrentDirectory = strOldDir;
            }
        }

        [Fact]
        public void ProgressDialogClosesFromDownloadThreadEvenBeforeItOpens()
        {
            ProgressBar bar = null;
            Thread uiThread = new Thread(() =>
            {
                ProgressBarForm frm = new ProgressBarForm();
                // Closed before ShowDialog ran: the dialog closes as it opens.
                frm.SetAllProgress();
                frm.CloseBar();
                frm.ShowDialog();

                // Shown again, updated and closed from another thread.
                frm.SetProgress(100, 0);
                new Thread(() =>
                {
                    Thread.Sleep(500);
                    frm.SetProgress(100, 50);
                    frm.CloseBar();
                }).Start();
                frm.ShowDialog();
                bar = frm.Controls.OfType<ProgressBar>().Single();
            });
            uiThread.SetApartmentState(ApartmentState.STA);
            uiThread.IsBackground = true;
            uiThread.Start();

            Assert.True(uiThread.Join(20000), "the progress dialog did not close");
            Assert.Equal(50, bar.Value);
            Assert.Equal(ProgressBarStyle.Blocks, bar.Style);
        }
    }
}
