using System.ComponentModel;
using System.Windows.Forms;
using HandyVault.Services.Plugin.Properties;

namespace HandyVault.Services.Plugin
{
    public sealed partial class PasswordDialog
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components;

        /// <summary>
        /// Label used for new password.
        /// The control name must match the variable used in the form.
        /// </summary>
        private Label newPasswordLabel;

        /// <summary>
        /// TextBox used for entering the new password.
        /// The control name must match the variable used in the form.
        /// </summary>
        private TextBox newPasswordTextBox;

        /// <summary>
        /// Button used for accepting the user input.
        /// The control name must match the variable used in the form.
        /// </summary>
        private Button okButton;

        /// <summary>
        /// Button used for cancelling the user input.
        /// The control name must match the variable used in the form.
        /// </summary>
        private Button cancelButton;

        /// <summary>
        /// Label used for file name.
        /// The control name must match the variable used in the form.
        /// </summary>
        private Label fileNameLabel;

        /// <summary>
        /// Label used for confirm password.
        /// The control name must match the variable used in the form.
        /// </summary>
        private Label confirmLabel;

        /// <summary>
        /// TextBox used for confirming the new password.
        /// The control name must match the variable used in the form.
        /// </summary>
        private TextBox confirmTextBox;

        /// <summary>
        /// Label used for file.
        /// The control name must match the variable used in the form.
        /// </summary>
        private Label fileLabel;

        /// <summary>
        /// Label used for old password.
        /// The control name must match the variable used in the form.
        /// </summary>
        private Label oldPasswordLabel;

        /// <summary>
        /// TextBox used for entering the old password.
        /// The control name must match the variable used in the form.
        /// </summary>
        private TextBox oldPasswordTextBox;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">if set to <c>true</c> [disposing].</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(PasswordDialog));
            newPasswordLabel = new Label();
            newPasswordTextBox = new TextBox();
            okButton = new Button();
            cancelButton = new Button();
            fileNameLabel = new Label();
            confirmLabel = new Label();
            confirmTextBox = new TextBox();
            fileLabel = new Label();
            oldPasswordLabel = new Label();
            oldPasswordTextBox = new TextBox();
            SuspendLayout();
            // 
            // newPasswordLabel
            // 
            resources.ApplyResources(newPasswordLabel, "newPasswordLabel");
            newPasswordLabel.Name = "newPasswordLabel";
            // 
            // newPasswordTextBox
            // 
            resources.ApplyResources(newPasswordTextBox, "newPasswordTextBox");
            newPasswordTextBox.Name = "newPasswordTextBox";
            // 
            // okButton
            // 
            resources.ApplyResources(okButton, "okButton");
            okButton.DialogResult = DialogResult.OK;
            okButton.Name = "okButton";
            okButton.UseVisualStyleBackColor = true;
            // 
            // cancelButton
            // 
            resources.ApplyResources(cancelButton, "cancelButton");
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.Name = "cancelButton";
            cancelButton.UseVisualStyleBackColor = true;
            // 
            // fileNameLabel
            // 
            resources.ApplyResources(fileNameLabel, "fileNameLabel");
            fileNameLabel.Name = "fileNameLabel";
            // 
            // confirmLabel
            // 
            resources.ApplyResources(confirmLabel, "confirmLabel");
            confirmLabel.Name = "confirmLabel";
            // 
            // confirmTextBox
            // 
            resources.ApplyResources(confirmTextBox, "confirmTextBox");
            confirmTextBox.Name = "confirmTextBox";
            // 
            // fileLabel
            // 
            resources.ApplyResources(fileLabel, "fileLabel");
            fileLabel.Name = "fileLabel";
            // 
            // oldPasswordLabel
            // 
            resources.ApplyResources(oldPasswordLabel, "oldPasswordLabel");
            oldPasswordLabel.Name = "oldPasswordLabel";
            // 
            // oldPasswordTextBox
            // 
            resources.ApplyResources(oldPasswordTextBox, "oldPasswordTextBox");
            oldPasswordTextBox.Name = "oldPasswordTextBox";
            // 
            // PasswordDialog
            // 
            AcceptButton = okButton;
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = cancelButton;
            Controls.Add(cancelButton);
            Controls.Add(okButton);
            Controls.Add(confirmTextBox);
            Controls.Add(oldPasswordTextBox);
            Controls.Add(newPasswordTextBox);
            Controls.Add(fileNameLabel);
            Controls.Add(confirmLabel);
            Controls.Add(oldPasswordLabel);
            Controls.Add(fileLabel);
            Controls.Add(newPasswordLabel);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "PasswordForm";
            FormClosing += new FormClosingEventHandler(PasswordFormClosing);
            Load += new System.EventHandler(PasswordFormLoad);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
