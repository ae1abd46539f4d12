/*
 * Runs a Windows Forms dialog that builds a random password from four editable character sets,
 * each with a minimum and maximum count, within a chosen length range. The per-set ValueChanged
 * handlers keep each minimum at or below its maximum, then call SetMinimum or SetMaximum, which
 * tie the length range to the sums of those counts. The Load handler fills in the default counts
 * and generates a first password. A generate click places each set's minimum, adds random extras
 * up to a drawn length, and shuffles the result into the password box. OK and Cancel close the
 * dialog with their DialogResult, and the caller then reads Password.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;

namespace HandyVault.Services.Plugin.Extras
{
	public sealed class PasswordGenerator : Form
	{
		/// <summary>
		/// Dispose releases this container only when it is non-null; InitializeComponent never
		/// assigns it.
		/// </summary>
		private IContainer components;
		/// <summary>
		/// Length range spinners; their Minimum and Maximum are moved by SetMinimum and SetMaximum,
		/// not set in Load.
		/// </summary>
		private NumericUpDown maximumPasswordNumericUpDown;
		private NumericUpDown minimumPasswordNumericUpDown;
		private GroupBox optionsGroupBox;
		private Label maximumLabel;
		private Label minimumLabel;
		/// <summary>
		/// Per-set minimum counts, each kept at or below the matching maximum by the ValueChanged
		/// handlers.
		/// </summary>
		private NumericUpDown minimumSpecialNumericUpDown;
		private NumericUpDown minimumNumbersNumericUpDown;
		private NumericUpDown minimumLowerNumericUpDown;
		private NumericUpDown minimumUpperNumericUpDown;
		private NumericUpDown maximumSpecialNumericUpDown;
		private NumericUpDown maximumNumbersNumericUpDown;
		private NumericUpDown maximumLowerNumericUpDown;
		private NumericUpDown maximumUpperNumericUpDown;
		private Label specialLabel;
		private Label numbersLabel;
		private Label lowerLabel;
		private Label upperLabel;
		/// <summary>
		/// The four character pools that the generator picks from. Each starts read-only and has no
		/// tab stop, so it can only be edited after a click.
		/// </summary>
		private TextBox specialTextBox;
		private TextBox numbersTextBox;
		private TextBox lowerTextBox;
		private TextBox upperTextBox;
		/// <summary>
		/// Holds the generated password; it is read-only, so Generate or the Password setter are
		/// the only writers.
		/// </summary>
		private TextBox passwordTextBox;
		private Label passwordLabel;
		private Button cancelButton;
		private Button okButton;
		private Button generateButton;

		public PasswordGenerator()
		{
			// Controls that set no font of their own take the form's font, so this is set before
			// InitializeComponent adds them and AutoScaleMode.Font scales against it.
			Font = SystemFonts.IconTitleFont;
			InitializeComponent();
		}

		/// <summary>
		/// The caller reads the accepted password here after OK closes the dialog.
		/// </summary>
		public string Password
		{
			get { return passwordTextBox.Text; }
			set { passwordTextBox.Text = value; }
		}

		/// <summary>
		/// Minimums first, then random extras up to the target length, then a shuffle.
		/// </summary>
		private void GenerateButtonClick(object sender, EventArgs e)
		{
			// Instances are cheap, since every SecureRandom shares one static provider.
			var random = new SecureRandom();
			var password = new StringBuilder();
			int index;
			// The length check matters: on an empty set Next(0) returns 0 and Substring(0, 1)
			// would throw, so an emptied set places none of its minimum.
			for (var minimum = 0; minimum < minimumUpperNumericUpDown.Value && upperTextBox.Text.Length > 0; minimum++)
			{
				// Next gives 0 to Length - 1, so Substring(index, 1) is always one character of
				// the set.
				index = random.Next(upperTextBox.Text.Length);
				password.Append(upperTextBox.Text.Substring(index, 1));
			}
			for (var minimum = 0; minimum < minimumLowerNumericUpDown.Value && lowerTextBox.Text.Length > 0; minimum++)
			{
				index = random.Next(lowerTextBox.Text.Length);
				password.Append(lowerTextBox.Text.Substring(index, 1));
			}
			for (var minimum = 0; minimum < minimumNumbersNumericUpDown.Value && numbersTextBox.Text.Length > 0; minimum++)
			{
				index = random.Next(numbersTextBox.Text.Length);
				password.Append(numbersTextBox.Text.Substring(index, 1));
			}
			for (var minimum = 0; minimum < minimumSpecialNumericUpDown.Value && specialTextBox.Text.Length > 0; minimum++)
			{
				index = random.Next(specialTextBox.Text.Length);
				password.Append(specialTextBox.Text.Substring(index, 1));
			}
			// Allowance left for each set after its minimum is placed; with the defaults this is 6
			// - 2 = 4 for upper case. A set whose characters were cleared adds none.
			var maximumUpper = upperTextBox.Text.Length == 0 ? 0 : (int)(maximumUpperNumericUpDown.Value - minimumUpperNumericUpDown.Value);
			var maximumLower = lowerTextBox.Text.Length == 0 ? 0 : (int)(maximumLowerNumericUpDown.Value - minimumLowerNumericUpDown.Value);
			var maximumNumbers = numbersTextBox.Text.Length == 0 ? 0 : (int)(maximumNumbersNumericUpDown.Value - minimumNumbersNumericUpDown.Value);
			var maximumSpecial = specialTextBox.Text.Length == 0 ? 0 : (int)(maximumSpecialNumericUpDown.Value - minimumSpecialNumericUpDown.Value);
			// Next excludes its bound, so one is added for the target length to run from the minimum
			// to the maximum; with the defaults 10 and 12 it is 10, 11 or 12.
			var targetLength = (int)minimumPasswordNumericUpDown.Value +
				random.Next((int)(maximumPasswordNumericUpDown.Value - minimumPasswordNumericUpDown.Value) + 1);
			// A draw that lands on a used-up set adds nothing and the loop draws again. SetMaximum
			// keeps the length bounds at or below the sum of the per-set maxima, and the loop also
			// ends once every allowance is used, which a cleared set can make happen first.
			while (password.Length < targetLength && maximumUpper + maximumLower + maximumNumbers + maximumSpecial > 0)
			{
				// Each step picks one of the four sets with equal chance, whatever their sizes;
				// for example, once upper case has used its 4 extras, every draw of 0 is wasted.
				switch (random.Next(4))
				{
					case 0:
					{
						if (maximumUpper > 0)
						{
							index = random.Next(upperTextBox.Text.Length);
							password.Append(upperTextBox.Text.Substring(index, 1));
							maximumUpper--;
						}
						break;
					}
					case 1:
					{
						if (maximumLower > 0)
						{
							index = random.Next(lowerTextBox.Text.Length);
							password.Append(lowerTextBox.Text.Substring(index, 1));
							maximumLower--;
						}
						break;
					}
					case 2:
					{
						if (maximumNumbers > 0)
						{
							index = random.Next(numbersTextBox.Text.Length);
							password.Append(numbersTextBox.Text.Substring(index, 1));
							maximumNumbers--;
						}
						break;
					}
					case 3:
					{
						if (maximumSpecial > 0)
						{
							index = random.Next(specialTextBox.Text.Length);
							password.Append(specialTextBox.Text.Substring(index, 1));
							maximumSpecial--;
						}
						break;
					}
				}
			}
			// The minimums were appended set by set, so each character is moved out at a random
			// position to keep sets from sitting in fixed places.
			var result = new StringBuilder();
			while (password.Length > 0)
			{
				// Picking uniformly from what is left, n times for n characters, makes every
				// ordering equally likely.
				int position = random.Next(password.Length);
				result.Append(password[position]);
				password.Remove(position, 1);
			}
			// This replaces any earlier password, including one set through Password.
			passwordTextBox.Text = result.ToString();
		}

		/// <summary>
		/// Keeps minimum at most maximum. Changing the other control raises its own ValueChanged,
		/// which recomputes the opposite length bound.
		/// </summary>
		private void LowerMaxValueChanged(object sender, EventArgs e)
		{
			if (minimumLowerNumericUpDown.Value > maximumLowerNumericUpDown.Value)
			{
				minimumLowerNumericUpDown.Value = maximumLowerNumericUpDown.Value;
			}
			// Lowering the lower-case maximum from 6 to 1 pulls its minimum from 2 to 1, giving a
			// floor of 7 and a ceiling of 6 + 1 + 6 + 2 = 15.
			SetMaximum();
		}

		/// <summary>
		/// Raising the minimum from 2 to 8 pushes the maximum to 8, whose handler sets the ceiling
		/// to 22; SetMinimum then sets the floor to 14.
		/// </summary>
		private void LowerMinValueChanged(object sender, EventArgs e)
		{
			if (maximumLowerNumericUpDown.Value < minimumLowerNumericUpDown.Value)
			{
				maximumLowerNumericUpDown.Value = minimumLowerNumericUpDown.Value;
			}
			SetMinimum();
		}

		/// <summary>
		/// The set stays read-only until clicked, and only then can it be edited.
		/// </summary>
		private void LowerTextBoxMouseClick(object sender, MouseEventArgs e)
		{
			lowerTextBox.ReadOnly = false;
			// Focus and SelectAll let the first keystroke replace the whole set.
			lowerTextBox.Focus();
			lowerTextBox.SelectAll();
		}

		/// <summary>
		/// Locks the set again once focus has left and validation has passed.
		/// </summary>
		private void LowerTextBoxValidated(object sender, EventArgs e)
		{
			lowerTextBox.ReadOnly = true;
		}

		/// <summary>
		/// Works like the lower-case pair, for the digits set.
		/// </summary>
		private void NumbersMaxValueChanged(object sender, EventArgs e)
		{
			if (minimumNumbersNumericUpDown.Value > maximumNumbersNumericUpDown.Value)
			{
				minimumNumbersNumericUpDown.Value = maximumNumbersNumericUpDown.Value;
			}
			SetMaximum();
		}

		private void NumbersMinValueChanged(object sender, EventArgs e)
		{
			if (maximumNumbersNumericUpDown.Value < minimumNumbersNumericUpDown.Value)
			{
				maximumNumbersNumericUpDown.Value = minimumNumbersNumericUpDown.Value;
			}
			SetMinimum();
		}

		/// <summary>
		/// Same unlock-on-click rule as the other sets; Validated locks it again.
		/// </summary>
		private void NumbersTextBoxMouseClick(object sender, MouseEventArgs e)
		{
			numbersTextBox.ReadOnly = false;
			numbersTextBox.Focus();
			numbersTextBox.SelectAll();
		}

		private void NumbersTextBoxValidated(object sender, EventArgs e)
		{
			numbersTextBox.ReadOnly = true;
		}

		/// <summary>
		/// The per-set values go first so that SetMinimum and SetMaximum have already set the
		/// length bounds to 8 and 20. NumericUpDown throws if a Value falls outside those bounds,
		/// and 10 and 12 must fit.
		/// </summary>
		private void PasswordGenerationLoad(object sender, EventArgs e)
		{
			minimumUpperNumericUpDown.Minimum = 0;
			minimumUpperNumericUpDown.Maximum = 99;
			minimumUpperNumericUpDown.Value = 2;
			maximumUpperNumericUpDown.Minimum = 0;
			maximumUpperNumericUpDown.Maximum = 99;
			maximumUpperNumericUpDown.Value = 6;
			minimumLowerNumericUpDown.Minimum = 0;
			minimumLowerNumericUpDown.Maximum = 99;
			minimumLowerNumericUpDown.Value = 2;
			maximumLowerNumericUpDown.Minimum = 0;
			maximumLowerNumericUpDown.Maximum = 99;
			maximumLowerNumericUpDown.Value = 6;
			minimumNumbersNumericUpDown.Minimum = 0;
			minimumNumbersNumericUpDown.Maximum = 99;
			minimumNumbersNumericUpDown.Value = 2;
			// Builds the digits range and defaults to 2 to 6, like upper and lower case.
			minimumNumbersNumericUpDown.Minimum = 0;
			maximumNumbersNumericUpDown.Maximum = 99;
			maximumNumbersNumericUpDown.Value = 6;
			minimumSpecialNumericUpDown.Minimum = 0;
			minimumSpecialNumericUpDown.Maximum = 99;
			minimumSpecialNumericUpDown.Value = 2;
			// Special characters default to exactly 2, so 2 - 2 leaves no extras for them in
			// GenerateButtonClick.
			maximumSpecialNumericUpDown.Minimum = 0;
			maximumSpecialNumericUpDown.Maximum = 99;
			maximumSpecialNumericUpDown.Value = 2;
			minimumPasswordNumericUpDown.Value = 10;
			maximumPasswordNumericUpDown.Value = 12;
			// Fills the password box as soon as the dialog opens. The handler is called directly,
			// since PerformClick does nothing before the button can be selected.
			GenerateButtonClick(generateButton, EventArgs.Empty);
		}

		/// <summary>
		/// Only the two length bounds are ordered here; the per-set counts are left alone, so the
		/// range moves only within the limits SetMinimum and SetMaximum impose.
		/// </summary>
		private void PasswordMaxValueChanged(object sender, EventArgs e)
		{
			if (minimumPasswordNumericUpDown.Value > maximumPasswordNumericUpDown.Value)
			{
				minimumPasswordNumericUpDown.Value = maximumPasswordNumericUpDown.Value;
			}
		}

		private void PasswordMinValueChanged(object sender, EventArgs e)
		{
			if (maximumPasswordNumericUpDown.Value < minimumPasswordNumericUpDown.Value)
			{
				maximumPasswordNumericUpDown.Value = minimumPasswordNumericUpDown.Value;
			}
		}

		/// <summary>
		/// The box is read-only, so one click selects its whole text.
		/// </summary>
		private void PasswordTextBoxMouseClick(object sender, MouseEventArgs e)
		{
			passwordTextBox.Focus();
			passwordTextBox.SelectAll();
		}

		/// <summary>
		/// The length limits follow the per-set maxima; the defaults give 6 + 6 + 6 + 2 = 20.
		/// </summary>
		private void SetMaximum()
		{
			var maximum = maximumUpperNumericUpDown.Value + maximumLowerNumericUpDown.Value +
				maximumNumbersNumericUpDown.Value + maximumSpecialNumericUpDown.Value;
			// If the new ceiling is below a spinner's Value, NumericUpDown lowers the Value, and
			// PasswordMinValueChanged or PasswordMaxValueChanged fires.
			minimumPasswordNumericUpDown.Maximum = maximum;
			maximumPasswordNumericUpDown.Maximum = maximum;
		}

		/// <summary>
		/// The length floor is the sum of the per-set minima, so every required character fits; the
		/// defaults give 8.
		/// </summary>
		private void SetMinimum()
		{
			var minimum = minimumUpperNumericUpDown.Value + minimumLowerNumericUpDown.Value +
				minimumNumbersNumericUpDown.Value + minimumSpecialNumericUpDown.Value;
			// A floor above a spinner's Value raises that Value; for example, a floor of 14 moves
			// a length of 10 up to 14, and PasswordMinValueChanged then lifts the maximum to
			// match.
			minimumPasswordNumericUpDown.Minimum = minimum;
			maximumPasswordNumericUpDown.Minimum = minimum;
		}

		/// <summary>
		/// Works like the lower-case pair, for special characters; their default maximum equals
		/// their minimum.
		/// </summary>
		private void SpecialMaxValueChanged(object sender, EventArgs e)
		{
			if (minimumSpecialNumericUpDown.Value > maximumSpecialNumericUpDown.Value)
			{
				minimumSpecialNumericUpDown.Value = maximumSpecialNumericUpDown.Value;
			}
			SetMaximum();
		}

		private void SpecialMinValueChanged(object sender, EventArgs e)
		{
			if (maximumSpecialNumericUpDown.Value < minimumSpecialNumericUpDown.Value)
			{
				maximumSpecialNumericUpDown.Value = minimumSpecialNumericUpDown.Value;
			}
			SetMinimum();
		}

		/// <summary>
		/// Same unlock-on-click rule as the other sets.
		/// </summary>
		private void SpecialTextBoxMouseClick(object sender, MouseEventArgs e)
		{
			specialTextBox.ReadOnly = false;
			specialTextBox.Focus();
			specialTextBox.SelectAll();
		}

		private void SpecialTextBoxValidated(object sender, EventArgs e)
		{
			specialTextBox.ReadOnly = true;
		}

		/// <summary>
		/// Works like the lower-case pair, for upper case.
		/// </summary>
		private void UpperMaxValueChanged(object sender, EventArgs e)
		{
			if (minimumUpperNumericUpDown.Value > maximumUpperNumericUpDown.Value)
			{
				minimumUpperNumericUpDown.Value = maximumUpperNumericUpDown.Value;
			}
			SetMaximum();
		}

		private void UpperMinValueChanged(object sender, EventArgs e)
		{
			if (maximumUpperNumericUpDown.Value < minimumUpperNumericUpDown.Value)
			{
				maximumUpperNumericUpDown.Value = minimumUpperNumericUpDown.Value;
			}
			SetMinimum();
		}

		/// <summary>
		/// Same unlock-on-click rule as the other sets.
		/// </summary>
		private void UpperTextBoxMouseClick(object sender, MouseEventArgs e)
		{
			upperTextBox.ReadOnly = false;
			upperTextBox.Focus();
			upperTextBox.SelectAll();
		}

		private void UpperTextBoxValidated(object sender, EventArgs e)
		{
			upperTextBox.ReadOnly = true;
		}

		/// <summary>
		/// Releases the container's components when disposing, then lets Form dispose the controls.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Creates every control, applies its text and layout from the form's resources, and wires
		/// the handlers; BeginInit and EndInit bracket the NumericUpDown setup so their values are
		/// settled together.
		/// </summary>
		private void InitializeComponent()
		{
			var resources = new ComponentResourceManager(typeof(PasswordGenerator));
			maximumPasswordNumericUpDown = new NumericUpDown();
			minimumPasswordNumericUpDown = new NumericUpDown();
			optionsGroupBox = new GroupBox();
			maximumLabel = new Label();
			minimumLabel = new Label();
			minimumSpecialNumericUpDown = new NumericUpDown();
			minimumNumbersNumericUpDown = new NumericUpDown();
			minimumLowerNumericUpDown = new NumericUpDown();
			minimumUpperNumericUpDown = new NumericUpDown();
			maximumSpecialNumericUpDown = new NumericUpDown();
			maximumNumbersNumericUpDown = new NumericUpDown();
			maximumLowerNumericUpDown = new NumericUpDown();
			maximumUpperNumericUpDown = new NumericUpDown();
			specialLabel = new Label();
			numbersLabel = new Label();
			lowerLabel = new Label();
			upperLabel = new Label();
			specialTextBox = new TextBox();
			numbersTextBox = new TextBox();
			lowerTextBox = new TextBox();
			upperTextBox = new TextBox();
			passwordTextBox = new TextBox();
			passwordLabel = new Label();
			cancelButton = new Button();
			okButton = new Button();
			generateButton = new Button();
			((ISupportInitialize)maximumPasswordNumericUpDown).BeginInit();
			((ISupportInitialize)minimumPasswordNumericUpDown).BeginInit();
			optionsGroupBox.SuspendLayout();
			((ISupportInitialize)minimumSpecialNumericUpDown).BeginInit();
			((ISupportInitialize)minimumNumbersNumericUpDown).BeginInit();
			((ISupportInitialize)minimumLowerNumericUpDown).BeginInit();
			((ISupportInitialize)minimumUpperNumericUpDown).BeginInit();
			((ISupportInitialize)maximumSpecialNumericUpDown).BeginInit();
			((ISupportInitialize)maximumNumbersNumericUpDown).BeginInit();
			((ISupportInitialize)maximumLowerNumericUpDown).BeginInit();
			((ISupportInitialize)maximumUpperNumericUpDown).BeginInit();
			SuspendLayout();
			resources.ApplyResources(maximumPasswordNumericUpDown, "maximumPasswordNumericUpDown");
			maximumPasswordNumericUpDown.Name = "maximumPasswordNumericUpDown";
			maximumPasswordNumericUpDown.ValueChanged += PasswordMaxValueChanged;
			resources.ApplyResources(minimumPasswordNumericUpDown, "minimumPasswordNumericUpDown");
			minimumPasswordNumericUpDown.Name = "minimumPasswordNumericUpDown";
			minimumPasswordNumericUpDown.ValueChanged += PasswordMinValueChanged;
			optionsGroupBox.Controls.Add(maximumLabel);
			optionsGroupBox.Controls.Add(minimumLabel);
			optionsGroupBox.Controls.Add(minimumSpecialNumericUpDown);
			optionsGroupBox.Controls.Add(minimumNumbersNumericUpDown);
			optionsGroupBox.Controls.Add(minimumLowerNumericUpDown);
			optionsGroupBox.Controls.Add(minimumUpperNumericUpDown);
			optionsGroupBox.Controls.Add(maximumSpecialNumericUpDown);
			optionsGroupBox.Controls.Add(maximumNumbersNumericUpDown);
			optionsGroupBox.Controls.Add(maximumLowerNumericUpDown);
			optionsGroupBox.Controls.Add(maximumUpperNumericUpDown);
			optionsGroupBox.Controls.Add(specialLabel);
			optionsGroupBox.Controls.Add(numbersLabel);
			optionsGroupBox.Controls.Add(lowerLabel);
			optionsGroupBox.Controls.Add(upperLabel);
			optionsGroupBox.Controls.Add(specialTextBox);
			optionsGroupBox.Controls.Add(numbersTextBox);
			optionsGroupBox.Controls.Add(lowerTextBox);
			optionsGroupBox.Controls.Add(upperTextBox);
			resources.ApplyResources(optionsGroupBox, "optionsGroupBox");
			optionsGroupBox.Name = "optionsGroupBox";
			optionsGroupBox.TabStop = false;
			resources.ApplyResources(maximumLabel, "maximumLengthLabel");
			maximumLabel.Name = "maximumLengthLabel";
			resources.ApplyResources(minimumLabel, "minimumLengthLabel");
			minimumLabel.Name = "minimumLengthLabel";
			resources.ApplyResources(minimumSpecialNumericUpDown, "minimumSpecialNumericUpDown");
			minimumSpecialNumericUpDown.Name = "minimumSpecialNumericUpDown";
			minimumSpecialNumericUpDown.ValueChanged += SpecialMinValueChanged;
			resources.ApplyResources(minimumNumbersNumericUpDown, "minimumNumbersNumericUpDown");
			minimumNumbersNumericUpDown.Name = "minimumNumbersNumericUpDown";
			minimumNumbersNumericUpDown.ValueChanged += NumbersMinValueChanged;
			resources.ApplyResources(minimumLowerNumericUpDown, "minimumLowerNumericUpDown");
			minimumLowerNumericUpDown.Name = "minimumLowerNumericUpDown";
			minimumLowerNumericUpDown.ValueChanged += LowerMinValueChanged;
			resources.ApplyResources(minimumUpperNumericUpDown, "minimumUpperNumericUpDown");
			minimumUpperNumericUpDown.Name = "minimumUpperNumericUpDown";
			minimumUpperNumericUpDown.ValueChanged += UpperMinValueChanged;
			resources.ApplyResources(maximumSpecialNumericUpDown, "maximumSpecialNumericUpDown");
			maximumSpecialNumericUpDown.Name = "maximumSpecialNumericUpDown";
			maximumSpecialNumericUpDown.ValueChanged += SpecialMaxValueChanged;
			resources.ApplyResources(maximumNumbersNumericUpDown, "maximumNumbersNumericUpDown");
			maximumNumbersNumericUpDown.Name = "maximumNumbersNumericUpDown";
			maximumNumbersNumericUpDown.ValueChanged += NumbersMaxValueChanged;
			resources.ApplyResources(maximumLowerNumericUpDown, "maximumLowerNumericUpDown");
			maximumLowerNumericUpDown.Name = "maximumLowerNumericUpDown";
			maximumLowerNumericUpDown.ValueChanged += LowerMaxValueChanged;
			resources.ApplyResources(maximumUpperNumericUpDown, "maximumUpperNumericUpDown");
			maximumUpperNumericUpDown.Name = "maximumUpperNumericUpDown";
			maximumUpperNumericUpDown.ValueChanged += UpperMaxValueChanged;
			resources.ApplyResources(specialLabel, "specialCharactersLabel");
			specialLabel.Name = "specialCharactersLabel";
			resources.ApplyResources(numbersLabel, "numbersLabel");
			numbersLabel.Name = "numbersLabel";
			resources.ApplyResources(lowerLabel, "lowerLabel");
			lowerLabel.Name = "lowerLabel";
			resources.ApplyResources(upperLabel, "upperLabel");
			upperLabel.Name = "upperLabel";
			resources.ApplyResources(specialTextBox, "specialTextBox");
			specialTextBox.Name = "specialTextBox";
			specialTextBox.ReadOnly = true;
			specialTextBox.TabStop = false;
			specialTextBox.MouseClick += SpecialTextBoxMouseClick;
			specialTextBox.Validated += SpecialTextBoxValidated;
			resources.ApplyResources(numbersTextBox, "numbersTextBox");
			numbersTextBox.Name = "numbersTextBox";
			numbersTextBox.ReadOnly = true;
			numbersTextBox.TabStop = false;
			numbersTextBox.MouseClick += NumbersTextBoxMouseClick;
			numbersTextBox.Validated += NumbersTextBoxValidated;
			resources.ApplyResources(lowerTextBox, "lowerTextBox");
			lowerTextBox.Name = "lowerTextBox";
			lowerTextBox.ReadOnly = true;
			lowerTextBox.TabStop = false;
			lowerTextBox.MouseClick += LowerTextBoxMouseClick;
			lowerTextBox.Validated += LowerTextBoxValidated;
			resources.ApplyResources(upperTextBox, "upperTextBox");
			upperTextBox.Name = "upperTextBox";
			upperTextBox.ReadOnly = true;
			upperTextBox.TabStop = false;
			upperTextBox.MouseClick += UpperTextBoxMouseClick;
			upperTextBox.Validated += UpperTextBoxValidated;
			resources.ApplyResources(passwordTextBox, "passwordTextBox");
			passwordTextBox.Name = "passwordTextBox";
			passwordTextBox.ReadOnly = true;
			passwordTextBox.MouseClick += PasswordTextBoxMouseClick;
			resources.ApplyResources(passwordLabel, "passwordLabel");
			passwordLabel.Name = "passwordLabel";
			cancelButton.DialogResult = DialogResult.Cancel;
			resources.ApplyResources(cancelButton, "cancelButton");
			cancelButton.Name = "cancelButton";
			cancelButton.UseVisualStyleBackColor = true;
			okButton.DialogResult = DialogResult.OK;
			resources.ApplyResources(okButton, "okButton");
			okButton.Name = "okButton";
			okButton.UseVisualStyleBackColor = true;
			resources.ApplyResources(generateButton, "generateButton");
			generateButton.Name = "generateButton";
			generateButton.UseVisualStyleBackColor = true;
			generateButton.Click += GenerateButtonClick;
			AcceptButton = okButton;
			resources.ApplyResources(this, "$this");
			AutoScaleMode = AutoScaleMode.Font;
			CancelButton = cancelButton;
			Controls.Add(generateButton);
			Controls.Add(okButton);
			Controls.Add(cancelButton);
			Controls.Add(optionsGroupBox);
			Controls.Add(minimumPasswordNumericUpDown);
			Controls.Add(maximumPasswordNumericUpDown);
			Controls.Add(passwordTextBox);
			Controls.Add(passwordLabel);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "PasswordGenerator";
			Load += PasswordGenerationLoad;
			((ISupportInitialize)maximumPasswordNumericUpDown).EndInit();
			((ISupportInitialize)minimumPasswordNumericUpDown).EndInit();
			optionsGroupBox.ResumeLayout(false);
			optionsGroupBox.PerformLayout();
			((ISupportInitialize)minimumSpecialNumericUpDown).EndInit();
			((ISupportInitialize)minimumNumbersNumericUpDown).EndInit();
			((ISupportInitialize)minimumLowerNumericUpDown).EndInit();
			((ISupportInitialize)minimumUpperNumericUpDown).EndInit();
			((ISupportInitialize)maximumSpecialNumericUpDown).EndInit();
			((ISupportInitialize)maximumNumbersNumericUpDown).EndInit();
			((ISupportInitialize)maximumLowerNumericUpDown).EndInit();
			((ISupportInitialize)maximumUpperNumericUpDown).EndInit();
			ResumeLayout(false);
			PerformLayout();
		}

		/// <summary>
		/// Draws from the cryptographic provider rather than System.Random, which is predictable.
		/// </summary>
		private sealed class SecureRandom
		{
			/// <summary>
			/// One provider shared by all instances, created when the class is first used.
			/// </summary>
			private static readonly RandomNumberGenerator Generator = new RNGCryptoServiceProvider();

			/// <summary>
			/// Returns a uniform value from 0 to maximum - 1.
			/// </summary>
			public int Next(int maximum)
			{
				// A zero or negative bound returns 0 with no draw, so equal length bounds add no
				// extra length.
				if (maximum <= 0)
				{
					return 0;
				}
				var bytes = new byte[4];
				// Rejection sampling keeps every result equally likely. For maximum 10,
				// uint.MaxValue % 10 is 5, so limit is 4294967290 and the six values from there up
				// are redrawn; the 4294967290 kept values split evenly into ten residues.
				var limit = uint.MaxValue - (uint.MaxValue % (uint)maximum);
				uint value;
				do
				{
					Generator.GetBytes(bytes);
					// Four random bytes make one unsigned value from 0 to uint.MaxValue.
					value = BitConverter.ToUInt32(bytes, 0);
				}
				while (value >= limit);
				// Below the limit the value counts are equal, so the remainder is uniform; for
				// maximum 10 each digit 0 to 9 is equally likely.
				return (int)(value % (uint)maximum);
			}
		}
	}
}
