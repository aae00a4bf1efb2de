using System.Windows.Forms;

namespace QUANETIX.UI
{
    /// <summary>
    /// Modal message boxes: error, information, warning, and a question answered OK or Cancel.
    /// The system box shows them, so the style (a colour theme) changes nothing on screen.
    /// </summary>
    public static class UIMessageDialog
    {
        public static void ShowErrorDialog(IWin32Window owner, string message, UIStyle style = UIStyle.Red)
        {
            MessageBox.Show(owner, message, "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public static void ShowInfoDialog(IWin32Window owner, string message, UIStyle style = UIStyle.Info)
        {
            MessageBox.Show(owner, message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        public static void ShowWarningDialog(IWin32Window owner, string message, UIStyle style = UIStyle.Warn)
        {
            MessageBox.Show(owner, message, "警告", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        /// <summary>True when the user answers OK.</summary>
        public static bool ShowAskDialog(IWin32Window owner, string message, UIStyle style = UIStyle.Blue)
        {
            return MessageBox.Show(owner, message, "询问", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK;
        }
    }
}
