/*
 * Drives the multi-port download page as a user reaches it, through MainFormTest's helpers.
 * ToOperation starts with four ports, COM3 without a chip, waits until all four are listed,
 * connects on COM1 and presses Next twice to reach the operation page. ToMultiPort picks the
 * multi-port choice and returns the rows as text, which tests compare with Listed. After leaving
 * the page, tests relist the ports through CComManager and read each chip's flash back to check
 * what the download wrote.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ElroNex;
using RenvaTix;
using Xunit;

namespace ElroNex.Tests
{
    /// <summary>
    /// The multi-port page, reached as a user does: connect on COM1, then the operation page's
    /// multi-port choice. COM3 has no chip.
    /// </summary>
    public class MultiPortTests : MainFormTest
    {
        private void ToOperation()
        {
            Start("1:AT32F403A,2:AT32F435,3:-,4:AT32F415", "UART");
            // Waits for all four ports before connecting, since the list is filled later.
            Pump(() => Get<ComboBox>("comboBoxPortName").Items.Count == 4);
            Connect();
            Click("buttonNext");
            Click("buttonNext");
        }

        private List<string[]> ToMultiPort()
        {
            Get<RadioButton>("radioButtonMultiPort").Checked = true;
            Click("buttonNext");
            return Rows();
        }

        private List<string[]> Rows()
        {
            // A row has four texts, and a fifth appears once a status is shown, as the download
            // test relies on.
            return Get<ListView>("listViewMain").Items.Cast<ListViewItem>()
                .Select(i => i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text).ToArray()).ToList();
        }

        /// Every port, numbered, at 0%, none with a status.
        private static readonly string[][] Listed = Enumerable.Range(1, 4).Select(i => new[] { i.ToString(), "COM" + i, "", "0%" }).ToArray();

        [Fact]
        public void RefreshListsThePortsAgainAndCancelLeadsToTheConnectionPage()
        {
            ToOperation();
            Assert.Equal(Listed, ToMultiPort());
            Click("buttonRefresh");
            Assert.Equal(Listed, Rows());

            // Cancel leads back to the connection page; the page let its ports go, so COM1
            // connects again.
            Click("buttonCancel");
            Assert.IsType<FormConnection>(Page());
            Connect();
            Assert.IsType<FormFlashStatus>(Page());
        }

        [Fact]
        public void OpenedFileIsShownAndKeptForTheNextTime()
        {
            ToOperation();
            ToMultiPort();
            string strFile = HexFile("a.hex", 1);
            PickFile(strFile, ((FormMultiPortDownload)Page()).OpenDownloadFileDialog);
            Assert.Equal(strFile, Get<TextBox>("textBoxFile").Text);
            // Opening the page again rebuilds it, and the path still shows, so it was kept and
            // written to config.xml.
            m_obMain.SetChildForm(FormMain.ChildFormType.MULTIPORTDOWNLOAD);
            Assert.Equal(strFile, Get<TextBox>("textBoxFile").Text);
            Assert.Contains(strFile, File.ReadAllText(Path.Combine(m_strDir, "config.xml")));
        }

        [Fact]
        public void OkDownloadsToTheCheckedPortsAndMarksTheOneWithoutChip()
        {
            ToOperation();
            CConfig.SetDownloadPath(HexFile("a.hex", 7), true);
            Assert.Equal(Listed, ToMultiPort());
            ListView list = Get<ListView>("listViewMain");
            // Checks COM1 to COM3, including the chipless COM3, and leaves COM4 unchecked.
            for (int i = 0; i < 3; i++)
            {
                list.Items[i].Checked = true;
            }
            Click("buttonOK");
            // Waits until both chipped ports reach 100% and COM3's row gains its status column.
            Pump(() => Rows()[0][3] == "100%" && Rows()[1][3] == "100%" && Rows()[2].Length == 5);
            List<string[]> lsRows = Rows();
            Assert.Equal("100%", lsRows[0][3]);
            Assert.Equal("100%", lsRows[1][3]);
            Assert.Equal(4, lsRows[0].Length);
            Assert.Equal("Download failed. " + CInfoStringName.GetInfoString("Result_CANT_INIT_BL"), lsRows[2][4]);
            // The unchecked COM4 stays at 0%.
            Assert.Equal("0%", lsRows[3][3]);

            // The page lets its ports go; each chip holds the file through a fresh connect.
            m_obMain.SetChildForm(FormMain.ChildFormType.NONE);
            List<CCom> lsCCom = CComManager.getCom(4);
            Assert.Equal(4, lsCCom.Count);
            Assert.All(lsCCom.Take(2), c =>
            {
                Assert.Equal(0, c.Open());
                Assert.Equal(0, c.m_ObBootLoader.Connect());
                Assert.Equal(Expected(7), ReadBack(c.m_ObBootLoader));
            });
            Assert.Equal(0, lsCCom[3].m_ObBootLoader.Connect());
            // COM4 connects, but its flash does not hold the file, so only checked ports were
            // written.
            Assert.NotEqual(Expected(7), ReadBack(lsCCom[3].m_ObBootLoader));
            lsCCom.ForEach(c => c.Close());
        }
    }
}
