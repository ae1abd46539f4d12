/*
 * A column description holding header text, horizontal alignment and width, all mutable.
 */
using System.Windows.Forms;

namespace HandyVault.Plugins
{
    public class PluginColumnHeader
    {
        public string Text { get; set; }
        public HorizontalAlignment TextAlign { get; set; }
        public int Width { get; set; }
    }
}
