/*
 * Tests the host's controls and window on their own: MainTreeView loading, refreshing, context
 * requests, drag scrolling, selection and removal; MainListView columns and sorting; PluginSorter
 * comparisons; and MainForm's menus, about box, tray menu and saved bounds. The tree and list
 * tests place a control on a plain shown Form and feed it FakeNode and FakeRow objects, with no
 * vault involved. Protected handlers and private fields are reached through PluginTests.Call and
 * PluginTests.Field.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using HandyVault.Plugins;
using Xunit;

namespace HandyVault.Tests
{
   public class HostTests
   {
      /// <summary>
      /// Adds a root with two children, expands it, refreshes after edits, requests a context menu,
      /// drags near the top edge, selects a child and finally removes the root.
      /// </summary>
      [Fact]
      public void TreeLoadsChildrenOnExpandRefreshesSelectsAndRemoves()
      {
         var root = new FakeNode("Vault");
         var folder = new FakeNode("Folder", root);
         var item = new FakeNode("Item", root);
         using (var form = new Form())
         {
            var tree = new MainTreeView();
            form.Controls.Add(tree);
            form.Show();
            IPluginTreeNode selected = null;
            tree.PluginSelectionChanged += (sender, e) => selected = e.Node;

            tree.AddNode(root);
            // Before expansion the root carries a placeholder child with empty text, so its
            // children are loaded only on ExpandNode.
            Assert.Equal("", tree.Nodes[0].Nodes[0].Text);
            tree.ExpandNode(root);
            Assert.Equal(new[] { "Folder", "Item" }, tree.Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text));

            // Edits made to the source show in the tree only after RefreshNode.
            root.ChildList.Remove(item);
            root.Text = "Renamed";
            tree.RefreshNode(root);
            Assert.Equal("Renamed", tree.Nodes[0].Text);
            Assert.Single(tree.Nodes[0].Nodes);

            PluginContextMenuEventArgs menuRequest = null;
            tree.PluginContextMenuRequest += (sender, e) => menuRequest = e;
            Rectangle bounds = tree.Nodes[0].Bounds;
            // A right click two pixels inside the root's bounds raises a context request whose
            // items are the root alone.
            PluginTests.Call(tree, "OnMouseDown", new MouseEventArgs(MouseButtons.Right, 1, bounds.X + 2, bounds.Y + 2, 0));
            Assert.Equal(new IPluginItem[] { root }, menuRequest.Items);

            Point nearTop = tree.PointToScreen(new Point(5, 20));
            // A drag 20 pixels below the tree's top edge starts the scroll timer, and leaving the
            // tree stops it.
            PluginTests.Call(tree, "OnDragOver", new DragEventArgs(new DataObject(), 0, nearTop.X, nearTop.Y, DragDropEffects.Move, DragDropEffects.None));
            Assert.True(PluginTests.Field<Timer>(tree, "scrollbarTimer").Enabled);
            PluginTests.Call(tree, "OnDragLeave", EventArgs.Empty);
            Assert.False(PluginTests.Field<Timer>(tree, "scrollbarTimer").Enabled);

            tree.SelectNode(folder);
            Assert.Same(folder, tree.SelectedPluginNode);
            Assert.Same(folder, selected);
            Assert.True(tree.IsDescendant(root, folder));
            // Adding a node that is already in the tree throws ArgumentException.
            Assert.Throws<ArgumentException>(() => tree.AddNode(root));

            // Removing the root clears the tree and reports the lost selection as null.
            tree.RemoveNode(root);
            Assert.Empty(tree.Nodes);
            Assert.Null(selected);
         }
      }

      /// <summary>
      /// Feeds a source with a named header, a null header, two rows and a child that is not a row,
      /// then sorts by the second column twice.
      /// </summary>
      [Fact]
      public void ListShowsRowsAndColumnsAndResortsOnColumnClick()
      {
         var source = new FakeNode("Folder");
         source.Columns.Add(new PluginColumnHeader { Text = "Name", Width = 100 });
         // A null header gets a title from its position, here Column 2.
         source.Columns.Add(null);
         source.ChildList.Add(new FakeRow("b", "10"));
         source.ChildList.Add(new FakeRow("a", "9"));
         // Only IPluginListRow children become rows, so the list size is 2.
         source.ChildList.Add(new FakeNode("not a row"));
         using (var form = new Form())
         {
            var list = new MainListView();
            form.Controls.Add(list);
            form.Show();
            list.DataSource = source;

            Assert.Equal(new[] { "Name", "Column 2" }, list.Columns.Cast<ColumnHeader>().Select(c => c.Text));
            Assert.Equal(2, list.VirtualListSize);
            // The rows start sorted by the first column ascending, so a comes before b.
            Assert.Equal("a", list.Items[0].Text);

            // The first click on column 1 sorts it ascending by value, putting 9 before 10; the
            // second click reverses the order.
            ClickColumn(list, 1);
            Assert.Equal("9", list.Items[0].SubItems[1].Text);
            ClickColumn(list, 1);
            Assert.Equal("10", list.Items[0].SubItems[1].Text);
         }
      }

      /// <summary>
      /// OnColumnClick is protected on ListView, so reflection raises the column-click event with
      /// the given index.
      /// </summary>
      private static void ClickColumn(ListView list, int column)
      {
         typeof(ListView).GetMethod("OnColumnClick", BindingFlags.Instance | BindingFlags.NonPublic)
            .Invoke(list, new object[] { new ColumnClickEventArgs(column) });
      }

      [Fact]
      public void SorterOrdersNumbersDatesAddressesAndText()
      {
         var sorter = new PluginSorter();
         // Numbers compare by value, so 9 comes before 10, and 9 also comes before 1a.
         Assert.True(sorter.Compare("9", "10") < 0);
         Assert.True(sorter.Compare("9", "1a") < 0);
         // Date strings in the current culture compare as dates.
         Assert.True(sorter.Compare(new DateTime(2020, 1, 2).ToString(), new DateTime(2019, 5, 6).ToString()) > 0);
         Assert.True(sorter.Compare("10.0.0.2", "9.0.0.1") > 0);
         Assert.Equal(0, sorter.Compare("abc", "ABC"));
         // Case is ignored and null sorts first when ascending.
         Assert.True(sorter.Compare(null, "a") < 0);
         // Rows compare by the cell at Column, which starts at 0, so x precedes y; with Column 1
         // the cells 2 and 1 decide instead.
         Assert.True(sorter.Compare((object)new FakeRow("x", "2"), new FakeRow("y", "1")) < 0);
         sorter.Column = 1;
         Assert.True(sorter.Compare(new FakeRow("x", "2"), new FakeRow("y", "1")) > 0);

         // Descending inverts every result, including the place of null, and None reports every
         // pair as equal.
         sorter.Sorting = SortOrder.Descending;
         Assert.True(sorter.Compare("9", "10") > 0);
         Assert.True(sorter.Compare(null, "a") > 0);
         sorter.Sorting = SortOrder.None;
         Assert.Equal(0, sorter.Compare("9", "10"));
      }

      /// <summary>
      /// Loads the test assembly as a plugin folder: its AbstractPlugin must not break loading, and
      /// the merged menu must hold File, Tools and Help, with New, Open, a separator and Exit under
      /// File.
      /// </summary>
      [Fact]
      public void MainFormMergesThePluginsMenu()
      {
         using (var form = PluginTests.NewHost())
         {
            PluginTests.Call(form, "LoadPlugins", typeof(AbstractPlugin).Assembly.Location);
            ToolStripItemCollection items = form.MainMenuStrip.Items;
            Assert.Equal(new[] { "&File", "&Tools", "&Help" }, items.Cast<ToolStripItem>().Select(i => i.Text));
            Assert.Equal(new[] { "&New...", "&Open...", "", "E&xit" },
               ((ToolStripMenuItem)items[0]).DropDownItems.Cast<ToolStripItem>().Select(i => i.Text));
         }
      }

      /// <summary>
      /// The about box's single label must start with the product name, a line break, Version and
      /// the program assembly's version.
      /// </summary>
      [Fact]
      public void HelpAboutShowsTheProductNameAndVersion()
      {
         using (var form = PluginTests.NewHost())
         {
            string shown = null;
            PluginTests.WhenShown<Form>(box =>
            {
               shown = box.Controls.OfType<Label>().Single().Text;
               box.DialogResult = DialogResult.OK;
            }, "AboutBox");
            PluginTests.Call(form, "AboutToolStripMenuItemClick", null, EventArgs.Empty);
            Assembly program = typeof(MainForm).Assembly;
            Assert.StartsWith(program.GetCustomAttribute<AssemblyProductAttribute>().Product + "\r\nVersion " + program.GetName().Version, shown);
         }
      }

      /// <summary>Lets the window manager answer a change of the window's state.</summary>
      private static void WaitFor(Func<bool> done)
      {
         // Polls up to 40 times, pumping messages and sleeping 50 ms each round, about two seconds
         // in all; it stops early once done returns true and otherwise just returns, leaving the
         // assertions that follow to fail.
         for (int wait = 0; wait < 40 && !done(); wait++)
         {
            Application.DoEvents();
            System.Threading.Thread.Sleep(50);
         }
      }

      [Fact]
      public void TrayMenuHidesTheWindowAndOpenRestoresIt()
      {
         using (var form = PluginTests.NewHost())
         {
            var hide = PluginTests.Field<ToolStripMenuItem>(form, "notifyIconHideToolStripMenuItem");
            PluginTests.Call(form, "NotifyIconHideToolStripMenuItemClick", null, EventArgs.Empty);
            // The hide item turning disabled signals that hiding has finished.
            WaitFor(() => !hide.Enabled);
            Assert.Equal(FormWindowState.Minimized, form.WindowState);
            Assert.False(form.Visible);
            Assert.False(hide.Enabled);
            PluginTests.Call(form, "NotifyIconOpenToolStripMenuItemClick", null, EventArgs.Empty);
            // Under Mono the window is not shown yet: showing the minimised form raises SizeChanged
            // while it is still minimised, and MainFormSizeChanged hides it again.
            WaitFor(() => hide.Enabled);
            Assert.Equal(FormWindowState.Normal, form.WindowState);
            Assert.True(hide.Enabled);
         }
      }

      /// <summary>
      /// Sets the bounds, lets the move and resize be handled, and closes; a second host must then
      /// come up with the same bounds.
      /// </summary>
      [Fact]
      public void MainFormKeepsItsBoundsAcrossRuns()
      {
         var bounds = new Rectangle(30, 40, 500, 350);
         using (var form = PluginTests.NewHost())
         {
            form.Bounds = bounds;
            Application.DoEvents();
            form.Close();
         }
         using (var form = PluginTests.NewHost())
         {
            Assert.Equal(bounds, form.Bounds);
            form.Close();
         }
      }
   }
}
