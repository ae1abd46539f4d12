/*
 * Helpers and tests that drive the vault plugin through a MainForm as the program loads it.
 * NewHost, Field, Call and Plugin give access to the host and its single ServicePlugin; WhenShown
 * answers modal dialogs from a timer; NewVault, RequestMenu and NewChild work through the same
 * handlers that menus use. Parallel test runs are turned off for the assembly, since the tests
 * share saved settings, Application.OpenForms and the UI thread. The tests cover new and open with
 * passwords, reopening at start, creating, renaming, refreshing, deleting and moving records, the
 * views, and changing the password.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using HandyVault.Data;
using HandyVault.Plugins;
using HandyVault.Services;
using HandyVault.Services.Plugin;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace HandyVault.Tests
{
   /// <summary>The vault plugin as HandyVault.exe loads it: a MainForm that finds it beside the program.</summary>
   public class PluginTests
   {
      /// <summary>Starts the host with no vault left open by an earlier run.</summary>
      internal static MainForm NewHost()
      {
         // Clears the saved list of opened files, so the new form does not reopen vaults left by
         // an earlier test and ask for their passwords; the indexer assignment and Save write the
         // cleared list back.
         var settings = new ServicePluginSettings();
         if (settings.OpenedFiles != null)
         {
            settings.OpenedFiles.Clear();
            settings["OpenedFiles"] = settings.OpenedFiles;
            settings.Save();
         }
         var form = new MainForm();
         form.Show();
         return form;
      }

      internal static T Field<T>(object owner, string name)
      {
         // Only instance fields that are not public and are declared on the object's runtime type
         // are found; a private field declared in a base class is not returned.
         return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
      }

      internal static object Call(object owner, string name, params object[] arguments)
      {
         // Same matching as ExtrasTests.CallStatic, but over non-public instance methods only, and
         // a null argument matches any parameter; Single throws when the match is missing or
         // ambiguous.
         MethodInfo method = owner.GetType().GetMethods(BindingFlags.Instance | BindingFlags.NonPublic)
            .Single(m => m.Name == name && m.GetParameters().Length == arguments.Length
               && m.GetParameters().Zip(arguments, (p, a) => a == null || p.ParameterType.IsInstanceOfType(a)).All(ok => ok));
         return method.Invoke(owner, arguments);
      }

      internal static ServicePlugin Plugin(MainForm form)
      {
         // The form's private plugin list must hold exactly one ServicePlugin.
         return Field<List<IHandyVaultPlugin>>(form, "plugins").OfType<ServicePlugin>().Single();
      }

      /// <summary>Answers the next modal dialog of the type once it has been shown for a tick.</summary>
      internal static void WhenShown<T>(Action<T> answer, string typeName = null) where T : Form
      {
         // Every 50 ms the timer looks for a visible form of type T, filtered by runtime type name
         // when typeName is given so that internal classes can be matched as Form. It answers only
         // when the same form is found on two ticks in a row, and disposes itself before
         // answering, so each call answers one dialog.
         var timer = new Timer { Interval = 50 };
         T seen = null;
         timer.Tick += (sender, e) =>
         {
            T dialog = Application.OpenForms.OfType<T>()
               .FirstOrDefault(f => f.Visible && f.IsHandleCreated && (typeName == null || f.GetType().Name == typeName));
            if (dialog != null && dialog == seen)
            {
               timer.Dispose();
               answer(dialog);
            }
            seen = dialog;
         };
         timer.Start();
      }

      internal static void EnterPasswords(PasswordDialog dialog, string password, string confirm)
      {
         // Old and new password get the same text; the confirm box is private, and a confirm that
         // differs from the new password keeps the dialog open, as the first test below shows.
         dialog.OldPassword = password;
         dialog.NewPassword = password;
         Field<TextBox>(dialog, "confirmTextBox").Text = confirm;
         dialog.DialogResult = DialogResult.OK;
      }

      /// <summary>Answers the next message box; the returned list then holds its text.</summary>
      private static List<string> AnswerMessageBox(DialogResult result)
      {
         var shown = new List<string>();
         WhenShown<Form>(box =>
         {
            // The text is read from the message box form's private msgbox_text field; the list is
            // filled only once the box shows, so it is read after the call that raised it.
            shown.Add(Field<string>(box, "msgbox_text"));
            box.DialogResult = result;
         }, "MessageBoxForm");
         return shown;
      }

      /// <summary>Makes a vault with File > New: the password is asked twice.</summary>
      internal static EntityNode NewVault(MainForm form, string fileName, string password)
      {
         // The answer is queued before NewFile shows the password dialog; the vault's node is then
         // found by the tree node whose text is the file name without extension.
         WhenShown<PasswordDialog>(dialog => EnterPasswords(dialog, password, password));
         Call(Plugin(form), "NewFile", fileName);
         return (EntityNode)Field<MainTreeView>(form, "mainTreeView").Nodes.Cast<TreeNode>()
            .Single(node => node.Text == Path.GetFileNameWithoutExtension(fileName)).Tag;
      }

      internal static void RequestMenu(MainForm form, EntityNode node)
      {
         // Raises a tree context request for node, so menu handlers called afterwards with a null
         // sender act on it.
         Call(Plugin(form), "HostPluginContextMenuRequest", form, new PluginContextMenuEventArgs(PluginEventSource.TreeView, node, new IPluginItem[] { node }));
      }

      internal static EntityNode NewChild(MainForm form, EntityNode parent, string typeName)
      {
         RequestMenu(form, parent);
         // The menu item's text names the entity type to create; the new node ends up selected,
         // which is how it is returned.
         var item = new ToolStripMenuItem(typeName);
         Call(Plugin(form), "NewEntityToolStripMenuItemClick", item, EventArgs.Empty);
         return (EntityNode)Field<MainTreeView>(form, "mainTreeView").SelectedPluginNode;
      }

      /// <summary>
      /// A mismatched confirmation brings a message box and keeps the dialog open, and cancelling
      /// then leaves no file; a second attempt makes a vault whose root allows Folder and Item and,
      /// once closed, reopens with its password holding one top-level entity.
      /// </summary>
      [Fact]
      public void NewVaultAsksThePasswordTwiceAndRefusesAMismatch()
      {
         string fileName = DataTests.NewFileName();
         using (MainForm form = NewHost())
         {
            WhenShown<PasswordDialog>(dialog =>
            {
               // The message-box answer is queued before the mismatched entry that raises it.
               AnswerMessageBox(DialogResult.OK);
               EnterPasswords(dialog, "one", "two");
               Assert.True(dialog.Visible);
               Field<TextBox>(dialog, "confirmTextBox").Text = "one";
               dialog.DialogResult = DialogResult.Cancel;
            });
            Call(Plugin(form), "NewFile", fileName);
            Assert.False(File.Exists(fileName));

            EntityNode root = NewVault(form, fileName, "secret");
            Assert.Equal(Path.GetFileNameWithoutExtension(fileName), root.Text);
            Assert.Equal(new[] { "Folder", "Item" }, root.Client.GetEntityType("Root").Children.ToArray());
            RequestMenu(form, root);
            Call(Plugin(form), "CloseToolStripMenuItemClick", null, EventArgs.Empty);
         }
         using (HandyVaultClient client = HandyVaultClient.Open(fileName, "secret"))
         {
            Assert.Single(client.GetEntities(null));
         }
      }

      /// <summary>
      /// A wrong password and a file that is no vault both leave the tree empty after their message
      /// boxes; the right password then opens one vault.
      /// </summary>
      [Fact]
      public void OpenRefusesAWrongPasswordAndAFileThatIsNoVault()
      {
         string fileName = DataTests.NewFileName();
         HandyVaultClient.Create(fileName, "right").Dispose();
         string notAVault = Path.GetTempFileName();
         File.WriteAllText(notAVault, "This is a text file, and no vault at all.");
         using (MainForm form = NewHost())
         {
            var tree = Field<MainTreeView>(form, "mainTreeView");
            WhenShown<PasswordDialog>(dialog => { AnswerMessageBox(DialogResult.OK); EnterPasswords(dialog, "wrong", null); });
            Call(Plugin(form), "OpenFile", fileName);
            Assert.Empty(tree.Nodes);

            WhenShown<PasswordDialog>(dialog => { AnswerMessageBox(DialogResult.No); EnterPasswords(dialog, "any", null); });
            Call(Plugin(form), "OpenFile", notAVault);
            Assert.Empty(tree.Nodes);

            WhenShown<PasswordDialog>(dialog => EnterPasswords(dialog, "right", null));
            Call(Plugin(form), "OpenFile", fileName);
            Assert.Single(tree.Nodes);
            RequestMenu(form, (EntityNode)tree.Nodes[0].Tag);
            Call(Plugin(form), "CloseToolStripMenuItemClick", null, EventArgs.Empty);
         }
      }

      /// <summary>
      /// One host opens two vaults and closes one; a second host, built directly so that the saved
      /// list is not cleared, must reopen only the kept vault after its password is given. The
      /// final NewHost clears the saved list for later tests.
      /// </summary>
      [Fact]
      public void OpenVaultsReopenAtStartAndAClosedOneDoesNot()
      {
         string kept = DataTests.NewFileName();
         string closed = DataTests.NewFileName();
         using (MainForm form = NewHost())
         {
            NewVault(form, kept, "k");
            EntityNode closedRoot = NewVault(form, closed, "c");
            RequestMenu(form, closedRoot);
            Call(Plugin(form), "CloseToolStripMenuItemClick", null, EventArgs.Empty);
            form.Close();
         }
         WhenShown<PasswordDialog>(dialog => EnterPasswords(dialog, "k", null));
         using (var form = new MainForm())
         {
            form.Show();
            var tree = Field<MainTreeView>(form, "mainTreeView");
            Assert.Equal(Path.GetFileNameWithoutExtension(kept), tree.Nodes.Cast<TreeNode>().Single().Text);
            form.Close();
         }
         Assert.Empty(new ServicePluginSettings().OpenedFiles.Cast<string>().Where(f => f == closed));
         NewHost().Dispose();
      }

      /// <summary>
      /// New folders get numbered names, a rename to a name already used is cancelled with a
      /// message, selection switches between the list and the item's view, a refresh picks up a
      /// record made behind the node, and delete removes a folder after Yes.
      /// </summary>
      [Fact]
      public void RecordsAreBrowsedCreatedRenamedRefreshedAndDeleted()
      {
         using (MainForm form = NewHost())
         {
            IPluginHost host = form;
            EntityNode root = NewVault(form, DataTests.NewFileName(), "p");
            EntityNode folder = NewChild(form, root, "Folder");
            Assert.Equal("New Folder", folder.Text);
            EntityNode second = NewChild(form, root, "Folder");
            Assert.Equal("New Folder (2)", second.Text);

            var rename = new PluginEditLabelEventArgs(folder, "Mail");
            Call(Plugin(form), "HostPluginEditLabel", form, rename);
            Assert.False(rename.CancelEdit);
            rename = new PluginEditLabelEventArgs(second, "Mail");
            List<string> shown = AnswerMessageBox(DialogResult.OK);
            Call(Plugin(form), "HostPluginEditLabel", form, rename);
            Assert.True(rename.CancelEdit);
            Assert.Equal(new[] { "Mail", "New Folder (2)" }, root.Client.GetEntities(root.Entity).Select(e => e.Name).OrderBy(n => n));
            Assert.Contains("Unable to save name", Assert.Single(shown));
            EntityNode item = NewChild(form, folder, "Item");

            host.SelectNode(folder);
            MainListView list = Field<MainListView>(form, "mainListView");
            Assert.Same(folder, list.DataSource);
            Assert.Equal("New Item", list.Items[0].Text);
            host.SelectNode(item);
            Control.ControlCollection shownViews = Field<SplitContainer>(form, "verticalSplitContainer").Panel2.Controls;
            // The item's view is added beside the list and the list is hidden; selecting the
            // folder again leaves one control in the panel.
            Assert.IsType<GridView>(shownViews[1]);
            Assert.False(list.Visible);
            host.SelectNode(folder);
            Assert.True(list.Visible);
            Assert.Single(shownViews);

            // The record is created through the client directly, so the node shows it only after
            // Refresh.
            folder.Client.CreateEntity(folder.Entity, "Item", "Added elsewhere", false);
            RequestMenu(form, folder);
            Call(Plugin(form), "RefreshToolStripMenuItemClick", null, EventArgs.Empty);
            Assert.Equal(2, folder.Children.Count);

            RequestMenu(form, second);
            AnswerMessageBox(DialogResult.Yes);
            Call(Plugin(form), "DeleteToolStripMenuItemClick", null, EventArgs.Empty);
            Assert.Equal(new[] { "Mail" }, root.Client.GetEntities(root.Entity).Select(e => e.Name));
            Assert.Single(Field<MainTreeView>(form, "mainTreeView").Nodes[0].Nodes);
            Call(Plugin(form), "CloseToolStripMenuItemClick", null, EventArgs.Empty);
         }
      }

      [Fact]
      public void DragAndDropMovesRecordsButNotIntoTheirOwnSubtreeOrAnItem()
      {
         using (MainForm form = NewHost())
         {
            EntityNode root = NewVault(form, DataTests.NewFileName(), "p");
            EntityNode folder = NewChild(form, root, "Folder");
            EntityNode inner = NewChild(form, folder, "Folder");
            EntityNode item = NewChild(form, root, "Item");
            ServicePlugin plugin = Plugin(form);

            // Starts a drag of dragged, passes its data to a drag-over on target, and returns the
            // effect the plugin allowed.
            Func<EntityNode, EntityNode, DragDropEffects> dragOver = (dragged, target) =>
            {
               var started = new PluginDragStartedEventArgs(MouseButtons.Left, dragged, new IPluginItem[] { dragged });
               Call(plugin, "HostPluginDragStarted", form, started);
               var over = new PluginDragOverEventArgs(started.Data, 1, started.AllowedEffects, DragDropEffects.Move, target);
               Call(plugin, "HostPluginDragOver", form, over);
               return over.Effect;
            };
            // Moving a folder into its own subfolder and moving into an item are refused; moving
            // an item into a folder is allowed.
            Assert.Equal(DragDropEffects.None, dragOver(folder, inner));
            Assert.Equal(DragDropEffects.None, dragOver(inner, item));
            Assert.Equal(DragDropEffects.Move, dragOver(item, inner));

            EntityNode second = NewChild(form, root, "Item");
            NewChild(form, inner, "Item");
            // Inner already holds a New Item, so item, which has the same name, stays under root
            // and is reported as one duplicate, while second moves.
            var data = new DataObject(new List<EntityNode> { item, second });
            List<string> shown = AnswerMessageBox(DialogResult.OK);
            Call(plugin, "HostPluginDragDrop", form, new PluginDragDropEventArgs(data, 1, DragDropEffects.Move, DragDropEffects.Move, inner));
            Assert.Equal(new[] { "New Item", "New Item (2)" }, root.Client.GetEntities(inner.Entity).Select(e => e.Name).OrderBy(n => n));
            Assert.Same(inner, second.ParentEntityNode);
            Assert.Same(root, item.ParentEntityNode);
            Assert.Contains("1: Duplicate Items", Assert.Single(shown));

            // A folder whose children were never loaded reads the moved record from the file.
            EntityNode unopened = root.GetChildNode(root.Client.CreateEntity(root.Entity, "Folder", "unopened", true));
            root.Client.SetAttributeValue(unopened.Entity, AttributeSet.Configuration, "ListColumns", "Password");
            form.RefreshNode(root);
            Assert.Single(second.Cells);
            Call(plugin, "HostPluginDragDrop", form, new PluginDragDropEventArgs(new DataObject(new List<EntityNode> { second }), 1, DragDropEffects.Move, DragDropEffects.Move, unopened));
            Assert.Same(second, Assert.Single(unopened.Children));
            Assert.Equal(2, second.Cells.Count);
            // The tree node for the unopened folder then holds second as its only child.
            var treeNode = (TreeNode)Call(Field<MainTreeView>(form, "mainTreeView"), "GetTreeNode", unopened, true);
            Assert.Same(second, Assert.Single(treeNode.Nodes.Cast<TreeNode>()).Tag);
            Call(plugin, "CloseToolStripMenuItemClick", null, EventArgs.Empty);
         }
      }

      /// <summary>
      /// Values typed in the grid and the text view are saved to the vault, a text selection is
      /// split into a new item, and the view can be switched to both or grid.
      /// </summary>
      [Fact]
      public void GridAndTextViewsKeepWhatIsEnteredAndTheViewCanBeChanged()
      {
         using (MainForm form = NewHost())
         {
            EntityNode root = NewVault(form, DataTests.NewFileName(), "p");
            EntityNode item = NewChild(form, root, "Item");

            var grid = (GridView)item.View;
            form.Controls.Add(grid);
            grid.Rows.Add("Password", "secret");
            grid.Rows.Add("User", "joe");
            grid.SaveContext();
            Assert.Equal("secret", item.Client.GetAttributeValue(item.Entity, AttributeSet.Attribute, "Password"));
            // The Password value in column 1 is shown as six bullets, one for each character of
            // secret.
            var formatting = new DataGridViewCellFormattingEventArgs(1, 0, "secret", typeof(string), new DataGridViewCellStyle());
            Call(grid, "OnCellFormatting", formatting);
            Assert.Equal("••••••", formatting.Value);
            grid.ClearSelection();
            grid.Copy();

            RequestMenu(form, item);
            Call(Plugin(form), "ViewTextToolStripMenuItemClick", null, EventArgs.Empty);
            var text = (TextView)item.View;
            text.Text = "first line\nsecond line";
            text.WordWrap = true;
            text.SaveContext();
            // Reading item.View again must give a view with the saved text and word wrap.
            text = (TextView)item.View;
            Assert.Equal("first line\nsecond line", text.Text);
            Assert.True(text.WordWrap);

            // The first five characters, first, become a new sibling item named New Item (2), and
            // they are cut from the original text.
            text.Select(0, 5);
            Call(text, "NewEntityToolStripMenuItemClick", null, EventArgs.Empty);
            Entity split = root.Client.GetEntities(root.Entity).Single(e => e.Name == "New Item (2)");
            Assert.Equal("first", root.Client.GetText(split));
            Assert.Equal(" line\nsecond line", root.Client.GetText(item.Entity));

            Call(Plugin(form), "ViewBothToolStripMenuItemClick", null, EventArgs.Empty);
            Assert.IsType<EntityView>(item.View);
            Call(Plugin(form), "ViewGridToolStripMenuItemClick", null, EventArgs.Empty);
            Assert.IsType<GridView>(item.View);
            RequestMenu(form, root);
            Call(Plugin(form), "CloseToolStripMenuItemClick", null, EventArgs.Empty);
         }
      }

      /// <summary>
      /// A wrong old password throws and changes nothing; the dialog then changes old to new, after
      /// which only new opens the file.
      /// </summary>
      [Fact]
      public void ChangedPasswordIsTheOnlyOneThatOpensTheVault()
      {
         string fileName = DataTests.NewFileName();
         using (MainForm form = NewHost())
         {
            EntityNode root = NewVault(form, fileName, "old");
            Assert.Throws<HandyVault.Data.SqlCe.HandyVaultSqlCeException>(() => root.Client.ChangePassword("wrong", "new"));
            root.Client.CreateEntity(root.Entity, "Folder", "kept", true);
            RequestMenu(form, root);
            WhenShown<PasswordDialog>(dialog =>
            {
               dialog.OldPassword = "old";
               dialog.NewPassword = "new";
               Field<TextBox>(dialog, "confirmTextBox").Text = "new";
               dialog.DialogResult = DialogResult.OK;
            });
            Call(Plugin(form), "ChangePasswordToolStripMenuItemClick", null, EventArgs.Empty);
            Call(Plugin(form), "CloseToolStripMenuItemClick", null, EventArgs.Empty);
         }
         Assert.Throws<HandyVault.Data.SqlCe.HandyVaultSqlCeException>(() => HandyVaultClient.Open(fileName, "old"));
         HandyVaultClient.Open(fileName, "new").Dispose();
      }
   }
}
