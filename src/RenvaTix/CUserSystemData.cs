using System;
using System.Collections.Generic;

namespace RenvaTix
{
    /// <summary>
    /// 用户系统数据 (SKELETON)
    /// </summary>
    public class CUserSystemData
    {
        public byte FAP = 0xA5;
        public byte SSB = 0xFF;
        public byte[] DATA = new byte[2];
        public byte[] EPP = new byte[8];
        public byte EOPB0 = 0xFF;
        public byte BANK3KEY0, BANK3KEY1, BANK3KEY2, BANK3KEY3, BANK3KEY4, BANK3KEY5, BANK3KEY6, BANK3KEY7;
        public bool m_BnWDT_ATO_EN, m_BnDEPSLP_RST, m_BnSTDBY_RST, m_BBFB2, m_BnWDT_DEPSLP, m_BnWDT_STDBY, m_SRAM_Parity;

        public void SetFAP(byte fap) { }
        public void SetSSB(bool nWDT_ATO_EN, bool nDEPSLP_RST, bool nSTDBY_RST, bool BBFB2, bool nWDT_DEPSLP, bool nWDT_STDBY, bool SRAM_Parity) { }
        public void SetData(byte[] data) { }
        public void SetEPP(int nIndex, bool bProtect) { }
        public void SetEPP(bool bAll, bool bBank3) { }
        public void SetEOPB0(byte eopb0) { }
        public void SetBANK3KEY0(byte v) { }
        public void SetBANK3KEY1(byte v) { }
        public void SetBANK3KEY2(byte v) { }
        public void SetBANK3KEY3(byte v) { }
        public void SetBANK3KEY4(byte v) { }
        public void SetBANK3KEY5(byte v) { }
        public void SetBANK3KEY6(byte v) { }
        public void SetBANK3KEY7(byte v) { }
        public List<int> GetEPPMapSectorIndex(int nItems) { return new List<int>(); }
        public bool GetAllSectorsISEPPStatus(bool bBank3) { return false; }
        public static int GetUserSystemDataDATALength(ShareParameter.MCUSERIALS serials, byte bid, int nSectorSize) { return 2; }
    }
}
