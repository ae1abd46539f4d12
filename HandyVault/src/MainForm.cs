using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using RenteTo.Common.UI;
using HandyVault.Plugins;

namespace HandyVault
{
	/// <summary>Main form of the application</summary>
	public sealed class MainForm: Form, IPluginHost
	{
		/// <summary>List of application plugins</summary>
		private readonly List<IHandyVaultPlugin> plugins;

		/// <summary>Default constructor</summary>
		public MainForm()
		{
			// Set before InitializeComponent so that AutoScaleMode.Font scales the designer layout
			// against the system icon title font rather than the default font.
			Font=SystemFonts.IconTitleFont;
			InitializeComponent();
			plugins=new List<IHandyVaultPlugin>();
			// Only files ending in ".Plugin.dll" in the application folder are inspected.
			// Directory.GetFiles does not guarantee an order, so plugin load and initialization
			// order follows whatever the file system returns.
			foreach (string pluginFile in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.Plugin.dll"))
				LoadPlugins(pluginFile);
			// Initialize runs only after every plugin has been constructed, so a plugin may rely
			// on all other plugins existing when it first calls back into the host. This still
			// happens before the Load event, so window handles and saved layout are not yet in
			// place.
			foreach (IHandyVaultPlugin plugin in plugins)
				plugin.Initialize(this);
		}

		#region Implementation of IPluginHost

		/// <summary>Occurs when a context menu request is made of the user by a plugin</summary>
		public event EventHandler<PluginContextMenuEventArgs> PluginContextMenuRequest;

		/// <summary>Occurs when a drag and drop operation completes</summary>
		public event EventHandler<PluginDragCompletedEventArgs> PluginDragCompleted;

		/// <summary>Occurs when the user finishes a drag and drop operation</summary>
		public event EventHandler<PluginDragDropEventArgs> PluginDragDrop;

		/// <summary>Occurs while something is dragged over a target when ItemDrag is still in progress</summary>
		public event EventHandler<PluginDragOverEventArgs> PluginDragOver;

		/// <summary>Occurs when the user starts to drag something</summary>
		public event EventHandler<PluginDragStartedEventArgs> PluginDragStarted;

		/// <summary>Occurs when the user edits the label of a view item</summary>
		public event EventHandler<PluginEditLabelEventArgs> PluginEditLabel;

		/// <summary>Occurs when a plugin tree node goes from non selected to selected or vice verca</summary>
		public event EventHandler<PluginTreeNodeEventArgs> PluginSelectionChanged;

		/// <summary>The system shared image list</summary>
		public ImageList ImageList { get { return imageList; } }

		/// <summary>Adds the specified tree node to the host window pseudo-tree</summary>
		/// <param name="pluginNode">The plugin node to add</param>
		public void AddNode(IPluginTreeNode pluginNode)
		{
			mainTreeView.AddNode(pluginNode);
		}

		/// <summary>Begins editing the label of the specified view item</summary>
		/// <param name="pluginNode">The plugin view item</param>
		public void BeginEditLabel(IPluginTreeNode pluginNode)
		{
			mainTreeView.BeginEditLabel(pluginNode);
		}

		/// <summary>Expands the specified node so it displays all immediate child nodes</summary>
		/// <param name="pluginNode">The plugin node</param>
		public void ExpandNode(IPluginTreeNode pluginNode)
		{
			mainTreeView.ExpandNode(pluginNode);
		}

		/// <summary>Returns true if possiblyDescendant node is a descendant of parentNode</summary>
		/// <param name="parentNode">The plugin parent node</param>
		/// <param name="pluginNode">The plugin possibly descendant node</param>
		public bool IsDescendant(IPluginTreeNode parentNode, IPluginTreeNode pluginNode)
		{
			return mainTreeView.IsDescendant(parentNode, pluginNode);
		}

		/// <summary>Merges a child window's menu strip with that of the host window</summary>
		/// <param name="menuStrip">The menu strip of the client plugin's view</param>
		public bool MergeMainMenu(MenuStrip menuStrip)
		{
			// Returns false when ToolStripManager cannot merge the strips.
			return ToolStripManager.Merge(menuStrip, mainMenuStrip);
		}

		/// <summary>Causes a refresh of the tree control position identified by the node</summary>
		/// <param name="pluginNode">The plugin node to refresh</param>
		public void RefreshNode(IPluginTreeNode pluginNode)
		{
			mainTreeView.RefreshNode(pluginNode);
			// The view is reapplied only for the selected node, so a node that swapped its View
			// object gets the new control shown. Other nodes change only in the tree.
			if (mainTreeView.SelectedPluginNode == pluginNode)
				SetView(pluginNode.View);
		}

		/// <summary>Removes the specified node from the host window pseudo-tree</summary>
		/// <param name="pluginNode">The plugin node to remove</param>
		public void RemoveNode(IPluginTreeNode pluginNode)
		{
			mainTreeView.RemoveNode(pluginNode);
		}

		/// <summary>Selects the specified node in the tree control</summary>
		/// <param name="pluginNode">The plugin node to select</param>
		public void SelectNode(IPluginTreeNode pluginNode)
		{
			mainTreeView.SelectNode(pluginNode);
		}

		/// <summary>Sets the focus to the specified view</summary>
		/// <param name="view">The plugin view to display</param>
		public void SetView(Control view)
		{
			// A null view, including no selection, falls back to the shared list view. Because of
			// this, the Visible line below also re-shows the list after a plugin view hid it.
			if (view==null)
				view=mainListView;
			view.Dock=DockStyle.Fill;
			view.Visible=true;
			// Panel2 always holds mainListView at index 0, from the designer. A plugin view, when
			// shown, is the single extra control at index 1.
			Control.ControlCollection controls=verticalSplitContainer.Panel2.Controls;
			// Returning early when the view is already at index 1 avoids removing and re-adding
			// the same control. Otherwise the previous plugin view is removed before anything else
			// is added, so index 1 never holds two views.
			if (controls.Count>1)
				if (controls[1]==view)
					return;
				else
					controls.RemoveAt(1);
			if (view==mainListView) {
				// The list view stays in the collection and is only repopulated. A selected node
				// that does not implement IPluginListDataSource yields a null source, which gives
				// an empty list.
				mainListView.DataSource=mainTreeView.SelectedPluginNode as IPluginListDataSource;
			} else {
				controls.Add(view);
				// Hidden and detached so the virtual-mode list stops querying the node it showed
				// before the plugin view took over.
				mainListView.Visible=false;
				mainListView.DataSource=null;
			}
		}
		#endregion

		/// <summary>Loads the assembly for the specified assembly file</summary>
		/// <param name="assemblyFile">The assembly file to try and load</param>
		private static Assembly LoadAssembly(string assemblyFile)
		{
			try {
				// GetAssemblyName throws BadImageFormatException for files that are not managed
				// assemblies. Such a file yields null and is skipped, while other load failures
				// propagate to the constructor.
				AssemblyName assemblyName=AssemblyName.GetAssemblyName(assemblyFile);
				// Loading by name rather than by path resolves the assembly through the
				// application's normal probing from the base directory.
				return AppDomain.CurrentDomain.Load(assemblyName);
			} catch (BadImageFormatException) { /* Ignore bad image exceptions */ }
			return null;
		}

		/// <summary>The About menu item click event</summary>
		/// <remarks>Displays an about box to the user</remarks>
		private void AboutToolStripMenuItemClick(object sender, EventArgs e)
		{
			using (AboutBox box=new AboutBox())
				box.ShowDialog(this);
		}

		/// <summary>The Exit menu item click event</summary>
		private void ExitToolStripMenuItemClick(object sender, EventArgs e)
		{
			Close();
		}

		/// <summary>Called when the user double clicks an item in the list</summary>
		/// <param name="sender">Event sender</param>
		/// <param name="e">Event arguments</param>
		private void ListViewItemDoubleClicked(object sender, PluginItemEventArgs e)
		{
			IPluginTreeNode node=e.Item as IPluginTreeNode;
			if (node!=null) {
				// Only list items that are also tree nodes navigate. The node is expanded and then
				// selected, and the selection change swaps in that node's view.
				mainTreeView.ExpandNode(node);
				mainTreeView.SelectNode(node);
			}
		}

		/// <summary>Called when a plugin context menu is requested</summary>
		private void ListViewPluginContextMenuRequest(object sender, PluginContextMenuEventArgs e)
		{
			OnPluginContextMenuRequest(e);
		}

		/// <summary>Called when a drag and drop operation completes</summary>
		private void ListViewPluginDragCompleted(object sender, PluginDragCompletedEventArgs e)
		{
			OnPluginDragCompleted(e);
		}

		/// <summary>Called when the user finishes a drag and drop operation</summary>
		private void ListViewPluginDragDrop(object sender, PluginDragDropEventArgs e)
		{
			OnPluginDragDrop(e);
		}

		/// <summary>Called: When something is dragged over the target when ItemDrag is still in progress</summary>
		private void ListViewPluginDragOver(object sender, PluginDragOverEventArgs e)
		{
			OnPluginDragOver(e);
		}

		/// <summary>Called when the user starts to drag an item</summary>
		private void ListViewPluginDragStarted(object sender, PluginDragStartedEventArgs e)
		{
			OnPluginDragStarted(e);
		}

		/// <summary>Loads the plugins from the specified assembly file</summary>
		/// <param name="assemblyFile">The .NET assembly file to inspect for plugins</param>
		private void LoadPlugins(string assemblyFile)
		{
			Assembly pluginAssembly=LoadAssembly(assemblyFile);
			if (pluginAssembly==null)
				return;
			Type pluginInterfaceType=typeof(IHandyVaultPlugin);
			// Every concrete class implementing IHandyVaultPlugin is created once, so one
			// assembly may supply several plugins. Activator.CreateInstance requires a public
			// parameterless constructor.
			foreach (Type type in pluginAssembly.GetTypes())
				if (type.IsClass && !type.IsAbstract && pluginInterfaceType.IsAssignableFrom(type))
					plugins.Add((IHandyVaultPlugin)Activator.CreateInstance(type));
		}

		/// <summary>The main form closing event</summary>
		/// <param name="sender">Event sender</param>
		/// <param name="e">Event arguments</param>
		private void MainFormClosing(object sender, FormClosingEventArgs e)
		{
			// Layout is saved before plugins are closed, and plugins are closed on every
			// FormClosing, whether it came from the menu, the tray or IPluginHost.Close.
			FormSettings.Save(this);
			foreach (IHandyVaultPlugin plugin in plugins)
				plugin.Close();
		}

		/// <summary>The main form load event</summary>
		/// <param name="sender">Event sender</param>
		/// <param name="e">Event arguments</param>
		/// <remarks>Enables the explorer styles on the data views</remarks>
		private void MainFormLoad(object sender, EventArgs e)
		{
			// Reading Handle forces creation of the native window, which the explorer theme needs.
			// This is why theming happens at Load rather than in the constructor.
			VisualStyle.SetExplorerTheme(mainTreeView.Handle);
			VisualStyle.SetExplorerTheme(mainListView.Handle);
			FormSettings.Load(this);
		}

		/// <summary>Called the window is resised. Used to hide the window from the task bar when minimised</summary>
		/// <param name="sender">Event sender</param>
		/// <param name="e">Event arguments</param>
		private void MainFormSizeChanged(object sender, EventArgs e)
		{
			if (WindowState==FormWindowState.Minimized) {
				// Hiding the minimised form removes it from the task bar, leaving only the tray
				// icon. The tray 'Hide' item is disabled while there is nothing left to hide.
				Visible=false;
				notifyIconHideToolStripMenuItem.Enabled=false;
			} else {
				notifyIconHideToolStripMenuItem.Enabled=true;
			}
		}

		/// <summary>Called when the notification icon is double clicked</summary>
		/// <param name="sender">Event sender</param>
		/// <param name="e">Event arguments</param>
		private void NotifyIconDoubleClick(object sender, EventArgs e)
		{
			// Double-clicking the tray icon shares the 'Open' item's path instead of repeating it.
			notifyIconOpenToolStripMenuItem.PerformClick();
		}

		/// <summary>Called when the user selects the 'Exit' option from the notification icon context menu</summary>
		/// <param name="sender">Event sender</param>
		/// <param name="e">Event arguments</param>
		private void NotifyIconExitToolStripMenuItemClick(object sender, EventArgs e)
		{
			// Routed through the main Exit item so both exits end in Close and the same
			// FormClosing work.
			exitToolStripMenuItem.PerformClick();
		}

		/// <summary>Called when the user selects the 'Hide' option from the notification icon context menu</summary>
		/// <param name="sender">Event sender</param>
		/// <param name="e">Event arguments</param>
		private void NotifyIconHideToolStripMenuItemClick(object sender, EventArgs e)
		{
			WindowState=FormWindowState.Minimized;
		}

		/// <summary>Called when the user selects the 'Open' option from the notification icon context menu</summary>
		/// <param name="sender">Event sender</param>
		/// <param name="e">Event arguments</param>
		private void NotifyIconOpenToolStripMenuItemClick(object sender, EventArgs e)
		{
			// Visible is set first so the hidden, minimised window exists on screen before it is
			// restored to Normal.
			Visible=true;
			WindowState=FormWindowState.Normal;
			BringToFront();
		}

		/// <summary>Raises the <see cref="PluginContextMenuRequest" /> event</summary>
		/// <param name="e">Event arguments</param>
		private void OnPluginContextMenuRequest(PluginContextMenuEventArgs e)
		{
			// The delegate is copied first, so a handler unsubscribing between the null check and
			// the call cannot cause a null invocation.
			EventHandler<PluginContextMenuEventArgs> handler=PluginContextMenuRequest;
			if (handler!=null)
				handler(this, e);
		}

		/// <summary>Raises the <see cref="PluginDragCompleted" /> event</summary>
		/// <param name="e">Event arguments</param>
		private void OnPluginDragCompleted(PluginDragCompletedEventArgs e)
		{
			EventHandler<PluginDragCompletedEventArgs> handler=PluginDragCompleted;
			if (handler!=null)
				handler(this, e);
		}

		/// <summary>Raises the <see cref="PluginDragDrop" /> event</summary>
		/// <param name="e">Event arguments</param>
		private void OnPluginDragDrop(PluginDragDropEventArgs e)
		{
			EventHandler<PluginDragDropEventArgs> handler=PluginDragDrop;
			if (handler!=null)
				handler(this, e);
		}

		/// <summary>Raises the <see cref="PluginDragOver" /> event</summary>
		/// <param name="e">Event arguments</param>
		private void OnPluginDragOver(PluginDragOverEventArgs e)
		{
			EventHandler<PluginDragOverEventArgs> handler=PluginDragOver;
			if (handler!=null)
				handler(this, e);
		}

		/// <summary>Raises the <see cref="PluginDragStarted" /> event</summary>
		/// <param name="e">Event arguments</param>
		private void OnPluginDragStarted(PluginDragStartedEventArgs e)
		{
			EventHandler<PluginDragStartedEventArgs> handler=PluginDragStarted;
			if (handler!=null)
				handler(this, e);
		}

		/// <summary>Raises the <see cref="PluginEditLabel" /> event</summary>
		/// <param name="e">Event arguments</param>
		private void OnPluginEditLabel(PluginEditLabelEventArgs e)
		{
			EventHandler<PluginEditLabelEventArgs> handler=PluginEditLabel;
			if (handler!=null)
				handler(this, e);
		}

		/// <summary>Raises the <see cref="PluginSelectionChanged" /> event</summary>
		/// <param name="e">Event arguments</param>
		private void OnPluginSelectionChanged(PluginTreeNodeEventArgs e)
		{
			EventHandler<PluginTreeNodeEventArgs> handler=PluginSelectionChanged;
			if (handler!=null)
				handler(this, e);
		}

		/// <summary>Called when a plugin context menu is requested</summary>
		private void TreeViewPluginContextMenuRequest(object sender, PluginContextMenuEventArgs e)
		{
			OnPluginContextMenuRequest(e);
		}

		/// <summary>Called when a drag and drop operation completes</summary>
		private void TreeViewPluginDragCompleted(object sender, PluginDragCompletedEventArgs e)
		{
			OnPluginDragCompleted(e);
		}

		/// <summary>Called when the user finishes a drag and drop operation</summary>
		private void TreeViewPluginDragDrop(object sender, PluginDragDropEventArgs e)
		{
			OnPluginDragDrop(e);
		}

		/// <summary>Called: When something is dragged over the target when ItemDrag is still in progress</summary>
		private void TreeViewPluginDragOver(object sender, PluginDragOverEventArgs e)
		{
			OnPluginDragOver(e);
		}

		/// <summary>Called when the user starts to drag an item</summary>
		private void TreeViewPluginDragStarted(object sender, PluginDragStartedEventArgs e)
		{
			OnPluginDragStarted(e);
		}

		/// <summary>Called when the user edits a node label</summary>
		private void TreeViewPluginLabelEdit(object sender, PluginEditLabelEventArgs e)
		{
			OnPluginEditLabel(e);
		}

		/// <summary>Called when the tree view selection changes</summary>
		private void TreeViewPluginSelectionChanged(object sender, PluginTreeNodeEventArgs e)
		{
			OnPluginSelectionChanged(e);
			// Plugins are told of the change before the view is swapped. A handler can therefore
			// still adjust the node's View in time for it to be shown.
			SetView(e.Node==null ? null : e.Node.View);
		}

		#region IPluginHost members

		/// <summary>Closes the winodw</summary>
		void IPluginHost.Close()
		{
			// Explicit implementation, so plugins close the host through the same Close path and
			// FormClosing handling as the user.
			Close();
		}
		#endregion

		#region Windows Form Designer generated code

		private IContainer components;
		private SplitContainer verticalSplitContainer;
		private MainTreeView mainTreeView;
		private MenuStrip mainMenuStrip;
		private StatusStrip statusStrip;
		private ImageList imageList;
		private ToolStripStatusLabel fileNameToolStripStatusLabel;
		private ToolStripMenuItem fileToolStripMenuItem;
		private ToolStripMenuItem exitToolStripMenuItem;
		private ToolStripMenuItem helpToolStripMenuItem;
		private ToolStripMenuItem aboutToolStripMenuItem;
		private NotifyIcon notifyIcon;
		private ContextMenuStrip notifyIconContextMenuStrip;
		private ToolStripMenuItem notifyIconOpenToolStripMenuItem;
		private ToolStripMenuItem notifyIconExitToolStripMenuItem;
		private ToolStripMenuItem notifyIconHideToolStripMenuItem;
		private ToolStripSeparator toolStripSeparator7;
		private MainListView mainListView;

		/// <summary>Clean up any resources being used</summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false</param>
		protected override void Dispose(bool disposing)
		{
			// components owns the image list, tray icon and tray menu. Disposing the NotifyIcon
			// removes the icon from the notification area.
			if (disposing && components!=null)
				components.Dispose();
			base.Dispose(disposing);
		}

		/// <summary>Required method for Designer support</summary>
		private void InitializeComponent()
		{
			components=new Container();
			ComponentResourceManager resources=new ComponentResourceManager(typeof(MainForm));
			imageList=new ImageList(components);
			mainMenuStrip=new MenuStrip();
			fileToolStripMenuItem=new ToolStripMenuItem();
			exitToolStripMenuItem=new ToolStripMenuItem();
			helpToolStripMenuItem=new ToolStripMenuItem();
			aboutToolStripMenuItem=new ToolStripMenuItem();
			statusStrip=new StatusStrip();
			fileNameToolStripStatusLabel=new ToolStripStatusLabel();
			verticalSplitContainer=new SplitContainer();
			mainTreeView=new MainTreeView();
			mainListView=new MainListView();
			notifyIcon=new NotifyIcon(components);
			notifyIconContextMenuStrip=new ContextMenuStrip(components);
			notifyIconOpenToolStripMenuItem=new ToolStripMenuItem();
			notifyIconHideToolStripMenuItem=new ToolStripMenuItem();
			toolStripSeparator7=new ToolStripSeparator();
			notifyIconExitToolStripMenuItem=new ToolStripMenuItem();
			mainMenuStrip.SuspendLayout();
			statusStrip.SuspendLayout();
			((ISupportInitialize)verticalSplitContainer).BeginInit();
			verticalSplitContainer.Panel1.SuspendLayout();
			verticalSplitContainer.Panel2.SuspendLayout();
			verticalSplitContainer.SuspendLayout();
			notifyIconContextMenuStrip.SuspendLayout();
			SuspendLayout();
			//
			// imageList
			//
			imageList.ColorDepth=ColorDepth.Depth32Bit;
			resources.ApplyResources(imageList, "imageList");
			imageList.TransparentColor=Color.Transparent;
			//
			// mainMenuStrip
			//
			mainMenuStrip.Items.AddRange(new ToolStripItem[] { fileToolStripMenuItem, helpToolStripMenuItem });
			resources.ApplyResources(mainMenuStrip, "mainMenuStrip");
			mainMenuStrip.Name="mainMenuStrip";
			//
			// fileToolStripMenuItem
			//
			fileToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { exitToolStripMenuItem });
			fileToolStripMenuItem.Name="fileToolStripMenuItem";
			resources.ApplyResources(fileToolStripMenuItem, "fileToolStripMenuItem");
			//
			// exitToolStripMenuItem
			//
			exitToolStripMenuItem.Name="exitToolStripMenuItem";
			resources.ApplyResources(exitToolStripMenuItem, "exitToolStripMenuItem");
			exitToolStripMenuItem.Click+=ExitToolStripMenuItemClick;
			//
			// helpToolStripMenuItem
			//
			helpToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { aboutToolStripMenuItem });
			helpToolStripMenuItem.Name="helpToolStripMenuItem";
			resources.ApplyResources(helpToolStripMenuItem, "helpToolStripMenuItem");
			//
			// aboutToolStripMenuItem
			//
			aboutToolStripMenuItem.Name="aboutToolStripMenuItem";
			resources.ApplyResources(aboutToolStripMenuItem, "aboutToolStripMenuItem");
			aboutToolStripMenuItem.Click+=AboutToolStripMenuItemClick;
			//
			// statusStrip
			//
			statusStrip.Items.AddRange(new ToolStripItem[] { fileNameToolStripStatusLabel });
			resources.ApplyResources(statusStrip, "statusStrip");
			statusStrip.Name="statusStrip";
			//
			// fileNameToolStripStatusLabel
			//
			fileNameToolStripStatusLabel.Name="fileNameToolStripStatusLabel";
			resources.ApplyResources(fileNameToolStripStatusLabel, "fileNameToolStripStatusLabel");
			fileNameToolStripStatusLabel.Spring=true;
			//
			// verticalSplitContainer
			//
			resources.ApplyResources(verticalSplitContainer, "verticalSplitContainer");
			verticalSplitContainer.FixedPanel=FixedPanel.Panel1;
			verticalSplitContainer.Name="verticalSplitContainer";
			verticalSplitContainer.Panel1.Controls.Add(mainTreeView);
			verticalSplitContainer.Panel2.Controls.Add(mainListView);
			//
			// mainTreeView
			//
			mainTreeView.AllowDrop=true;
			resources.ApplyResources(mainTreeView, "mainTreeView");
			mainTreeView.HideSelection=false;
			mainTreeView.ImageList=imageList;
			mainTreeView.LabelEdit=true;
			mainTreeView.Name="mainTreeView";
			mainTreeView.Sorted=true;
			mainTreeView.PluginContextMenuRequest+=TreeViewPluginContextMenuRequest;
			mainTreeView.PluginDragCompleted+=TreeViewPluginDragCompleted;
			mainTreeView.PluginDragDrop+=TreeViewPluginDragDrop;
			mainTreeView.PluginDragOver+=TreeViewPluginDragOver;
			mainTreeView.PluginDragStarted+=TreeViewPluginDragStarted;
			mainTreeView.PluginLabelEdit+=TreeViewPluginLabelEdit;
			mainTreeView.PluginSelectionChanged+=TreeViewPluginSelectionChanged;
			//
			// mainListView
			//
			resources.ApplyResources(mainListView, "mainListView");
			mainListView.FullRowSelect=true;
			mainListView.HideSelection=false;
			mainListView.Name="mainListView";
			mainListView.DataSource=null;
			mainListView.SmallImageList=imageList;
			mainListView.UseCompatibleStateImageBehavior=false;
			mainListView.View=View.Details;
			mainListView.VirtualMode=true;
			mainListView.ItemDoubleClicked+=ListViewItemDoubleClicked;
			mainListView.PluginContextMenuRequest+=ListViewPluginContextMenuRequest;
			mainListView.PluginDragCompleted+=ListViewPluginDragCompleted;
			mainListView.PluginDragDrop+=ListViewPluginDragDrop;
			mainListView.PluginDragOver+=ListViewPluginDragOver;
			mainListView.PluginDragStarted+=ListViewPluginDragStarted;
			//
			// notifyIcon
			//
			notifyIcon.ContextMenuStrip=notifyIconContextMenuStrip;
			resources.ApplyResources(notifyIcon, "notifyIcon");
			notifyIcon.DoubleClick+=NotifyIconDoubleClick;
			//
			// notifyIconContextMenuStrip
			//
			notifyIconContextMenuStrip.Items.AddRange(new ToolStripItem[] {
				notifyIconOpenToolStripMenuItem,
				notifyIconHideToolStripMenuItem,
				toolStripSeparator7,
				notifyIconExitToolStripMenuItem });
			notifyIconContextMenuStrip.Name="notifyIconContextMenuStrip";
			resources.ApplyResources(notifyIconContextMenuStrip, "notifyIconContextMenuStrip");
			//
			// notifyIconOpenToolStripMenuItem
			//
			resources.ApplyResources(notifyIconOpenToolStripMenuItem, "notifyIconOpenToolStripMenuItem");
			notifyIconOpenToolStripMenuItem.Name="notifyIconOpenToolStripMenuItem";
			notifyIconOpenToolStripMenuItem.Click+=NotifyIconOpenToolStripMenuItemClick;
			//
			// notifyIconHideToolStripMenuItem
			//
			notifyIconHideToolStripMenuItem.Name="notifyIconHideToolStripMenuItem";
			resources.ApplyResources(notifyIconHideToolStripMenuItem, "notifyIconHideToolStripMenuItem");
			notifyIconHideToolStripMenuItem.Click+=NotifyIconHideToolStripMenuItemClick;
			//
			// toolStripSeparator7
			//
			toolStripSeparator7.Name="toolStripSeparator7";
			resources.ApplyResources(toolStripSeparator7, "toolStripSeparator7");
			//
			// notifyIconExitToolStripMenuItem
			//
			notifyIconExitToolStripMenuItem.Name="notifyIconExitToolStripMenuItem";
			resources.ApplyResources(notifyIconExitToolStripMenuItem, "notifyIconExitToolStripMenuItem");
			notifyIconExitToolStripMenuItem.Click+=NotifyIconExitToolStripMenuItemClick;
			//
			// MainForm
			//
			resources.ApplyResources(this, "$this");
			AutoScaleMode=AutoScaleMode.Font;
			Controls.Add(verticalSplitContainer);
			Controls.Add(statusStrip);
			Controls.Add(mainMenuStrip);
			MainMenuStrip=mainMenuStrip;
			Name="MainForm";
			FormClosing+=MainFormClosing;
			Load+=MainFormLoad;
			SizeChanged+=MainFormSizeChanged;
			mainMenuStrip.ResumeLayout(false);
			mainMenuStrip.PerformLayout();
			statusStrip.ResumeLayout(false);
			statusStrip.PerformLayout();
			verticalSplitContainer.Panel1.ResumeLayout(false);
			verticalSplitContainer.Panel2.ResumeLayout(false);
			((ISupportInitialize)verticalSplitContainer).EndInit();
			verticalSplitContainer.ResumeLayout(false);
			notifyIconContextMenuStrip.ResumeLayout(false);
			ResumeLayout(false);
			PerformLayout();
		}
		#endregion
	}
}
