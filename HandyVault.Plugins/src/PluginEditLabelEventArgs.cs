/*
 * Event data for a node label edit, holding the proposed label and a settable CancelEdit flag.
 */
using System;

namespace HandyVault.Plugins
{
    public class PluginEditLabelEventArgs : EventArgs
    {
        public PluginEditLabelEventArgs(IPluginTreeNode node, string label)
        {
            this.Node = node;
            this.Label = label;
        }

        public bool CancelEdit { get; set; }

        public string Label { get; private set; }

        public IPluginTreeNode Node { get; private set; }
    }
}
