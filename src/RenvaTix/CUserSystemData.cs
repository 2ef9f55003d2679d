using System;
using System.Collections.Generic;

namespace RenvaTix
{
    /// <summary>
    /// 用户系统数据: the option bytes of one chip. Each field is a value byte followed by its
    /// complement byte: FAP at 0, SSB at 2, DATA0 and DATA1 at 4 and 6, EPP0 to EPP3 at 8 to 14,
    /// EOPB0 at 16, BANK3KEY0 to BANK3KEY7 at 20 to 34, EPP4 to EPP7 at 36 to 42, and in a 512-byte
    /// area DATA2 onwards from 44. Fields a series lacks keep the bytes that were read.
    /// </summary>
    public class CUserSystemData
    {
        public byte FAP = 0xA5;
        public byte SSB = 0xFF;
        public byte[] DATA = null;
        public byte[] EPP = new byte[8];
        public byte EOPB0 = 0xFF;
        public byte BANK3KEY0 = 0xFF, BANK3KEY1 = 0xFF, BANK3KEY2 = 0xFF, BANK3KEY3 = 0xFF;
        public byte BANK3KEY4 = 0xFF, BANK3KEY5 = 0xFF, BANK3KEY6 = 0xFF, BANK3KEY7 = 0xFF;
        /// <summary>
        /// SSB bits 0, 1, 2, 3, 5, 6 and 7; bit 4 is kept as read.
        /// </summary>
        public bool m_BnWDT_ATO_EN, m_BnDEPSLP_RST, m_BnSTDBY_RST, m_BBFB2, m_BnWDT_DEPSLP, m_BnWDT_STDBY, m_SRAM_Parity;

        private CDevice m_ObDevice = null;
        private byte[] m_abImage = null;
        /// <summary>
        /// Number of EPP bits that protect flash; the bank 3 bit, where there is one, follows them.
        /// </summary>
        private int m_iEPPItems = 0;

        /// <summary>
        /// Reads the fields from the bytes the chip or a file holds.
        /// </summary>
        public CUserSystemData(CDevice obDevice, byte[] abImage)
        {
            m_ObDevice = obDevice;
            m_abImage = (byte[])abImage.Clone();
            m_iEPPItems = GetEPPSectorRanges(obDevice).Count;

            FAP = abImage[0];
            SSB = abImage[2];
            m_BnWDT_ATO_EN = (SSB & 0x01) != 0;
            m_BnDEPSLP_RST = (SSB & 0x02) != 0;
            m_BnSTDBY_RST = (SSB & 0x04) != 0;
            m_BBFB2 = (SSB & 0x08) != 0;
            m_BnWDT_DEPSLP = (SSB & 0x20) != 0;
            m_BnWDT_STDBY = (SSB & 0x40) != 0;
            m_SRAM_Parity = (SSB & 0x80) != 0;
            DATA = new byte[GetUserSystemDataDATALength(obDevice.m_MCUSerials, 0, (int)obDevice.m_ISectorSize)];
            for (int i = 0; i < DATA.Length; i++)
            {
                DATA[i] = abImage[GetDataOffset(i)];
            }
            for (int i = 0; i < 8; i++)
            {
                EPP[i] = (i < 4 || HasEPP4to7()) ? abImage[GetEPPOffset(i)] : (byte)0xFF;
            }
            if (HasEOPB0AndKeys())
            {
                EOPB0 = abImage[16];
                BANK3KEY0 = abImage[20];
                BANK3KEY1 = abImage[22];
                BANK3KEY2 = abImage[24];
                BANK3KEY3 = abImage[26];
                BANK3KEY4 = abImage[28];
                BANK3KEY5 = abImage[30];
                BANK3KEY6 = abImage[32];
                BANK3KEY7 = abImage[34];
            }
        }

        /// <summary>
        /// The bytes to write to the chip or a file.
        /// </summary>
        public byte[] GetBytes()
        {
            byte[] abImage = (byte[])m_abImage.Clone();
            SetPair(abImage, 0, FAP);
            SetPair(abImage, 2, SSB);
            for (int i = 0; i < DATA.Length; i++)
            {
                SetPair(abImage, GetDataOffset(i), DATA[i]);
            }
            for (int i = 0; i < (HasEPP4to7() ? 8 : 4); i++)
            {
                SetPair(abImage, GetEPPOffset(i), EPP[i]);
            }
            if (HasEOPB0AndKeys())
            {
                SetPair(abImage, 16, EOPB0);
                byte[] abKey = { BANK3KEY0, BANK3KEY1, BANK3KEY2, BANK3KEY3, BANK3KEY4, BANK3KEY5, BANK3KEY6, BANK3KEY7 };
                for (int i = 0; i < 8; i++)
                {
                    SetPair(abImage, 20 + i * 2, abKey[i]);
                }
            }
            return abImage;
        }

        public void SetFAP(byte fap)
        {
            FAP = fap;
        }

        public void SetSSB(bool nWDT_ATO_EN, bool nDEPSLP_RST, bool nSTDBY_RST, bool BBFB2, bool nWDT_DEPSLP, bool nWDT_STDBY, bool SRAM_Parity)
        {
            m_BnWDT_ATO_EN = nWDT_ATO_EN;
            m_BnDEPSLP_RST = nDEPSLP_RST;
            m_BnSTDBY_RST = nSTDBY_RST;
            m_BBFB2 = BBFB2;
            m_BnWDT_DEPSLP = nWDT_DEPSLP;
            m_BnWDT_STDBY = nWDT_STDBY;
            m_SRAM_Parity = SRAM_Parity;
            SSB = (byte)((SSB & 0x10) | (nWDT_ATO_EN ? 0x01 : 0) | (nDEPSLP_RST ? 0x02 : 0) | (nSTDBY_RST ? 0x04 : 0) |
                (BBFB2 ? 0x08 : 0) | (nWDT_DEPSLP ? 0x20 : 0) | (nWDT_STDBY ? 0x40 : 0) | (SRAM_Parity ? 0x80 : 0));
        }

        /// <summary>
        /// Takes as many bytes as the series holds; the grid pads its last row with 0xFF.
        /// </summary>
        public void SetData(byte[] data)
        {
            Array.Copy(data, DATA, Math.Min(data.Length, DATA.Length));
        }

        /// <summary>
        /// Item n of the sector list is bit n % 8 of EPP[n / 8]; a protected item's bit is 0.
        /// </summary>
        public void SetEPP(int nIndex, bool bProtect)
        {
            if (bProtect)
            {
                EPP[nIndex / 8] &= (byte)~(1 << (nIndex % 8));
            }
            else
            {
                EPP[nIndex / 8] |= (byte)(1 << (nIndex % 8));
            }
        }

        /// <summary>
        /// Sets every flash item, and the bank 3 item when bBank3 is true.
        /// </summary>
        public void SetEPP(bool bAll, bool bBank3)
        {
            for (int i = 0; i < m_iEPPItems + (bBank3 ? 1 : 0); i++)
            {
                SetEPP(i, bAll);
            }
        }

        public void SetEOPB0(byte eopb0)
        {
            EOPB0 = eopb0;
        }

        public void SetBANK3KEY0(byte v) { BANK3KEY0 = v; }
        public void SetBANK3KEY1(byte v) { BANK3KEY1 = v; }
        public void SetBANK3KEY2(byte v) { BANK3KEY2 = v; }
        public void SetBANK3KEY3(byte v) { BANK3KEY3 = v; }
        public void SetBANK3KEY4(byte v) { BANK3KEY4 = v; }
        public void SetBANK3KEY5(byte v) { BANK3KEY5 = v; }
        public void SetBANK3KEY6(byte v) { BANK3KEY6 = v; }
        public void SetBANK3KEY7(byte v) { BANK3KEY7 = v; }

        /// <summary>
        /// The indexes, below nItems, of the protected items of the sector list.
        /// </summary>
        public List<int> GetEPPMapSectorIndex(int nItems)
        {
            List<int> lsIndex = new List<int>();
            for (int i = 0; i < nItems; i++)
            {
                if ((EPP[i / 8] & (1 << (i % 8))) == 0)
                {
                    lsIndex.Add(i);
                }
            }
            return lsIndex;
        }

        public bool GetAllSectorsISEPPStatus(bool bBank3)
        {
            int nItems = m_iEPPItems + (bBank3 ? 1 : 0);
            return GetEPPMapSectorIndex(nItems).Count == nItems;
        }

        /// <summary>
        /// DATA0 and DATA1, and in a 512-byte area one more byte for each pair from offset 44.
        /// The boot loader version and the sector size do not change it.
        /// </summary>
        public static int GetUserSystemDataDATALength(ShareParameter.MCUSERIALS serials, byte bid, int nSectorSize)
        {
            switch (serials)
            {
                case ShareParameter.MCUSERIALS.AT32F403A:
                case ShareParameter.MCUSERIALS.AT32F407:
                case ShareParameter.MCUSERIALS.AT32F435:
                case ShareParameter.MCUSERIALS.AT32F437:
                case ShareParameter.MCUSERIALS.AT32F423:
                case ShareParameter.MCUSERIALS.AT32F405:
                    return 2 + (512 - 44) / 2;
                default:
                    return 2;
            }
        }

        /// <summary>
        /// The first and last sector each EPP flash bit protects: 4 KB (at least one sector) per
        /// bit, the last of the 32 bits (64 on F435/F437) taking every sector left.
        /// </summary>
        internal static List<int[]> GetEPPSectorRanges(CDevice obDevice)
        {
            int nBits = IsEPP8Bytes(obDevice.m_MCUSerials) ? 64 : 32;
            int nSectors = (int)(obDevice.m_IFlashSize * 1024 / obDevice.m_ISectorSize);
            int nPerBit = Math.Max(1, 4096 / (int)obDevice.m_ISectorSize);
            List<int[]> lsRange = new List<int[]>();
            for (int i = 0; i * nPerBit < nSectors; i++)
            {
                if (i == nBits - 1)
                {
                    lsRange.Add(new int[] { i * nPerBit, nSectors - 1 });
                    break;
                }
                lsRange.Add(new int[] { i * nPerBit, Math.Min(i * nPerBit + nPerBit, nSectors) - 1 });
            }
            return lsRange;
        }

        private static bool IsEPP8Bytes(ShareParameter.MCUSERIALS serials)
        {
            return serials == ShareParameter.MCUSERIALS.AT32F435 || serials == ShareParameter.MCUSERIALS.AT32F437;
        }

        /// <summary>
        /// EPP4 to EPP7 are stored on F435/F437, and on a part with bank 3 for its bit (bit 32).
        /// </summary>
        private bool HasEPP4to7()
        {
            return IsEPP8Bytes(m_ObDevice.m_MCUSerials) || m_ObDevice.m_haveBank3;
        }

        /// <summary>
        /// The series whose page shows the SRAM size and the key group.
        /// </summary>
        private bool HasEOPB0AndKeys()
        {
            switch (m_ObDevice.m_MCUSerials)
            {
                case ShareParameter.MCUSERIALS.AT32F403_1:
                case ShareParameter.MCUSERIALS.AT32F403_2:
                case ShareParameter.MCUSERIALS.AT32F413:
                case ShareParameter.MCUSERIALS.AT32F403A:
                case ShareParameter.MCUSERIALS.AT32F407:
                case ShareParameter.MCUSERIALS.AT32F435:
                case ShareParameter.MCUSERIALS.AT32F437:
                    return true;
                default:
                    return false;
            }
        }

        private static int GetDataOffset(int nIndex)
        {
            return nIndex < 2 ? 4 + nIndex * 2 : 44 + (nIndex - 2) * 2;
        }

        private static int GetEPPOffset(int nIndex)
        {
            return nIndex < 4 ? 8 + nIndex * 2 : 36 + (nIndex - 4) * 2;
        }

        private static void SetPair(byte[] abImage, int nOffset, byte value)
        {
            abImage[nOffset] = value;
            abImage[nOffset + 1] = (byte)~value;
        }
    }
}
