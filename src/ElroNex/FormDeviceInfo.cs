using System.Windows.Forms;
using RenvaTix;

namespace ElroNex
{
    /// <summary>
    /// (SKELETON)
    /// </summary>
    public class FormDeviceInfo : Form
    {
        public FormDeviceInfo(FormMain obMainForm, CCom obCCom)
        {
        }
    }
}
