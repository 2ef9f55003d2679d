using System.Collections.Generic;
using System.Windows.Forms;
using RenvaTix;

namespace ElroNex
{
    /// <summary>
    /// (SKELETON)
    /// </summary>
    public class MapingList : ListView
    {
        public void RemoveColumnR() { }
        public void SetBank3Size(int nSize) { }
        public void AddItems(CBootLoader obBootLoader) { }
        public void SetItemCheckedDelegate(ItemCheckedEventHandler handler) { }
        public void Check(List<int> lsIndex, bool bCheck) { }
        public void CheckAll(bool bCheck) { }
        public int GetItemsNum() { return 0; }
        public void RefreshIteamWValue() { }
    }
}
