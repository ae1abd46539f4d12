using System.Drawing;
using System.IO;
using System.Windows.Forms;
using RenteTo.Common;

namespace HandyVault.Services.Plugin
{
    /// <summary>
    /// Shows a file's name, size, attributes, file type, content type, MD5 and SHA-1.
    /// </summary>
    public sealed class FilePropertiesDialog : Form
    {
        private readonly ListView propertiesListView = new ListView
        {
            Dock = DockStyle.Fill,
            View = View.Details,
            FullRowSelect = true,
            HeaderStyle = ColumnHeaderStyle.None
        };

        public FilePropertiesDialog()
        {
            Text = "File Properties";
            ClientSize = new Size(520, 190);
            propertiesListView.Columns.Add("Property", 100);
            propertiesListView.Columns.Add("Value", 400);
            Controls.Add(propertiesListView);
        }

        public string FileName
        {
            get { return Text; }
            set
            {
                var info = new FileInfo(value);
                FileType fileType;
                using (var stream = info.OpenRead())
                {
                    fileType = FileProperties.GetFileType(stream);
                }
                Text = info.FullName;
                propertiesListView.Items.Clear();
                AddProperty("Name", info.Name);
                AddProperty("Size", FileProperties.GetSizeString(info.Length) + " (" + info.Length + " bytes)");
                AddProperty("Attributes", FileProperties.GetAbbreviation(info.Attributes));
                AddProperty("File type", fileType.ToString());
                AddProperty("Content type", FileProperties.GetContentType(info.Extension));
                AddProperty("MD5", FileProperties.GetMD5(info.FullName));
                AddProperty("SHA-1", FileProperties.GetSHA1(info.FullName));
            }
        }

        private void AddProperty(string name, string value)
        {
            propertiesListView.Items.Add(new ListViewItem(new[] { name, value }));
        }
    }
}
