using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace RenvaTix
{
    /// <summary>
    /// Bootloader 操作: the handshake and identification of the chip on a link, its UID, and the
    /// download of an Intel hex file. Results are ATBLLIB codes, 0 for success.
    /// </summary>
    public partial class CBootLoader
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
    }
}
