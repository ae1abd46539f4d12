/*
 * Event data raised while dragging over an item, with the same fields as the drop arguments except
 * that Effect is writable.
 */
using System;
using System.Windows.Forms;

namespace HandyVault.Plugins
{
    public class PluginDragOverEventArgs : EventArgs
    {
        public PluginDragOverEventArgs(IDataObject data, int keyState, DragDropEffects allowedEffect, DragDropEffects effect, IPluginItem item)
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
        /// Handlers may overwrite this, for example setting it to None to refuse a drop over this
        /// item.
        /// </summary>
        public DragDropEffects Effect { get; set; }

        public IPluginItem Item { get; private set; }

        public int KeyState { get; private set; }
    }
}
