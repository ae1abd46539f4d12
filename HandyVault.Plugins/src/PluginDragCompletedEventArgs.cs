/*
 * Event data for a finished drag, carrying the data object, mouse button, the item and items
 * dragged, and the resulting effect. All of it is read-only after construction.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace HandyVault.Plugins
{
    public class PluginDragCompletedEventArgs : EventArgs
    {
        public PluginDragCompletedEventArgs(IDataObject data, MouseButtons button, IPluginItem item, IList<IPluginItem> items, DragDropEffects effect)
        {
            this.Data = data;
            this.Button = button;
            this.Item = item;
            this.Items = items;
            this.Effect = effect;
        }

        public MouseButtons Button { get; private set; }

        public IDataObject Data { get; private set; }

        /// <summary>
        /// This is the effect reported for the completed drag, and handlers cannot change it.
        /// </summary>
        public DragDropEffects Effect { get; private set; }

        public IPluginItem Item { get; private set; }

        public IList<IPluginItem> Items { get; private set; }
    }
}
