using System.Configuration;
using System.Drawing;
using System.Windows.Forms;

namespace HandyVault
{
	/// <summary>Keeps a window's location, size and state across runs in the user's settings</summary>
	internal sealed class FormSettings : ApplicationSettingsBase
	{
		private FormSettings(Form form) : base(form.Name)
		{
		}

		[UserScopedSetting, DefaultSettingValue("0, 0, 0, 0")]
		public Rectangle Bounds
		{
			get { return (Rectangle)this["Bounds"]; }
			set { this["Bounds"]=value; }
		}

		[UserScopedSetting, DefaultSettingValue("Normal")]
		public FormWindowState WindowState
		{
			get { return (FormWindowState)this["WindowState"]; }
			set { this["WindowState"]=value; }
		}

		/// <summary>Restores the form's saved bounds and state, if any were saved</summary>
		public static void Load(Form form)
		{
			FormSettings settings=new FormSettings(form);
			if (settings.Bounds.IsEmpty)
				return;
			form.StartPosition=FormStartPosition.Manual;
			form.Bounds=settings.Bounds;
			form.WindowState=settings.WindowState;
		}

		/// <summary>Saves the form's normal bounds and its state; a minimised form is saved as normal</summary>
		public static void Save(Form form)
		{
			FormSettings settings=new FormSettings(form);
			settings.Bounds=form.WindowState==FormWindowState.Normal ? form.Bounds : form.RestoreBounds;
			settings.WindowState=form.WindowState==FormWindowState.Maximized ? FormWindowState.Maximized : FormWindowState.Normal;
			settings.Save();
		}
	}
}
