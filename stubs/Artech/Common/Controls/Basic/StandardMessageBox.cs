// Stand-in for the host IDE SDK: the IDE's standard message boxes (plain Windows Forms message boxes).
using System.Windows.Forms;

namespace Artech.Common.Controls.Basic
{
    public static class StandardMessageBox
    {
        /// <summary>A warning the user accepts (OK: true) or declines (Cancel: false).</summary>
        public static bool WarningOkCancel(string text) =>
            MessageBox.Show(text, Application.ProductName, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.OK;

        /// <summary>A question the user answers Yes, No or Cancel.</summary>
        public static DialogResult YesNoCancel(string text) =>
            MessageBox.Show(text, Application.ProductName, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
    }
}
