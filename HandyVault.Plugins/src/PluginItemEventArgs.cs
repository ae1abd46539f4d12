/*
 * Event data carrying a single item, which is read-only after construction.
 */
using System;

namespace HandyVault.Plugins
{
    public class PluginItemEventArgs : EventArgs
    {
        public PluginItemEventArgs(IPluginItem item)
        {
            this.Item = item;
        }

        public IPluginItem Item { get; private set; }
    }
}
