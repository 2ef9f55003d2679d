/*
 * Builds the rows of the EPP list from the device's sector ranges and keeps the W column in step
 * with the boot loader's user system data. AddItems must run before RefreshIteamWValue, because
 * AddItems stores the boot loader that the refresh reads. SetBank3Size must run before AddItems
 * for the bank 3 row to appear. Check and CheckAll set a flag around their loops, and
 * OnItemChecked tests that flag.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using RenvaTix;

namespace ElroNex
{
    /// <summary>
    /// The EPP sector list: one row per protection bit with the flash sectors and addresses it
    /// covers, then a bank 3 row when a bank 3 size is set. "W" shows whether the boot loader's
    /// user system data protects the row. The item handler hears only the user's own checks,
    /// not those made by Check and CheckAll.
    /// </summary>
    public class MapingList : ListView
    {
        private const uint FLASH_BASE = 0x08000000;
        private const uint BANK3_BASE = 0x08400000;
        /// <summary>
        /// Index of the W sub-item in each row; the columns are EPP 0, Sector 1, Address 2, W 3 and
        /// R 4.
        /// </summary>
        private const int COLUMN_W = 3;

        private int m_Bank3Size = 0;   //KB
        private CBootLoader m_ObBootLoader = null;
        private ColumnHeader m_ColumnR = null;
        private ItemCheckedEventHandler m_ItemCheckedHandler = null;
        private bool m_bChecking = false;

        public MapingList()
        {
            View = View.Details;
            FullRowSelect = true;
            GridLines = true;
            Columns.Add("EPP", 40);
            Columns.Add("Sector", 70);
            Columns.Add("Address", 150);
            Columns.Add("W", 40);
            m_ColumnR = Columns.Add("R", 40);
        }

        public void RemoveColumnR()
        {
            Columns.Remove(m_ColumnR);
        }

        public void SetBank3Size(int nSize)
        {
            m_Bank3Size = nSize;
        }

        public void AddItems(CBootLoader obBootLoader)
        {
            m_ObBootLoader = obBootLoader;
            uint nSectorSize = obBootLoader.m_ObDevice.m_ISectorSize;
            Items.Clear();
            foreach (int[] anRange in CUserSystemData.GetEPPSectorRanges(obBootLoader.m_ObDevice))
            {
                // With a sector size of 2048, range {4, 7} gives the label "4-7", a start of
                // 0x08000000 + 4 * 2048 = 0x08002000 and a size of 4 * 2048 = 8192, shown as
                // 0x08002000-0x08003FFF; a range {2, 2} is labelled just "2".
                AddItem(anRange[0] == anRange[1] ? anRange[0].ToString() : anRange[0] + "-" + anRange[1], FLASH_BASE + (uint)anRange[0] * nSectorSize, (uint)(anRange[1] + 1 - anRange[0]) * nSectorSize);
            }
            if (m_Bank3Size != 0)
            {
                // The size is kept in KB, so 64 becomes 65536 bytes and the row reads
                // 0x08400000-0x0840FFFF.
                AddItem("Bank3", BANK3_BASE, (uint)m_Bank3Size * 1024);
            }
            RefreshIteamWValue();
        }

        public void SetItemCheckedDelegate(ItemCheckedEventHandler handler)
        {
            m_ItemCheckedHandler = handler;
        }

        public void Check(List<int> lsIndex, bool bCheck)
        {
            m_bChecking = true;
            foreach (int nIndex in lsIndex)
            {
                Items[nIndex].Checked = bCheck;
            }
            m_bChecking = false;
        }

        public void CheckAll(bool bCheck)
        {
            m_bChecking = true;
            foreach (ListViewItem item in Items)
            {
                item.Checked = bCheck;
            }
            m_bChecking = false;
        }

        public int GetItemsNum()
        {
            return Items.Count;
        }

        public void RefreshIteamWValue()
        {
            // The returned list holds the indices of protected rows; any row not in it shows No.
            List<int> lsProtected = m_ObBootLoader.m_ObUserSystemData.GetEPPMapSectorIndex(Items.Count);
            foreach (ListViewItem item in Items)
            {
                item.SubItems[COLUMN_W].Text = lsProtected.Contains(item.Index) ? "Yes" : "No";
            }
        }

        protected override void OnItemChecked(ItemCheckedEventArgs e)
        {
            // The base call raises the ItemChecked event for ordinary subscribers every time; the
            // flag filters only the delegate set here.
            base.OnItemChecked(e);
            if (!m_bChecking && m_ItemCheckedHandler != null)
            {
                m_ItemCheckedHandler(this, e);
            }
        }

        private void AddItem(string strSectors, uint nStart, uint nSize)
        {
            // The first column holds the row's position, which is also the index
            // RefreshIteamWValue looks up; the W cell stays empty until that refresh runs.
            ListViewItem item = new ListViewItem(Items.Count.ToString());
            item.SubItems.Add(strSectors);
            item.SubItems.Add(string.Format("0x{0:X8}-0x{1:X8}", nStart, nStart + nSize - 1));
            item.SubItems.Add(string.Empty);
            Items.Add(item);
        }
    }
}
