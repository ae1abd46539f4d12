/*
 * Event data when a drag begins; the button and the dragged items are fixed, and the payload is
 * left to handlers.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace HandyVault.Plugins
{
    public class PluginDragStartedEventArgs : EventArgs
    {
        public PluginDragStartedEventArgs(MouseButtons button, IPluginItem item, IList<IPluginItem> items)
        {
            this.Button = button;
            this.Item = item;
            this.Items = items;
        }

        /// <summary>
        /// Handlers fill in AllowedEffects and Data. Both start at their defaults, so
        /// AllowedEffects stays None until it is set.
        /// </summary>
        public DragDropEffects AllowedEffects { get; set; }

        public MouseButtons Button { get; private set; }

        public IDataObject Data { get; set; }

        public IPluginItem Item { get; private set; }

        public IList<IPluginItem> Items { get; private set; }
    }
}
