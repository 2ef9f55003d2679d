/*
 * Drives the user system data page end to end through FormMain. Each test writes an image onto a
 * chip, opens the page, edits its controls the way a user would, and compares the page's text with
 * an expected string. Open must run first. It sets the port variable and config file, builds
 * FormMain, connects a CCom, finds the page and starts the timer. During any click that opens a
 * modal dialog, AnswerDialogs records the dialog in m_lsShown, feeds it paths from m_qFiles and
 * closes it. Dispose resets the interface type, restores the working directory and UI culture, and
 * deletes the temporary folder.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ElroNex;
using RenvaTix;
using Xunit;

namespace ElroNex.Tests
{
    /// <summary>
    /// The user system data page on a chip of the HTBLLIB stand-in, reached as FormOperation will:
    /// FormMain in an empty folder (USB DFU, so the connection page starts no refresh thread), a
    /// link connected, SetSelectedCom and SetChildForm. A timer on the UI thread answers the
    /// page's modal dialogs as the user would: message boxes are noted and closed, file dialogs
    /// get the next queued path typed in and their Save/Open button clicked.
    /// </summary>
    public class UserSystemDataPageTests : IDisposable
    {
        /// <summary>
        /// Static so it keeps counting across test instances. Each Open bumps it, so HTBLLIB_PORTS
        /// gets a new second port number (100, 101, …) and a different value on every run.
        /// </summary>
        private static int s_nRun = 0;
        private readonly string m_strOldDir = Environment.CurrentDirectory;
        private readonly CultureInfo m_obOldCulture = Thread.CurrentThread.CurrentUICulture;
        /// <summary>
        /// A random folder under the temp path. Open creates it and Dispose deletes it recursively.
        /// </summary>
        private readonly string m_strDir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        /// <summary>
        /// A WinForms timer ticks on the UI thread. It keeps firing while ShowDialog runs its own
        /// message loop inside PerformClick, which is how dialogs get answered.
        /// </summary>
        private readonly System.Windows.Forms.Timer m_obTimer = new System.Windows.Forms.Timer { Interval = 50 };
        /// <summary>
        /// Paths waiting for the next file dialogs, filled by Click and consumed one per dialog by
        /// AnswerDialogs.
        /// </summary>
        private readonly Queue<string> m_qFiles = new Queue<string>();
        /// <summary>
        /// Each answered dialog in the order it appeared: "title: text" for a message box, or the
        /// title alone for a file dialog.
        /// </summary>
        private readonly List<string> m_lsShown = new List<string>();
        private FormMain m_obMain;
        private CCom m_obCCom;
        private FormUserSystemData m_obPage;

        public void Dispose()
        {
            // The timer goes first so no tick runs against forms that are being torn down.
            m_obTimer.Dispose();
            // Null when Open never reached the FormMain constructor.
            if (m_obMain != null)
            {
                m_obMain.SetChildForm(FormMain.ChildFormType.NONE);
                m_obMain.Hide();
                m_obMain.Dispose();
            }
            if (m_obCCom != null)
            {
                m_obCCom.Close();
            }
            // CComManager's interface type is process-wide, so it is put back to 0 for the tests
            // that follow.
            CComManager.SetInterfaceType(0);
            Environment.CurrentDirectory = m_strOldDir;
            Thread.CurrentThread.CurrentUICulture = m_obOldCulture;
            Directory.Delete(m_strDir, true);
        }

        /// <summary>
        /// A fresh chip (the stand-in rebuilds its chips when HTBLLIB_PORTS changes), its user
        /// system data set to abUSD where given, then the page.
        /// </summary>
        private void Open(string strChip, byte[] abUSD = null)
        {
            // For example, the first Open with "AT32F403A" sets "1:AT32F403A,100:-" and the next
            // sets "…,101:-".
            Environment.SetEnvironmentVariable("HTBLLIB_PORTS", "1:" + strChip + "," + (100 + s_nRun++) + ":-");
            Directory.CreateDirectory(m_strDir);
            // As in MainFormTest.Start: the desktop that Mono's file dialogs fall back to.
            Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory));
            // Relative paths now resolve inside the temp folder that Dispose removes.
            Environment.CurrentDirectory = m_strDir;
            ShareParameter.ConfigFilePath = m_strDir + @"\config.xml";
            // The config file and port type are set up before FormMain is constructed.
            OperateXML.CreateXMLFile();
            CConfig.SetPortType("USB DFU", true);
            m_obMain = new FormMain();
            m_obMain.Show();

            m_obCCom = CComManager.getCom(1)[0];
            // Open and Connect return 0 on success; anything else fails the test here.
            Assert.Equal(0, m_obCCom.Open());
            CBootLoader obBootLoader = m_obCCom.m_ObBootLoader;
            Assert.Equal(0, obBootLoader.Connect());
            if (abUSD != null)
            {
                // Writes abUSD at the device's user system data address. Connect then runs again,
                // so the page opens on a connection made after the new bytes are in place.
                Assert.Equal(0, ATBLLIB.TARGET_SetUserSystemData(obBootLoader.m_hHandle, obBootLoader.m_ObDevice.m_UserSystemDataAddr, abUSD, abUSD.Length));
                Assert.Equal(0, obBootLoader.Connect());
            }
            // The selected CCom is set before the page is chosen, so the page is built against
            // this connected link.
            m_obMain.SetSelectedCom(m_obCCom);
            m_obMain.SetChildForm(FormMain.ChildFormType.USERSYSTEMDATA);
            // Single fails the test unless panel1 holds exactly one page.
            m_obPage = m_obMain.Controls["panel1"].Controls.OfType<FormUserSystemData>().Single();
            // The timer starts only once the page is up; every dialog raised by a later click is
            // answered by it.
            m_obTimer.Tick += AnswerDialogs;
            m_obTimer.Start();
        }

        private void AnswerDialogs(object sender, EventArgs e)
        {
            // ToList takes a snapshot, so closing a form does not change the collection being
            // enumerated. Only modal forms, which block a click, are handled.
            foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
            {
                // A message box is recognised by its private msgbox_text field. It is recorded
                // with its text and closed.
                FieldInfo field = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                if (field != null)
                {
                    m_lsShown.Add(form.Text + ": " + field.GetValue(form));
                    form.Close();
                    continue;
                }
                m_lsShown.Add(form.Text);
                // A file dialog with no queued path is cancelled. Click's final Assert.Empty still
                // passes, because no path was left behind.
                if (m_qFiles.Count == 0)
                {
                    form.Close();
                    continue;
                }
                // The exact type check skips ComboBox subclasses, leaving the dialog's editable
                // file-name box. The path is typed there and the Save or Open button is clicked,
                // which ends the dialog.
                form.Controls.OfType<ComboBox>().Single(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = m_qFiles.Dequeue();
                form.Controls.OfType<Button>().Single(b => b.Text == "Save" || b.Text == "Open").PerformClick();
            }
        }

        private T C<T>(string strName) where T : Control
        {
            // Searches all descendants by name. Single requires the name to be unique, and the
            // cast throws if the control has another type.
            return (T)m_obPage.Controls.Find(strName, true).Single();
        }

        private void Click(string strButton, params string[] astrFile)
        {
            Array.ForEach(astrFile, m_qFiles.Enqueue);
            C<Button>(strButton).PerformClick();
            // PerformClick returns only after its dialogs are closed. A path left in the queue
            // means a file dialog the test expected never appeared.
            Assert.Empty(m_qFiles);
        }

        private static void Raise(Control control, string strOn, EventArgs e)
        {
            // Calls the protected On… method with the exact argument type, which raises the event
            // the page listens for. This covers events that setting a property from code does not
            // raise.
            control.GetType().GetMethod(strOn, BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { e.GetType() }, null).Invoke(control, new object[] { e });
        }

        private void Choose(string strCombo, int nIndex)
        {
            ComboBox combo = C<ComboBox>(strCombo);
            combo.SelectedIndex = nIndex;
            // Setting SelectedIndex from code does not raise SelectionChangeCommitted, so it is
            // raised by hand after the index changes.
            Raise(combo, "OnSelectionChangeCommitted", EventArgs.Empty);
        }

        private void Tick(string strCheckBox)
        {
            CheckBox box = C<CheckBox>(strCheckBox);
            // The state is flipped before the click is raised, so the page's MouseClick handler
            // reads the new Checked value.
            box.Checked = !box.Checked;
            Raise(box, "OnMouseClick", new MouseEventArgs(MouseButtons.Left, 1, 2, 2, 0));
        }

        /// <summary>A grid cell typed in as the user does.</summary>
        private void Type(int nRow, int nColumn, string strValue)
        {
            DataGridView grid = C<DataGridView>("dataGridView_W");
            grid.CurrentCell = grid.Rows[nRow].Cells[nColumn];
            // BeginEdit(true) selects the cell's text, which is then replaced. EndEdit returns
            // false if the grid refuses the value, failing the test.
            Assert.True(grid.BeginEdit(true));
            grid.EditingControl.Text = strValue;
            Assert.True(grid.EndEdit());
        }

        private string Cells(int nRow)
        {
            DataGridView grid = C<DataGridView>("dataGridView_W");
            // Skips the first column and joins the rest with spaces. A null cell adds an empty
            // string, so row 29, which has four bytes, reads "FF FF FF FF" followed by four
            // spaces.
            return string.Join(" ", grid.Rows[nRow].Cells.Cast<DataGridViewCell>().Skip(1).Select(c => c.Value));
        }

        /// <summary>Every value the page shows, the sector list's checks and the grid's first and fifth rows.</summary>
        private string Shown()
        {
            // A box that does not apply to the series still adds its text, possibly empty, between
            // the bars: on AT32F403A the two EPP4 and EPP7 fields are empty.
            string[] astrBox = { "textBoxFAP", "textBoxUSER", "textBoxEPP0", "textBoxEPP3", "textBoxEPP4", "textBoxEPP7",
                "textBox_SPIMKey0", "textBox_SPIMKey3", "textBox_SPIMKey7" };
            string[] astrCheck = { "checkBox_nWDT_ATO_EN", "checkBox_nDEPSLP_RST", "checkBox_nSTDBY_RST", "checkBox_BTOPT",
                "checkBox_nWDT_DEPSLP", "checkBox_nWDT_STDBY", "checkBoxSelectAll" };
            MapingList list = C<MapingList>("mapingListEPP");
            // The EPP part lists checked item indices. The W part lists items whose fourth column
            // reads "Yes".
            return string.Join("|", astrBox.Select(s => C<TextBox>(s).Text)) + " FAP " + C<ComboBox>("comboBox_FAP").Text +
                " SRAM " + C<ComboBox>("comboBox_EOPB0").Text + " " + string.Concat(astrCheck.Select(s => C<CheckBox>(s).Checked ? "1" : "0")) +
                " EPP " + string.Join(",", list.CheckedIndices.Cast<int>()) + " W " + string.Join(",", list.Items.Cast<ListViewItem>().Where(i => i.SubItems[3].Text == "Yes").Select(i => i.Index)) +
                " DATA " + Cells(0) + " / " + Cells(4);
        }

        private static byte[] Pair(byte[] abUSD, int nOffset, byte value)
        {
            abUSD[nOffset] = value;
            // Stores the value and its one's complement and returns the same array so calls can
            // chain: 0xA5 gives A5 5A, and 0xFE gives FE 01.
            abUSD[nOffset + 1] = (byte)~value;
            return abUSD;
        }

        [Theory]
        [InlineData("AT32F403A", 0xFE, "224KB SRAM", "SPIM encryption key", false)]
        [InlineData("AT32F435ZM", 0xFB, "320KB SRAM", "QSPI encryption key", true)]
        public void PageShowsTheChipsValuesAndTheSeriesControls(string strChip, int nEOPB0, string strSRAM, string strKeys, bool bF435)
        {
            // A 512-byte image of 0xFF with nine value/complement pairs at chosen offsets.
            byte[] abUSD = Enumerable.Repeat((byte)0xFF, 512).ToArray();
            Pair(abUSD, 0, 0xA5);
            Pair(abUSD, 2, 0xD6);
            Pair(abUSD, 4, 0x12);
            Pair(abUSD, 44, 0x56);
            Pair(abUSD, 8, 0xFA);
            Pair(abUSD, 36, 0xFE);
            Pair(abUSD, 16, (byte)nEOPB0);
            Pair(abUSD, 20, 0x77);
            Pair(abUSD, 34, 0x88);
            Open(strChip, abUSD);

            // The 0xFA at offset 8 clears bits 0 and 2, and the 0xFE at offset 36 clears the bit
            // of item 32, giving EPP 0,2,32. The expected grid shows offset 4's 0x12 in the first
            // data cell and offset 44's 0x56 in the third.
            Assert.Equal("A5|D6|FA|FF|" + (bF435 ? "FE" : "") + "|" + (bF435 ? "FF" : "") + "|77|FF|88 FAP " +
                CInfoStringName.GetInfoString("Info_FAP_Disable") + " SRAM " + strSRAM + " 1001" + (bF435 ? "10" : "00") + "0 EPP 0,2,32 W 0,2,32" +
                " DATA 12 FF 56 FF FF FF FF FF / FF FF FF FF FF FF FF FF", Shown());
            // AT32F403A has 32 sector items plus its bank 3 row; AT32F435ZM has 64.
            Assert.Equal(bF435 ? 64 : 33, C<MapingList>("mapingListEPP").GetItemsNum());
            Assert.Equal(strKeys, C<GroupBox>("groupBox5").Text);
            Assert.True(C<GroupBox>("groupBox5").Visible && C<GroupBox>("groupBox_EOPB0").Visible);
            Assert.Equal(bF435, C<TextBox>("textBoxEPP4").Visible);
            Assert.Equal(bF435, C<CheckBox>("checkBox_nWDT_DEPSLP").Visible);
            Assert.Equal(bF435, C<CheckBox>("checkBox_nWDT_STDBY").Visible);
            Assert.False(C<CheckBox>("checkBox_SRAM_Parity").Visible);
            Assert.True(C<Button>("buttonApply").Enabled && C<Button>("buttonLoad").Enabled);
            // Not scaled up to the main window's font: the buttons stay inside the panel.
            Assert.True(m_obPage.Right <= m_obPage.Parent.ClientSize.Width && C<Button>("buttonClose").Bottom <= m_obPage.Parent.ClientSize.Height);
        }

        [Theory]
        [InlineData("AT32F403A", 0, "224KB SRAM")]
        [InlineData("AT32F435ZM", 2, "384KB SRAM")]
        public void EditedValuesAppliedToTheChipLoadBack(string strChip, int nSRAM, string strSRAM)
        {
            // The chip's flash is access-protected: Load and Apply stay off until FAP is disabled.
            Open(strChip, Pair(Enumerable.Repeat((byte)0xFF, 512).ToArray(), 0, 0xFF));
            // The image's first pair is FF 00.
            Assert.False(C<Button>("buttonApply").Enabled || C<Button>("buttonLoad").Enabled);
            Choose("comboBox_FAP", 0);
            Type(0, 2, "3C");
            Tick("checkBox_nWDT_ATO_EN");
            Choose("comboBox_EOPB0", nSRAM);
            MapingList list = C<MapingList>("mapingListEPP");
            // Setting Checked from code reaches the page's item-checked handler, as
            // UserSystemDataTests checks for the list.
            list.Items[3].Checked = true;
            list.Items[31].Checked = true;
            C<TextBox>("textBox_SPIMKey3").Text = "C5";
            // Taken before Apply, so the chip round trip (Apply, then Load) must reproduce exactly
            // what was typed.
            string strEdited = Shown();
            Click("buttonApply");
            Click("buttonLoad");

            Assert.Equal(strEdited, Shown());
            // Item 3 clears bit 3 of the first EPP byte (FF becomes F7). Item 31 clears bit 7 of
            // the fourth (FF becomes 7F).
            Assert.Equal("A5|FE|F7|7F|" + (strChip == "AT32F435ZM" ? "FF" : "") + "|" + (strChip == "AT32F435ZM" ? "FF" : "") + "|FF|C5|FF FAP " +
                CInfoStringName.GetInfoString("Info_FAP_Disable") + " SRAM " + strSRAM + " 1000000 EPP 3,31 W 3,31" +
                " DATA FF 3C FF FF FF FF FF FF / FF FF FF FF FF FF FF FF", strEdited);
            string strDone = "Information: " + CInfoStringName.GetInfoString("Info_UserSystemData_Operation_Succeed");
            // Apply and Load each raise one success message and nothing else.
            Assert.Equal(new[] { strDone, strDone }, m_lsShown);
        }

        [Theory]
        [InlineData("AT32F403A", "bin", 0)]
        [InlineData("AT32F435ZM", "hex", 5)]
        [InlineData("AT32F435CCT7", "s19", 1)]
        public void SavedFileLoadsBackOntoThePage(string strChip, string strExt, int nSRAM)
        {
            Open(strChip);
            string strFresh = Shown();
            // The last cell of the fifth grid row, checked at the end of strSaved.
            Type(4, 8, "5E");
            Tick("checkBox_nSTDBY_RST");
            Choose("comboBox_EOPB0", nSRAM);
            C<MapingList>("mapingListEPP").Items[1].Checked = true;
            C<TextBox>("textBox_SPIMKey7").Text = "E1";
            // FAP enabled turns Load and Apply off, but a file can still be saved.
            Choose("comboBox_FAP", 1);
            string strSaved = Shown();
            string strFile = Path.Combine(m_strDir, "usd." + strExt);
            Click("buttonSave", strFile);
            Assert.True(File.Exists(strFile));

            // FAP is disabled only so Load is allowed. Nothing was applied, so reading the chip
            // brings back the fresh values.
            Choose("comboBox_FAP", 0);
            Click("buttonLoad");
            Assert.Equal(strFresh, Shown());
            Click("button_loadfile", strFile);
            // The file also carries the FAP setting, so loading it turns Load off again.
            Assert.Equal(strSaved, Shown());
            Assert.False(C<Button>("buttonLoad").Enabled);
            // Item 1 clears bit 1 of the first EPP byte (FF becomes FD).
            Assert.Contains("FF|FB|FD|", strSaved);
            Assert.Contains(" EPP 1 W 1 ", strSaved);
            Assert.EndsWith("FF FF FF FF FF FF FF 5E", strSaved);
        }

        [Fact]
        public void DataBytesSavedToBinComeBackAfterClear()
        {
            Open("AT32F403A");
            Type(0, 1, "01");
            Type(4, 5, "A7");
            // The last row holds data bytes 232 to 235.
            Type(29, 4, "E2");
            string strEdited = Shown() + " / " + Cells(29);
            string strFile = Path.Combine(m_strDir, "data.bin");
            Click("button_SaveUDBin", strFile);
            // The bin file holds only the 236 data bytes.
            Assert.Equal(236, new FileInfo(strFile).Length);

            Click("button_Clear");
            // Clear sets every data byte to FF; the four unused cells of row 29 stay empty.
            Assert.Equal("FF FF FF FF FF FF FF FF|FF FF FF FF    ", Cells(0) + "|" + Cells(29));
            Click("button_LoadUDBin", strFile);
            Assert.Equal(strEdited, Shown() + " / " + Cells(29));
            Assert.EndsWith("DATA 01 FF FF FF FF FF FF FF / FF FF FF FF A7 FF FF FF / FF FF FF E2    ", strEdited);
            // Only the two file dialogs' titles appear, so neither saving nor loading raised a
            // message box.
            Assert.Equal(new[] { "Save As", "Open" }, m_lsShown);
        }

        [Fact]
        public void EmptyKeyBoxRefusesApplyAndSave()
        {
            Open("AT32F435ZM");
            Type(0, 1, "42");
            C<TextBox>("textBox_SPIMKey2").Text = "";
            Click("buttonApply");
            Click("buttonSave");

            // Apply and Save raise the same warning, naming the empty key's label.
            string strWarning = "Warning: \"" + C<Label>("label_SPIMKey2").Text + "\"" + CInfoStringName.GetInfoString("Input_Null_Info");
            Assert.Equal(new[] { strWarning, strWarning }, m_lsShown);
            // Nothing reached the chip.
            Assert.Equal(0, m_obCCom.m_ObBootLoader.GetUserSystemData());
            Assert.Equal(0xFF, m_obCCom.m_ObBootLoader.m_ObUserSystemData.DATA[0]);
        }
    }
}
