/*
 * Hosts a plugin that lets the user create, open and browse password-protected HandyVault database
 * files in a tree owned by the host application. Initialize subscribes to the host's context-menu,
 * drag-and-drop and label-edit events, merges the plugin's menu into the host menu, and reopens
 * the files saved in the settings. Every opened file gets a HandyVaultClient and a tree node,
 * tracked together in openedFiles so that Close can save their names and Dispose can release their
 * clients. A context-menu request stores the clicked node in contextEntityNode, and each
 * context-menu handler then acts on that stored node.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using RenteTo.Common;
using RenteTo.Common.UI;
using HandyVault.Data;
using HandyVault.Plugins;
using HandyVault.Services.Plugin.Extras;
using HandyVault.Services.Plugin.Properties;

namespace HandyVault.Services.Plugin
{
    /// <summary>
    /// Both the host plugin contract and a UserControl. The control itself is never shown; it holds
    /// the designer-built menus and owns the clients of the files it opened.
    /// </summary>
    public class ServicePlugin: UserControl, IHandyVaultPlugin
    {
        /// <summary>
        /// Links one open database file: the client that reads and writes it, the root node added
        /// to the host tree for it, and the path saved to settings when the plugin closes.
        /// </summary>
        private class OpenedFile
        {
            public OpenedFile(HandyVaultClient client, IPluginTreeNode node, string fileName)
            {
                Client = client;
                Node = node;
                FileName = fileName;
            }

            public HandyVaultClient Client { get; private set; }

            public string FileName { get; private set; }

            public IPluginTreeNode Node { get; private set; }
        }

        /// <summary>
        /// Files opened or created in this session, in opening order. Close saves their paths in
        /// that order, and Dispose disposes their clients.
        /// </summary>
        private readonly List<OpenedFile> openedFiles = new List<OpenedFile>();
        /// <summary>
        /// The node whose context menu was last requested. It is set by
        /// HostPluginContextMenuRequest, and every context-menu click handler reads it, so those
        /// handlers only work after a request has stored an EntityNode here.
        /// </summary>
        private EntityNode contextEntityNode;
        private IContainer components;
        private MenuStrip pluginMenuStrip;
        private ToolStripMenuItem fileToolStripMenuItem;
        private ToolStripMenuItem newFileToolStripMenuItem;
        private ToolStripMenuItem openFileToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator;
        private ToolStripMenuItem toolsToolStripMenuItem;
        private ToolStripMenuItem generatePasswordToolStripMenuItem;
        private ToolStripMenuItem filePropertiesToolStripMenuItem;
        private ContextMenuStrip entityNodeContextMenuStrip;
        private ToolStripMenuItem newEntityToolStripMenuItem;
        private ToolStripMenuItem importToolStripMenuItem;
        private ToolStripMenuItem importCsvFileToolStripMenuItem;
        private ToolStripMenuItem importTextFileToolStripMenuItem;
        private ToolStripMenuItem importFolderToolStripMenuItem;
        private ToolStripMenuItem exportToolStripMenuItem;
        private ToolStripMenuItem exportCsvFileToolStripMenuItem;
        private ToolStripMenuItem exportXmlFileToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem1;
        private ToolStripMenuItem renameToolStripMenuItem;
        private ToolStripMenuItem refreshToolStripMenuItem;
        private ToolStripMenuItem deleteToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem2;
        private ToolStripMenuItem chooseColumnsToolStripMenuItem;
        private ToolStripMenuItem viewToolStripMenuItem;
        private ToolStripMenuItem viewGridToolStripMenuItem;
        private ToolStripMenuItem viewTextToolStripMenuItem;
        private ToolStripMenuItem viewBothToolStripMenuItem;
        private ToolStripMenuItem inputMapsToolStripMenuItem;
        private ToolStripMenuItem changePasswordToolStripMenuItem;
        private ToolStripMenuItem closeToolStripMenuItem;

        public ServicePlugin()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Set once by Initialize. Every handler that refreshes, selects or edits nodes goes
        /// through it, so those handlers need Initialize to have run first.
        /// </summary>
        private IPluginHost Host { get; set; }

        public void Close()
        {
            // The saved list is rebuilt from scratch, so files closed through the context menu are
            // left out because they were already removed from openedFiles.
            var settings = new ServicePluginSettings();
            settings.OpenedFiles.Clear();
            settings.OpenedFiles.AddRange(openedFiles.Select(openedFile => openedFile.FileName).ToArray());
            // Assigned again, since Mono saves a collection changed in place only then.
            settings["OpenedFiles"] = settings.OpenedFiles;

            settings.Save();
            
            // Dispose runs after the settings are saved. It is what disposes each remaining
            // client.
            Dispose();
        }

        /// <summary>
        /// Wires the plugin into the host and then reopens the saved files. Each reopen shows its
        /// own password dialog, so startup can prompt once per saved file.
        /// </summary>
        public void Initialize(IPluginHost host)
        {
            if (host == null)
            {
                throw new ArgumentNullException("host");
            }

            Host = host;

            // These handlers stay subscribed for the plugin's lifetime. Each one ignores tree
            // items that are not EntityNode instances.
            Host.PluginContextMenuRequest += HostPluginContextMenuRequest;
            Host.PluginDragStarted += HostPluginDragStarted;
            Host.PluginDragCompleted += HostPluginDragCompleted;
            Host.PluginDragOver += HostPluginDragOver;
            Host.PluginDragDrop += HostPluginDragDrop;
            Host.PluginEditLabel += HostPluginEditLabel;

            // The File item uses MatchOnly, so it merges into the host's existing File menu. New
            // and Open are inserted at positions 0 and 1, with a separator at 2, and the Tools
            // menu is inserted at top-level position 1.
            Host.MergeMainMenu(pluginMenuStrip);

            // The string keys registered here are how tree nodes can refer to these images in the
            // host's shared ImageList.
            Host.ImageList.Images.Add("folder_open", Resources.folder_open);
            Host.ImageList.Images.Add("folder_closed", Resources.folder_closed);
            Host.ImageList.Images.Add("row", Resources.row);
            Host.ImageList.Images.Add("chest", Resources.chest);

            // OpenFile(string) asks for each password. A cancelled or failed open just leaves that
            // file out, and since only opened files are saved again on Close, it drops from the
            // list next time.
            var settings = new ServicePluginSettings();
            if (settings.OpenedFiles != null)
            {
                foreach (string openedFile in settings.OpenedFiles)
                {
                    OpenFile(openedFile);
                }
            }
        }

        /// <summary>
        /// This item is only visible on root nodes, so contextEntityNode here is the root of a
        /// database file.
        /// </summary>
        private void ChangePasswordToolStripMenuItemClick(object sender, EventArgs e)
        {
            using (var passwordDialog = new PasswordDialog())
            {
                passwordDialog.ShowOldPassword = true;
                passwordDialog.ShowNewPassword = true;
                passwordDialog.ShowConfirmPassword = true;
                if (passwordDialog.ShowDialog() == DialogResult.OK)
                {
                    contextEntityNode.Client.ChangePassword(passwordDialog.OldPassword, passwordDialog.NewPassword);
                }
            }
        }

        private void ChooseColumnsToolStripMenuItemClick(object sender, EventArgs e)
        {
            // The folder's "ListColumns" configuration value holds the chosen column names as one
            // delimited string. The dialog starts with those names added and every child attribute
            // name available.
            var stringCollection = new DelimitedStringCollection(contextEntityNode.Client.GetAttributeValue(contextEntityNode.Entity, AttributeSet.Configuration, "ListColumns"));

            using (var columnsDialog = new ColumnsDialog())
            {
                columnsDialog.AvailableColumns.AddRange(contextEntityNode.Client.GetChildAttributeNames(contextEntityNode.Entity));
                columnsDialog.AddedColumns.AddRange(StringCollectionExtensions.ToArray(stringCollection));

                if (columnsDialog.ShowDialog() == DialogResult.OK)
                {
                    // The old contents are replaced entirely by the dialog's list, which keeps the
                    // order the user chose, before being written back as a single delimited
                    // string.
                    stringCollection.Clear();
                    stringCollection.AddRange(columnsDialog.AddedColumns.ToArray());
                    contextEntityNode.Client.SetAttributeValue(contextEntityNode.Entity, AttributeSet.Configuration, "ListColumns", stringCollection.ToString());
                    // The node's cached data is invalidated before the host refresh so the new
                    // column list is picked up.
                    contextEntityNode.Invalidate();
                    Host.RefreshNode(contextEntityNode);
                }
            }
        }

        /// <summary>
        /// Only visible on root nodes. The order is: remove the tree node, stop tracking the file,
        /// then close its client.
        /// </summary>
        private void CloseToolStripMenuItemClick(object sender, EventArgs e)
        {
            Host.RemoveNode(contextEntityNode);
            // The loop runs backwards so that RemoveAt does not shift entries that are still to be
            // checked. Every entry whose node matches is removed.
            for (int i = openedFiles.Count - 1; i >= 0; i--)
            {
                if (openedFiles[i].Node == contextEntityNode)
                {
                    openedFiles.RemoveAt(i);
                }
            }
            // Because the entry has already left openedFiles, Dispose will not touch this client
            // again and Close will not save its path.
            contextEntityNode.Client.Close();
        }

        private void DeleteToolStripMenuItemClick(object sender, EventArgs e)
        {
            // The confirmation text is built from the entity's type name. Any answer other than
            // Yes leaves the data unchanged.
            if (
                RtlMessageBox.Show(string.Format(CultureInfo.CurrentCulture, Resources.EntityNode_DeleteConfirmation_Type, contextEntityNode.Entity.TypeName), Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                // The parent is read before deletion because the deleted node cannot be used to
                // find it afterwards. Its cache is invalidated and refreshed so the removed child
                // disappears from the tree.
                EntityNode parent = contextEntityNode.ParentEntityNode;
                contextEntityNode.Client.DeleteEntity(contextEntityNode.Entity);
                if (parent != null)
                {
                    parent.Invalidate();
                    parent.Host.RefreshNode(parent);
                }
            }
        }

        private void ExportCsvFileToolStripMenuItemClick(object sender, EventArgs e)
        {
            // Export is offered only when the node's type may contain Folder children, because the
            // context menu hides it otherwise.
            CsvFileIntegration.ExportCsvFile(contextEntityNode);
        }

        private void ExportXmlFileToolStripMenuItemClick(object sender, EventArgs e)
        {
            XmlFileIntegration.ExportXmlFile(contextEntityNode);
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "Object is disposed when the user closes the window.")]
        private void FilePropertiesToolStripMenuItemClick(object sender, EventArgs e)
        {
            // Lets the user inspect any file matching the filter. Nothing here checks whether that
            // file is currently open in the tree.
            using (var fileDialog = new OpenFileDialog())
            {
                fileDialog.Filter = Resources.FileProperties_Filter;
                if (fileDialog.ShowDialog() == DialogResult.OK)
                {
                    var propertiesDialog = new FilePropertiesDialog();
                    propertiesDialog.FileName = fileDialog.FileName;
                    // Show is modeless, so the properties window stays open after this method
                    // returns and the using block disposes the file dialog.
                    propertiesDialog.Show();
                }
            }
        }

        private void GeneratePasswordToolStripMenuItemClick(object sender, EventArgs e)
        {
            using (var passwordGenerator = new PasswordGenerator())
            {
                passwordGenerator.ShowDialog(this);
            }
        }

        private void HostPluginContextMenuRequest(object sender, PluginContextMenuEventArgs e)
        {
            // Runs before each context menu appears. It stores the clicked node for the click
            // handlers and makes the menu fit the node's entity type. For other items it returns
            // without attaching a menu.
            contextEntityNode = e.Item as EntityNode;
            if (contextEntityNode == null)
            {
                return;
            }

            EntityType type = contextEntityNode.Client.GetEntityType(contextEntityNode.Entity.TypeName);
            // Type names are compared case-insensitively. For example, a type named "Folder" gives
            // isFolder true and the other two flags false.
            bool isRoot = type.Name.ToUpperInvariant() == "ROOT";
            bool isFolder = type.Name.ToUpperInvariant() == "FOLDER";
            bool isItem = type.Name.ToUpperInvariant() == "ITEM";
            bool folderChildren = false;
            // The New submenu is rebuilt on every request, so it only lists the children allowed
            // for the current type, and handlers from earlier nodes do not stay attached.
            newEntityToolStripMenuItem.DropDownItems.Clear();

            if (type.Children != null && type.Children.Count > 0)
            {
                foreach (string child in type.Children)
                {
                    // Each submenu item's text is the child type name, and
                    // NewEntityToolStripMenuItemClick reads that text back. Example: a type whose
                    // children are Folder and Item gets two entries, and folderChildren becomes
                    // true.
                    newEntityToolStripMenuItem.DropDownItems.Add(child).Click += NewEntityToolStripMenuItemClick;
                    if (child.ToUpperInvariant() == "FOLDER")
                    {
                        folderChildren = true;
                    }
                }
            }

            // Import and export need a type that allows Folder children. Text import and delete
            // are hidden only on roots. Columns appear only on folders. View and input maps appear
            // only on items. Change password and close appear only on roots.
            importToolStripMenuItem.Visible = folderChildren;
            exportToolStripMenuItem.Visible = folderChildren;
            importTextFileToolStripMenuItem.Visible = !isRoot;
            deleteToolStripMenuItem.Visible = !isRoot;
            chooseColumnsToolStripMenuItem.Visible = isFolder;
            viewToolStripMenuItem.Visible = isItem;
            inputMapsToolStripMenuItem.Visible = isItem;
            changePasswordToolStripMenuItem.Visible = isRoot;
            closeToolStripMenuItem.Visible = isRoot;

            if (isItem)
            {
                string viewSetting = contextEntityNode.Client.GetAttributeValue(contextEntityNode.Entity, AttributeSet.Configuration, "View");
                // The stored value is matched case-insensitively against the strings written by
                // the three View handlers, with "Combo" mapped to the Both item. Any other value
                // leaves the check marks as they were from the previous request.
                switch (viewSetting.ToUpperInvariant())
                {
                    case "GRID":
                        viewGridToolStripMenuItem.Checked = true;
                        viewTextToolStripMenuItem.Checked = false;
                        viewBothToolStripMenuItem.Checked = false;
                        break;
                    case "TEXT":
                        viewGridToolStripMenuItem.Checked = false;
                        viewTextToolStripMenuItem.Checked = true;
                        viewBothToolStripMenuItem.Checked = false;
                        break;
                    case "COMBO":
                        viewGridToolStripMenuItem.Checked = false;
                        viewTextToolStripMenuItem.Checked = false;
                        viewBothToolStripMenuItem.Checked = true;
                        break;
                }
            }

            // Attaching the strip is what makes the host show it. The early return above leaves it
            // unset for items that are not EntityNode.
            e.ContextMenuStrip = entityNodeContextMenuStrip;
        }

        private void HostPluginDragCompleted(object sender, PluginDragCompletedEventArgs e)
        {
        }

        /// <summary>
        /// Repeats the checks from HostPluginDragOver on the dropped data, then moves the entities
        /// in the database first and in the tree second.
        /// </summary>
        private void HostPluginDragDrop(object sender, PluginDragDropEventArgs e)
        {
            var target = e.Item as EntityNode;
            if (target == null || e.Data == null || !e.Data.GetDataPresent(typeof(List<EntityNode>)))
            {
                return;
            }

            EntityType type = target.Client.GetEntityType(target.Entity.TypeName);

            var list = (List<EntityNode>)e.Data.GetData(typeof(List<EntityNode>));
            foreach (var entityNode in list)
            {
                // If any dragged node's type is not an allowed child of the target, or the target
                // sits under a dragged node, the whole drop is ignored and nothing is moved.
                if (!type.Children.Contains(entityNode.Entity.TypeName) || Host.IsDescendant(entityNode, target))
                {
                    return;
                }

                // Every node is checked before any move, so nodes from another database file stop
                // the drop with an exception before any entity has moved.
                if (entityNode.Client != target.Client)
                {
                    throw new InvalidOperationException("Moving between data sources is not supported.");
                }
            }

            // Drops are only carried out as moves. Without the Move flag the method returns with
            // nothing changed.
            if ((e.AllowedEffect & DragDropEffects.Move) != DragDropEffects.Move)
            {
                return;
            }

            // Counts entities whose database move failed. Those are skipped and the rest still
            // move. For example, three nodes with one failure move two, and the message reports 1.
            int duplicates = 0;
            foreach (var entityNode in list)
            {
                try
                {
                    // The database move happens first. If it throws, the tree node is left where
                    // it was, so the tree still matches the data.
                    target.Client.MoveEntity(target.Entity, entityNode.Entity);
                }
                catch (HandyVaultDataException)
                {
                    duplicates++;
                    continue;
                }
                // The old parent is captured before MoveTo because afterwards ParentEntityNode
                // points to the target. It is needed to refresh the old location.
                IPluginTreeNode oldParent = entityNode.ParentEntityNode;

                entityNode.MoveTo(target);

                Host.RefreshNode(oldParent);
                Host.RefreshNode(target);
                Host.ExpandNode(target);
                Host.SelectNode(entityNode);
            }

            // One message summarises every failure, instead of one per failed node.
            if (duplicates > 0)
            {
                RtlMessageBox.Show(string.Format(CultureInfo.CurrentCulture, Resources.ServicePlugin_HostPluginDragDrop_DuplicateItems, duplicates), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void HostPluginDragOver(object sender, PluginDragOverEventArgs e)
        {
            // Sets the effect the host shows while dragging. Only Move is ever granted, and only
            // when every dragged node is an allowed child type of the target and the target is not
            // beneath any of them.
            var target = e.Item as EntityNode;
            if (target == null)
            {
                return;
            }

            // The effect is reset to None before the checks, so every early return below refuses
            // the drop.
            e.Effect = DragDropEffects.None;

            if (e.Data == null || !e.Data.GetDataPresent(typeof(List<EntityNode>)))
            {
                return;
            }

            EntityType type = target.Client.GetEntityType(target.Entity.TypeName);

            var list = (List<EntityNode>)e.Data.GetData(typeof(List<EntityNode>));
            foreach (var entityNode in list)
            {
                if (!type.Children.Contains(entityNode.Entity.TypeName) || Host.IsDescendant(entityNode, target))
                {
                    return;
                }
            }

            // The cursor shows Move only if the drag source allowed Move. HostPluginDragStarted
            // always offers only Move.
            if ((e.AllowedEffect & DragDropEffects.Move) != DragDropEffects.Move)
            {
                return;
            }

            e.Effect = DragDropEffects.Move;
        }

        /// <summary>
        /// Packs the selected nodes as a List of EntityNode, the type the over and drop handlers
        /// look for. If any item is a database file node or is not an EntityNode, it returns
        /// without setting Data, so no drag is offered.
        /// </summary>
        private void HostPluginDragStarted(object sender, PluginDragStartedEventArgs e)
        {
            var list = new List<EntityNode>();
            foreach (IPluginItem item in e.Items)
            {
                var databaseFileNode = item as DatabaseFileNode;
                var entityNode = item as EntityNode;
                // File nodes are refused before the EntityNode check, so a selection that includes
                // a file root cannot be dragged.
                if (databaseFileNode != null || entityNode == null)
                {
                    return;
                }

                list.Add(entityNode);
            }

            // Only Move is offered, matching the over and drop handlers, which accept nothing
            // else.
            e.Data = new DataObject(list);
            e.AllowedEffects = DragDropEffects.Move;
        }

        /// <summary>
        /// Saves a renamed label to the entity, and rolls the name back and cancels the edit if the
        /// database rejects the change.
        /// </summary>
        private void HostPluginEditLabel(object sender, PluginEditLabelEventArgs e)
        {
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }

            var node = e.Node as EntityNode;
            if (node == null)
            {
                return;
            }

            // A null label is treated as no rename, so the edit is cancelled without touching the
            // entity.
            if (e.Label == null)
            {
                e.CancelEdit = true;
                return;
            }

            // The old name is kept so it can be restored if the update fails. The node's cache is
            // invalidated before the name changes.
            string oldName = node.Entity.Name;
            node.Invalidate();
            node.Entity.Name = e.Label;

            string exceptionMessage = null;
            try
            {
                node.Client.UpdateEntity(node.Entity);
            }
            catch (HandyVaultDataException ex)
            {
                exceptionMessage = ex.Message;
            }

            // Only HandyVaultDataException is caught. Other exceptions from UpdateEntity are not
            // handled here, so the new name stays set on the entity.
            if(exceptionMessage != null)
            {
                RtlMessageBox.Show(string.Format(CultureInfo.CurrentCulture, Resources.ServicePlugin_HostPluginEditLabel_UnableToRename, exceptionMessage), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                node.Entity.Name = oldName;
                e.CancelEdit = true;
            }
        }

        private void ImportCsvFileToolStripMenuItemClick(object sender, EventArgs e)
        {
            CsvFileIntegration.ImportCsvFile(contextEntityNode);
        }

        private void ImportFolderToolStripMenuItemClick(object sender, EventArgs e)
        {
            FolderIntegration.ImportFolder(contextEntityNode);
        }

        private void ImportTextFileToolStripMenuItemClick(object sender, EventArgs e)
        {
            TextFileIntegration.ImportTextFile(contextEntityNode);
        }

        private void InputMapsToolStripMenuItemClick(object sender, EventArgs e)
        {
            // Opens a modal form bound to the item's client and entity. This item is only shown on
            // Item nodes.
            using (var inputMappingForm = new InputMappingForm())
            {
                inputMappingForm.Client = contextEntityNode.Client;
                inputMappingForm.Entity = contextEntityNode.Entity;
                inputMappingForm.ShowDialog();
            }
        }

        /// <summary>
        /// Creates a child of the type whose name is the clicked item's text, names it "New " plus
        /// the type name, selects it and starts a label edit. Finishing that edit goes through
        /// HostPluginEditLabel.
        /// </summary>
        private void NewEntityToolStripMenuItemClick(object sender, EventArgs e)
        {
            string typeName = ((ToolStripMenuItem)sender).Text;
            // For example, clicking Folder creates an entity named "New Folder" under the context
            // node.
            Entity child = contextEntityNode.Client.CreateEntity(contextEntityNode.Entity, typeName, "New " + typeName, true);
            EntityNode childEntityNode = contextEntityNode.GetChildNode(child);
            Host.SelectNode(childEntityNode);
            Host.BeginEditLabel(childEntityNode);
        }

        /// <summary>
        /// Asks for a path to create. Any existing file at that path is deleted first, so the new
        /// database starts from an empty path.
        /// </summary>
        private void NewFile()
        {
            using (var fileDialog = new SaveFileDialog())
            {
                fileDialog.Title = Resources.ServicePlugin_SaveFileDialog_NewFile;
                fileDialog.Filter = Resources.ServicePlugin_SaveFileDialog_Filter;
                if (fileDialog.ShowDialog(this) == DialogResult.OK)
                {
                    // The old file is deleted before the password dialog appears, so cancelling
                    // that dialog still leaves the path without its old file.
                    File.Delete(fileDialog.FileName);
                    NewFile(fileDialog.FileName);
                }
            }
        }

        /// <summary>
        /// Asks for the new password with confirmation, creates the database, adds its node to the
        /// tree and starts a rename of the root. A cancelled dialog creates nothing.
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "Object is disposed when this object is disposed.")]
        private void NewFile(string fileName)
        {
            using (var passwordDialog = new PasswordDialog())
            {
                passwordDialog.ShowOldPassword = false;
                passwordDialog.ShowNewPassword = true;
                passwordDialog.ShowConfirmPassword = true;
                passwordDialog.FileName = fileName;
                if (passwordDialog.ShowDialog(this) == DialogResult.OK)
                {
                    HandyVaultClient client = HandyVaultClient.Create(fileName, passwordDialog.NewPassword);
                    IPluginTreeNode node = OpenFile(client);
                    // Tracking the client here lets Close save the path and Dispose release the
                    // client.
                    openedFiles.Add(new OpenedFile(client, node, fileName));
                    Host.BeginEditLabel(node);
                }
            }
        }

        private void NewFileToolStripMenuItemClick(object sender, EventArgs e)
        {
            try
            {
                NewFile();
            }
            catch (HandyVaultServiceException ex)
            {
                RtlMessageBox.Show(this, ex.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// A save dialog is used so the user can type a path that does not exist yet. CreatePrompt
        /// asks before accepting such a path, and OverwritePrompt is turned off because existing
        /// files are opened rather than replaced.
        /// </summary>
        private void OpenFile()
        {
            using (var fileDialog = new SaveFileDialog())
            {
                fileDialog.CreatePrompt = true;
                fileDialog.OverwritePrompt = false;
                fileDialog.Title = Resources.ServicePlugin_SaveFileDialog_OpenFile;
                fileDialog.Filter = Resources.ServicePlugin_SaveFileDialog_Filter;
                if (fileDialog.ShowDialog(this) == DialogResult.OK)
                {
                    // Existing paths are opened with the password prompt. New paths go through
                    // NewFile, which also asks for the new password twice.
                    if (File.Exists(fileDialog.FileName))
                    {
                        OpenFile(fileDialog.FileName);
                    }
                    else
                    {
                        NewFile(fileDialog.FileName);
                    }
                }
            }
        }

        /// <summary>
        /// Shared by create and open: wraps the client in a file node, adds it to the host tree,
        /// then selects and expands it so its children show at once.
        /// </summary>
        private IPluginTreeNode OpenFile(HandyVaultClient client)
        {
            var node = new DatabaseFileNode(this, Host, client);
            Host.AddNode(node);
            Host.SelectNode(node);
            Host.ExpandNode(node);
            return node;
        }

        /// <summary>
        /// Asks only for the current password. A HandyVaultDataException from Open is shown and
        /// ends the attempt. A null client from Open is treated as a database that needs upgrading,
        /// and the user is asked before the upgrade is run.
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "Object is disposed when this object is disposed.")]
        private void OpenFile(string fileName)
        {
            using (var passwordDialog = new PasswordDialog())
            {
                passwordDialog.ShowOldPassword = true;
                passwordDialog.ShowNewPassword = false;
                passwordDialog.ShowConfirmPassword = false;
                passwordDialog.FileName = fileName;
                // Cancelling the password dialog ends the open with nothing tracked.
                if (passwordDialog.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }

                HandyVaultClient client = null;

                try
                {
                    client = HandyVaultClient.Open(fileName, passwordDialog.OldPassword);
                }
                catch (HandyVaultDataException ex)
                {
                    RtlMessageBox.Show(
                        string.Format(CultureInfo.CurrentCulture, Resources.ServicePlugin_OpenFile_UnableToOpen, Path.GetFileName(fileName), ex.Message),
                        Application.ProductName,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error
                        );

                    if (client != null)
                    {
                        client.Dispose();
                    }

                    return;
                }

                // Reaching this point means Open returned without throwing and without a client,
                // which the message below presents as an older database format.
                if (client == null)
                {
                    var message = new StringBuilder();
                    message.AppendLine("The database was created using an earlier version of the application and");
                    message.AppendLine("must be upgraded to the current version before it can be opened.");
                    message.AppendLine();
                    message.AppendLine("Do you wish to upgrade the database to the current version?");
                    message.AppendLine();
                    message.AppendLine("WARNING: This proccess cannot be undone. A backup of the current database");
                    message.AppendLine("will be created automatically.");
                    message.AppendLine();
                    message.AppendLine("Click 'Yes' to upgrade the database.");
                    message.AppendLine("Click 'No' to keep the database the same version.");

                    if(RtlMessageBox.Show(this, message.ToString(),Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
                    {
                        return;
                    }

                    try
                    {
                        // The upgrade uses the same password the user entered. A failure shows a
                        // message and ends the open, so no node is added.
                        client = HandyVaultClient.Upgrade(fileName, passwordDialog.OldPassword);
                    }
                    catch (HandyVaultDataException ex)
                    {
                        RtlMessageBox.Show(
                        string.Format(CultureInfo.CurrentCulture, Resources.ServicePlugin_OpenFile_UnableToUpgrade, Path.GetFileName(fileName), ex.Message),
                        Application.ProductName,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error
                        );

                        if (client != null)
                        {
                            client.Dispose();
                        }

                        return;
                    }

                }

                // Only a client that opened or upgraded successfully reaches this point and gets a
                // tree node and an openedFiles entry.
                IPluginTreeNode node = OpenFile(client);
                openedFiles.Add(new OpenedFile(client, node, fileName));
            }
        }

        /// <summary>
        /// Service errors from the dialogs or from opening are shown in a message box. Other
        /// exceptions are not caught here.
        /// </summary>
        private void OpenFileToolStripMenuItemClick(object sender, EventArgs e)
        {
            try
            {
                OpenFile();
            }
            catch (HandyVaultServiceException ex)
            {
                RtlMessageBox.Show(this, ex.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void RefreshToolStripMenuItemClick(object sender, EventArgs e)
        {
            contextEntityNode.Invalidate();
            Host.RefreshNode(contextEntityNode);
        }

        private void RenameToolStripMenuItemClick(object sender, EventArgs e)
        {
            Host.BeginEditLabel(contextEntityNode);
        }

        /// <summary>
        /// Stores "Combo", which the context menu maps back to the Both check mark. The Grid and
        /// Text handlers store "Grid" and "Text" in the same way.
        /// </summary>
        private void ViewBothToolStripMenuItemClick(object sender, EventArgs e)
        {
            contextEntityNode.Client.SetAttributeValue(contextEntityNode.Entity, AttributeSet.Configuration, "View", "Combo");
            Host.RefreshNode(contextEntityNode);
        }

        private void ViewGridToolStripMenuItemClick(object sender, EventArgs e)
        {
            contextEntityNode.Client.SetAttributeValue(contextEntityNode.Entity, AttributeSet.Configuration, "View", "Grid");
            Host.RefreshNode(contextEntityNode);
        }

        private void ViewTextToolStripMenuItemClick(object sender, EventArgs e)
        {
            contextEntityNode.Client.SetAttributeValue(contextEntityNode.Entity, AttributeSet.Configuration, "View", "Text");
            Host.RefreshNode(contextEntityNode);
        }

        #region IDisposable Members

        /// <summary>
        /// Releases the designer components and then every client still tracked. Clearing the list
        /// afterwards means a second dispose finds no clients to dispose again.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }

                // Files closed from the context menu are no longer in the list, so their clients
                // are not disposed a second time here.
                foreach (OpenedFile openedFile in openedFiles)
                {
                    openedFile.Client.Dispose();
                }

                openedFiles.Clear();
            }

            base.Dispose(disposing);
        }

        #endregion

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Forms need to be long methods.")]
        private void InitializeComponent()
        {
            components = new Container();
            var resources = new ComponentResourceManager(typeof(ServicePlugin));
            pluginMenuStrip = new MenuStrip();
            fileToolStripMenuItem = new ToolStripMenuItem();
            newFileToolStripMenuItem = new ToolStripMenuItem();
            openFileToolStripMenuItem = new ToolStripMenuItem();
            toolStripSeparator = new ToolStripSeparator();
            toolsToolStripMenuItem = new ToolStripMenuItem();
            generatePasswordToolStripMenuItem = new ToolStripMenuItem();
            filePropertiesToolStripMenuItem = new ToolStripMenuItem();
            entityNodeContextMenuStrip = new ContextMenuStrip(components);
            newEntityToolStripMenuItem = new ToolStripMenuItem();
            importToolStripMenuItem = new ToolStripMenuItem();
            importCsvFileToolStripMenuItem = new ToolStripMenuItem();
            importTextFileToolStripMenuItem = new ToolStripMenuItem();
            importFolderToolStripMenuItem = new ToolStripMenuItem();
            exportToolStripMenuItem = new ToolStripMenuItem();
            exportCsvFileToolStripMenuItem = new ToolStripMenuItem();
            exportXmlFileToolStripMenuItem = new ToolStripMenuItem();
            toolStripMenuItem1 = new ToolStripSeparator();
            renameToolStripMenuItem = new ToolStripMenuItem();
            deleteToolStripMenuItem = new ToolStripMenuItem();
            refreshToolStripMenuItem = new ToolStripMenuItem();
            toolStripMenuItem2 = new ToolStripSeparator();
            viewToolStripMenuItem = new ToolStripMenuItem();
            viewGridToolStripMenuItem = new ToolStripMenuItem();
            viewTextToolStripMenuItem = new ToolStripMenuItem();
            viewBothToolStripMenuItem = new ToolStripMenuItem();
            chooseColumnsToolStripMenuItem = new ToolStripMenuItem();
            inputMapsToolStripMenuItem = new ToolStripMenuItem();
            changePasswordToolStripMenuItem = new ToolStripMenuItem();
            closeToolStripMenuItem = new ToolStripMenuItem();
            pluginMenuStrip.SuspendLayout();
            entityNodeContextMenuStrip.SuspendLayout();
            SuspendLayout();
            // 
            // pluginMenuStrip
            // 
            pluginMenuStrip.Items.AddRange(new ToolStripItem[] {
            fileToolStripMenuItem,
            toolsToolStripMenuItem});
            resources.ApplyResources(pluginMenuStrip, "pluginMenuStrip");
            pluginMenuStrip.Name = "pluginMenuStrip";
            // 
            // fileToolStripMenuItem
            // 
            fileToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            newFileToolStripMenuItem,
            openFileToolStripMenuItem,
            toolStripSeparator});
            fileToolStripMenuItem.MergeAction = MergeAction.MatchOnly;
            fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            resources.ApplyResources(fileToolStripMenuItem, "fileToolStripMenuItem");
            // 
            // newFileToolStripMenuItem
            // 
            resources.ApplyResources(newFileToolStripMenuItem, "newFileToolStripMenuItem");
            newFileToolStripMenuItem.MergeAction = MergeAction.Insert;
            newFileToolStripMenuItem.MergeIndex = 0;
            newFileToolStripMenuItem.Name = "newFileToolStripMenuItem";
            newFileToolStripMenuItem.Click += NewFileToolStripMenuItemClick;
            // 
            // openFileToolStripMenuItem
            // 
            resources.ApplyResources(openFileToolStripMenuItem, "openFileToolStripMenuItem");
            openFileToolStripMenuItem.MergeAction = MergeAction.Insert;
            openFileToolStripMenuItem.MergeIndex = 1;
            openFileToolStripMenuItem.Name = "openFileToolStripMenuItem";
            openFileToolStripMenuItem.Click += OpenFileToolStripMenuItemClick;
            // 
            // toolStripSeparator
            // 
            toolStripSeparator.MergeAction = MergeAction.Insert;
            toolStripSeparator.MergeIndex = 2;
            toolStripSeparator.Name = "toolStripSeparator";
            resources.ApplyResources(toolStripSeparator, "toolStripSeparator");
            // 
            // toolsToolStripMenuItem
            // 
            toolsToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            generatePasswordToolStripMenuItem,
            filePropertiesToolStripMenuItem});
            toolsToolStripMenuItem.MergeAction = MergeAction.Insert;
            toolsToolStripMenuItem.MergeIndex = 1;
            toolsToolStripMenuItem.Name = "toolsToolStripMenuItem";
            resources.ApplyResources(toolsToolStripMenuItem, "toolsToolStripMenuItem");
            // 
            // generatePasswordToolStripMenuItem
            // 
            generatePasswordToolStripMenuItem.Name = "generatePasswordToolStripMenuItem";
            resources.ApplyResources(generatePasswordToolStripMenuItem, "generatePasswordToolStripMenuItem");
            generatePasswordToolStripMenuItem.Click += GeneratePasswordToolStripMenuItemClick;
            // 
            // filePropertiesToolStripMenuItem
            // 
            filePropertiesToolStripMenuItem.Name = "filePropertiesToolStripMenuItem";
            resources.ApplyResources(filePropertiesToolStripMenuItem, "filePropertiesToolStripMenuItem");
            filePropertiesToolStripMenuItem.Click += FilePropertiesToolStripMenuItemClick;
            // 
            // entityNodeContextMenuStrip
            // 
            entityNodeContextMenuStrip.Items.AddRange(new ToolStripItem[] {
            newEntityToolStripMenuItem,
            importToolStripMenuItem,
            exportToolStripMenuItem,
            toolStripMenuItem1,
            renameToolStripMenuItem,
            deleteToolStripMenuItem,
            refreshToolStripMenuItem,
            toolStripMenuItem2,
            viewToolStripMenuItem,
            chooseColumnsToolStripMenuItem,
            inputMapsToolStripMenuItem,
            changePasswordToolStripMenuItem,
            closeToolStripMenuItem});
            entityNodeContextMenuStrip.Name = "entityNodeContextMenuStrip";
            resources.ApplyResources(entityNodeContextMenuStrip, "entityNodeContextMenuStrip");
            // 
            // newEntityToolStripMenuItem
            // 
            newEntityToolStripMenuItem.Name = "newEntityToolStripMenuItem";
            resources.ApplyResources(newEntityToolStripMenuItem, "newEntityToolStripMenuItem");
            // 
            // importToolStripMenuItem
            // 
            importToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            importCsvFileToolStripMenuItem,
            importTextFileToolStripMenuItem,
            importFolderToolStripMenuItem});
            importToolStripMenuItem.Name = "importToolStripMenuItem";
            resources.ApplyResources(importToolStripMenuItem, "importToolStripMenuItem");
            // 
            // importCsvFileToolStripMenuItem
            // 
            importCsvFileToolStripMenuItem.Name = "importCsvFileToolStripMenuItem";
            resources.ApplyResources(importCsvFileToolStripMenuItem, "importCsvFileToolStripMenuItem");
            importCsvFileToolStripMenuItem.Click += ImportCsvFileToolStripMenuItemClick;
            // 
            // importTextFileToolStripMenuItem
            // 
            importTextFileToolStripMenuItem.Name = "importTextFileToolStripMenuItem";
            resources.ApplyResources(importTextFileToolStripMenuItem, "importTextFileToolStripMenuItem");
            importTextFileToolStripMenuItem.Click += ImportTextFileToolStripMenuItemClick;
            // 
            // importFolderToolStripMenuItem
            // 
            importFolderToolStripMenuItem.Name = "importFolderToolStripMenuItem";
            resources.ApplyResources(importFolderToolStripMenuItem, "importFolderToolStripMenuItem");
            importFolderToolStripMenuItem.Click += ImportFolderToolStripMenuItemClick;
            // 
            // exportToolStripMenuItem
            // 
            exportToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            exportCsvFileToolStripMenuItem,
            exportXmlFileToolStripMenuItem});
            exportToolStripMenuItem.Name = "exportToolStripMenuItem";
            resources.ApplyResources(exportToolStripMenuItem, "exportToolStripMenuItem");
            // 
            // exportCsvFileToolStripMenuItem
            // 
            exportCsvFileToolStripMenuItem.Name = "exportCsvFileToolStripMenuItem";
            resources.ApplyResources(exportCsvFileToolStripMenuItem, "exportCsvFileToolStripMenuItem");
            exportCsvFileToolStripMenuItem.Click += ExportCsvFileToolStripMenuItemClick;
            // 
            // exportXmlFileToolStripMenuItem
            // 
            exportXmlFileToolStripMenuItem.Name = "exportXmlFileToolStripMenuItem";
            resources.ApplyResources(exportXmlFileToolStripMenuItem, "exportXmlFileToolStripMenuItem");
            exportXmlFileToolStripMenuItem.Click += ExportXmlFileToolStripMenuItemClick;
            // 
            // toolStripMenuItem1
            // 
            toolStripMenuItem1.Name = "toolStripMenuItem1";
            resources.ApplyResources(toolStripMenuItem1, "toolStripMenuItem1");
            // 
            // renameToolStripMenuItem
            // 
            renameToolStripMenuItem.Name = "renameToolStripMenuItem";
            resources.ApplyResources(renameToolStripMenuItem, "renameToolStripMenuItem");
            renameToolStripMenuItem.Click += RenameToolStripMenuItemClick;
            // 
            // deleteToolStripMenuItem
            // 
            deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
            resources.ApplyResources(deleteToolStripMenuItem, "deleteToolStripMenuItem");
            deleteToolStripMenuItem.Click += DeleteToolStripMenuItemClick;
            // 
            // refreshToolStripMenuItem
            // 
            refreshToolStripMenuItem.Name = "refreshToolStripMenuItem";
            resources.ApplyResources(refreshToolStripMenuItem, "refreshToolStripMenuItem");
            refreshToolStripMenuItem.Click += RefreshToolStripMenuItemClick;
            // 
            // toolStripMenuItem2
            // 
            toolStripMenuItem2.Name = "toolStripMenuItem2";
            resources.ApplyResources(toolStripMenuItem2, "toolStripMenuItem2");
            // 
            // viewToolStripMenuItem
            // 
            viewToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            viewGridToolStripMenuItem,
            viewTextToolStripMenuItem,
            viewBothToolStripMenuItem});
            viewToolStripMenuItem.Name = "viewToolStripMenuItem";
            resources.ApplyResources(viewToolStripMenuItem, "viewToolStripMenuItem");
            // 
            // viewGridToolStripMenuItem
            // 
            viewGridToolStripMenuItem.Name = "gridToolStripMenuItem";
            resources.ApplyResources(viewGridToolStripMenuItem, "gridToolStripMenuItem");
            viewGridToolStripMenuItem.Click += ViewGridToolStripMenuItemClick;
            // 
            // viewTextToolStripMenuItem
            // 
            viewTextToolStripMenuItem.Name = "textToolStripMenuItem";
            resources.ApplyResources(viewTextToolStripMenuItem, "textToolStripMenuItem");
            viewTextToolStripMenuItem.Click += ViewTextToolStripMenuItemClick;
            // 
            // viewBothToolStripMenuItem
            // 
            viewBothToolStripMenuItem.Name = "bothToolStripMenuItem";
            resources.ApplyResources(viewBothToolStripMenuItem, "bothToolStripMenuItem");
            viewBothToolStripMenuItem.Click += ViewBothToolStripMenuItemClick;
            // 
            // chooseColumnsToolStripMenuItem
            // 
            chooseColumnsToolStripMenuItem.Name = "chooseColumnsToolStripMenuItem";
            resources.ApplyResources(chooseColumnsToolStripMenuItem, "chooseColumnsToolStripMenuItem");
            chooseColumnsToolStripMenuItem.Click += ChooseColumnsToolStripMenuItemClick;
            // 
            // inputMapsToolStripMenuItem
            // 
            inputMapsToolStripMenuItem.Name = "inputMapsToolStripMenuItem";
            resources.ApplyResources(inputMapsToolStripMenuItem, "inputMapsToolStripMenuItem");
            inputMapsToolStripMenuItem.Click += InputMapsToolStripMenuItemClick;
            // 
            // changePasswordToolStripMenuItem
            // 
            changePasswordToolStripMenuItem.Name = "changePasswordToolStripMenuItem";
            resources.ApplyResources(changePasswordToolStripMenuItem, "changePasswordToolStripMenuItem");
            changePasswordToolStripMenuItem.Click += ChangePasswordToolStripMenuItemClick;
            // 
            // closeToolStripMenuItem
            // 
            closeToolStripMenuItem.Name = "closeToolStripMenuItem";
            resources.ApplyResources(closeToolStripMenuItem, "closeToolStripMenuItem");
            closeToolStripMenuItem.Click += CloseToolStripMenuItemClick;
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(pluginMenuStrip);
            Name = "ServicePlugin";
            pluginMenuStrip.ResumeLayout(false);
            pluginMenuStrip.PerformLayout();
            entityNodeContextMenuStrip.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();

        }

        #endregion
    }
}
