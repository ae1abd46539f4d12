/*
 * Event data carrying one tree node; the host's PluginSelectionChanged event uses it.
 */
using System;

namespace HandyVault.Plugins
{
    public class PluginTreeNodeEventArgs : EventArgs
    {
        public PluginTreeNodeEventArgs(IPluginTreeNode node)
        {
            this.Node = node;
        }

        public IPluginTreeNode Node { get; private set; }
    }
}
