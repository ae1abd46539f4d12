/*
 * An item that supplies child items and column headers, and is told when a column's width changes,
 * by index.
 */
using System.Collections.Generic;

namespace HandyVault.Plugins
{
    public interface IPluginListDataSource : IPluginItem
    {
        IList<IPluginItem> Children { get; }

        IList<PluginColumnHeader> Columns { get; }

        void ColumnWidthChanged(int index, int width);
    }
}
