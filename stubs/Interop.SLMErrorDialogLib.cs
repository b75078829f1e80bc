// Stand-in for the licence manager's error dialog (Interop.SLMErrorDialogLib), which is not on this
// machine: it shows the error in a plain message box. The program creates it from its CLSID, the
// Guid below, which Windows finds once this assembly is registered with regasm.
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Interop.SLMErrorDialogLib
{
    [ComVisible(true)]
    [Guid("65D9AFBE-931B-4C25-826D-21777D5D29E5")]
    public class SLMCommonErrorDialogObject
    {
        /// <summary>
        /// 1 shows the error as information rather than as a failure.
        /// </summary>
        public int InformationFlag { get; set; }

        public void Display(string licenseName, string error)
        {
            MessageBox.Show(error, licenseName, MessageBoxButtons.OK, InformationFlag == 1 ? MessageBoxIcon.Information : MessageBoxIcon.Error);
        }
    }
}
