/*
 * Event data for a context-menu request, recording which view raised it, the single item and the
 * item list.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace HandyVault.Plugins
{
    public class PluginContextMenuEventArgs : EventArgs
    {
        public PluginContextMenuEventArgs(PluginEventSource source, IPluginItem item, IList<IPluginItem> items)
        {
            this.Source = source;
            this.Item = item;
            this.Items = items;
        }

        /// <summary>
        /// The only settable property, and it starts null; handlers supply a menu through it.
        /// </summary>
        public ContextMenuStrip ContextMenuStrip { get; set; }

        public IPluginItem Item { get; private set; }

        public IList<IPluginItem> Items { get; private set; }

        public PluginEventSource Source { get; private set; }
    }
}
