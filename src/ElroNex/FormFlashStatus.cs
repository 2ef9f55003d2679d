using System.Windows.Forms;
using RenvaTix;

namespace ElroNex
{
    /// <summary>
    /// (SKELETON)
    /// </summary>
    public class FormFlashStatus : Form
    {
        public FormFlashStatus(FormMain obMainForm, CCom obCCom)
        {
        }
    }
}
