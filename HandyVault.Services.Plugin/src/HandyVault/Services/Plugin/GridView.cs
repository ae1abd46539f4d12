/*
 * Edits an entity's Attribute set as a two-column grid of names and values. The constructor loads
 * the values from the client and sorts the rows by name. SaveContext sends every row back to the
 * client and runs when the grid loses focus and before a link is opened. Names are kept unique,
 * ignoring case, through GetUniqueKey, which row validation and all three paste paths use. Values
 * whose name suggests a password or PIN are drawn as bullets except while being edited.
 */
namespace HandyVault.Services.Plugin
{
#region Using Directives

using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using RenteTo.Common;
using RenteTo.Common.UI;

using HandyVault.Data;
using HandyVault.Services.Plugin.Extras;
using HandyVault.Services.Plugin.Properties;

#endregion

public sealed class GridView : DataGridView
{
    public GridView(EntityNode entityNode)
    {
        if (entityNode == null)
            throw new ArgumentNullException("entityNode");

        EntityNode = entityNode;

        Columns.Clear();
        Columns.Add("Name", "Name");
        Columns.Add("Value", "Value");
        Columns[0].Width = 100;
        Columns[1].Width = 300;

        // Rows are added in the collection's order; the Sort call below reorders them by name.
        var values = entityNode.Client.GetAttributeValues(entityNode.Entity, AttributeSet.Attribute);
        foreach (String key in values)
            Rows.Add(key, values[key]);

        Enabled = true;

        Sort(Columns[0], ListSortDirection.Ascending);
    }

    public EntityNode EntityNode { get; private set; }

    /// <summary>
    /// Used only when masking values in OnCellFormatting.
    /// </summary>
    private static readonly System.Drawing.Font MaskFont = new System.Drawing.Font("Verdana", 9.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte)0);

    /// <summary>
    /// Copies the selected cells as tab-separated columns with one line per row; rows with no
    /// selected cell are skipped. With no text to copy the clipboard is left as it is.
    /// </summary>
    public void Copy()
    {
        var all = new StringBuilder();
        var row = new StringBuilder();

        for (int rowIndex = 0; rowIndex < Rows.Count; rowIndex++)
        {
            row.Length = 0;

            for (int colIndex = 0; colIndex < Columns.Count; colIndex++)
            {
                var cell = Rows[rowIndex].Cells[colIndex];
                if (cell.Selected)
                {
                    if (row.Length > 0)
                        row.Append('\t');

                    // Separators depend on the text built so far, not on a count of cells, so an
                    // empty first selected cell lets the next value follow without a tab. Example:
                    // selecting name "a" and value "1" in one row and only the value "2" in
                    // another gives "a\t1", a newline, then "2".
                    row.Append(cell.Value);
                }
            }

            if (row.Length > 0)
            {
                if (all.Length > 0)
                    all.AppendLine();

                all.Append(row);
            }
        }

        if (all.Length > 0)
            Clipboard.SetText(all.ToString(), TextDataFormat.UnicodeText);
    }

    /// <summary>
    /// Cut only copies: rows and values stay in the grid.
    /// </summary>
    public void Cut()
    {
        Copy();
    }

    public void Paste()
    {
        // The current cell picks the mode. The Value column fills values downward, the name cell
        // of the placeholder row appends rows, and any other name cell merges lines into rows with
        // matching names.
        if (CurrentCell.ColumnIndex > 0)
            PasteValues();
        else if (CurrentCell.OwningRow.IsNewRow)
            PasteNew();
        else
            PasteExisting();
    }

    public void Redo()
    {
    }

    public void SaveContext()
    {
        // Ends a pending edit first so the value being typed is part of what is saved.
        if (IsCurrentCellInEditMode)
            EndEdit();
            
        var values = new NameValueCollection();
        // Rows go out in display order and the new-row placeholder is skipped; the whole set is
        // sent to the client in one call.
        foreach (DataGridViewRow row in Rows)
            if (!row.IsNewRow)
            {
                var key = row.Cells[0].Value.ToString(String.Empty);
                var value = row.Cells[1].Value.ToString(String.Empty);

                values.Add(key, value);
            }

        EntityNode.Client.UpdateAttributeValues(EntityNode.Entity, AttributeSet.Attribute, values);
    }

    public void Undo()
    {
    }

    #region Protected Methods

    protected override void OnCellDoubleClick(DataGridViewCellEventArgs e)
    {
        if (e == null)
            throw new ArgumentNullException("e");

        // Header clicks carry index -1 and are ignored.
        if (e.RowIndex >= 0 && e.ColumnIndex >= 0)
        {
            var cell = Rows[e.RowIndex].Cells[e.ColumnIndex];
            if (cell.Value != null)
            {
                var value = cell.Value.ToString();
                var regex = new Regex("((mailto\\:|(news|(ht|f)tp(s?))\\://){1}\\S+)");
                var match = regex.Match(value);

                if (match.Success)
                {
                    // Saves before opening the link so edits are kept while focus moves to the
                    // browser.
                    SaveContext();

                    try
                    {
                        InternetExplorerIntegration.OpenInternetExplorer(EntityNode, match.Groups[0].Value);
                    }
                    catch (System.Runtime.InteropServices.COMException ex)
                    {
                        RtlMessageBox.Show(
                            String.Format(CultureInfo.CurrentCulture, Resources.GridView_OnCellDoubleClick_InternetExplorerError, ex.Message),
                            Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
        }

        base.OnCellDoubleClick(e);
    }

    protected override void OnCellFormatting(DataGridViewCellFormattingEventArgs e)
    {
        if (e == null)
            throw new ArgumentNullException("e");

        // Only the Value column of real rows is formatted; the placeholder row has no name to
        // test.
        if (e.ColumnIndex == 1 && e.RowIndex != NewRowIndex)
        {
            var nameCell = Rows[e.RowIndex].Cells[0];
            var valueCell = Rows[e.RowIndex].Cells[1];

            var name = nameCell.Value.ToString(String.Empty).ToUpperInvariant();
            var value = valueCell.Value.ToString(String.Empty);

            // The name is upper-cased first, so "Password", "my password" and "pin" are masked,
            // but "PIN code" is not.
            if (name.Contains("PASSWORD") || name == "PIN")
                if (!valueCell.IsInEditMode && value.Length > 0)
                {
                    // One bullet per character, so "abc" shows as three bullets: the length stays
                    // visible and the real text appears while the cell is in edit mode.
                    e.Value = String.Empty.PadRight(value.Length, '•');
                    e.CellStyle.Font = MaskFont;
                    e.FormattingApplied = true;
                }
        }

        base.OnCellFormatting(e);
    }

    protected override void OnLeave(EventArgs e)
    {
        SaveContext();

        base.OnLeave(e);
    }

    protected override void OnRowValidating(DataGridViewCellCancelEventArgs e)
    {
        if (e == null)
            throw new ArgumentNullException("e");

        // Renames a row whose name clashes with another row. Example: with "Key" already present,
        // a row named "key" becomes "key 2" when the user leaves it.
        var cell = Rows[e.RowIndex].Cells[0];
        if (!cell.OwningRow.IsNewRow)
        {
            var key = cell.Value.ToString(String.Empty);
            cell.Value = GetUniqueKey(key, e.RowIndex);
        }

        base.OnRowValidating(e);
    }

    #endregion

    #region Implementation

    /// <summary>
    /// Trims the searched key but compares it against the untrimmed cell text, ignoring case and
    /// skipping the row at ignoreRowIndex.
    /// </summary>
    bool ContainsKey(String key, int ignoreRowIndex)
    {
        key = (key == null || String.IsNullOrEmpty(key.Trim())) ? String.Empty : key.Trim();

        foreach (DataGridViewRow row in Rows)
        {
            var cellKey = row.Cells[0].Value.ToString(String.Empty);

            if (row.Index != ignoreRowIndex && String.Compare(key, cellKey, StringComparison.OrdinalIgnoreCase) == 0)
                return true;
        }

        return false;
    }
    /// <summary>
    /// Returns the first row whose name matches ignoring case, or null; the new-row placeholder is
    /// searched too.
    /// </summary>
    DataGridViewRow FindRow(String key)
    {
        key = (key == null || String.IsNullOrEmpty(key.Trim())) ? String.Empty : key.Trim();

        foreach (DataGridViewRow row in Rows)
        {
            var cellKey = row.Cells[0].Value.ToString(String.Empty);

            if (String.Compare(key, cellKey, StringComparison.OrdinalIgnoreCase) == 0)
                return row;
        }

        return null;
    }

    /// <summary>
    /// A blank name becomes "Row". Numbering starts at 2, so repeated blanks give "Row", "Row 2",
    /// "Row 3".
    /// </summary>
    String GetUniqueKey(String value, int ignoreRowIndex)
    {
        value = (value == null || String.IsNullOrEmpty(value.Trim())) ? String.Empty : value.Trim();

        if (value.Length == 0)
            value = "Row";

        var key = value;
        var index = 1;

        while (ContainsKey(key, ignoreRowIndex))
            key = value + " " + (++index);

        return key;
    }

    /// <summary>
    /// Each non-blank line is split at its first tab, comma or colon into name and value, so "user:
    /// bob, x" gives name "user" and value "bob, x". A line without a separator gives an empty
    /// value.
    /// </summary>
    void PasteExisting()
    {
        var clipboard = Clipboard.GetText(TextDataFormat.UnicodeText);
        using (var reader = new StringReader(clipboard))
        {
            var line = reader.ReadLine();
            while (line != null)
            {
                if (line.Trim().Length > 0)
                {
                    var values = line.Split(new[] { '\t', ',', ':' }, 2);
                    var key = values[0].Trim();
                    var value = values.Length > 1 ? values[1].Trim() : String.Empty;

                    var row = FindRow(key);
                    if (row == null)
                    {
                        // No row with that name exists, so a new row is added and given a unique
                        // name.
                        var newRowIndex = Rows.Add();
                        row = Rows[newRowIndex];

                        key = GetUniqueKey(key, newRowIndex);
                    }

                    // A matched row also takes the pasted spelling of its name, so pasting "USER"
                    // over "user" changes its case.
                    row.Cells[0].Value = key;
                    row.Cells[1].Value = value;
                }

                line = reader.ReadLine();
            }
        }
    }

    /// <summary>
    /// Always appends one row per non-blank line. Names are split as in PasteExisting and renamed
    /// if they clash, so pasting "a:1" twice gives "a" and "a 2".
    /// </summary>
    void PasteNew()
    {
        var clipboard = Clipboard.GetText(TextDataFormat.UnicodeText);
        using (var reader = new StringReader(clipboard))
        {
            var line = reader.ReadLine();
            while (line != null)
            {
                if (line.Trim().Length > 0)
                {
                    var values = line.Split(new[] { '\t', ',', ':' }, 2);
                    var key = values[0].Trim();
                    var value = values.Length > 1 ? values[1].Trim() : String.Empty;

                    var newRowIndex = Rows.Add();
                    var row = Rows[newRowIndex];

                    row.Cells[0].Value = GetUniqueKey(key, newRowIndex);
                    row.Cells[1].Value = value;
                }

                line = reader.ReadLine();
            }
        }
    }

    /// <summary>
    /// Each non-blank trimmed line is taken whole as a value, with no splitting, and written into
    /// consecutive rows starting at the current row.
    /// </summary>
    void PasteValues()
    {
        var clipboard = Clipboard.GetText(TextDataFormat.UnicodeText);
        int rowIndex = CurrentCell == null ? Rows.Count - 1 : CurrentCell.RowIndex;

        using (var reader = new StringReader(clipboard))
        {
            var line = reader.ReadLine();
            while (line != null)
            {
                line = line.Trim();
                if (line.Length > 0)
                {
                    var row = Rows[rowIndex];
                    // Past the last real row, a new row is added with a generated "Row" name to
                    // hold the value.
                    if (row.IsNewRow)
                    {
                        rowIndex = Rows.Add();
                        row = Rows[rowIndex];
                        row.Cells[0].Value = GetUniqueKey(null, rowIndex);
                    }

                    row.Cells[1].Value = line;
                    rowIndex++;
                }

                line = reader.ReadLine();
            }
        }
    }

    #endregion
}

} // HandyVault.Services.Plugin
