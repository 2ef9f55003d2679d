using System;

namespace RenvaTix
{
    /// <summary>
    /// 提示信息字符串 (SKELETON)
    /// </summary>
    public static class CInfoStringName
    {
        public static void SetResource(string strBaseName, Type type) { }
        public static string GetInfoString(string strName) { return strName; }
    }
}
