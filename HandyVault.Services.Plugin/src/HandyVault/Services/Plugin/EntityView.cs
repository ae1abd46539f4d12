/*
 * Splits an entity's display into a grid of its attribute rows above a text editor, both built
 * from the same EntityNode. Every edit command (copy, cut, paste, redo, select all, undo) goes to
 * whichever of the two children has keyboard focus, checking the grid first; when neither has
 * focus the command does nothing.
 */
namespace HandyVault.Services.Plugin
{
#region Using Directives

using System.Windows.Forms;

#endregion

public sealed class EntityView : SplitContainer
{
    readonly GridView gridView;
    readonly TextView textView;

    public EntityView(EntityNode entityNode)
    {
        // Horizontal orientation stacks Panel1 over Panel2, so the grid sits on top and the text
        // view fills the lower pane.
        Orientation = Orientation.Horizontal;

        gridView = new GridView(entityNode);
        gridView.Dock = DockStyle.Fill;
        Panel1.Controls.Add(gridView);

        textView = new TextView(entityNode);
        textView.Dock = DockStyle.Fill;
        Panel2.Controls.Add(textView);
    }

    public void Copy()
    {
        if (gridView.Focused)
            gridView.Copy();
        else if (textView.Focused)
            textView.Copy();
    }

    public void Cut()
    {
        if (gridView.Focused)
            gridView.Cut();
        else if (textView.Focused)
            textView.Cut();
    }

    public void Paste()
    {
        if (gridView.Focused)
            gridView.Paste();
        else if (textView.Focused)
            textView.Paste();
    }

    public void Redo()
    {
        if (gridView.Focused)
            gridView.Redo();
        else if (textView.Focused)
            textView.Redo();
    }

    public void SelectAll()
    {
        if (gridView.Focused)
            gridView.SelectAll();
        else if (textView.Focused)
            textView.SelectAll();
    }

    public void Undo()
    {
        if (gridView.Focused)
            gridView.Undo();
        else if (textView.Focused)
            textView.Undo();
    }
}

} // HandyVault.Services.Plugin
