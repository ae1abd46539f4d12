/*
 * Shows a tree of plugin nodes in a WinForms tree view and turns tree and mouse activity into
 * plugin-level events for selection, label edits, context menus and drag and drop. A dictionary
 * maps each plugin node to the one TreeNode that shows it. Each new TreeNode gets an empty-text
 * placeholder child, which RefreshChildNodes swaps for real children when the node expands or a
 * lookup passes through it. Looking up a plugin node that is not mapped yet walks up its Parent
 * chain and refreshes each ancestor until the node is created. A mouse press records a drag box,
 * and moving out of that box with a button held starts DoDragDrop, while dragging near the top or
 * bottom edge runs a scroll timer.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using RenteTo.Common;
using HandyVault.Plugins;
using HandyVault.Properties;

namespace HandyVault
{
    public sealed class MainTreeView : TreeView
    {
        #region Fields (5)

        /// <summary>
        /// Maps each plugin node to its TreeNode; CreateTreeNode adds entries and the remove
        /// methods drop them, so a key here means the node is already built.
        /// </summary>
        private readonly Dictionary<IPluginTreeNode, TreeNode> nodeTable = new Dictionary<IPluginTreeNode, TreeNode>();
        /// <summary>
        /// Runs only while a drag hovers near the top or bottom edge; each tick sends one scroll
        /// message in scrollDirection.
        /// </summary>
        private readonly Timer scrollbarTimer = new Timer();
        /// <summary>
        /// Area centred on the last mouse-down point, sized by the system drag size, that the
        /// pointer must leave before a drag starts.
        /// </summary>
        private Rectangle dragBox;
        /// <summary>
        /// Plugin node under the last mouse press, or null after mouse up or when the press hit
        /// empty space.
        /// </summary>
        private IPluginItem dragItem;
        /// <summary>
        /// Value sent with the scroll message: 0 while the pointer is in the top band, 1 while it
        /// is in the bottom band.
        /// </summary>
        private int scrollDirection;

        #endregion Fields

        #region Constructors (1)

        public MainTreeView()
        {
            // The timer starts disabled; only OnDragOver enables it.
            scrollbarTimer.Tick += ScrollbarTimerTick;

            AllowDrop = true;
            LabelEdit = true;
            HideSelection = false;
            // Sort uses this comparer, which OnAfterLabelEdit relies on when it re-sorts after a
            // rename.
            TreeViewNodeSorter = new PluginSorter();
        }

        #endregion Constructors

        #region Events (7)

        public event EventHandler<PluginContextMenuEventArgs> PluginContextMenuRequest;

        public event EventHandler<PluginDragCompletedEventArgs> PluginDragCompleted;

        public event EventHandler<PluginDragDropEventArgs> PluginDragDrop;

        public event EventHandler<PluginDragOverEventArgs> PluginDragOver;

        public event EventHandler<PluginDragStartedEventArgs> PluginDragStarted;

        public event EventHandler<PluginEditLabelEventArgs> PluginLabelEdit;

        public event EventHandler<PluginTreeNodeEventArgs> PluginSelectionChanged;

        #endregion Events

        #region Properties (1)

        public IPluginTreeNode SelectedPluginNode
        {
            get
            {
                // Null when nothing is selected or when the selected node's Tag is not a plugin
                // node.
                return GetPluginNode(SelectedNode);
            }
        }

        #endregion Properties

        #region Methods (30)

        // Public Methods (7)

        public void AddNode(IPluginTreeNode pluginNode)
        {
            if (pluginNode == null)
            {
                throw new ArgumentNullException("pluginNode");
            }

            // CreateTreeNode throws ArgumentException if this plugin node is already mapped, so
            // each node can be added only once.
            TreeNode treeNode = CreateTreeNode(pluginNode);
            Nodes.Add(treeNode);
        }

        public void BeginEditLabel(IPluginTreeNode pluginNode)
        {
            // The recursive lookup can build the node, and its siblings, by refreshing mapped
            // ancestors; if no ancestor is mapped, nothing happens.
            TreeNode treeNode = GetTreeNode(pluginNode, true);

            if (treeNode == null)
            {
                return;
            }

            treeNode.BeginEdit();
        }

        public void ExpandNode(IPluginTreeNode pluginNode)
        {
            TreeNode treeNode = GetTreeNode(pluginNode, true);

            if (treeNode == null)
            {
                return;
            }

            treeNode.Expand();
        }

        public bool IsDescendant(IPluginTreeNode parentNode, IPluginTreeNode pluginNode)
        {
            // Returns false if either node cannot be reached; passing the same node twice returns
            // true, because the walk starts at the node itself.
            TreeNode treeNode = GetTreeNode(parentNode, true);

            if (treeNode != null)
            {
                TreeNode node = GetTreeNode(pluginNode, true);

                while (node != null)
                {
                    if (node == treeNode)
                    {
                        return true;
                    }

                    // Walks up TreeNode parents from the candidate until it meets the ancestor or
                    // runs past the root.
                    node = node.Parent;
                }
            }

            return false;
        }

        public void RefreshNode(IPluginTreeNode pluginNode)
        {
            TreeNode treeNode = GetTreeNode(pluginNode, true);

            if (treeNode == null || pluginNode == null)
            {
                return;
            }

            treeNode.Text = pluginNode.Text;
            treeNode.ImageKey = pluginNode.ImageKey;
            treeNode.SelectedImageKey = pluginNode.SelectedImageKey;
            // Re-syncs the children as well, adding new ones and dropping those the plugin node no
            // longer reports.
            RefreshChildNodes(treeNode);
        }

        public void RemoveNode(IPluginTreeNode pluginNode)
        {
            TreeNode treeNode = GetTreeNode(pluginNode, true);

            if (treeNode == null)
            {
                return;
            }

            // Unmaps the whole subtree, not just this node.
            RemoveNode(treeNode, pluginNode);
        }

        public void SelectNode(IPluginTreeNode pluginNode)
        {
            TreeNode treeNode = GetTreeNode(pluginNode, true);

            if (treeNode == null)
            {
                return;
            }

            SelectedNode = treeNode;
            // Raises the plugin selection event directly, in addition to whatever AfterSelect
            // raises when SelectedNode changes.
            OnPluginSelectionChanged(new PluginTreeNodeEventArgs(pluginNode));
        }

        // Protected Methods (8)

        protected override void OnAfterLabelEdit(NodeLabelEditEventArgs e)
        {
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }

            IPluginTreeNode pluginNode = GetPluginNode(e.Node);

            if (pluginNode != null)
            {
                var eventArgs = new PluginEditLabelEventArgs(pluginNode, e.Label);
                OnPluginEditLabel(eventArgs);
                // A handler can veto the rename; copying CancelEdit back makes the tree keep the
                // old text.
                e.CancelEdit = eventArgs.CancelEdit;

                if (!e.CancelEdit)
                {
                    // The sort is deferred because the tree applies the edited text only after
                    // this handler returns; sorting now would use the old label.
                    BeginInvoke((Action)(() =>
                                             {
                                                 TreeNode selectedNode = SelectedNode;
                                                 Sort();
                                                 // Sorting can move nodes, so the node that was
                                                 // selected before is selected again.
                                                 SelectedNode = selectedNode;
                                             }));
                }
            }

            base.OnAfterLabelEdit(e);
        }

        protected override void OnAfterSelect(TreeViewEventArgs e)
        {
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }

            IPluginTreeNode pluginNode = GetPluginNode(e.Node);

            if (pluginNode != null)
            {
                OnPluginSelectionChanged(new PluginTreeNodeEventArgs(pluginNode));
            }

            base.OnAfterSelect(e);
        }

        protected override void OnBeforeExpand(TreeViewCancelEventArgs e)
        {
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }

            // Loads the children before the node opens, replacing the placeholder that showed the
            // expand button.
            RefreshChildNodes(e.Node);
            base.OnBeforeExpand(e);
        }

        protected override void OnDragDrop(DragEventArgs e)
        {
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }

            // The drop ends the drag, so edge scrolling stops.
            scrollbarTimer.Enabled = false;
            Point point = PointToClient(new Point(e.X, e.Y));
            // Null when dropping on empty space; handlers then get a null destination.
            TreeNode destinationNode = GetNodeAt(point.X, point.Y);
            IPluginTreeNode destinationPluginNode = GetPluginNode(destinationNode);
            var eventArgs = new PluginDragDropEventArgs(e.Data, e.KeyState, e.AllowedEffect, e.Effect, destinationPluginNode);
            OnPluginDragDrop(eventArgs);

            base.OnDragDrop(e);
        }

        protected override void OnDragOver(DragEventArgs e)
        {
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }

            Point point = PointToClient(new Point(e.X, e.Y));
            TreeNode destinationNode = GetNodeAt(point.X, point.Y);
            IPluginTreeNode destinationPluginNode = GetPluginNode(destinationNode);
            var eventArgs = new PluginDragOverEventArgs(e.Data, e.KeyState, e.AllowedEffect, e.Effect, destinationPluginNode);
            OnPluginDragOver(eventArgs);
            // The handler chooses the effect shown to the user; its result replaces the one
            // Windows proposed.
            e.Effect = eventArgs.Effect;

            // In the top 100 pixels the interval in ms equals the distance from the top, e.g. Y=20
            // gives a tick every 20 ms, so scrolling speeds up near the edge; Y=0 is excluded
            // because a Timer interval must be positive.
            if (point.Y > 0 && point.Y < 100)
            {
                scrollDirection = 0;
                scrollbarTimer.Interval = point.Y;
                scrollbarTimer.Enabled = true;
            }
            else if (point.Y > Height - 100 && point.Y < Height)
            {
                scrollDirection = 1;
                // Interval is the distance from the bottom, e.g. Height 400 and Y=390 give 10 ms;
                // Y<Height keeps it at least 1.
                scrollbarTimer.Interval = -(point.Y - Height);
                scrollbarTimer.Enabled = true;
            }
            else
            {
                scrollbarTimer.Enabled = false;
            }

            base.OnDragOver(e);
        }

        protected override void OnDragLeave(EventArgs e)
        {
            // A drag that leaves the tree, or is cancelled over it, no longer scrolls it.
            scrollbarTimer.Enabled = false;

            base.OnDragLeave(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }

            // Cleared on every press so a menu appears only when a right-click handler supplies
            // one.
            ContextMenuStrip = null;
            dragItem = null;
            TreeNode destinationNode = GetNodeAt(e.X, e.Y);
            IPluginTreeNode destinationPluginNode = GetPluginNode(destinationNode);

            if (e.Button.HasFlag(MouseButtons.Right))
            {
                // The destination can be null when clicking empty space, and then the item array
                // holds a single null.
                var eventArgs = new PluginContextMenuEventArgs(PluginEventSource.TreeView, destinationPluginNode, new IPluginItem[] { destinationPluginNode });
                OnPluginContextMenuRequest(eventArgs);
                ContextMenuStrip = eventArgs.ContextMenuStrip;
            }

            if (destinationPluginNode != null)
            {
                Size dragSize = SystemInformation.DragSize;
                // Shifts the origin by half the drag size so the box is centred on the press
                // point.
                var point = new Point(e.X - dragSize.Width / 2, e.Y - dragSize.Height / 2);
                dragBox = new Rectangle(point, dragSize);
                dragItem = destinationPluginNode;
            }

            base.OnMouseDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }

            // A drag begins only after the pointer leaves the box while a button is still held
            // over a pressed plugin node.
            if (e.Button != MouseButtons.None && dragItem != null && !dragBox.Contains(e.X, e.Y))
            {
                IList<IPluginItem> pluginItems = new IPluginItem[] { dragItem };
                var startedEventArgs = new PluginDragStartedEventArgs(e.Button, dragItem, pluginItems);
                OnPluginDragStarted(startedEventArgs);

                // Handlers must supply both data and at least one allowed effect; otherwise no
                // drag starts.
                if (startedEventArgs.Data != null && startedEventArgs.AllowedEffects != DragDropEffects.None)
                {
                    // DoDragDrop blocks until the drop or cancel, and the returned effect is
                    // reported to the completion handlers.
                    DragDropEffects effect = DoDragDrop(startedEventArgs.Data, startedEventArgs.AllowedEffects);
                    OnPluginDragCompleted(new PluginDragCompletedEventArgs(startedEventArgs.Data, e.Button, dragItem, pluginItems, effect));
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

            // Clearing these stops a later move from starting a drag without a new press.
            dragItem = null;
            dragBox = Rectangle.Empty;
            scrollbarTimer.Enabled = false;
            base.OnMouseUp(e);
        }

        // Private Methods (15)

        private static IPluginTreeNode GetPluginNode(TreeNode treeNode)
        {
            if (treeNode == null)
            {
                return null;
            }

            // Tags of any other type, including the placeholder's empty Tag, yield null.
            return treeNode.Tag as IPluginTreeNode;
        }

        private static bool HasDummyChild(TreeNode treeNode)
        {
            // Matches the placeholder made by CreateTreeNode, which is one child with empty text;
            // a single real child with empty text would match too.
            return (treeNode.Nodes.Count == 1 && treeNode.Nodes[0].Text.Length == 0);
        }

        private TreeNode CreateTreeNode(IPluginTreeNode pluginNode)
        {
            if (nodeTable.ContainsKey(pluginNode))
            {
                throw new ArgumentException(Resources.ArgumentException_NodeHasAlreadyBeenAdded, "pluginNode");
            }

            var treeNode = new TreeNode
                               {
                                   Tag = pluginNode,
                                   Text = pluginNode.Text,
                                   ImageKey = pluginNode.ImageKey,
                                   SelectedImageKey = pluginNode.SelectedImageKey
                               };
            // The placeholder child makes the node show an expand button before its real children
            // are loaded.
            treeNode.Nodes.Add(string.Empty);
            nodeTable.Add(pluginNode, treeNode);
            return treeNode;
        }

        private TreeNode GetTreeNode(IPluginTreeNode pluginNode, bool recursive)
        {
            if (pluginNode == null)
            {
                return null;
            }

            TreeNode treeNode;

            if (nodeTable.TryGetValue(pluginNode, out treeNode))
            {
                return treeNode;
            }

            if (!recursive)
            {
                return null;
            }

            // When the node is not mapped, this resolves its parent the same way and refreshes the
            // parent's children so the node gets built; e.g. with root R mapped and path R→A→B,
            // asking for B builds A under R, then B under A.
            treeNode = GetTreeNode(pluginNode.Parent, true);

            if (treeNode != null)
            {
                RefreshChildNodes(treeNode);

                if (nodeTable.TryGetValue(pluginNode, out treeNode))
                {
                    return treeNode;
                }
            }

            return null;
        }

        private void OnPluginContextMenuRequest(PluginContextMenuEventArgs e)
        {
            // The handler is copied to a local so an unsubscribe between the null check and the
            // call cannot cause a null call; the other raisers below do the same.
            EventHandler<PluginContextMenuEventArgs> handler = PluginContextMenuRequest;

            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void OnPluginDragCompleted(PluginDragCompletedEventArgs e)
        {
            EventHandler<PluginDragCompletedEventArgs> handler = PluginDragCompleted;

            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void OnPluginDragDrop(PluginDragDropEventArgs e)
        {
            EventHandler<PluginDragDropEventArgs> handler = PluginDragDrop;

            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void OnPluginDragOver(PluginDragOverEventArgs e)
        {
            EventHandler<PluginDragOverEventArgs> handler = PluginDragOver;

            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void OnPluginDragStarted(PluginDragStartedEventArgs e)
        {
            EventHandler<PluginDragStartedEventArgs> handler = PluginDragStarted;

            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void OnPluginEditLabel(PluginEditLabelEventArgs e)
        {
            EventHandler<PluginEditLabelEventArgs> handler = PluginLabelEdit;

            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void OnPluginSelectionChanged(PluginTreeNodeEventArgs e)
        {
            EventHandler<PluginTreeNodeEventArgs> handler = PluginSelectionChanged;

            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void RefreshChildNodes(TreeNode treeNode)
        {
            // Drops the placeholder first so it is not kept or treated as a stale child.
            if (HasDummyChild(treeNode))
            {
                treeNode.Nodes.Clear();
            }

            IPluginTreeNode pluginNode = GetPluginNode(treeNode);
            // Starts by treating every current child as stale; each child still reported by the
            // plugin node is taken out of the set.
            var staleTreeNodes = new HashSet<TreeNode>(new DerivedCollection<TreeNode>(treeNode.Nodes));
            IList<IPluginItem> children = pluginNode.Children;

            if (children != null)
            {
                BeginUpdate();

                // Only items that are tree nodes become children; other child items are skipped.
                foreach (IPluginTreeNode childPluginNode in children.OfType<IPluginTreeNode>())
                {
                    // A non-recursive lookup is enough here, because a child's TreeNode can only
                    // sit under this parent.
                    TreeNode childTreeNode = GetTreeNode(childPluginNode, false);

                    if (childTreeNode == null)
                    {
                        // New children get their own placeholder, so grandchildren load only when
                        // needed.
                        childTreeNode = CreateTreeNode(childPluginNode);
                        treeNode.Nodes.Add(childTreeNode);
                    }
                    else
                    {
                        staleTreeNodes.Remove(childTreeNode);
                    }
                }

                EndUpdate();
            }

            // What remains is no longer reported by the plugin node, including every child when
            // Children is null, and is removed together with its subtree.
            foreach (TreeNode childTreeNode in staleTreeNodes)
            {
                IPluginTreeNode childPluginNode = GetPluginNode(childTreeNode);
                RemoveNode(childTreeNode, childPluginNode);
            }
        }

        private void RemoveChildNodes(TreeNode treeNode)
        {
            foreach (TreeNode childTreeNode in treeNode.Nodes)
            {
                // Goes depth first, so every descendant's mapping is dropped before its parent's.
                RemoveChildNodes(childTreeNode);
                var childPluginNode = childTreeNode.Tag as IPluginTreeNode;

                if (childPluginNode != null)
                {
                    nodeTable.Remove(childPluginNode);
                }
            }

            treeNode.Nodes.Clear();
        }

        private void RemoveNode(TreeNode treeNode, IPluginTreeNode pluginNode)
        {
            // Keeps the selection from before the removal to detect when removing the subtree
            // clears it.
            TreeNode selectedNode = SelectedNode;
            nodeTable.Remove(pluginNode);
            RemoveChildNodes(treeNode);
            treeNode.Remove();

            // If the removal left nothing selected, listeners are told the selection is now null.
            if (SelectedNode == null & selectedNode != null)
            {
                OnPluginSelectionChanged(new PluginTreeNodeEventArgs(null));
            }
        }

        private void ScrollbarTimerTick(object sender, EventArgs e)
        {
            // Sends the scroll message to the tree's own window, with scrollDirection as the first
            // message parameter.
            NativeMethods.SendMessage(Handle, 0x115, new IntPtr(scrollDirection), IntPtr.Zero);
        }

        #endregion Methods
    }
}
