/*
 * Event data for a drop onto an item, carrying the payload, key state, allowed effects and chosen
 * effect.
 */
using System;
using System.Windows.Forms;

namespace HandyVault.Plugins
{
    public class PluginDragDropEventArgs : EventArgs
    {
        public PluginDragDropEventArgs(IDataObject data, int keyState, DragDropEffects allowedEffect, DragDropEffects effect, IPluginItem item)
        {
            this.Data = data;
            this.KeyState = keyState;
            this.AllowedEffect = allowedEffect;
            this.Effect = effect;
            this.Item = item;
        }

        public DragDropEffects AllowedEffect { get; private set; }

        public IDataObject Data { get; private set; }

        /// <summary>
        /// Unlike the drag-over arguments, Effect has a private setter here, so handlers cannot
        /// change the outcome.
        /// </summary>
        public DragDropEffects Effect { get; private set; }

        public IPluginItem Item { get; private set; }

        public int KeyState { get; private set; }
    }
}
