/*
 * Unit tests for CUserSystemData packing, MapingList's sector rows and the check handler,
 * CBootLoader's file save and load, and the page's designer layout. They use CDevice objects
 * filled by hand instead of a connected chip. Device sets the flash, sector, bank 3 and image
 * fields. F403A, F421 and F435 give three series whose images are 512, 48 and 512 bytes long.
 * BootLoader pairs a device with a Fresh image, so the list can be built and files saved without
 * any connection.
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
    public class UserSystemDataTests
    {
        private static CDevice Device(ShareParameter.MCUSERIALS serials, uint nFlashKB, uint nSectorSize, bool bBank3, int nLength, uint nAddr)
        {
            CDevice obDevice = new CDevice();
            obDevice.m_MCUSerials = serials;
            obDevice.m_IFlashSize = nFlashKB;
            obDevice.m_ISectorSize = nSectorSize;
            obDevice.m_haveBank3 = bBank3;
            // The bank 3 size is 16384 when bank 3 exists and 0 otherwise.
            obDevice.m_Bank3Szie = bBank3 ? 16384u : 0u;
            obDevice.m_UserSystemDataLength = nLength;
            obDevice.m_UserSystemDataAddr = nAddr;
            return obDevice;
        }

        private static CDevice F403A() { return Device(ShareParameter.MCUSERIALS.AT32F403A, 1024, 2048, true, 512, 0x1FFFF800); }
        /// <summary>
        /// Only 48 image bytes, which is why the EOPB0 and key offsets at 16 and beyond are left
        /// untouched for this series.
        /// </summary>
        private static CDevice F421() { return Device(ShareParameter.MCUSERIALS.AT32F421, 64, 1024, false, 48, 0x1FFFF800); }
        private static CDevice F435() { return Device(ShareParameter.MCUSERIALS.AT32F435, 4032, 4096, false, 512, 0x1FFFC000); }

        /// <summary>A fresh chip: FAP 0xA5 0x5A, every other byte 0xFF.</summary>
        private static byte[] Fresh(int nLength)
        {
            byte[] abData = Enumerable.Repeat((byte)0xFF, nLength).ToArray();
            abData[0] = 0xA5;
            abData[1] = 0x5A;
            return abData;
        }

        private static CBootLoader BootLoader(CDevice obDevice)
        {
            // Connect is never called; the device and the image are set directly.
            CBootLoader obBootLoader = new CBootLoader();
            obBootLoader.m_ObDevice = obDevice;
            obBootLoader.m_ObUserSystemData = new CUserSystemData(obDevice, Fresh(obDevice.m_UserSystemDataLength));
            return obBootLoader;
        }

        [Fact]
        public void SsbFlagsAreItsBitsAndBit4IsKept()
        {
            CUserSystemData obData = new CUserSystemData(F421(), Fresh(48));
            // The seven flags fill bits 0–3 and 5–7 in order, leaving bit 4 alone. The true flags
            // set bits 1, 3 and 6; Fresh's 0xFF keeps bit 4; 0x02+0x08+0x40+0x10 = 0x5A.
            obData.SetSSB(false, true, false, true, false, true, false);
            Assert.Equal(0x5A, obData.SSB);
            byte[] abData = obData.GetBytes();
            // GetBytes writes the SSB byte and its complement.
            Assert.Equal(new byte[] { 0x5A, 0xA5 }, abData.Skip(2).Take(2).ToArray());

            abData[2] = 0xA5;
            // 0xA5 has bits 0, 2, 5 and 7 set, so flags 1, 3, 5 and 7 read true. Bit 4 of 0xA5 is
            // 0, so setting every flag gives 0xEF.
            CUserSystemData obRead = new CUserSystemData(F421(), abData);
            Assert.Equal(new[] { true, false, true, false, true, false, true },
                new[] { obRead.m_BnWDT_ATO_EN, obRead.m_BnDEPSLP_RST, obRead.m_BnSTDBY_RST, obRead.m_BBFB2,
                    obRead.m_BnWDT_DEPSLP, obRead.m_BnWDT_STDBY, obRead.m_SRAM_Parity });
            obRead.SetSSB(true, true, true, true, true, true, true);
            Assert.Equal(0xEF, obRead.SSB);
        }

        [Fact]
        public void EppItemsMapToSectorsWithAndWithoutBank3()
        {
            // F403A: 32 bits of two 2 KB sectors, the last taking the rest, then the bank 3 row (bit 32, EPP4).
            CBootLoader obBootLoader = BootLoader(F403A());
            MapingList list = new MapingList();
            list.RemoveColumnR();
            list.SetBank3Size(16384);
            list.AddItems(obBootLoader);
            Assert.Equal(33, list.GetItemsNum());
            Assert.Equal("0-1|0x08000000-0x08000FFF", Row(list, 0));
            // 62 sectors of 2 KB start at 0x1F000, and the row runs to the end of the 1024 KB
            // flash.
            Assert.Equal("62-511|0x0801F000-0x080FFFFF", Row(list, 31));
            Assert.Equal("Bank3|0x08400000-0x093FFFFF", Row(list, 32));

            CUserSystemData obData = obBootLoader.m_ObUserSystemData;
            obData.SetEPP(1, true);
            obData.SetEPP(32, true);
            // A protected item clears its bit. Item 1 makes byte 8 FD (complement 02), and item 32
            // makes byte 36 FE (complement 01).
            Assert.Equal(new List<int> { 1, 32 }, obData.GetEPPMapSectorIndex(list.GetItemsNum()));
            byte[] abData = obData.GetBytes();
            Assert.Equal(new byte[] { 0xFD, 0x02 }, abData.Skip(8).Take(2).ToArray());
            Assert.Equal(new byte[] { 0xFE, 0x01 }, abData.Skip(36).Take(2).ToArray());
            // The "Yes" column is recomputed from the list's boot loader data only when refreshed.
            list.RefreshIteamWValue();
            Assert.Equal("Yes", list.Items[32].SubItems[3].Text);
            Assert.Equal("No", list.Items[0].SubItems[3].Text);

            // The two-flag overloads act on every item at once. After (true, false) the status
            // check with false holds. After item 32 is cleared, the check with true fails. After
            // (false, true), no index is left.
            obData.SetEPP(true, false);
            Assert.True(obData.GetAllSectorsISEPPStatus(false));
            obData.SetEPP(32, false);
            Assert.False(obData.GetAllSectorsISEPPStatus(true));
            obData.SetEPP(false, true);
            Assert.Empty(obData.GetEPPMapSectorIndex(33));

            // No bank 3: F421 has sixteen 4 KB rows; F435 has 64 bits, bit 40 being EPP5 at byte 38.
            CBootLoader obBootLoader421 = BootLoader(F421());
            list.SetBank3Size(0);
            // AddItems replaces the rows: the count drops from 33 to 16.
            list.AddItems(obBootLoader421);
            Assert.Equal(16, list.GetItemsNum());
            Assert.Equal("60-63|0x0800F000-0x0800FFFF", Row(list, 15));

            CBootLoader obBootLoader435 = BootLoader(F435());
            list.AddItems(obBootLoader435);
            Assert.Equal(64, list.GetItemsNum());
            // 4032 KB in 4 KB sectors is 1008 sectors, so the last row covers 63–1007 up to
            // 0x08000000 + 0x3F0000 − 1.
            Assert.Equal("63-1007|0x0803F000-0x083EFFFF", Row(list, 63));
            obBootLoader435.m_ObUserSystemData.SetEPP(40, true);
            Assert.Equal(0xFE, obBootLoader435.m_ObUserSystemData.GetBytes()[38]);
        }

        private static string Row(MapingList list, int nIndex)
        {
            return list.Items[nIndex].SubItems[1].Text + "|" + list.Items[nIndex].SubItems[2].Text;
        }

        [Fact]
        public void ListChecksReachTheHandlerOnlyFromTheUser()
        {
            CBootLoader obBootLoader = BootLoader(F421());
            MapingList list = new MapingList();
            list.CheckBoxes = true;
            list.AddItems(obBootLoader);
            List<int> lsHeard = new List<int>();
            list.SetItemCheckedDelegate((sender, e) => lsHeard.Add(e.Item.Index));
            // Check and CheckAll change items without calling the delegate. Only the direct
            // Checked assignment below is heard.
            list.Check(new List<int> { 2, 3 }, true);
            list.CheckAll(false);
            Assert.Empty(lsHeard);
            list.Items[5].Checked = true;
            Assert.Equal(new List<int> { 5 }, lsHeard);
        }

        [Fact]
        public void Eopb0AndKeysArePackedOnlyWhereTheSeriesHasThem()
        {
            CUserSystemData obData = new CUserSystemData(F403A(), Fresh(512));
            obData.SetEOPB0(0xFE);
            obData.SetBANK3KEY7(0x3C);
            byte[] abData = obData.GetBytes();
            Assert.Equal(new byte[] { 0xFE, 0x01 }, abData.Skip(16).Take(2).ToArray());
            Assert.Equal(new byte[] { 0x3C, 0xC3 }, abData.Skip(34).Take(2).ToArray());
            // Parsing the packed bytes gives the same key back.
            Assert.Equal(0x3C, new CUserSystemData(F403A(), abData).BANK3KEY7);

            byte[] abImage = Fresh(48);
            abImage[16] = 0x12;
            abImage[17] = 0x34;
            obData = new CUserSystemData(F421(), abImage);
            // F421 reads EOPB0 as 0xFF even though the image holds 12 34 at offset 16.
            Assert.Equal(0xFF, obData.EOPB0);
            obData.SetEOPB0(0xFE);
            obData.SetBANK3KEY0(0x00);
            abData = obData.GetBytes();
            // Neither the EOPB0 nor the key setter writes into F421's image: bytes 16–20 are
            // unchanged.
            Assert.Equal(new byte[] { 0x12, 0x34, 0xFF, 0xFF, 0xFF }, abData.Skip(16).Take(5).ToArray());
        }

        [Theory]
        [InlineData("bin")]
        [InlineData("hex")]
        [InlineData("s19")]
        public void SavedFileLoadsBackTheSameData(string strExt)
        {
            string strFile = Path.Combine(Path.GetTempPath(), "usd_" + Guid.NewGuid().ToString("N") + "." + strExt);
            try
            {
                CBootLoader obBootLoader = BootLoader(F435());
                CUserSystemData obData = obBootLoader.m_ObUserSystemData;
                obData.SetFAP(0xFF);
                obData.SetSSB(true, false, true, true, false, true, true);
                // Data byte i holds i, so DATA[235] must come back as 235.
                obData.SetData(Enumerable.Range(0, 240).Select(i => (byte)i).ToArray());
                obData.SetEPP(40, true);
                obData.SetEOPB0(0xFB);
                obData.SetBANK3KEY3(0x5A);
                byte[] abSaved = obData.GetBytes();
                Assert.Equal(0, obBootLoader.SaveUserSystemDatatoFile(strFile));

                CBootLoader obLoader = BootLoader(F435());
                Assert.Equal(0, obLoader.LoadUserSystemDataFromFile(strFile));
                CUserSystemData obLoaded = obLoader.m_ObUserSystemData;
                // The whole packed image must match, not just the fields asserted below.
                Assert.Equal(abSaved, obLoaded.GetBytes());
                Assert.Equal(0xFF, obLoaded.FAP);
                Assert.Equal(0xFB, obLoaded.EOPB0);
                Assert.Equal(0x5A, obLoaded.BANK3KEY3);
                Assert.Equal(235, obLoaded.DATA[235]);
                Assert.Equal(new List<int> { 40 }, obLoaded.GetEPPMapSectorIndex(64));
            }
            finally
            {
                File.Delete(strFile);
            }
        }

        [Fact]
        public void SRecordWithABadChecksumIsRejected()
        {
            string strFile = Path.Combine(Path.GetTempPath(), "usd_" + Guid.NewGuid().ToString("N") + ".s19");
            try
            {
                CBootLoader obBootLoader = BootLoader(F421());
                obBootLoader.m_ObUserSystemData.SetFAP(0xCC);
                Assert.Equal(0, obBootLoader.SaveUserSystemDatatoFile(strFile));
                string[] astrLine = File.ReadAllLines(strFile);
                // The first record after the header carries FAP 0xCC and its complement 0x33 at
                // 0x1FFFF800.
                Assert.StartsWith("S3151FFFF800CC33", astrLine[1]);
                CUserSystemData obBefore = obBootLoader.m_ObUserSystemData;

                string strSum = astrLine[1].Substring(astrLine[1].Length - 2);
                // The checksum is raised by one, modulo 256, so "FF" wraps to "00".
                astrLine[1] = astrLine[1].Substring(0, astrLine[1].Length - 2) + ((Convert.ToByte(strSum, 16) + 1) & 0xFF).ToString("X2");
                File.WriteAllLines(strFile, astrLine);
                Assert.Equal(ATBLLIB.INPUT_PARAMS_ERROR, obBootLoader.LoadUserSystemDataFromFile(strFile));
                // A rejected file leaves the previous CUserSystemData object in place.
                Assert.Same(obBefore, obBootLoader.m_ObUserSystemData);
            }
            finally
            {
                File.Delete(strFile);
            }
        }

        [Fact]
        public void PageLayoutFitsTheHostPanel()
        {
            using (FormUserSystemData form = new FormUserSystemData())
            {
                Assert.Equal(new System.Drawing.Size(831, 618), form.ClientSize);
                // Every control the designer names: labelled where it has a text, and inside its parent.
                List<Control> lsControl = new List<Control>();
                // An explicit stack walks every descendant, not just the form's direct children.
                Stack<Control> stack = new Stack<Control>(form.Controls.Cast<Control>());
                while (stack.Count > 0)
                {
                    Control control = stack.Pop();
                    lsControl.Add(control);
                    foreach (Control child in control.Controls)
                    {
                        stack.Push(child);
                    }
                }
                foreach (Control control in lsControl.Where(c => c.Name.Length > 0))
                {
                    // A named button, label or group box must have text, and every named control
                    // must have a positive size and fit inside its parent's client area.
                    Assert.False((control is ButtonBase || control is Label || control is GroupBox) && control.Text.Length == 0, control.Name);
                    Assert.True(control.Width > 0 && control.Height > 0 &&
                        control.Right <= control.Parent.ClientSize.Width && control.Bottom <= control.Parent.ClientSize.Height, control.Name);
                }
            }
        }
    }
}
