/*
 * A tree item that exposes its parent, children, text and image keys, plus a Control to display
 * for it.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace HandyVault.Plugins
{
    public interface IPluginTreeNode : IPluginItem
    {
        IList<IPluginItem> Children { get; }

        string ImageKey { get; }

        IPluginTreeNode Parent { get; }

        string SelectedImageKey { get; }

        string Text { get; }

        Control View { get; }
    }
}
