/*
 * Runs the program's update check end to end against a local server. StartServer builds a site
 * with a Python script, starts the server, then moves the current directory to a new folder that
 * acts as the program's folder, so relative paths such as zh-CN/ResourceXmlVersion.xml land there.
 * RunMain runs each FormMain on its own STA thread with a DoEvents loop; the tests reach its
 * controls through Invoke and wait with polling helpers that time out rather than block.
 * StopMains, called mid-test and from Dispose, ends the windows and joins their threads. One test
 * calls the resuming download directly against an HttpListener, and the last runs the program as
 * its own mono process on an Xvfb display.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using RenvaTix;
using Xunit;

namespace ElroNex.Tests
{
    // The update check against stubs/server (needs stubs/setup-server.sh run as root: port 443,
    // hosts file, trusted certificate). The user answers through the dialogs' own controls.
    public class UpdateTests : IDisposable
    {
        /// <summary>
        /// Put back in Dispose, since StartServer and the tests change the current directory.
        /// </summary>
        private readonly string m_strOldDir = Environment.CurrentDirectory;
        /// <summary>
        /// Each window is kept with its UI thread, so StopMains can Invoke on the window and then
        /// join the thread.
        /// </summary>
        private readonly List<Tuple<FormMain, Thread>> m_lsMain = new List<Tuple<FormMain, Thread>>();
        /// <summary>
        /// Five folders up from the test binaries; the trailing slash lets script names be appended
        /// directly.
        /// </summary>
        static readonly string s_strServerDir = Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory + "/../../../../../stubs/server/");

        static Process Start(string strFile, string strArgs, string strDisplay = null)
        {
            // Output is redirected only when strDisplay is null, which lets the Xvfb start read
            // the display number Xvfb prints; a process given a display keeps the test's own
            // output.
            ProcessStartInfo obInfo = new ProcessStartInfo(strFile, strArgs) { UseShellExecute = false, RedirectStandardOutput = strDisplay == null };
            if (strDisplay != null)
            {
                obInfo.EnvironmentVariables["DISPLAY"] = strDisplay;
            }
            return Process.Start(obInfo);
        }

        static bool Until(Func<bool> fnDone, int iMs = 20000)
        {
            // Checks every 100 ms for up to iMs; the default 20000 allows at most 200 checks.
            for (int i = 0; i < iMs && !fnDone(); i += 100)
            {
                Thread.Sleep(100);
            }
            // One last check after the loop, so a condition that became true during the final
            // sleep still counts and the caller gets the real state.
            return fnDone();
        }

        // A new folder holding zh-CN (the satellite folder the check saves into).
        static string NewDir()
        {
            string strDir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            // Creating the zh-CN subfolder also creates its parent.
            Directory.CreateDirectory(strDir + "/zh-CN");
            return strDir;
        }

        static Process StartServer(string strVersion, out string strSite)
        {
            strSite = NewDir();
            // The script is given the version the site should announce, and must finish before the
            // server is started on that site.
            Start("python3", s_strServerDir + "make_site.py " + strSite + " " + strVersion).WaitForExit();
            Process obServer = Start("python3", s_strServerDir + "vendor_server.py " + strSite);
            // Waits up to 5 s for a TCP connect to port 443 of the server's host name; a refused
            // connect throws SocketException, which counts as not ready yet.
            Until(() => { try { new TcpClient("www.vendor-cn.example", 443).Close(); return true; } catch (SocketException) { return false; } }, 5000);
            // WaitXmlFiles and the later checks use paths relative to this folder.
            Environment.CurrentDirectory = NewDir();   // the program's folder
            return obServer;
        }

        FormMain RunMain()
        {
            FormMain obMain = null;
            // Pumped until StopMains disposes it: under Mono neither disposing the form nor
            // Application.ExitThread ends Application.Run on a second UI thread.
            Thread obUi = new Thread(() =>
            {
                obMain = new FormMain();
                obMain.Show();
                while (!obMain.IsDisposed)
                {
                    Application.DoEvents();
                    Thread.Sleep(10);
                }
            }) { IsBackground = true };
            obUi.SetApartmentState(ApartmentState.STA);
            obUi.Start();
            // Invoke needs the window handle, so RunMain returns only once it exists; obMain is
            // assigned on the other thread, hence the polled check.
            Until(() => obMain != null && obMain.IsHandleCreated);
            m_lsMain.Add(Tuple.Create(obMain, obUi));
            return obMain;
        }

        // Each main window is ended on its own thread (without Close: its FormClosing ends the
        // process) and its thread waited for: a message loop left running takes the X events of
        // later tests' windows, and its connection page's refresh thread keeps listing ports.
        void StopMains()
        {
            // The list is copied and cleared first, so when a test has already called StopMains,
            // the call from Dispose finds nothing left to stop.
            List<Tuple<FormMain, Thread>> lsMain = m_lsMain.ToList();
            m_lsMain.Clear();
            foreach (Tuple<FormMain, Thread> obMain in lsMain)
            {
                // Invoke blocks until Stop has run on the window's own thread; the join then waits
                // for that thread's loop to end.
                obMain.Item1.Invoke((Action)(() => ConnectionTests.Stop(obMain.Item1)));
                Assert.True(obMain.Item2.Join(20000));
            }
        }

        public void Dispose()
        {
            StopMains();
            Environment.CurrentDirectory = m_strOldDir;
        }

        static bool Responds(FormMain obMain)
        {
            // Invoke returns only when the window's thread handles the call, so a result shows its
            // message loop is still running.
            return (bool)obMain.Invoke((Func<bool>)(() => obMain.Visible));
        }

        static Form WaitForm(string strType, int iMs = 20000, Form obNot = null)
        {
            Form obForm = null;
            Until(() =>
            {
                // OpenForms is copied with ToArray because other UI threads open and close forms
                // meanwhile; a change during the copy throws InvalidOperationException, which is
                // ignored and retried on the next poll.
                try { obForm = Application.OpenForms.Cast<Form>().ToArray().FirstOrDefault(f => f.GetType().Name == strType && f.Visible && f != obNot); }
                catch (InvalidOperationException) { }
                return obForm != null;
            }, iMs);
            return obForm;
        }

        static void Click(Form obForm, string strButton)
        {
            // Buttons are found by caption, since the dialog forms are searched by their texts
            // such as "OK".
            obForm.Invoke((Action)(() => obForm.Controls.OfType<Button>().First(b => b.Text == strButton).PerformClick()));
        }

        static bool WaitXmlFiles(bool bExist)
        {
            // Relative paths, resolved against the folder StartServer made current.
            string[] strFiles = { "zh-CN/ResourceXmlVersion.xml", "zh-CN/WeldefenDownloadResource.xml" };
            // With bExist false this waits until both files are gone.
            return Until(() => strFiles.All(f => File.Exists(f) == bExist));
        }

        [Fact]
        public void NewerVersionIsOfferedAndDownloadedToTheChosenFolder()
        {
            string strSite, strHome = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            string strSaved = Path.Combine(strHome, "ElroNex_V2.0.8.zip");
            // File.Delete does nothing for a missing file, so clearing a file left by an earlier
            // run never throws.
            File.Delete(strSaved);
            Process obServer = StartServer("2.0.8", out strSite);
            try
            {
                RunMain();
                Form obAsk = WaitForm("MessageBoxForm");
                // The server announces 2.0.8 and the program's title ends in 2.0.7, so the first
                // message box offers the update; OK accepts it.
                Click(obAsk, "OK");
                // The folder dialog: Desktop > Personal (the home folder), then OK.
                Form obFolder = WaitForm("DialogForm");
                obFolder.Invoke((Action)(() =>
                {
                    TreeView obTree = obFolder.Controls.OfType<TreeView>().First();
                    obTree.SelectedNode = obTree.Nodes[0].Nodes.Cast<TreeNode>().First(n => n.Text == "Personal");
                }));
                Click(obFolder, "OK");

                // obAsk is skipped, since the first message box may still be listed as open and
                // visible.
                Form obDone = WaitForm("MessageBoxForm", 20000, obAsk);
                // The message text is read by reflection from the form's private msgbox_text
                // field.
                string strText = (string)obDone.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(obDone);
                // The progress window must be found within 1 s of the second message box, and its
                // bar must reach Maximum within 2 s.
                Form obProgress = WaitForm("ProgressBarForm", 1000);
                ProgressBar obBar = obProgress.Controls.OfType<ProgressBar>().First();
                Assert.True(Until(() => obBar.Value == obBar.Maximum, 2000));
                Assert.Contains(strHome, strText);
                Assert.EndsWith("ElroNex_V2.0.8.zip", strText);
                Assert.Equal(File.ReadAllBytes(strSite + "/ElroNex_V2.0.8.zip"), File.ReadAllBytes(strSaved));
                // The process-wide security protocol setting must not include Ssl3 after the
                // download.
                Assert.Equal((SecurityProtocolType)0, ServicePointManager.SecurityProtocol & SecurityProtocolType.Ssl3);
                Click(obDone, "OK");
                // Confirming the final message also has to hide the progress window.
                Assert.True(Until(() => !obProgress.Visible));
            }
            finally
            {
                obServer.Kill();
                File.Delete(strSaved);
            }
        }

        // A server that ignores "Range" sends the whole file again (200): a partial file left by
        // an earlier download is written over, not appended to.
        [Fact]
        public void ResumeFromAServerIgnoringTheRangeWritesTheFileOver()
        {
            // Each value i * 7 is cut to a byte, so the 1000-byte partial file below is a true
            // prefix of the 5000 bytes.
            byte[] data = Enumerable.Range(0, 5000).Select(i => (byte)(i * 7)).ToArray();
            TcpListener obFree = new TcpListener(IPAddress.Loopback, 0);
            obFree.Start();
            // Port 0 lets the system choose a free port; its number is read and the listener
            // stopped so HttpListener can use that port.
            string strUrl = "http://localhost:" + ((IPEndPoint)obFree.LocalEndpoint).Port + "/download/";
            obFree.Stop();
            HttpListener obServer = new HttpListener();
            obServer.Prefixes.Add(strUrl);
            obServer.Start();
            // Serves a single request: the reply always carries all 5000 bytes with the default
            // status 200, whatever Range header the request sends.
            obServer.BeginGetContext(r =>
            {
                HttpListenerResponse obResponse = obServer.EndGetContext(r).Response;
                obResponse.ContentLength64 = data.Length;
                obResponse.OutputStream.Write(data, 0, data.Length);
                obResponse.Close();
            }, null);
            string strDir = NewDir() + "/", strFile;
            // The partial file has the same name as the one downloaded, so the download has
            // something to resume from.
            File.WriteAllBytes(strDir + "tool.zip", data.Take(1000).ToArray());
            CInfoStringName.SetResource("ElroNex.MainResource", typeof(MainResource));
            URLDownload obDownload = new URLDownload();
            obDownload.SetShowProgressPersentEvent((m, c) => { });
            obDownload.SetShowProgressInformationEvent(s => { });
            try
            {
                // The expected size is the full 5000; strFile gives the path written, which must
                // hold exactly these 5000 bytes rather than 1000 followed by 5000.
                Assert.True(obDownload.Download_ResumeBreakPoint_sub(strUrl + "tool.zip", strDir, data.Length, out strFile));
                Assert.Equal(data, File.ReadAllBytes(strFile));
            }
            finally
            {
                obServer.Close();
            }
        }

        [Fact]
        public void SameVersionOrNoServerAsksNothing()
        {
            string strSite;
            // The server announces the program's own version 2.0.7: the XML files still arrive,
            // but no message box may appear within 3 s.
            Process obServer = StartServer("2.0.7", out strSite);
            FormMain obMain;
            try
            {
                obMain = RunMain();
                Assert.True(WaitXmlFiles(true));
                Assert.Null(WaitForm("MessageBoxForm", 3000));
                Assert.True(Responds(obMain));
            }
            finally
            {
                obServer.Kill();
            }
            // Ends the first window before the second starts; Dispose calls StopMains again and
            // finds an empty list.
            StopMains();

            // A new empty folder with the server already stopped: nothing is asked, no XML file is
            // saved, and the window still answers.
            Environment.CurrentDirectory = NewDir();
            obMain = RunMain();
            Assert.Null(WaitForm("MessageBoxForm", 5000));
            Assert.False(File.Exists("zh-CN/ResourceXmlVersion.xml"));
            Assert.True(Responds(obMain));
        }

        [DllImport("libX11.so.6")] static extern IntPtr XOpenDisplay(string strName);
        [DllImport("libX11.so.6")] static extern IntPtr XDefaultRootWindow(IntPtr hDisplay);
        [DllImport("libX11.so.6")] static extern int XQueryTree(IntPtr hDisplay, IntPtr hWnd, out IntPtr hRoot, out IntPtr hParent, out IntPtr pChildren, out int nChildren);
        [DllImport("libX11.so.6")] static extern int XFetchName(IntPtr hDisplay, IntPtr hWnd, out IntPtr pName);
        [DllImport("libX11.so.6")] static extern IntPtr XInternAtom(IntPtr hDisplay, string strName, bool bOnlyIfExists);
        [DllImport("libX11.so.6")] static extern int XSendEvent(IntPtr hDisplay, IntPtr hWnd, bool bPropagate, IntPtr iMask, long[] lEvent);
        [DllImport("libX11.so.6")] static extern int XFlush(IntPtr hDisplay);

        // What a window manager sends when the user closes a window: WM_DELETE_WINDOW, as an
        // XClientMessageEvent (type, serial, send_event, display, window, WM_PROTOCOLS, format, data).
        static bool CloseWindow(string strDisplay, string strTitle)
        {
            IntPtr hDisplay = XOpenDisplay(strDisplay), hRoot, hParent, pList, pName;
            int nCount;
            // Only the direct children of the root window are searched, and a window matches when
            // its name contains strTitle.
            XQueryTree(hDisplay, XDefaultRootWindow(hDisplay), out hRoot, out hParent, out pList, out nCount);
            for (int i = 0; i < nCount; i++)
            {
                IntPtr hWnd = Marshal.ReadIntPtr(pList, i * IntPtr.Size);
                // XFetchName returns nonzero only when the window has a name to read.
                if (XFetchName(hDisplay, hWnd, out pName) != 0 && Marshal.PtrToStringAnsi(pName).Contains(strTitle))
                {
                    // Eight fields and 16 zeros make 24 longs, the size of an XEvent on this
                    // layout: 33 is ClientMessage, 1 marks it as sent, and format 32 makes the
                    // data longs, the first being the WM_DELETE_WINDOW atom.
                    long[] lEvent = new long[] { 33, 0, 1, (long)hDisplay, (long)hWnd, (long)XInternAtom(hDisplay, "WM_PROTOCOLS", false), 32,
                                                 (long)XInternAtom(hDisplay, "WM_DELETE_WINDOW", false) }.Concat(new long[16]).ToArray();
                    // With an empty event mask X delivers the event to the client that created the
                    // window, here the program.
                    XSendEvent(hDisplay, hWnd, false, IntPtr.Zero, lEvent);
                    return XFlush(hDisplay) != 0;
                }
            }
            return false;
        }

        [Fact]
        public void ClosingTheProgramDeletesTheDownloadedFiles()
        {
            // FormClosing ends the process, so the program runs as its own process, on its own display.
            string strSite;
            Process obServer = StartServer("2.0.7", out strSite);
            // -displayfd 1 makes Xvfb choose a free display number and write it to standard
            // output, which is redirected because no display is passed.
            Process obXvfb = Start("Xvfb", "-displayfd 1 -screen 0 1024x768x24");
            try
            {
                // ReadLine blocks until Xvfb has printed the number.
                string strDisplay = ":" + obXvfb.StandardOutput.ReadLine();
                Process obApp = Start("mono", AppDomain.CurrentDomain.BaseDirectory + "/ElroNex.exe", strDisplay);
                Assert.True(WaitXmlFiles(true));
                // The main window's title ends with the version, as StartTests also checks.
                Assert.True(CloseWindow(strDisplay, "2.0.7)"));
                Assert.True(obApp.WaitForExit(10000));
                // After the process has exited, both downloaded XML files must be gone.
                Assert.True(WaitXmlFiles(false));
            }
            finally
            {
                obServer.Kill();
                obXvfb.Kill();
            }
        }
    }
}
