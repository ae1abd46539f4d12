using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using RenteTo.Common.UI;
using HandyVault.Services.Plugin.Properties;

namespace HandyVault.Services.Plugin
{
    /// <summary>
    /// Dialog used for collecting input a password
    /// </summary>
    public sealed partial class PasswordDialog : Form
    {
        private bool requireNewPassword;

        private bool showConfirmPassword;

        private bool showNewPassword;

        private bool showOldPassword;

        /// <summary>
        /// Initializes a new instance of the <see cref="PasswordDialog"/> class.
        /// </summary>
        public PasswordDialog()
        {
            showOldPassword = true;

            // Set before InitializeComponent so the font-based auto scaling there works from this
            // font.
            Font = SystemFonts.IconTitleFont;

            InitializeComponent();
        }

        /// <summary>
        /// Gets or sets the name of the file to display back to the user.
        /// </summary>
        /// <value>The name of the file.</value>
        public string FileName
        {
            get { return fileNameLabel.Text; }
            set
            {
                // Only the bare file name is shown, so the getter returns the name without its
                // directory; a null, empty or malformed path throws here.
                var info = new FileInfo(value);
                fileNameLabel.Text = info.Name;
            }
        }

        /// <summary>
        /// Gets or sets the new password.
        /// </summary>
        /// <value>The new password.</value>
        public string NewPassword
        {
            get { return newPasswordTextBox.Text; }
            set { newPasswordTextBox.Text = value; }
        }

        /// <summary>
        /// Gets or sets the old password.
        /// </summary>
        /// <value>The old password.</value>
        public string OldPassword
        {
            get { return oldPasswordTextBox.Text; }
            set { oldPasswordTextBox.Text = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to show confirm password.
        /// </summary>
        /// <value><c>true</c> if [show confirm password]; otherwise, <c>false</c>.</value>
        public bool ShowConfirmPassword
        {
            get { return showConfirmPassword; }
            set { showConfirmPassword = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to show new password.
        /// </summary>
        /// <value><c>true</c> if [show new password]; otherwise, <c>false</c>.</value>
        public bool ShowNewPassword
        {
            get { return showNewPassword; }
            set
            {
                showNewPassword = value;

                // Hiding the new field forces the old field visible and drops the new-password
                // requirement, so at least one password row always shows; whichever setter runs
                // last wins.
                if (showNewPassword == false)
                {
                    showOldPassword = true;
                    requireNewPassword = false;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to show old password.
        /// </summary>
        /// <value><c>true</c> if [show old password]; otherwise, <c>false</c>.</value>
        public bool ShowOldPassword
        {
            get { return showOldPassword; }
            set
            {
                showOldPassword = value;

                // The reverse rule: hiding the old field forces the new one visible.
                if (showOldPassword == false)
                {
                    showNewPassword = true;
                }
            }
        }

        /// <summary>
        /// Handles the FormClosing event of the PasswordForm control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Forms.FormClosingEventArgs"/> instance containing the event data.</param>
        private void PasswordFormClosing(object sender, FormClosingEventArgs e)
        {
            if (requireNewPassword)
            {
                if (newPasswordTextBox.Text.Length == 0)
                {
                    e.Cancel = true;

                    RtlMessageBox.Show(
                        this,
                        Resources.PasswordDialog_PasswordIsRequired,
                        Resources.PasswordDialog_EnterPassword,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Asterisk);
                }
            }

            // Ordinal, case-sensitive comparison; two empty fields count as a match. This check
            // runs even when the one above has already cancelled, so both messages can appear in
            // turn.
            if (showConfirmPassword)
            {
                if (confirmTextBox.Text != newPasswordTextBox.Text)
                {
                    e.Cancel = true;

                    RtlMessageBox.Show(
                        this,
                        Resources.PasswordDialog_PasswordsDoNotMatch,
                        Resources.PasswordDialog_ConfirmPassword,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Asterisk);
                }
            }
        }

        /// <summary>
        /// Handles the Load event of the PasswordForm control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void PasswordFormLoad(object sender, EventArgs e)
        {
            // Reused by each block, and each block sets it again before use.
            var distanceToMove = 0;

            if (showOldPassword == false)
            {
                oldPasswordLabel.Visible = false;
                oldPasswordTextBox.Visible = false;

                // Measured before the new-password row moves up, so it is the full pitch between
                // the two rows; taken after the move, it would be zero.
                distanceToMove = newPasswordTextBox.Top - oldPasswordTextBox.Top;

                newPasswordLabel.Top -= distanceToMove;
                newPasswordTextBox.Top -= distanceToMove;
                confirmLabel.Top -= distanceToMove;
                confirmTextBox.Top -= distanceToMove;

                Height -= distanceToMove;
            }

            if (showNewPassword == false)
            {
                newPasswordLabel.Visible = false;
                newPasswordTextBox.Visible = false;

                // The setters never let both the old and new rows be hidden, so here the old row
                // is still in place and this is the original row pitch.
                distanceToMove = newPasswordTextBox.Top - oldPasswordTextBox.Top;

                Height -= distanceToMove;
            }

            if (showConfirmPassword == false)
            {
                confirmLabel.Visible = false;
                confirmTextBox.Visible = false;

                distanceToMove = confirmTextBox.Top - newPasswordTextBox.Top;

                Height -= distanceToMove;
            }
        }
    }
}
