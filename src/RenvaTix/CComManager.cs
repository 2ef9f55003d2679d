using System;
using System.Collections.Generic;
using System.Linq;

namespace RenvaTix
{
    /// <summary>
    /// 端口管理: the interface type of the library and the list of links.
    /// </summary>
    public static class CComManager
    {
        private static int m_nInterfaceType = 0;
        private static List<CCom> m_lsLastCom = new List<CCom>();
        private static List<CCom> m_lsHeldCom = new List<CCom>();   //links callers opened and still hold

        /// <summary>
        /// 0 serial, 2 USB DFU, 3 and 4 I2C (through a serial port).
        /// </summary>
        public static void SetInterfaceType(int nType)
        {
            m_nInterfaceType = nType;
            ATBLLIB.TARGET_SetComIntType((byte)nType);
        }

        /// <summary>
        /// Serial and I2C types: the ports COM1..COMn that open, each left open (callers close
        /// them), and, not opened, those a caller's link still holds open (a failed connect keeps
        /// its port until the next Next), since they exist though no other link opens them. Ports
        /// of the previous listing that no caller has opened since are closed first, so that a
        /// listing nobody took (the connection page's last refresh) does not hold them.
        /// DFU: one link per device index 0..n-1, not opened, with no port name.
        /// </summary>
        public static List<CCom> getCom(int nNum)
        {
            List<CCom> lsCCom = new List<CCom>();
            foreach (CCom obCCom in m_lsLastCom)
            {
                if (!obCCom.m_bOpenedByCaller)
                {
                    obCCom.Close();
                }
            }
            m_lsHeldCom = m_lsHeldCom.Concat(m_lsLastCom.Where(c => c.m_bOpenedByCaller)).Where(c => c.IsOpen()).Distinct().ToList();
            for (int i = 0; i < nNum; i++)
            {
                CCom obCCom = new CCom();
                obCCom.m_nType = m_nInterfaceType;
                if (m_nInterfaceType == 2)
                {
                    obCCom.m_nPortNum = i;
                    lsCCom.Add(obCCom);
                    continue;
                }
                obCCom.m_nPortNum = i + 1;
                obCCom.m_StrPortName = "COM" + (i + 1);
                if (obCCom.OpenPort() == ATBLLIB.SUCCESS || m_lsHeldCom.Exists(c => c.m_nType == m_nInterfaceType && c.m_StrPortName == obCCom.m_StrPortName))
                {
                    lsCCom.Add(obCCom);
                }
            }
            // A copy: the caller may change the list it gets (FormConnection empties it for USB
            // DFU), and the ports of this listing must still be released by the next one.
            m_lsLastCom = new List<CCom>(lsCCom);
            return lsCCom;
        }
    }
}
