using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using RenteTo.Common;

namespace HandyVault
{
	/// <summary>Shows the product name, version, copyright and description from the program's attributes</summary>
	internal sealed class AboutBox: Form
	{
		public AboutBox()
		{
			AssemblyInfo info=new AssemblyInfo(typeof(AboutBox).Assembly);
			Text="About "+Application.ProductName;
			FormBorderStyle=FormBorderStyle.FixedDialog;
			MaximizeBox=false;
			MinimizeBox=false;
			ShowInTaskbar=false;
			StartPosition=FormStartPosition.CenterParent;
			ClientSize=new Size(360, 170);
			Button okButton=new Button { Text="OK", DialogResult=DialogResult.OK, Location=new Point(273, 135) };
			Controls.Add(new Label {
				Location=new Point(12, 12),
				Size=new Size(336, 115),
				Text=Application.ProductName+"\r\nVersion "+info.Assembly.GetName().Version+"\r\n"+
					GetAttribute<AssemblyCopyrightAttribute>(info.Assembly).Copyright+"\r\n\r\n"+
					GetAttribute<AssemblyDescriptionAttribute>(info.Assembly).Description
			});
			Controls.Add(okButton);
			AcceptButton=okButton;
			CancelButton=okButton;
		}

		private static T GetAttribute<T>(Assembly assembly) where T: System.Attribute
		{
			return (T)System.Attribute.GetCustomAttribute(assembly, typeof(T));
		}
	}
}
