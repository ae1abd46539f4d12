/*
 * Shows the rows of a plugin data source in a virtual-mode details list and turns mouse and drag
 * input into plugin events. Assigning DataSource runs Populate, which rebuilds the columns and
 * fills a sorted rows list from the source's children that are IPluginListRow. The control then
 * asks for items by index: they come from a cached window or are built on demand by
 * CreateListViewItem from each row's cells, with the row kept in the item's Tag. A column click
 * changes the shared sorter and rebuilds the rows. Hit tests map the pointer back to plugin items
 * through that Tag, and handlers of the plugin events can supply the context menu, the drag data
 * and the drop effect.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using RenteTo.Common.UI;
using HandyVault.Plugins;
using HandyVault.Properties;

namespace HandyVault
{
    public sealed class MainListView : ListView
    {
        /// <summary>
        /// Keeps its column and order across column clicks and data source changes, because
        /// Populate sorts with the same instance.
        /// </summary>
        private readonly PluginSorter sorter;
        /// <summary>
        /// Prebuilt items for a run of indices; element 0 holds the item for row cacheIndex, and it
        /// is set to null whenever the row order changes.
        /// </summary>
        private ListViewItem[] cache;
        private int cacheIndex;
        private IPluginListDataSource dataSource;
        /// <summary>
        /// Area around the last mouse press, sized by SystemInformation.DragSize; a drag starts
        /// only once the pointer leaves it.
        /// </summary>
        private Rectangle dragBox;
        /// <summary>
        /// Item under the last mouse press; cleared on each press and on release, so OnMouseMove
        /// starts a drag only during a press that began on an item.
        /// </summary>
        private IPluginItem dragItem;
        private int endIndex;
        /// <summary>
        /// True while Populate rebuilds the columns, so that width changes caused by adding columns
        /// are not passed on to the data source.
        /// </summary>
        private bool populating;
        /// <summary>
        /// Rows in display order; a virtual index maps straight to a position in this list.
        /// </summary>
        private List<IPluginListRow> rows;
        private int startIndex;

        public MainListView()
        {
            this.sorter = new PluginSorter();
            this.DoubleBuffered = true;
            this.FullRowSelect = true;
            this.HideSelection = false;
            this.View = View.Details;
            this.VirtualMode = true;
            this.VirtualListSize = 0;
            ListViewExtensions.HideFocusIndicators(this);
        }

        public IPluginListDataSource DataSource
        {
            get
            {
                return this.dataSource;
            }

            set
            {
                this.dataSource = value;
                // Every assignment rebuilds columns and rows, even when the same source is
                // assigned again.
                this.Populate(); 
            }
        }

        public event EventHandler<PluginItemEventArgs> ItemDoubleClicked;
        public event EventHandler<PluginContextMenuEventArgs> PluginContextMenuRequest;
        public event EventHandler<PluginDragCompletedEventArgs> PluginDragCompleted;
        public event EventHandler<PluginDragDropEventArgs> PluginDragDrop;
        public event EventHandler<PluginDragOverEventArgs> PluginDragOver;
        public event EventHandler<PluginDragStartedEventArgs> PluginDragStarted;

        protected override void OnCacheVirtualItems(CacheVirtualItemsEventArgs e)
        {
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }
                        
            this.startIndex = e.StartIndex;
            this.endIndex = e.EndIndex;

            // Returns early when the cache already starts at or before the requested start and its
            // end reaches the requested end; OnRetrieveVirtualItem builds any index outside the
            // array on its own. The early return also skips the base call.
            if (this.cache != null
                && this.startIndex >= this.cacheIndex
                && this.endIndex <= this.cacheIndex + this.cache.Length)
            {
                return;
            }

            this.cacheIndex = this.startIndex;

            // The range is inclusive, so StartIndex 10 and EndIndex 19 give 10 items, stored at
            // cache[0] to cache[9].
            int length = (this.endIndex - this.startIndex) + 1;

            this.cache = new ListViewItem[length];

            for (int index = this.startIndex; index <= this.endIndex; index++)
            {
                this.cache[index - this.startIndex] = this.CreateListViewItem(index);
            }

            base.OnCacheVirtualItems(e);
        }

        protected override void OnColumnClick(ColumnClickEventArgs e)
        {
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }

            // Clicking the sorted column flips its order; another column becomes the sort column,
            // starting ascending. Sorted ascending by column 0, a click on column 2 sorts by
            // column 2 ascending, and a second click makes it descending.
            if (e.Column == this.sorter.Column)
            {
                this.sorter.Sorting = (this.sorter.Sorting == SortOrder.Ascending) ? SortOrder.Descending : SortOrder.Ascending;
            }
            else
            {
                this.sorter.Column = e.Column;
                this.sorter.Sorting = SortOrder.Ascending;
            }

            // Cached items belong to the old order and would show the wrong rows once the list is
            // re-sorted.
            this.cache = null;
            
            IList<IPluginItem> source = this.dataSource.Children;

            // The rows are reloaded from the source rather than just re-sorted, so children added
            // or removed since Populate appear after the click.
            this.rows.Clear();

            if (source != null && source.Count > 0)
            {
                foreach (IPluginItem item in source)
                {
                    IPluginListRow row = item as IPluginListRow;

                    if (row != null)
                    {
                        this.rows.Add(row);
                    }
                }
            }

            this.rows.Sort(this.sorter);

            ListViewExtensions.SetSortIcon(this, this.sorter.Column, this.sorter.Sorting);
            // Passing the new count and invalidating makes the control ask again for every visible
            // index in the new order.
            this.VirtualListSize = this.rows.Count;
            
            this.Invalidate();

            base.OnColumnClick(e);
        }

        protected override void OnColumnWidthChanged(ColumnWidthChangedEventArgs e)
        {
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }

            if (!this.populating && this.dataSource != null)
            {
                this.dataSource.ColumnWidthChanged(e.ColumnIndex, this.Columns[e.ColumnIndex].Width);
            }

            base.OnColumnWidthChanged(e);
        }

        protected override void OnDragDrop(DragEventArgs e)
        {
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }

            // Drag coordinates are in screen space, so they are converted before the hit test;
            // over empty space the item is null.
            Point clientPoint = this.PointToClient(new Point(e.X, e.Y));
            ListViewHitTestInfo hitTestInfo = this.HitTest(clientPoint.X, clientPoint.Y);
            IPluginItem item = GetPluginItem(hitTestInfo.Item);

            this.OnPluginDragDrop(new PluginDragDropEventArgs(e.Data, e.KeyState, e.AllowedEffect, e.Effect, item));

            base.OnDragDrop(e);
        }

        protected override void OnDragOver(DragEventArgs e)
        {
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }

            Point clientPoint = this.PointToClient(new Point(e.X, e.Y));
            ListViewHitTestInfo hitTestInfo = this.HitTest(clientPoint.X, clientPoint.Y);
            IPluginItem item = GetPluginItem(hitTestInfo.Item);
            PluginDragOverEventArgs eventArgs = new PluginDragOverEventArgs(e.Data, e.KeyState, e.AllowedEffect, e.Effect, item);

            this.OnPluginDragOver(eventArgs);

            // The effect a handler picks is copied back, so it decides the cursor and whether a
            // drop is allowed here.
            e.Effect = eventArgs.Effect;

            base.OnDragOver(e);
        }

        protected override void OnEnter(EventArgs e)
        {
            base.OnEnter(e);

            // Applied again after the base handler, here and on selection change, so the
            // indicators stay hidden after focus enters.
            ListViewExtensions.HideFocusIndicators(this);
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }

            ListViewHitTestInfo hitTestInfo = this.HitTest(e.Location);

            if (hitTestInfo.Item != null)
            {
                IPluginItem item = hitTestInfo.Item.Tag as IPluginItem;

                if (item != null)
                {
                    this.OnItemDoubleClicked(new PluginItemEventArgs(item));
                }
            }

            base.OnMouseDoubleClick(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }

            // Reset on every press, so a menu supplied by an earlier right-click does not stay
            // attached to later ones.
            this.ContextMenuStrip = null;
            this.dragItem = null;

            ListViewHitTestInfo hitTestInfo = this.HitTest(e.Location);
            IPluginItem item = GetPluginItem(hitTestInfo.Item);

            if (e.Button.HasFlag(MouseButtons.Right))
            {
                IList<IPluginItem> selectedItems = this.GetSelectedPluginItems();
                PluginContextMenuEventArgs eventArgs = new PluginContextMenuEventArgs(PluginEventSource.ListView, item, selectedItems);

                this.OnPluginContextMenuRequest(eventArgs);

                // The menu a handler put in the event args, or null if none did, becomes the
                // control's menu for this click.
                this.ContextMenuStrip = eventArgs.ContextMenuStrip;
            }

            if (item != null)
            {
                Size dragSize = SystemInformation.DragSize;
                // Centres the box on the press point; with a 4 by 4 drag size, a press at (100,
                // 50) gives a box from (98, 48) to (102, 54).
                Point location = new Point(e.X - (dragSize.Width / 2), e.Y - (dragSize.Height / 2));

                this.dragBox = new Rectangle(location, dragSize);
                this.dragItem = item;
            }

            base.OnMouseDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }

            // A drag begins only with a button held, a press that started on an item, and the
            // pointer outside the drag box.
            if (e.Button != MouseButtons.None
                && this.dragItem != null
                && !this.dragBox.Contains(e.X, e.Y))
            {
                IList<IPluginItem> list = this.GetSelectedPluginItems();
                PluginDragStartedEventArgs eventArgs = new PluginDragStartedEventArgs(e.Button, this.dragItem, list);

                this.OnPluginDragStarted(eventArgs);

                // Handlers must supply both data and at least one allowed effect, or no drag takes
                // place.
                if (eventArgs.Data != null && eventArgs.AllowedEffects != DragDropEffects.None)
                {
                    // DoDragDrop blocks until the drop ends and returns the effect that was
                    // performed, which the completed event then reports with the same item and
                    // selection.
                    DragDropEffects effects = this.DoDragDrop(eventArgs.Data, eventArgs.AllowedEffects);

                    this.OnPluginDragCompleted(new PluginDragCompletedEventArgs(eventArgs.Data, e.Button, this.dragItem, list, effects));
                }
            }

            base.OnMouseMove(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }

            this.dragItem = null;
            this.dragBox = Rectangle.Empty;

            base.OnMouseUp(e);
        }

        protected override void OnRetrieveVirtualItem(RetrieveVirtualItemEventArgs e)
        {
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }

            // The upper bound is exclusive here: with cacheIndex 10 and 10 cached items, indices
            // 10 to 19 come from the cache and all others are built fresh and not stored.
            if (this.cache != null
                && e.ItemIndex >= this.cacheIndex
                && e.ItemIndex < this.cacheIndex + this.cache.Length)
            {
                e.Item = this.cache[e.ItemIndex - this.cacheIndex];
            }
            else
            {
                e.Item = this.CreateListViewItem(e.ItemIndex);
            }

            base.OnRetrieveVirtualItem(e);
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);

            ListViewExtensions.HideFocusIndicators(this);
        }

        /// <summary>
        /// Returns null both when the hit test found no item and when the item's Tag is not an
        /// IPluginItem.
        /// </summary>
        private static IPluginItem GetPluginItem(ListViewItem listViewItem)
        {
            if (listViewItem == null)
            {
                return null;
            }

            return listViewItem.Tag as IPluginItem;
        }

        private ListViewItem CreateListViewItem(int index)
        {
            ListViewItem listViewItem = new ListViewItem();

            // An index past the rows gets a blank item with no Tag, so hit tests on it yield no
            // plugin item.
            if (index >= this.rows.Count)
            {
                return listViewItem;
            }

            IPluginListRow row = this.rows[index];

            listViewItem.Tag = row;

            if (row == null)
            {
                return listViewItem;
            }

            if (row.ImageKey != null)
            {
                // Needs SmallImageList to be set when a row has an image key; IndexOfKey returns
                // -1 for a key that is not in the list.
                listViewItem.ImageIndex = this.SmallImageList.Images.IndexOfKey(row.ImageKey);
            }

            IList<PluginCell> list = row.Cells;

            if (list == null || list.Count <= 0)
            {
                return listViewItem;
            }

            // The first cell fills the item itself, which is the first column; the following cells
            // become sub-items in column order.
            PluginCell cell = list[0];

            if (cell != null)
            {
                listViewItem.BackColor = cell.BackColor;
                listViewItem.Font = cell.Font;
                listViewItem.ForeColor = cell.ForeColor;
                listViewItem.Text = cell.Text;
            }

            for (int cellIndex = 1; cellIndex < list.Count; cellIndex++)
            {
                cell = list[cellIndex];

                if (cell == null)
                {
                    // A null cell still adds an empty sub-item, so later cells stay under their
                    // own columns.
                    listViewItem.SubItems.Add(string.Empty);
                }
                else
                {
                    ListViewItem.ListViewSubItem subItem = new ListViewItem.ListViewSubItem();

                    subItem.BackColor = cell.BackColor;
                    subItem.Font = cell.Font;
                    subItem.ForeColor = cell.ForeColor;
                    subItem.Text = cell.Text;

                    listViewItem.SubItems.Add(subItem);
                }
            }

            return listViewItem;
        }

        private IList<IPluginItem> GetSelectedPluginItems()
        {
            List<IPluginItem> list = new List<IPluginItem>();

            // In virtual mode only indices are selected, so each one is mapped through rows; an
            // index at or past rows.Count is skipped.
            foreach (int index in this.SelectedIndices)
            {
                if (index < this.rows.Count)
                {
                    list.Add(this.rows[index]);
                }
            }

            return list;
        }

        private void OnItemDoubleClicked(PluginItemEventArgs e)
        {
            // The delegate is copied to a local first, so a handler removed between the null check
            // and the call cannot cause a null call; the other raisers below follow the same
            // pattern.
            EventHandler<PluginItemEventArgs> handler = this.ItemDoubleClicked;

            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void OnPluginContextMenuRequest(PluginContextMenuEventArgs e)
        {
            EventHandler<PluginContextMenuEventArgs> handler = this.PluginContextMenuRequest;

            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void OnPluginDragCompleted(PluginDragCompletedEventArgs e)
        {
            EventHandler<PluginDragCompletedEventArgs> handler = this.PluginDragCompleted;

            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void OnPluginDragDrop(PluginDragDropEventArgs e)
        {
            EventHandler<PluginDragDropEventArgs> handler = this.PluginDragDrop;

            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void OnPluginDragOver(PluginDragOverEventArgs e)
        {
            EventHandler<PluginDragOverEventArgs> handler = this.PluginDragOver;

            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void OnPluginDragStarted(PluginDragStartedEventArgs e)
        {
            EventHandler<PluginDragStartedEventArgs> handler = this.PluginDragStarted;

            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void Populate()
        {
            // Kept set until the end, so column widths from the data source's headers are not
            // reported back to it while columns are added.
            this.populating = true;
            // Both items and columns are removed, so the columns below are rebuilt from scratch
            // on each data source change. Items of a virtual list go with its size (Mono's Clear
            // refuses a virtual list).
            this.VirtualListSize = 0;
            this.Columns.Clear();
            this.cache = null;
            this.rows = new List<IPluginListRow>();
            
            if (this.dataSource != null)
            {
                IList<PluginColumnHeader> headers = this.dataSource.Columns;

                if (headers != null && headers.Count > 0)
                {
                    for (int index = 0; index < headers.Count; index++)
                    {
                        PluginColumnHeader header = headers[index];

                        if (header == null)
                        {
                            // A null header gets a numbered placeholder from a resource format
                            // string; the third header being null gives the number 3.
                            this.Columns.Add(string.Format(System.Globalization.CultureInfo.CurrentCulture, Resources.MainListView_Column_Index, index + 1));
                        }
                        else
                        {
                            this.Columns.Add(header.Text, header.Width, header.TextAlign);
                        }
                    }
                }
                else
                {
                    // A source with no headers still gets one column, so that the rows' first
                    // cells can be shown.
                    this.Columns.Add(Resources.MainListView_Name);
                }

                IList<IPluginItem> source = this.dataSource.Children;

                if (source != null && source.Count > 0)
                {
                    foreach (IPluginItem pluginItem in source)
                    {
	                    IPluginListRow row = pluginItem as IPluginListRow;

	                    if (row != null)
	                    {
	                        this.rows.Add(row);
	                    }
                    }
                }

                // Sorted with the sorter's current column and order, so a sort chosen by the user
                // survives a change of data source.
                this.rows.Sort(this.sorter);

                ListViewExtensions.SetSortIcon(this, this.sorter.Column, this.sorter.Sorting);
            }
            
            // Set last, once rows is complete, so the control only requests indices that exist; a
            // null data source leaves zero items and no columns.
            this.VirtualListSize = this.rows.Count;
            this.populating = false;
        }
    }
}
