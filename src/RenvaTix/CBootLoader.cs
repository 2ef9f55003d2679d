using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace RenvaTix
{
    /// <summary>
    /// Bootloader 操作: the handshake and identification of the chip on a link, its UID, the
    /// download of an Intel hex file, and the user system data on the chip and in files. Results
    /// are ATBLLIB codes, 0 for success.
    /// </summary>
    public class CBootLoader
    {
        public delegate void DownloadProgressDelegate(int iPercent);

        public const uint FLASH_SIZE_ADDR = 0x1FFFF7E0;    //flash size register (KB)
        public const uint UID_ADDR = 0x1FFFF7E8;           //12-byte unique ID
        private const int WRITE_CHUNK = 256;

        /// <summary>
        /// The 13 boot options of the AUTO boot switch: { BOOT0 line, its active level, reset
        /// line, its active level }, line 0 none, 1 RTS, 2 DTR; level 1 high, 0 low.
        /// 0..7: BOOT0 on RTS (0..3) or DTR (4..7), active high (0, 1, 4, 5) or low, reset on the
        /// other line, active low (0, 2, 4, 6) or high. 8..11: BOOT0 only, on RTS high, RTS low,
        /// DTR high, DTR low. 12: reset only, on DTR active low.
        /// </summary>
        private static readonly int[,] m_BootOptions =
        {
            { 1, 1, 2, 0 }, { 1, 1, 2, 1 }, { 1, 0, 2, 0 }, { 1, 0, 2, 1 },
            { 2, 1, 1, 0 }, { 2, 1, 1, 1 }, { 2, 0, 1, 0 }, { 2, 0, 1, 1 },
            { 1, 1, 0, 0 }, { 1, 0, 0, 0 }, { 2, 1, 0, 0 }, { 2, 0, 0, 0 },
            { 0, 0, 2, 0 }
        };

        public IntPtr m_hHandle = IntPtr.Zero;
        public CDevice m_ObDevice = null;
        public CUserSystemData m_ObUserSystemData = null;
        public byte m_BID = 0;
        public bool m_bHasJumpToUserProgram = false;
        internal CCom m_ObCCom = null;

        /// <summary>
        /// On an open link: boot switch and option, handshake, GET (m_BID), GET_ID and the device
        /// row, the flash size register, then the user system data.
        /// </summary>
        public int Connect()
        {
            int nRet;
            m_ObDevice = null;
            if (m_ObCCom.m_BootSwitch == CCom.BootSwitch.AUTO)
            {
                EnterBootLoader(m_ObCCom.m_nBootOption);
            }
            if ((m_ObCCom.m_nType == 3) || (m_ObCCom.m_nType == 4))
            {
                nRet = ATBLLIB.ATBL_Init_BL(m_hHandle, m_ObCCom.m_nI2CAddr, m_ObCCom.m_nI2CRate, m_ObCCom.m_nI2CDutyCycle);
            }
            else
            {
                nRet = ATBLLIB.ATBL_Init_BL(m_hHandle);
            }
            if (nRet != ATBLLIB.SUCCESS)
            {
                return nRet;
            }
            ATBLLIB.Commands cmds;
            nRet = ATBLLIB.ATBL_GET(m_hHandle, out m_BID, out cmds);
            if (nRet != ATBLLIB.SUCCESS)
            {
                return nRet;
            }
            byte nSize;
            byte[] pID = new byte[4];
            nRet = ATBLLIB.ATBL_GET_ID(m_hHandle, out nSize, pID);
            if (nRet != ATBLLIB.SUCCESS)
            {
                return nRet;
            }
            uint nID = 0;
            for (int i = 0; i < nSize; i++)
            {
                nID = (nID << 8) | pID[i];
            }
            CDevice obDevice = CDevice.GetDevice(nID);
            if (obDevice == null)
            {
                return ATBLLIB.UNREOGNIZED_DEVICE;
            }
            int nFlashSize;
            nRet = ATBLLIB.TARGET_GetFlashSize(m_hHandle, FLASH_SIZE_ADDR, out nFlashSize);
            if (nRet != ATBLLIB.SUCCESS)
            {
                return nRet;
            }
            obDevice.m_IFlashSize = (uint)nFlashSize;
            m_ObDevice = obDevice;
            return GetUserSystemData();
        }

        /// <summary>
        /// BOOT0 active, a reset pulse, then the bootloader is given time to start.
        /// </summary>
        private void EnterBootLoader(int nOption)
        {
            SetLine(m_BootOptions[nOption, 0], m_BootOptions[nOption, 1]);
            SetLine(m_BootOptions[nOption, 2], m_BootOptions[nOption, 3]);
            Thread.Sleep(50);
            SetLine(m_BootOptions[nOption, 2], 1 - m_BootOptions[nOption, 3]);
            Thread.Sleep(50);
        }

        private void SetLine(int nLine, int nLevel)
        {
            if (nLine == 1)
            {
                ATBLLIB.ATBL_SetRts(m_hHandle, (byte)nLevel);
            }
            else if (nLine == 2)
            {
                ATBLLIB.ATBL_SetDtr(m_hHandle, (byte)nLevel);
            }
        }

        /// <summary>
        /// True when no chip has been identified or the link is closed.
        /// </summary>
        public bool IsNeedReeonnect()
        {
            return (m_ObDevice == null) || (ATBLLIB.Interface_is_Open(m_hHandle) == 0);
        }

        public int GetUID(byte[] uid)
        {
            IntPtr pData = Marshal.AllocHGlobal(12);
            int nRet = ATBLLIB.ATBL_UPLOAD(m_hHandle, UID_ADDR, pData, 12);
            if (nRet == ATBLLIB.SUCCESS)
            {
                Marshal.Copy(pData, uid, 0, 12);
            }
            Marshal.FreeHGlobal(pData);
            return nRet;
        }

        /// <summary>
        /// Erases the sectors the file's data covers, writes it and verifies it. Progress goes
        /// from 0 to 100 (reached on success). A file that is not valid Intel hex, or data outside
        /// the flash, gives INPUT_PARAMS_ERROR before anything is erased.
        /// </summary>
        public int DownloadHexFile(string strFile, DownloadProgressDelegate progress)
        {
            SortedList<uint, byte[]> lsBlocks = new SortedList<uint, byte[]>();
            int nRet = ReadHexFile(strFile, lsBlocks);
            if (nRet != ATBLLIB.SUCCESS)
            {
                return nRet;
            }
            uint nSectorSize = m_ObDevice.m_ISectorSize;
            uint nFlashEnd = CDevice.FLASH_BASE + m_ObDevice.m_IFlashSize * 1024;
            List<uint> lsSectors = new List<uint>();
            long nTotal = 0;
            foreach (KeyValuePair<uint, byte[]> kv in lsBlocks)
            {
                if ((kv.Key < CDevice.FLASH_BASE) || ((ulong)kv.Key + (ulong)kv.Value.Length > nFlashEnd))
                {
                    return ATBLLIB.INPUT_PARAMS_ERROR;
                }
                for (uint n = (kv.Key - CDevice.FLASH_BASE) / nSectorSize; n <= (kv.Key + (uint)kv.Value.Length - 1 - CDevice.FLASH_BASE) / nSectorSize; n++)
                {
                    if (!lsSectors.Contains(n))
                    {
                        lsSectors.Add(n);
                    }
                }
                nTotal += kv.Value.Length;
            }
            progress(0);
            byte[] pSectors = new byte[lsSectors.Count * 2];
            for (int i = 0; i < lsSectors.Count; i++)
            {
                pSectors[2 * i] = (byte)(lsSectors[i] >> 8);
                pSectors[2 * i + 1] = (byte)lsSectors[i];
            }
            nRet = ATBLLIB.ATBL_ERASE(m_hHandle, (ushort)lsSectors.Count, pSectors, nSectorSize);
            if (nRet != ATBLLIB.SUCCESS)
            {
                return nRet;
            }
            // Pass 0 writes, pass 1 verifies; each is half of the progress.
            long nDone = 0;
            int nPercent = 0;
            for (int nPass = 0; nPass < 2; nPass++)
            {
                foreach (KeyValuePair<uint, byte[]> kv in lsBlocks)
                {
                    for (int i = 0; i < kv.Value.Length; i += WRITE_CHUNK)
                    {
                        byte[] chunk = new byte[Math.Min(WRITE_CHUNK, kv.Value.Length - i)];
                        Array.Copy(kv.Value, i, chunk, 0, chunk.Length);
                        if (nPass == 0)
                        {
                            nRet = ATBLLIB.ATBL_DNLOAD(m_hHandle, kv.Key + (uint)i, chunk, (uint)chunk.Length, 0);
                        }
                        else
                        {
                            nRet = ATBLLIB.ATBL_VERIFY(m_hHandle, kv.Key + (uint)i, chunk, (uint)chunk.Length, 0);
                        }
                        if (nRet != ATBLLIB.SUCCESS)
                        {
                            return nRet;
                        }
                        nDone += chunk.Length;
                        if (nDone * 100 / (2 * nTotal) != nPercent)
                        {
                            nPercent = (int)(nDone * 100 / (2 * nTotal));
                            progress(nPercent);
                        }
                    }
                }
            }
            if (nPercent != 100)
            {
                progress(100);
            }
            return ATBLLIB.SUCCESS;
        }

        /// <summary>
        /// Reads an Intel hex file into contiguous blocks keyed by start address; ATBLLIB.SUCCESS
        /// or ATBLLIB.INPUT_PARAMS_ERROR for a bad file. Records: 00 data, 01 end of file (needed),
        /// 02 extended segment address (x16), 04 extended linear address (x65536), 03 and 05
        /// start addresses (ignored); each with its checksum. A later record overwrites an earlier
        /// one at the same address.
        /// </summary>
        internal static int ReadHexFile(string strFile, SortedList<uint, byte[]> lsBlocks)
        {
            SortedList<uint, byte[]> lsRecords = new SortedList<uint, byte[]>();
            uint nBase = 0;
            bool bEnd = false;
            try
            {
                foreach (string strLine in File.ReadAllLines(strFile))
                {
                    string str = strLine.Trim();
                    if (str.Length == 0)
                    {
                        continue;
                    }
                    if ((str[0] != ':') || (str.Length % 2 == 0))
                    {
                        return ATBLLIB.INPUT_PARAMS_ERROR;
                    }
                    byte[] bytes = new byte[str.Length / 2];
                    byte nSum = 0;
                    for (int i = 0; i < bytes.Length; i++)
                    {
                        bytes[i] = Convert.ToByte(str.Substring(1 + 2 * i, 2), 16);
                        nSum += bytes[i];
                    }
                    if ((bytes.Length < 5) || (bytes[0] != bytes.Length - 5) || (nSum != 0))
                    {
                        return ATBLLIB.INPUT_PARAMS_ERROR;
                    }
                    if (bytes[3] == 1)
                    {
                        bEnd = true;
                        break;
                    }
                    switch (bytes[3])
                    {
                        case 0:
                            if (bytes[0] > 0)
                            {
                                byte[] data = new byte[bytes[0]];
                                Array.Copy(bytes, 4, data, 0, data.Length);
                                lsRecords[nBase + (uint)((bytes[1] << 8) | bytes[2])] = data;
                            }
                            break;
                        case 2:
                            nBase = (uint)((bytes[4] << 8) | bytes[5]) << 4;
                            break;
                        case 4:
                            nBase = (uint)((bytes[4] << 8) | bytes[5]) << 16;
                            break;
                        case 3:
                        case 5:
                            break;
                        default:
                            return ATBLLIB.INPUT_PARAMS_ERROR;
                    }
                }
            }
            catch (Exception)
            {
                // Unreadable file, a character that is not a hex digit, or an address record
                // without its two bytes.
                return ATBLLIB.INPUT_PARAMS_ERROR;
            }
            if (!bEnd)
            {
                return ATBLLIB.INPUT_PARAMS_ERROR;
            }
            MemoryStream ms = null;
            uint nStart = 0;
            foreach (KeyValuePair<uint, byte[]> kv in lsRecords)
            {
                if ((ms == null) || (kv.Key > nStart + ms.Length))
                {
                    if (ms != null)
                    {
                        lsBlocks.Add(nStart, ms.ToArray());
                    }
                    ms = new MemoryStream();
                    nStart = kv.Key;
                }
                ms.Position = kv.Key - nStart;
                ms.Write(kv.Value, 0, kv.Value.Length);
            }
            if (ms != null)
            {
                lsBlocks.Add(nStart, ms.ToArray());
            }
            return ATBLLIB.SUCCESS;
        }

        /// <summary>
        /// Reads the chip's user system data and rebuilds m_ObUserSystemData from it.
        /// </summary>
        public int GetUserSystemData()
        {
            byte[] abData = new byte[m_ObDevice.m_UserSystemDataLength];
            int iResult = ATBLLIB.TARGET_GetUserSystemData(m_hHandle, m_ObDevice.m_UserSystemDataAddr, abData, m_ObDevice.m_UserSystemDataLength);
            if (iResult == ATBLLIB.SUCCESS)
            {
                m_ObUserSystemData = new CUserSystemData(m_ObDevice, abData);
            }
            return iResult;
        }

        public int SetUserSystemData()
        {
            byte[] abData = m_ObUserSystemData.GetBytes();
            return ATBLLIB.TARGET_SetUserSystemData(m_hHandle, m_ObDevice.m_UserSystemDataAddr, abData, abData.Length);
        }

        /// <summary>
        /// Writes the user system data bytes as bin, Intel hex or S-record (.s19, .srec), by the
        /// file's extension, at the chip's user system data address.
        /// </summary>
        public int SaveUserSystemDatatoFile(string strFile)
        {
            byte[] abData = m_ObUserSystemData.GetBytes();
            uint nAddr = m_ObDevice.m_UserSystemDataAddr;
            string strExt = Path.GetExtension(strFile).ToLower();
            try
            {
                if (strExt == ".bin")
                {
                    File.WriteAllBytes(strFile, abData);
                }
                else if (strExt == ".hex")
                {
                    File.WriteAllLines(strFile, GetHexFileLines(nAddr, abData));
                }
                else if (strExt == ".s19" || strExt == ".srec")
                {
                    File.WriteAllLines(strFile, GetSRecordFileLines(nAddr, abData));
                }
                else
                {
                    return ATBLLIB.INPUT_PARAMS_ERROR;
                }
            }
            catch (Exception)
            {
                return ATBLLIB.INPUT_PARAMS_ERROR;
            }
            return ATBLLIB.SUCCESS;
        }

        /// <summary>
        /// Reads a file written by SaveUserSystemDatatoFile into a new m_ObUserSystemData. Bytes
        /// the file does not give read as 0xFF; bytes outside the user system data are ignored.
        /// </summary>
        public int LoadUserSystemDataFromFile(string strFile)
        {
            uint nAddr = m_ObDevice.m_UserSystemDataAddr;
            byte[] abData = new byte[m_ObDevice.m_UserSystemDataLength];
            for (int i = 0; i < abData.Length; i++)
            {
                abData[i] = 0xFF;
            }
            string strExt = Path.GetExtension(strFile).ToLower();
            int iResult = ATBLLIB.SUCCESS;
            try
            {
                if (strExt == ".bin")
                {
                    byte[] abFile = File.ReadAllBytes(strFile);
                    Array.Copy(abFile, abData, Math.Min(abFile.Length, abData.Length));
                }
                else if (strExt == ".hex")
                {
                    SortedList<uint, byte[]> lsBlocks = new SortedList<uint, byte[]>();
                    iResult = ReadHexFile(strFile, lsBlocks);
                    foreach (KeyValuePair<uint, byte[]> block in lsBlocks)
                    {
                        CopyToUserSystemData(block.Key, block.Value, 0, block.Value.Length, nAddr, abData);
                    }
                }
                else if (strExt == ".s19" || strExt == ".srec")
                {
                    iResult = ReadSRecordFile(strFile, nAddr, abData);
                }
                else
                {
                    iResult = ATBLLIB.INPUT_PARAMS_ERROR;
                }
            }
            catch (Exception)
            {
                iResult = ATBLLIB.INPUT_PARAMS_ERROR;
            }
            if (iResult == ATBLLIB.SUCCESS)
            {
                m_ObUserSystemData = new CUserSystemData(m_ObDevice, abData);
            }
            return iResult;
        }

        private static void CopyToUserSystemData(uint nStart, byte[] abSource, int nIndex, int nCount, uint nAddr, byte[] abData)
        {
            for (int i = nIndex; i < nIndex + nCount; i++)
            {
                uint nOffset = nStart + (uint)(i - nIndex) - nAddr;
                if (nStart + (uint)(i - nIndex) >= nAddr && nOffset < abData.Length)
                {
                    abData[nOffset] = abSource[i];
                }
            }
        }

        /// <summary>
        /// An extended linear address record, data records of 16 bytes, and the end record.
        /// </summary>
        private static List<string> GetHexFileLines(uint nAddr, byte[] abData)
        {
            List<string> lsLine = new List<string>();
            lsLine.Add(GetRecordLine(":", new byte[] { 0x02, 0x00, 0x00, 0x04, (byte)(nAddr >> 24), (byte)(nAddr >> 16) }, false));
            for (int i = 0; i < abData.Length; i += 16)
            {
                int nCount = Math.Min(16, abData.Length - i);
                uint nLineAddr = nAddr + (uint)i;
                lsLine.Add(GetRecordLine(":", GetRecord(new byte[] { (byte)nCount, (byte)(nLineAddr >> 8), (byte)nLineAddr, 0x00 }, abData, i, nCount), false));
            }
            lsLine.Add(":00000001FF");
            return lsLine;
        }

        /// <summary>
        /// A header record, S3 data records of 16 bytes, and an S7 end record.
        /// </summary>
        private static List<string> GetSRecordFileLines(uint nAddr, byte[] abData)
        {
            List<string> lsLine = new List<string>();
            lsLine.Add(GetRecordLine("S0", new byte[] { 0x03, 0x00, 0x00 }, true));
            for (int i = 0; i < abData.Length; i += 16)
            {
                int nCount = Math.Min(16, abData.Length - i);
                uint nLineAddr = nAddr + (uint)i;
                lsLine.Add(GetRecordLine("S3", GetRecord(new byte[] { (byte)(nCount + 5), (byte)(nLineAddr >> 24), (byte)(nLineAddr >> 16), (byte)(nLineAddr >> 8), (byte)nLineAddr }, abData, i, nCount), true));
            }
            lsLine.Add(GetRecordLine("S7", new byte[] { 0x05, 0x00, 0x00, 0x00, 0x00 }, true));
            return lsLine;
        }

        private static byte[] GetRecord(byte[] abHead, byte[] abData, int nIndex, int nCount)
        {
            byte[] abRecord = new byte[abHead.Length + nCount];
            abHead.CopyTo(abRecord, 0);
            Array.Copy(abData, nIndex, abRecord, abHead.Length, nCount);
            return abRecord;
        }

        /// <summary>
        /// The record's bytes in hex and its checksum: the two's complement of their sum for
        /// Intel hex, the one's complement for S-record.
        /// </summary>
        private static string GetRecordLine(string strStart, byte[] abRecord, bool bSRecord)
        {
            StringBuilder sb = new StringBuilder(strStart);
            byte sum = 0;
            foreach (byte value in abRecord)
            {
                sb.Append(value.ToString("X2"));
                sum += value;
            }
            sb.Append((bSRecord ? (byte)~sum : (byte)(0x100 - sum)).ToString("X2"));
            return sb.ToString();
        }

        /// <summary>
        /// Copies the data of S1, S2 and S3 records into abData; a line that is not a record or a
        /// record with a wrong count or checksum makes the file bad.
        /// </summary>
        private static int ReadSRecordFile(string strFile, uint nAddr, byte[] abData)
        {
            foreach (string strLine in File.ReadAllLines(strFile))
            {
                string strRecord = strLine.Trim();
                if (strRecord.Length == 0)
                {
                    continue;
                }
                if (strRecord.Length < 4 || strRecord[0] != 'S' || strRecord.Length % 2 != 0)
                {
                    return ATBLLIB.INPUT_PARAMS_ERROR;
                }
                byte[] abRecord = new byte[(strRecord.Length - 2) / 2];
                byte sum = 0;
                for (int i = 0; i < abRecord.Length; i++)
                {
                    abRecord[i] = Convert.ToByte(strRecord.Substring(2 + i * 2, 2), 16);
                    sum += abRecord[i];
                }
                if (abRecord[0] != abRecord.Length - 1 || sum != 0xFF)
                {
                    return ATBLLIB.INPUT_PARAMS_ERROR;
                }
                int nAddrBytes = "123".IndexOf(strRecord[1]) + 2;
                if (nAddrBytes < 2)
                {
                    continue;
                }
                uint nStart = 0;
                for (int i = 1; i <= nAddrBytes; i++)
                {
                    nStart = (nStart << 8) | abRecord[i];
                }
                CopyToUserSystemData(nStart, abRecord, 1 + nAddrBytes, abRecord.Length - 2 - nAddrBytes, nAddr, abData);
            }
            return ATBLLIB.SUCCESS;
        }
    }
}
