/*
 * Tests the link layer without forms. CComManager lists serial ports or USB DFU devices by
 * interface type, CCom opens a link and holds its settings, and CBootLoader handshakes, identifies
 * the chip through CDevice and downloads Intel HEX files parsed by ReadHexFile. The constructor
 * sets HTBLLIB_PORTS and calls SetInterfaceType(0) so the library rebuilds its ports before any
 * listing. Every link comes through GetCom and every temp file through HexFile, so Dispose can
 * close and delete them. Rec builds records with valid checksums, and Upload reads flash back
 * through the native API to check what a download wrote.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using RenvaTix;
using Xunit;

namespace ElroNex.Tests
{
    /// <summary>
    /// The link layer over the HTBLLIB stand-in (LD_LIBRARY_PATH=stubs). The stand-in re-reads
    /// HTBLLIB_PORTS when SetInterfaceType runs and the value has changed. The ports are above
    /// COM32, clear of those a connection page's refresh thread may hold in this process.
    /// </summary>
    public class LinkTests : IDisposable
    {
        /// <summary>
        /// Every listed link is kept here so Dispose closes it even when a test fails partway.
        /// </summary>
        private readonly List<CCom> m_lsCCom = new List<CCom>();
        private readonly List<string> m_lsFiles = new List<string>();

        public LinkTests()
        {
            // Ports 33, 35 and 37 have chips and port 36 has none, so a serial listing gives four
            // ports and a DFU listing three devices.
            Environment.SetEnvironmentVariable("HTBLLIB_PORTS", "33:AT32F403A,35:AT32F435,36:-,37:AT32F413C8");
            CComManager.SetInterfaceType(0);
        }

        public void Dispose()
        {
            foreach (CCom obCCom in m_lsCCom)
            {
                obCCom.Close();
            }
            foreach (string strFile in m_lsFiles)
            {
                File.Delete(strFile);
            }
            // Returns to type 0 after the DFU test changed the interface type to 2.
            CComManager.SetInterfaceType(0);
        }

        private List<CCom> GetCom(int nNum)
        {
            List<CCom> lsCCom = CComManager.getCom(nNum);
            m_lsCCom.AddRange(lsCCom);
            return lsCCom;
        }

        /// As FormConnection: list, close the listed ports, settings, open, timeout, boot switch.
        private CCom OpenSerial(string strPort)
        {
            List<CCom> lsCCom = GetCom(40);
            // A listing leaves every port open, so all links are closed before the chosen one is
            // reopened with settings, as the connection page does.
            lsCCom.ForEach(c => c.Close());
            CCom obCCom = lsCCom.First(c => c.m_StrPortName == strPort);
            // These values match the page's defaults: 115200 baud, 8 data bits and parity index 2.
            // Each call returns 0 on success.
            Assert.Equal(0, obCCom.SetSettings(115200, 8, 2));
            Assert.Equal(0, obCCom.Open());
            Assert.Equal(0, obCCom.SetTimeOut(1000));
            obCCom.SetBootSwitch(CCom.BootSwitch.AUTO);
            obCCom.SetBootOptionIndex(0);
            return obCCom;
        }

        private static byte[] Upload(CBootLoader obBootLoader, uint nAddr, int nLength)
        {
            byte[] data = new byte[nLength];
            // The native call writes into unmanaged memory, which is copied into the managed array
            // and then freed.
            IntPtr p = Marshal.AllocHGlobal(nLength);
            Assert.Equal(0, ATBLLIB.ATBL_UPLOAD(obBootLoader.m_hHandle, nAddr, p, (uint)nLength));
            Marshal.Copy(p, data, 0, nLength);
            Marshal.FreeHGlobal(p);
            return data;
        }

        private static string Rec(int nType, int nAddr, params byte[] data)
        {
            // The layout is byte count, address high, address low, type, then data.
            byte[] bytes = new byte[] { (byte)data.Length, (byte)(nAddr >> 8), (byte)nAddr, (byte)nType }.Concat(data).ToArray();
            // The checksum is the two's complement of the byte sum, so all bytes plus the checksum
            // sum to 0 mod 256. For Rec(1, 0) the bytes are 00 00 00 01, the sum is 1 and the
            // checksum is FF, giving ":00000001FF".
            byte nSum = (byte)(0x100 - bytes.Sum(b => b));
            return ":" + string.Concat(bytes.Select(b => b.ToString("X2"))) + nSum.ToString("X2") + "\r\n";
        }

        private string HexFile(params string[] records)
        {
            // GetTempFileName creates an empty file. It is registered at once so Dispose deletes
            // it.
            string strFile = Path.GetTempFileName();
            m_lsFiles.Add(strFile);
            File.WriteAllText(strFile, string.Concat(records));
            return strFile;
        }

        [Fact]
        public void SerialListingGivesThePortsThatOpenAndLeavesThemOpen()
        {
            List<CCom> lsCCom = GetCom(40);
            Assert.Equal(new[] { "COM33", "COM35", "COM36", "COM37" }, lsCCom.Select(c => c.m_StrPortName));
            // Listing opens each port it lists, including the chipless COM36.
            Assert.All(lsCCom, c => Assert.True(c.IsOpen()));
            // The next listing releases the ports of this one that no caller opened; a link a
            // caller holds open keeps its port listed, with a link that can't open it until then.
            Assert.Equal(0, lsCCom[0].Open());
            List<CCom> lsNext = GetCom(40);
            Assert.Equal(new[] { "COM33", "COM35", "COM36", "COM37" }, lsNext.Select(c => c.m_StrPortName));
            // lsNext[0] is a new link for COM33 and cannot open while lsCCom[0] holds the port.
            // COM35's old link was released by the second listing.
            Assert.False(lsNext[0].IsOpen());
            Assert.NotEqual(0, lsNext[0].Open());
            Assert.False(lsCCom[1].IsOpen());
            // Closing the held link lets the third listing open COM33 again.
            lsCCom[0].Close();
            lsNext = GetCom(40);
            Assert.Equal(4, lsNext.Count);
            Assert.True(lsNext[0].IsOpen());
            // A caller may empty the list it got (the connection page does for USB DFU): the next
            // listing still releases those ports.
            lsNext.Clear();
            Assert.Equal(4, GetCom(40).Count);
        }

        [Fact]
        public void DfuListingGivesTheDevicesInOrderAndEachLinkReachesItsChip()
        {
            // After the switch the library re-reads its ports: the three chipped ports give three
            // devices, and the chipless port 36 gives none.
            CComManager.SetInterfaceType(2);
            byte nNum;
            ushort[] vid = new ushort[255];
            ushort[] pid = new ushort[255];
            DeviceNameInfo dname = new DeviceNameInfo();
            // 65025 = 255 × 255, room for 255 names of 255 chars each, matching the 255-entry VID
            // and PID arrays.
            dname.deviceInfo = new char[65025];
            Assert.Equal(0, ATBLLIB.ATBL_GetATDeviceList(out nNum, vid, pid, out dname));
            Assert.Equal(3, nNum);
            List<string> lsSerial = new List<string>();
            for (int i = 0; i < nNum; i++)
            {
                // Read as FormConnection reads it: slot i at i * 255, up to the first NUL.
                lsSerial.Add(new string(dname.deviceInfo.Skip(i * 255).Take(255).TakeWhile(c => c != '\0').ToArray()));
                Assert.Equal(0x2E3C, vid[i]);
                Assert.Equal(0xDF11, pid[i]);
            }
            // The stand-in pads each name with spaces to its 255-char slot (see HTBLLIB.c).
            Assert.All(lsSerial, s => Assert.Matches("^[0-9A-F]{24} {231}$", s));
            Assert.Equal(3, lsSerial.Distinct().Count());

            // Each link is closed and reopened as the page does. The chips come back in port
            // order: 33, 35, 37.
            List<CCom> lsCCom = GetCom(nNum);
            List<string> lsName = new List<string>();
            foreach (CCom obCCom in lsCCom)
            {
                obCCom.Close();
                Assert.Equal(0, obCCom.Open());
                Assert.Equal(0, obCCom.m_ObBootLoader.Connect());
                lsName.Add(obCCom.m_ObBootLoader.m_ObDevice.m_StrName);
            }
            Assert.Equal(new[] { "AT32F403AVGT7", "AT32F435ZMT7", "AT32F413C8T7" }, lsName);
        }

        [Fact]
        public void ConnectIdentifiesTheChipOnEachSeries()
        {
            CCom obF403A = OpenSerial("COM33");
            CCom obF435 = OpenSerial("COM35");
            // Reconnect is needed before the first Connect, not after it, and again once the link
            // is closed.
            Assert.True(obF403A.m_ObBootLoader.IsNeedReeonnect());
            Assert.Equal(0, obF403A.m_ObBootLoader.Connect());
            Assert.Equal(0, obF435.m_ObBootLoader.Connect());

            CDevice obDevice = obF403A.m_ObBootLoader.m_ObDevice;
            Assert.Equal("AT32F403AVGT7", obDevice.m_StrName);
            Assert.Equal(ShareParameter.MCUSERIALS.AT32F403A, obDevice.m_MCUSerials);
            Assert.Equal(1024u, obDevice.m_IFlashSize);
            obDevice = obF435.m_ObBootLoader.m_ObDevice;
            Assert.Equal("AT32F435ZMT7", obDevice.m_StrName);
            Assert.Equal(4032u, obDevice.m_IFlashSize);
            Assert.Equal(4096u, obDevice.m_ISectorSize);
            Assert.Equal(0x1FFFC000u, obDevice.m_UserSystemDataAddr);

            byte[] uid1 = new byte[12];
            byte[] uid2 = new byte[12];
            Assert.Equal(0, obF403A.m_ObBootLoader.GetUID(uid1));
            Assert.Equal(0, obF435.m_ObBootLoader.GetUID(uid2));
            // The UIDs differ, so GetUID reads the ID of the chip on its own link.
            Assert.NotEqual(uid1, uid2);

            Assert.False(obF403A.m_ObBootLoader.IsNeedReeonnect());
            obF403A.Close();
            Assert.True(obF403A.m_ObBootLoader.IsNeedReeonnect());
        }

        [Fact]
        public void ConnectOnAPortWithoutChipFailsTheHandshake()
        {
            CCom obCCom = OpenSerial("COM36");
            // The handshake fails and no device is set, so callers must check m_ObDevice before
            // using it.
            Assert.Equal(ATBLLIB.CANT_INIT_BL, obCCom.m_ObBootLoader.Connect());
            Assert.Null(obCCom.m_ObBootLoader.m_ObDevice);
        }

        [Fact]
        public void DeviceLookupByIdGivesTheRowOrNull()
        {
            // GetDevice maps a numeric ID to a table row and gives null for an ID it does not
            // know.
            CDevice obDevice = CDevice.GetDevice(0x70080241);
            Assert.Equal("AT32F435CCT7", obDevice.m_StrName);
            Assert.Equal(ShareParameter.MCUSERIALS.AT32F435, obDevice.m_MCUSerials);
            Assert.Equal(256u, obDevice.m_IFlashSize);
            Assert.Equal(2048u, obDevice.m_ISectorSize);
            Assert.False(obDevice.m_haveBank3);
            Assert.Equal(512, obDevice.m_UserSystemDataLength);
            obDevice = CDevice.GetDevice(0x70010240);
            Assert.True(obDevice.m_haveBank3);
            Assert.Equal(16384u, obDevice.m_Bank3Szie);
            Assert.Equal(48, obDevice.m_UserSystemDataLength);
            Assert.Null(CDevice.GetDevice(0x12345678));
        }

        [Fact]
        public void DownloadWritesAndVerifiesAHexFileAndRejectsABadOne()
        {
            CBootLoader obBootLoader = OpenSerial("COM33").m_ObBootLoader;
            Assert.Equal(0, obBootLoader.Connect());
            byte[] a = Enumerable.Range(1, 40).Select(i => (byte)i).ToArray();
            byte[] b = Enumerable.Range(100, 20).Select(i => (byte)i).ToArray();
            // Type 4 with 0x0800 sets the base 0x08000000. The 40 bytes of a go there in records
            // of 16, 16 and 8. Then base 0x08010000 places b at 0x08010010, and the type 5 start
            // address record is skipped.
            string strFile = HexFile(Rec(4, 0, 0x08, 0x00), Rec(0, 0x0000, a.Take(16).ToArray()), Rec(0, 0x0010, a.Skip(16).Take(16).ToArray()),
                Rec(0, 0x0020, a.Skip(32).ToArray()), Rec(4, 0, 0x08, 0x01), Rec(0, 0x0010, b), Rec(5, 0, 0x08, 0, 0, 0), Rec(1, 0));
            List<int> lsProgress = new List<int>();
            Assert.Equal(0, obBootLoader.DownloadHexFile(strFile, p => lsProgress.Add(p)));
            Assert.Equal(0, lsProgress.First());
            Assert.Equal(100, lsProgress.Last());
            // Progress starts at 0, ends at 100 and never goes down.
            Assert.Equal(lsProgress.OrderBy(p => p), lsProgress);
            Assert.Equal(a, Upload(obBootLoader, 0x08000000, 40));
            Assert.Equal(b, Upload(obBootLoader, 0x08010010, 20));
            // 0x08000028 is 0x08000000 + 40, the first byte after a, and is still erased (0xFF).
            Assert.All(Upload(obBootLoader, 0x08000028, 8), x => Assert.Equal(0xFF, x));

            // Written flash is erased again before the next file; sectors it doesn't cover are kept.
            byte[] c = Enumerable.Repeat((byte)0x5A, 16).ToArray();
            Assert.Equal(0, obBootLoader.DownloadHexFile(HexFile(Rec(4, 0, 0x08, 0x00), Rec(0, 0x0000, c), Rec(1, 0)), p => { }));
            // The 40-byte read shows 16 bytes of 0x5A and then 24 bytes of 0xFF, so the rest of
            // the earlier data was erased.
            Assert.Equal(c.Concat(Enumerable.Repeat((byte)0xFF, 24)), Upload(obBootLoader, 0x08000000, 40));
            Assert.Equal(b, Upload(obBootLoader, 0x08010010, 20));

            string strBad = Rec(0, 0x0010, 0x01, 0x02);
            // Substring(0, 13) keeps the colon and the 12 hex digits of count, address, type and
            // data. "00" then replaces the correct checksum EB, which is 0x100 − 0x15.
            strBad = strBad.Substring(0, 13) + "00\r\n";
            Assert.Equal(ATBLLIB.INPUT_PARAMS_ERROR, obBootLoader.DownloadHexFile(HexFile(Rec(4, 0, 0x08, 0x00), Rec(0, 0x0000, new byte[16]), strBad, Rec(1, 0)), p => { }));
            // The good 16-byte record before the bad one was not written, so the whole file is
            // checked before any flash is erased or written.
            Assert.Equal(c, Upload(obBootLoader, 0x08000000, 16));
        }

        [Fact]
        public void HexRecordRules()
        {
            // Extended segment address: base 0x1000 * 16; contiguous records make one block;
            // start address records are skipped.
            SortedList<uint, byte[]> lsBlocks = new SortedList<uint, byte[]>();
            // Type 2 with 0x1000 gives the base 0x10000, so 0x0010 maps to 0x10010. 0x0012
            // continues that block into [1, 2, 3]. 0x0020 starts a new block because the next free
            // address is 0x10013.
            Assert.Equal(0, CBootLoader.ReadHexFile(HexFile(Rec(2, 0, 0x10, 0x00), Rec(0, 0x0010, 1, 2), Rec(3, 0, 0, 0, 0, 0),
                Rec(0, 0x0012, 3), Rec(0, 0x0020, 4), Rec(1, 0)), lsBlocks));
            Assert.Equal(new uint[] { 0x10010, 0x10020 }, lsBlocks.Keys);
            Assert.Equal(new byte[] { 1, 2, 3 }, lsBlocks[0x10010]);
            Assert.Equal(new byte[] { 4 }, lsBlocks[0x10020]);

            // Extended linear address replaces the segment base.
            lsBlocks.Clear();
            // The linear base 0x08010000 plus 0xFFFE gives 0x0801FFFE, and the earlier segment
            // base is ignored.
            Assert.Equal(0, CBootLoader.ReadHexFile(HexFile(Rec(2, 0, 0x10, 0x00), Rec(4, 0, 0x08, 0x01), Rec(0, 0xFFFE, 7, 8), Rec(1, 0)), lsBlocks));
            Assert.Equal(new uint[] { 0x0801FFFE }, lsBlocks.Keys);

            string strRec = Rec(0, 0, 1, 2);
            // strRec is ":020000000102FB". In the byte count case the checksum FA is valid for
            // count 3, so only the count disagrees with the two data bytes.
            string[][] bad =
            {
                new[] { strRec },                                             // no end of file record
                new[] { strRec.Replace("FB\r", "FC\r"), Rec(1, 0) },          // checksum
                new[] { Rec(6, 0, 1), Rec(1, 0) },                            // unknown record type
                new[] { ":030000000102FA\r\n", Rec(1, 0) },                 // byte count
                new[] { strRec.Substring(1), Rec(1, 0) },                     // no colon
                new[] { strRec.Replace("0102", "01G2"), Rec(1, 0) },          // not a hex digit
            };
            foreach (string[] records in bad)
            {
                Assert.Equal(ATBLLIB.INPUT_PARAMS_ERROR, CBootLoader.ReadHexFile(HexFile(records), new SortedList<uint, byte[]>()));
            }
            // A missing file gives the same error code rather than an exception.
            Assert.Equal(ATBLLIB.INPUT_PARAMS_ERROR, CBootLoader.ReadHexFile("/nonexistent/file.hex", new SortedList<uint, byte[]>()));
        }
    }
}
