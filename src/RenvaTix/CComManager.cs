using System;
using System.Collections.Generic;

namespace RenvaTix
{
    /// <summary>
    /// 端口管理 (SKELETON)
    /// </summary>
    public static class CComManager
    {
        public static void SetInterfaceType(int nType) { }
        public static List<CCom> getCom(int nNum) { return new List<CCom>(); }
    }
}
