/*
 * Drives the plugin's extras through a running host: choosing list columns, importing a folder
 * tree and CSV, exporting to CSV and XML, filling a linked page's form from input maps, generating
 * passwords, and showing file properties. Each vault test builds a MainForm with
 * PluginTests.NewHost, makes a vault with NewVault, and reaches private handlers through
 * reflection with CallStatic or PluginTests.Call. A modal dialog is answered by queuing a handler
 * with PluginTests.WhenShown before the call that opens it, because that call does not return
 * until the dialog closes. Tests that open a vault end by requesting the root's context menu and
 * invoking Close on it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml.Linq;
using HandyVault.Data;
using HandyVault.Services.Plugin;
using HandyVault.Services.Plugin.Extras;
using Xunit;

namespace HandyVault.Tests
{
   /// <summary>The plugin's columns, tools, imports, exports and form filling, as the running program reaches them.</summary>
   public class ExtrasTests
   {
      /// <summary>
      /// Finds the static method, public or not, with this name whose parameter count matches and
      /// whose every parameter accepts the runtime type of the argument in the same place, then
      /// invokes it. Single throws when no method or more than one matches, so overloads must
      /// differ by argument type. Unlike PluginTests.Call, a null argument never matches, because
      /// IsInstanceOfType(null) returns false.
      /// </summary>
      private static object CallStatic(Type type, string name, params object[] arguments)
      {
         return type.GetMethods(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)
            .Single(m => m.Name == name && m.GetParameters().Length == arguments.Length
               && m.GetParameters().Zip(arguments, (p, a) => p.ParameterType.IsInstanceOfType(a)).All(ok => ok))
            .Invoke(null, arguments);
      }

      /// <summary>
      /// Each call creates a new folder under the temp path named by a fresh Guid, so files written
      /// by different tests or runs cannot collide.
      /// </summary>
      private static string TempFolder()
      {
         string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
         Directory.CreateDirectory(folder);
         return folder;
      }

      /// <summary>
      /// Imports a two-row CSV to get a folder with a Size attribute, adds Size through the Columns
      /// dialog, then checks that the list shows the row's value and that a width set in the list
      /// survives Invalidate.
      /// </summary>
      [Fact]
      public void ChosenColumnsShowTheItemsValuesAndKeepTheirWidths()
      {
         using (MainForm form = PluginTests.NewHost())
         {
            EntityNode root = PluginTests.NewVault(form, DataTests.NewFileName(), "p");
            string csv = Path.Combine(TempFolder(), "Sizes.csv");
            File.WriteAllText(csv, "Name,Size\r\nbig,10\r\nsmall,9\r\n");
            // The import adds exactly one child to root here, and Single picks it up as the
            // folder.
            CallStatic(typeof(CsvFileIntegration), "ImportCsvFile", root, csv);
            var folder = (EntityNode)root.Children.Single();

            // The click handler below is called with a null sender, so its target node comes from
            // this earlier context-menu request.
            PluginTests.RequestMenu(form, folder);
            // The answer is queued first because the click that opens the dialog blocks until the
            // dialog closes.
            PluginTests.WhenShown<ColumnsDialog>(dialog =>
            {
               Assert.Contains("Size", dialog.AvailableColumns.Cast<string>());
               // Adding to the private added list has the same effect as moving Size across;
               // setting DialogResult to OK then commits the choice.
               PluginTests.Field<ListBox>(dialog, "addedListBox").Items.Add("Size");
               dialog.DialogResult = DialogResult.OK;
            });
            PluginTests.Call(PluginTests.Plugin(form), "ChooseColumnsToolStripMenuItemClick", null, EventArgs.Empty);
            // The folder keeps its Columns column first and Size is appended after it.
            Assert.Equal(new[] { "Columns", "Size" }, folder.Columns.Select(c => c.Text));

            ((HandyVault.Plugins.IPluginHost)form).SelectNode(folder);
            MainListView list = PluginTests.Field<MainListView>(form, "mainListView");
            // Column 1 is Size. The width is set on the list control, and the check after
            // Invalidate shows it was written back into folder.Columns rather than being held only
            // by the control.
            list.Columns[1].Width = 150;
            // The first row is the big row, whose Size is 10.
            Assert.Equal("10", list.Items[0].SubItems[1].Text);

            folder.Invalidate();
            Assert.Equal(150, folder.Columns[1].Width);
            PluginTests.RequestMenu(form, root);
            PluginTests.Call(PluginTests.Plugin(form), "CloseToolStripMenuItemClick", null, EventArgs.Empty);
         }
      }

      /// <summary>
      /// Imports a folder holding a CSV, a text file, an ignored binary file and a subfolder,
      /// checks the names, values, text and view setting, then exports Accounts to CSV and the
      /// whole import to XML.
      /// </summary>
      [Fact]
      public void ImportsMakeFoldersAndItemsAndExportsWriteThemBack()
      {
         using (MainForm form = PluginTests.NewHost())
         {
            EntityNode root = PluginTests.NewVault(form, DataTests.NewFileName(), "p");
            string source = TempFolder();
            // The quoted password holds a comma and doubled quotes and must read back as a,"b";
            // the second row has an empty Name.
            File.WriteAllText(Path.Combine(source, "Accounts.csv"), "Site,Name,Password\r\nmail.example,Mail,\"a,\"\"b\"\"\"\r\nbank.example,,123\r\n");
            File.WriteAllText(Path.Combine(source, "Notes.txt"), "remember the milk");
            // Skipped.bin must not appear: only Accounts, Inner and Notes are expected.
            File.WriteAllText(Path.Combine(source, "Skipped.bin"), "not imported");
            Directory.CreateDirectory(Path.Combine(source, "Inner"));
            File.WriteAllText(Path.Combine(source, "Inner", "Page.html"), "<p>page</p>");

            // The import creates a folder under root named after the source folder's last path
            // segment, which the next lines look up.
            CallStatic(typeof(FolderIntegration), "ImportFolder", root, new DirectoryInfo(source));
            HandyVaultClientView vault = new HandyVaultClientView(root);
            Entity imported = vault.Child(root.Entity, Path.GetFileName(source));
            // Entity names drop the file extensions.
            Assert.Equal(new[] { "Accounts", "Inner", "Notes" }, vault.Names(imported));
            Entity accounts = vault.Child(imported, "Accounts");
            // The row with the empty Name is called Row 2, its data-row number counted from one.
            Assert.Equal(new[] { "Mail", "Row 2" }, vault.Names(accounts));
            Entity mail = vault.Child(accounts, "Mail");
            Assert.Equal("a,\"b\"", root.Client.GetAttributeValue(mail, AttributeSet.Attribute, "Password"));
            Assert.Equal("mail.example", root.Client.GetAttributeValue(mail, AttributeSet.Attribute, "Site"));
            Entity notes = vault.Child(imported, "Notes");
            Assert.Equal("remember the milk", root.Client.GetText(notes));
            // A .txt file becomes an entity whose text is the file body and whose Configuration
            // View is Text.
            Assert.Equal("Text", root.Client.GetAttributeValue(notes, AttributeSet.Configuration, "View"));
            // The .html file in the subfolder becomes Page inside Inner, with its markup kept as
            // text.
            Assert.Equal("<p>page</p>", root.Client.GetText(vault.Child(vault.Child(imported, "Inner"), "Page")));

            // A fresh EntityNode over accounts lets ExportCsvFile run without selecting the folder
            // in the tree.
            var accountsNode = new EntityNode(PluginTests.Plugin(form), form, root.Client, root, accounts);
            string csv = Path.Combine(TempFolder(), "out.csv");
            // A line break in Site forces that field into quotes, so the exported record spans two
            // physical lines, which ReadAllLines returns separately.
            root.Client.SetAttributeValue(mail, AttributeSet.Attribute, "Site", "mail\nexample");
            CallStatic(typeof(CsvFileIntegration), "ExportCsvFile", accountsNode, csv);
            // Name leads the header and the attributes follow in alphabetical order, not in the
            // import's order of Site, Name, Password.
            Assert.Equal(new[] { "Name,Password,Site", "Mail,\"a,\"\"b\"\"\",\"mail", "example\"", "Row 2,123,bank.example" }, File.ReadAllLines(csv));

            string xml = Path.Combine(TempFolder(), "out.xml");
            // The Attribute set is written to XML under the name Data and the InputMap set under
            // its own name; this value lets the export of the second set be checked.
            root.Client.SetAttributeValue(mail, AttributeSet.InputMap, "login", "Site");
            CallStatic(typeof(XmlFileIntegration), "ExportXml", root.Client, imported, xml);
            // Each entity is an Entity element with a name attribute; its sets are Attributes
            // elements holding Attribute elements with name and value, and its text is a Text
            // element.
            XElement exported = XElement.Load(xml);
            XElement mailElement = exported.Descendants("Entity").Single(e => (string)e.Attribute("name") == "Mail");
            Assert.Equal("123", exported.Descendants("Entity").Single(e => (string)e.Attribute("name") == "Row 2")
               .Elements("Attributes").Single(a => (string)a.Attribute("name") == "Data")
               .Elements("Attribute").Single(a => (string)a.Attribute("name") == "Password").Attribute("value").Value);
            Assert.Equal("Site", mailElement.Elements("Attributes").Single(a => (string)a.Attribute("name") == "InputMap").Element("Attribute").Attribute("value").Value);
            Assert.Equal("remember the milk", exported.Descendants("Entity").Single(e => (string)e.Attribute("name") == "Notes").Element("Text").Value);
            PluginTests.RequestMenu(form, root);
            PluginTests.Call(PluginTests.Plugin(form), "CloseToolStripMenuItemClick", null, EventArgs.Empty);
         }
      }

      /// <summary>
      /// Reads the children of an entity through root.Client. Child throws unless exactly one child
      /// has the name, so every lookup also checks that the name is unique.
      /// </summary>
      private sealed class HandyVaultClientView
      {
         private readonly EntityNode root;

         public HandyVaultClientView(EntityNode root)
         {
            this.root = root;
         }

         public Entity Child(Entity parent, string name)
         {
            return root.Client.GetEntities(parent).Single(e => e.Name == name);
         }

         public string[] Names(Entity parent)
         {
            return root.Client.GetEntities(parent).Select(e => e.Name).ToArray();
         }
      }

      /// <summary>
      /// Maps the login field to the User attribute, opens a local page through a link in the
      /// item's text view, then checks that the page's inputs were filled and that its field names
      /// are offered in the next mapping dialog.
      /// </summary>
      [Fact]
      public void InputMapsFillTheFormOfALinkedPageAndOfferItsFields()
      {
         using (MainForm form = PluginTests.NewHost())
         {
            EntityNode root = PluginTests.NewVault(form, DataTests.NewFileName(), "p");
            EntityNode item = PluginTests.NewChild(form, root, "Item");
            root.Client.SetAttributeValue(item.Entity, AttributeSet.Attribute, "User", "joe");

            PluginTests.RequestMenu(form, item);
            PluginTests.WhenShown<InputMappingForm>(dialog =>
            {
               PluginTests.Field<DataGridView>(dialog, "mapGridView").Rows.Add("login", "User");
               // OkButtonClick is called explicitly because setting DialogResult does not run the
               // button's click handler.
               PluginTests.Call(dialog, "OkButtonClick", null, EventArgs.Empty);
               dialog.DialogResult = DialogResult.OK;
            });
            PluginTests.Call(PluginTests.Plugin(form), "InputMapsToolStripMenuItemClick", null, EventArgs.Empty);
            // The InputMap set stores the form field name as the attribute name and the source
            // attribute as its value.
            Assert.Equal("User", root.Client.GetAttributeValue(item.Entity, AttributeSet.InputMap, "login"));

            string page = Path.Combine(TempFolder(), "login.html");
            // The second input has the value yes and no mapping, so it keeps yes, while the first
            // gets joe through the map.
            File.WriteAllText(page, "<form><input name=\"login\"><input name='remember' value=\"yes\"></form>");
            var text = new TextView(item);
            // OnLinkClicked is protected on RichTextBox, so reflection raises the link event on
            // the text view as a click would, passing the page's file URI.
            typeof(RichTextBox).GetMethod("OnLinkClicked", BindingFlags.Instance | BindingFlags.NonPublic)
               .Invoke(text, new object[] { new LinkClickedEventArgs(new Uri(page).AbsoluteUri) });

            // The browser is taken from the integration's private static field ie and read through
            // the SHDocVw and mshtml COM types.
            var browser = (SHDocVw.InternetExplorer)typeof(InternetExplorerIntegration).GetField("ie", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            var inputs = ((mshtml.HTMLDocument)browser.Document).getElementsByTagName("input").Cast<mshtml.IHTMLInputElement>().ToArray();
            Assert.Equal(new[] { "joe", "yes" }, inputs.Select(i => i.value));
            // Fields lists the loaded page's input names in page order.
            Assert.Equal(new[] { "login", "remember" }, InternetExplorerIntegration.Fields.Cast<string>());

            PluginTests.WhenShown<InputMappingForm>(dialog =>
            {
               DataGridView grid = PluginTests.Field<DataGridView>(dialog, "mapGridView");
               // The new-row placeholder is skipped; both field names of the page appear, with no
               // second row for login, which was already mapped.
               Assert.Equal(new[] { "login", "remember" }, grid.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow).Select(r => (string)r.Cells[0].Value));
               dialog.DialogResult = DialogResult.Cancel;
            });
            PluginTests.Call(PluginTests.Plugin(form), "InputMapsToolStripMenuItemClick", null, EventArgs.Empty);
            PluginTests.RequestMenu(form, root);
            PluginTests.Call(PluginTests.Plugin(form), "CloseToolStripMenuItemClick", null, EventArgs.Empty);
         }
      }

      /// <summary>
      /// Generates passwords under changed rules and checks the first password, the lengths, the
      /// result without upper case, and the password handed back on OK.
      /// </summary>
      [Fact]
      public void GeneratedPasswordKeepsTheRulesAndOkHandsItBack()
      {
         using (var generator = new PasswordGenerator())
         {
            string shown = null;
            string withoutUpper = null;
            var lengths = new List<int>();
            PluginTests.WhenShown<PasswordGenerator>(dialog =>
            {
               // The first password comes from the dialog's starting settings; after the dialog
               // closes it must be 10 to 12 long with at least two upper, two lower and two
               // digits, and exactly two other characters.
               shown = dialog.Password;
               // With minimum and maximum special set to zero no other characters can appear, and
               // with a maximum of 11, the 40 draws must include length 11 at least once.
               PluginTests.Field<NumericUpDown>(dialog, "minimumSpecialNumericUpDown").Value = 0;
               PluginTests.Field<NumericUpDown>(dialog, "maximumSpecialNumericUpDown").Value = 0;
               PluginTests.Field<NumericUpDown>(dialog, "maximumPasswordNumericUpDown").Value = 11;
               for (int i = 0; i < 40; i++)
               {
                  PluginTests.Call(dialog, "GenerateButtonClick", null, EventArgs.Empty);
                  lengths.Add(dialog.Password.Length);
               }
               // With an empty upper set the result may hold only lower-case letters and digits,
               // at least four of them.
               PluginTests.Field<TextBox>(dialog, "upperTextBox").Text = string.Empty;
               PluginTests.Call(dialog, "GenerateButtonClick", null, EventArgs.Empty);
               withoutUpper = dialog.Password;
               // ABC is restored before the last draw, so OK hands back a password of 10 or 11
               // letters and digits.
               PluginTests.Field<TextBox>(dialog, "upperTextBox").Text = "ABC";
               PluginTests.Call(dialog, "GenerateButtonClick", null, EventArgs.Empty);
               dialog.DialogResult = DialogResult.OK;
            });
            // ShowDialog returns only when the queued handler sets OK.
            Assert.Equal(DialogResult.OK, generator.ShowDialog());

            Assert.InRange(shown.Length, 10, 12);
            Assert.Contains(11, lengths);
            Assert.Matches("^[a-z0-9]{4,}$", withoutUpper);
            Assert.True(Regex.Matches(shown, "[A-Z]").Count >= 2);
            Assert.True(Regex.Matches(shown, "[a-z]").Count >= 2);
            Assert.True(Regex.Matches(shown, "[0-9]").Count >= 2);
            Assert.Equal(2, Regex.Matches(shown, "[^A-Za-z0-9]").Count);
            Assert.Matches("^[A-Za-z0-9]{10,11}$", generator.Password);
         }
      }

      /// <summary>
      /// Chooses a file in the open dialog of Tools &gt; File Properties and checks the name and
      /// size that the properties dialog lists.
      /// </summary>
      [Fact]
      public void ToolsFilePropertiesShowsTheChosenFile()
      {
         string path = Path.Combine(TempFolder(), "abc.txt");
         File.WriteAllText(path, "abc");
         using (MainForm form = PluginTests.NewHost())
         {
            // The open dialog's form is found by its type name DialogForm; its private owner field
            // leads to the FileDialog, whose private file-name box and open button are set and
            // clicked directly.
            PluginTests.WhenShown<Form>(shown =>
            {
               var open = PluginTests.Field<CommonDialog>(shown, "owner");
               Func<string, object> part = name => typeof(FileDialog).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(open);
               ((ComboBox)part("fileNameComboBox")).Text = path;
               ((Button)part("openSaveButton")).PerformClick();
            }, "DialogForm");
            PluginTests.Call(PluginTests.Plugin(form), "FilePropertiesToolStripMenuItemClick", null, EventArgs.Empty);
            // The properties dialog is still open after the click returns, so it is taken from the
            // open forms and disposed here.
            using (FilePropertiesDialog dialog = Application.OpenForms.OfType<FilePropertiesDialog>().Single())
            {
               var values = PluginTests.Field<ListView>(dialog, "propertiesListView").Items.Cast<ListViewItem>()
                  .ToDictionary(i => i.Text, i => i.SubItems[1].Text);
               Assert.Equal("abc.txt", values["Name"]);
               // The file holds the three characters abc, so its size ends with 3 bytes.
               Assert.EndsWith("(3 bytes)", values["Size"]);
            }
         }
      }
   }
}
