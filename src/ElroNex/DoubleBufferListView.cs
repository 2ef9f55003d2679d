using System.Windows.Forms;

namespace ElroNex
{
    /// <summary>
    /// (SKELETON)
    /// </summary>
    public class DoubleBufferListView : ListView
    {
    }
}
