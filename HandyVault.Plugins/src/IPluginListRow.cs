/*
 * An item shown as a list of PluginCell values plus an image key.
 */
using System.Collections.Generic;

namespace HandyVault.Plugins
{
    public interface IPluginListRow : IPluginItem
    {
        IList<PluginCell> Cells { get; }

        string ImageKey { get; }
    }
}
