/*
 * A cell whose colors, font and text are all settable; Text is virtual, so subclasses can compute
 * it.
 */
using System.Drawing;

namespace HandyVault.Plugins
{
    public class PluginCell
    {
        public Color BackColor { get; set; }
        public Font Font { get; set; }
        public Color ForeColor { get; set; }
        public virtual string Text { get; set; }
    }
}
