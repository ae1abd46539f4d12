/*
 * Lists what a host offers plugins. Its methods act on tree nodes passed as IPluginTreeNode. It
 * also shares an ImageList and can merge a MenuStrip into the main menu. It raises events for
 * context menus, drag and drop, label edits and selection changes, each carrying its own argument
 * type.
 */
using System;
using System.Windows.Forms;

namespace HandyVault.Plugins
{
    public interface IPluginHost
    {
        event EventHandler<PluginContextMenuEventArgs> PluginContextMenuRequest;
        event EventHandler<PluginDragCompletedEventArgs> PluginDragCompleted;
        /// <summary>
        /// DragOver handlers can change the effect on their arguments, while the effect given to
        /// DragDrop handlers is read-only.
        /// </summary>
        event EventHandler<PluginDragDropEventArgs> PluginDragDrop;
        event EventHandler<PluginDragOverEventArgs> PluginDragOver;
        event EventHandler<PluginDragStartedEventArgs> PluginDragStarted;
        event EventHandler<PluginEditLabelEventArgs> PluginEditLabel;
        event EventHandler<PluginTreeNodeEventArgs> PluginSelectionChanged;

        ImageList ImageList { get; }

        void AddNode(IPluginTreeNode pluginNode);

        void BeginEditLabel(IPluginTreeNode pluginNode);

        void Close();

        void ExpandNode(IPluginTreeNode pluginNode);

        bool IsDescendant(IPluginTreeNode parentNode, IPluginTreeNode pluginNode);

        bool MergeMainMenu(MenuStrip menuStrip);

        void RefreshNode(IPluginTreeNode pluginNode);

        void RemoveNode(IPluginTreeNode pluginNode);

        void SelectNode(IPluginTreeNode pluginNode);
    }
}
