/*
 * Wraps one ResourceManager, set by SetResource, and looks up message strings by name for the
 * current UI culture.
 */
using System;
using System.Resources;

namespace RenvaTix
{
    /// <summary>
    /// 提示信息字符串，按当前线程的界面语言（CurrentUICulture）从资源中读取
    /// </summary>
    public static class CInfoStringName
    {
        private static ResourceManager m_obResourceManager;

        public static void SetResource(string strBaseName, Type type)
        {
            m_obResourceManager = new ResourceManager(strBaseName, type.Assembly);
        }

        /// <summary>
        /// 资源中没有该名称时返回名称本身
        /// </summary>
        public static string GetInfoString(string strName)
        {
            // SetResource must run first, or the field is still null and this call throws.
            return m_obResourceManager.GetString(strName) ?? strName;
        }
    }
}
