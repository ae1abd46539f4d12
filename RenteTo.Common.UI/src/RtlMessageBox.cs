using System;
using System.Globalization;
using System.Windows.Forms;

namespace RenteTo.Common.UI
{
    /// <summary>
    /// Use RtlMessageBox to show message to user
    /// </summary>
    public static class RtlMessageBox
    {
        /// <summary>
        /// Shows the specified message box.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="icon">The icon.</param>
        /// <returns></returns>
        public static DialogResult Show(string text, MessageBoxIcon icon)
        {
            return Show((IWin32Window)null, text, MessageBoxButtons.OK, icon);
        }

        /// <summary>
        /// Shows the specified exception.
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <param name="exception">The exception.</param>
        public static void Show(IWin32Window owner, Exception exception)
        {
            if (exception != null)
            {
                Show(owner, exception.Message, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Shows the specified message box.
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <param name="text">The text.</param>
        /// <param name="icon">The icon.</param>
        /// <returns></returns>
        public static DialogResult Show(IWin32Window owner, string text, MessageBoxIcon icon)
        {
            return Show(owner, text, MessageBoxButtons.OK, icon);
        }

        /// <summary>
        /// Shows the specified message box.
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <param name="text">The text.</param>
        /// <param name="buttons">The buttons.</param>
        /// <param name="icon">The icon.</param>
        /// <returns></returns>
        public static DialogResult Show(IWin32Window owner, string text, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return Show(owner, text, Application.ProductName, buttons, icon);
        }

        /// <summary>
        /// Shows the specified message box.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="caption">The caption.</param>
        /// <param name="buttons">The buttons.</param>
        /// <param name="icon">The icon.</param>
        /// <returns></returns>
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return Show(null, text, caption, buttons, icon);
        }

        /// <summary>
        /// Shows the specified message box.
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <param name="text">The text.</param>
        /// <param name="caption">The caption.</param>
        /// <param name="buttons">The buttons.</param>
        /// <param name="icon">The icon.</param>
        /// <returns></returns>
        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            MessageBoxOptions options = 0;

            Control control = owner as Control;
            bool isRtl = (control != null && control.RightToLeft == RightToLeft.Yes)
                || CultureInfo.CurrentUICulture.TextInfo.IsRightToLeft;

            if (isRtl)
            {
                options |= MessageBoxOptions.RightAlign | MessageBoxOptions.RtlReading;
            }

            return MessageBox.Show(owner, text, caption, buttons, icon,
                MessageBoxDefaultButton.Button1, options);
        }
    }
}
