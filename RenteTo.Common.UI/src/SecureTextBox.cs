using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows.Forms;


namespace RenteTo.Common.UI
{
	/// <summary>
	/// A text box that uses a <see cref="SecureString"/> to store a password.
	/// </summary>
	public class SecureTextBox : TextBox
	{
		/// <summary>
		/// Sometimes, based on what the keystroke is, we have to eat the keystroke.
		/// Like if they hit a delete key.  In those case Windows won't go down
		/// the IsKeyMessage() path, instead it goes the WndProc() path.  And we
		/// don't handle the message in WndProc() because it only knows about the
		/// display characters.  So instead we set this flag.  If it's set, then
		/// we let the normal ProcessKeyMessage() go ahead and process the message but this 
		/// time around we turn the flag off (so it's a one time trip).
		/// </summary>
		private bool processNextKeyMessage;

		/// <summary>
		/// The hidden password.
		/// </summary>
		private SecureString secureString = new SecureString();

		private IContainer components;


		/// <summary>
		/// Initializes a new instance of the <see cref="SecureTextBox"/> class.
		/// </summary>
		public SecureTextBox()
		{
			InitializeComponent();
			// Without a mask character the base box would echo the masked text plainly; the real
			// characters never reach Text, which only ever holds copies of this character.
			PasswordChar = '*';
		}


		/// <summary>
		/// Gets the clear text version of the password.
		/// </summary>
		public string ClearText
		{
			get
			{
				string stringValue;
				IntPtr value = IntPtr.Zero;
				try
				{
					// The BSTR is unmanaged plain text, so it is zeroed and freed in finally even
					// if the copy into a managed string throws.
					value = Marshal.SecureStringToBSTR(secureString);
					stringValue = Marshal.PtrToStringBSTR(value);
				}
				finally
				{
					if (value != IntPtr.Zero)
						Marshal.ZeroFreeBSTR(value);
				}

				return stringValue;
			}
		}


		/// <summary>
		/// Gets the secure version of the password.
		/// </summary>
		public SecureString SecureText
		{
			get
			{
				return secureString;
			}
		}


		/// <summary>
		/// Determines whether the current plain text value of this instance equals the plain text value of another <see cref="SecureString"/>
		/// without revealing the plain text value of either.
		/// </summary>
		/// <param name="secureText">The text to compare to this instance.</param>
		/// <returns>
		/// <see langword="true"/> if the two <see cref="SecureString"/> instances are equal.
		/// <see langword="false"/> otherwise.
		/// </returns>
		public bool SecureTextEquals(SecureString secureText)
		{
			if (secureText == null)
				throw new ArgumentNullException("secureText");

			// Different lengths cannot be equal, so this returns without ever making plain-text
			// copies.
			if (secureText.Length != secureString.Length)
				return false;

			IntPtr thisBSTR = IntPtr.Zero;
			IntPtr otherBSTR = IntPtr.Zero;
			try
			{
				thisBSTR = Marshal.SecureStringToBSTR(secureString);
				otherBSTR = Marshal.SecureStringToBSTR(secureText);
				string thisText = Marshal.PtrToStringBSTR(thisBSTR);
				string otherText = Marshal.PtrToStringBSTR(otherBSTR);
				// The managed copies made here are not zeroed and stay in memory until collected.
				return (thisText.Equals(otherText));
			}
			finally
			{
				if (thisBSTR != IntPtr.Zero)
					Marshal.ZeroFreeBSTR(thisBSTR);
				if (otherBSTR != IntPtr.Zero)
					Marshal.ZeroFreeBSTR(otherBSTR);
			}
		}


		/// <summary>
		/// Indicates whether the character is an input character.
		/// </summary>
		/// <param name="charCode">The character.</param>
		/// <returns>
		///   <see langword="true"/> if the character should be sent directly to the control and not preprocessed; otherwise, <see langword="false"/>.
		/// </returns>
		/// <seealso cref="Control.IsInputChar"/>
		protected override bool IsInputChar(char charCode)
		{
			bool isInputChar = base.IsInputChar(charCode);

			// Only printable, non-surrogate characters enter the secure string; other control
			// characters are still reported as input but are not stored.
			if (isInputChar && !char.IsControl(charCode) &&
				!char.IsHighSurrogate(charCode) && !char.IsLowSurrogate(charCode))
			{
				InsertCharacter(charCode);
			}
			else if (charCode == (char)Keys.Back) // Backspace
			{
				BackspaceText();
			}

			return isInputChar;
		}


		/// <summary>
		/// Indicates whether the specified keys are normal input keys or special keys that require preprocessing.
		/// </summary>
		/// <param name="keyData">One of the <see cref="Keys"/> values.</param>
		/// <returns>
		///   <see langword="true"/> if the keys are normal input keys; <see langword="false"/> if preprocessing is required.
		/// </returns>
		/// <seealso cref="Control.IsInputKey"/>
		protected override bool IsInputKey(Keys keyData)
		{
			// Delete produces no character, so it is handled here; returning true keeps it from
			// being treated as a navigation key.
			if ((keyData & Keys.KeyCode) == Keys.Delete)
			{
				DeleteText();
				return true;
			}

			return base.IsInputKey(keyData);
		}


		/// <summary>
		/// Preprocesses keyboard messages.
		/// </summary>
		/// <param name="m">A <see cref="Message"/> that represents the Windows message to process.</param>
		/// <returns>
		///   <see langword="true"/> if the message was processed by the control; otherwise, <see langword="false"/> if the message should continue to be processed.
		/// </returns>
		/// <seealso cref="Form.ProcessKeyMessage"/>
		protected override bool ProcessKeyMessage(ref Message m)
		{
			// Each edit helper clears the flag, so a key that changed the secure string passes
			// through to the base once; any other key message is swallowed and re-arms the flag.
			if (processNextKeyMessage)
				return base.ProcessKeyMessage(ref m);

			processNextKeyMessage = true;
			return true;
		}


		/// <summary>
		/// Processes Windows messages.
		/// </summary>
		/// <param name="m">The Windows Message to process.</param>
		/// <remarks>
		/// Hidden messages are:<para/>
		/// <see cref="UnsafeNativeMethods.WM_PASTE"/> = Menu Paste, Ctrl + V, Shift + Insert.
		/// </remarks>
		/// <seealso cref="Control.WndProc"/>
		protected override void WndProc(ref Message m)
		{
			// Paste must read the clipboard into the secure string itself; letting the base handle
			// it would put the clear text into Text.
			if (m.Msg == UnsafeNativeMethods.WM_PASTE)
			{
				PasteText();
				return;
			}

			base.WndProc(ref m);
		}


		/// <summary>
		/// Deletes the character to the left.
		/// </summary>
		private void BackspaceText()
		{
			int selectionStart = SelectionStart;
			// With no selection at position 0 there is nothing to the left, so only the mask is
			// rebuilt.
			if (!DeleteSelection() && (selectionStart > 0))
			{
				--selectionStart;
				secureString.RemoveAt(selectionStart);
			}

			// Rebuilding Text moves the caret, so the saved position is restored after.
			Text = new string(PasswordChar, secureString.Length);
			SelectionStart = selectionStart;
			processNextKeyMessage = false;
		}


		/// <summary>
		/// Deletes the selection.
		/// </summary>
		/// <returns><see langword="true"/> if the selection was deleted, otherwise <see langword="false"/>.</returns>
		private bool DeleteSelection()
		{
			// A full selection clears the whole secure string instead of removing one character at
			// a time.
			if (SelectionLength == Text.Length)
			{
				secureString.Clear();
			}
			else if (SelectionLength > 0)
			{
				for (int i = 0; i < SelectionLength; ++i)
				{
					// Removing at the same index each time shifts the rest left, so the loop
					// deletes SelectionLength characters starting at SelectionStart; for example,
					// start 2 and length 3 removes the old indices 2, 3 and 4.
					secureString.RemoveAt(SelectionStart);
				}
			}
			else
			{
				return false;
			}

			return true;
		}


		/// <summary>
		/// Deletes the character to the right.
		/// </summary>
		private void DeleteText()
		{
			int selectionStart = SelectionStart;
			// The caret is checked against the mask length, which always equals the secure string
			// length.
			if (!DeleteSelection() && (selectionStart < Text.Length))
			{
				secureString.RemoveAt(selectionStart);
			}

			Text = new string(PasswordChar, secureString.Length);
			SelectionStart = selectionStart;
			processNextKeyMessage = false;
		}


		/// <summary>
		/// Inserts a character in the string.
		/// </summary>
		/// <param name="charCode">The character.</param>
		private void InsertCharacter(char charCode)
		{
			int selectionStart = SelectionStart;
			DeleteSelection();
			// At the end the character is appended; anywhere else it is inserted and the tail
			// shifts right. Either way the caret moves one place past it.
			if (selectionStart == secureString.Length)
			{
				secureString.AppendChar(charCode);
				++selectionStart;
			}
			else
			{
				secureString.InsertAt(selectionStart, charCode);
				++selectionStart;
			}

			Text = new string(PasswordChar, secureString.Length);
			SelectionStart = selectionStart;
			processNextKeyMessage = false;
		}


		/// <summary>
		/// Pastes the clipboard text into the text box.
		/// </summary>
		private void PasteText()
		{
			int selectionStart = SelectionStart;
			DeleteSelection();
			string text = Clipboard.GetData(DataFormats.Text) as string;
			if (text != null)
			{
				// Each character is inserted after the one before it, so pasting "ab" at position
				// 3 fills positions 3 and 4 and leaves the caret at 5.
				char[] pasteText = text.ToCharArray();
				for (int i = 0; i < pasteText.Length; ++i)
				{
					secureString.InsertAt(selectionStart + i, pasteText[i]);
				}
				selectionStart += pasteText.Length;
			}

			Text = new string(PasswordChar, secureString.Length);
			SelectionStart = selectionStart;
			processNextKeyMessage = false;
		}


		/// <see cref="System.Windows.Forms.Control.Dispose(bool)"/>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
					components = null;
				}
				if (secureString != null)
				{
					// Disposing clears the protected buffer; SecureText and ClearText must not be
					// used after this.
					secureString.Dispose();
					secureString = null;
				}
			}
			base.Dispose(disposing);
		}


		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			components = new Container();
		}

		#endregion
	}
}
