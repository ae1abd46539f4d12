/*
 * Shows and edits an entity's text in a rich text box with two context menu items. The constructor
 * loads the text and the Configuration "WordWrap" flag. SaveContext writes both back; it runs when
 * the control loses focus and after a selection is moved out. One menu item creates an entity
 * under the parent node with this entity's type and name, holding the selected text. It then
 * deletes the text here and saves. The other item toggles word wrap.
 */
namespace HandyVault.Services.Plugin
{
#region Using Directives

using System;
using System.Drawing;
using System.Windows.Forms;

using RenteTo.Common;

using HandyVault.Data;
using HandyVault.Plugins;
using HandyVault.Services.Plugin.Extras;
using HandyVault.Services.Plugin.Properties;

#endregion

public sealed class TextView : RichTextBox
{
    readonly ToolStripMenuItem newEntityToolStripMenuItem;
    readonly ToolStripMenuItem wordWrapToolStripMenuItem;

    public TextView(EntityNode entityNode)
    {
        if (entityNode == null)
            throw new ArgumentNullException("entityNode");

        EntityNode = entityNode;

        ContextMenuStrip = new ContextMenuStrip();

        // The item's Enabled state is refreshed only in OnMouseDown, from the selection at that
        // moment.
        newEntityToolStripMenuItem = (ToolStripMenuItem)ContextMenuStrip.Items.Add(Resources.ContextMenuItem_NewItemFromSelection);
        newEntityToolStripMenuItem.Click += NewEntityToolStripMenuItemClick;

        wordWrapToolStripMenuItem = (ToolStripMenuItem)ContextMenuStrip.Items.Add(Resources.ContextMenuItem_WordWrap);
        wordWrapToolStripMenuItem.Click += WordWrapToolStripMenuItemClick;

        AutoWordSelection = false;
        BorderStyle = BorderStyle.FixedSingle;
        HideSelection = false;
        ScrollBars = RichTextBoxScrollBars.Both;
        Enabled = true;

        Font = new Font("Consolas", 10f);

        // Text is loaded before WordWrap is set, and the menu check mark is synced last so it
        // matches the loaded flag.
        Text = EntityNode.Client.GetText(EntityNode.Entity);

        WordWrap = EntityNode.Client.GetAttributeValue(EntityNode.Entity, AttributeSet.Configuration, "WordWrap").ToBoolean();

        wordWrapToolStripMenuItem.Checked = WordWrap;
    }

    public EntityNode EntityNode { get; private set; }

    public void Paste()
    {
        // Pastes only the plain-text clipboard format, so formatting from other applications is
        // not brought in.
        Paste(DataFormats.GetFormat(DataFormats.Text));
    }

    public bool SaveContext()
    {
        // WordWrap is stored as its Boolean string, "True" or "False".
        EntityNode.Client.SetAttributeValue(EntityNode.Entity, AttributeSet.Configuration, "WordWrap", WordWrap.ToString());
        EntityNode.Client.SetText(EntityNode.Entity, Text);

        return true;
    }

    #region Protected Methods

    protected override void OnLeave(EventArgs e)
    {
        SaveContext();

        base.OnLeave(e);
    }

    protected override void OnLinkClicked(LinkClickedEventArgs e)
    {
        if (e == null)
            throw new ArgumentNullException("e");

        // Clicked links open through the Internet Explorer integration; unlike the grid, nothing
        // is saved first and COM errors are not caught here.
        InternetExplorerIntegration.OpenInternetExplorer(EntityNode, e.LinkText);

        base.OnLinkClicked(e);
    }

    protected override void OnMouseDown(MouseEventArgs e)
    {
        // A right-click with nothing selected leaves the item disabled when the menu opens.
        newEntityToolStripMenuItem.Enabled = SelectionLength > 0;

        base.OnMouseDown(e);
    }

    #endregion

    #region Implementation

    void NewEntityToolStripMenuItemClick(object sender, EventArgs e)
    {
        var text = SelectedText;

        var parentNode = EntityNode.ParentEntityNode;
        // A node with no parent has nowhere to put a new entity, so the selection is left
        // untouched.
        if (parentNode == null)
            return;

        var entity = parentNode.Client.CreateEntity(parentNode.Entity, EntityNode.Entity.TypeName, EntityNode.Entity.Name, true);
        parentNode.Client.SetText(entity, text);
        parentNode.Invalidate();
        parentNode.Host.RefreshNode(parentNode);

        // Removing the selection and then saving keeps the moved text from staying in both
        // entities.
        SelectedText = String.Empty;

        SaveContext();
    }

    void WordWrapToolStripMenuItemClick(object sender, EventArgs e)
    {
        // The check mark is the source of truth here; WordWrap follows it and is saved on the next
        // SaveContext.
        wordWrapToolStripMenuItem.Checked = !wordWrapToolStripMenuItem.Checked;

        WordWrap = wordWrapToolStripMenuItem.Checked;
    }

    #endregion
}

} // HandyVault.Services.Plugin
