namespace HandyVault.Services.Plugin.Extras
{
#region Using Directives

using System;
using System.IO;
using System.Windows.Forms;

using HandyVault.Data;
using HandyVault.Services.Plugin.Properties;

#endregion

public static class TextFileIntegration
{
    public static void ImportTextFile(EntityNode parentNode)
    {
        if (parentNode == null)
            throw new ArgumentNullException("parentNode");

        using (var dialog = new OpenFileDialog())
        {
            dialog.Filter = Resources.TextFileIntegration_Filter;
            dialog.Multiselect = true;

            if (dialog.ShowDialog() == DialogResult.OK)
                foreach (String fileName in dialog.FileNames)
                {
                    // Expanding before each import keeps the parent open in the tree while its
                    // children are being added.
                    parentNode.Host.ExpandNode(parentNode);
                    ImportTextFile(parentNode, fileName);
                }
        }
    }

    internal static void ImportTextFile(EntityNode parentNode, String fileName)
    {
        var entity = parentNode.Client.CreateEntity(parentNode.Entity, "Item", Path.GetFileNameWithoutExtension(fileName), false);
        parentNode.Client.SetAttributeValue(entity, AttributeSet.Configuration, "View", "Text");

        ImportTextFile(parentNode.Client, entity, fileName);

        parentNode.Invalidate();
        parentNode.Host.RefreshNode(parentNode);
    }

    #region Implementation

    /// <summary>
    /// The type is set to "Item" and saved before the file is read, so if reading fails the entity
    /// still exists with its type but without text.
    /// </summary>
    static void ImportTextFile(HandyVaultClient client, Entity parentEntity, String fileName)
    {
        parentEntity.TypeName = "Item";
        client.UpdateEntity(parentEntity);

        // StreamReader reads the whole file at once, defaulting to UTF-8 and honouring a byte
        // order mark if the file has one.
        using (var reader = new StreamReader(fileName))
        {
            var text = reader.ReadToEnd();
            client.SetText(parentEntity, text);
        }
    }

    #endregion
}

} // HandyVault.Services.Plugin.Extras
