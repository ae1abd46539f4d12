/*
 * Gives the host's tree and list controls plugin nodes and rows held in memory, so they can be
 * tested without a vault. FakeNode serves as both tree node and list source, FakeRow as a list
 * row, and AbstractPlugin is an abstract plugin type the loader finds in the test assembly.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using HandyVault.Plugins;

namespace HandyVault.Tests
{
   /// <summary>A plugin tree node and list source for testing the host's controls.</summary>
   public class FakeNode : IPluginTreeNode, IPluginListDataSource
   {
      /// <summary>
      /// The constructor appends the node to its parent's ChildList, so a whole tree is built by
      /// constructor calls alone; Parent cannot change afterwards.
      /// </summary>
      public FakeNode(string text, FakeNode parent = null)
      {
         Text = text;
         Parent = parent;
         ChildList = new List<IPluginItem>();
         Columns = new List<PluginColumnHeader>();
         if (parent != null)
            parent.ChildList.Add(this);
      }

      public List<IPluginItem> ChildList { get; private set; }
      /// <summary>
      /// Children returns a copy of ChildList, so tests edit ChildList and then ask the host to
      /// refresh.
      /// </summary>
      public IList<IPluginItem> Children { get { return ChildList.ToList(); } }
      public IList<PluginColumnHeader> Columns { get; private set; }
      public string ImageKey { get { return null; } }
      public IPluginTreeNode Parent { get; private set; }
      public string SelectedImageKey { get { return null; } }
      public string Text { get; set; }
      public Control View { get { return null; } }

      public void ColumnWidthChanged(int index, int width)
      {
      }
   }

   public class FakeRow : IPluginListRow
   {
      public FakeRow(params string[] cells)
      {
         // Each string becomes one cell in the given order; the first is the row's text.
         Cells = cells.Select(text => new PluginCell { Text = text }).ToList();
      }

      public IList<PluginCell> Cells { get; private set; }
      public string ImageKey { get { return null; } }
   }

   /// <summary>A plugin class that the host must not try to create.</summary>
   public abstract class AbstractPlugin : HandyVault.Services.Plugin.ServicePlugin
   {
   }
}
