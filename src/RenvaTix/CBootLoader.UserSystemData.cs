using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace RenvaTix
{
    /// <summary>
    /// Bootloader 用户系统数据操作 (merged into CBootLoader.cs at the end)
    /// </summary>
    public partial class CBootLoader
    {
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
