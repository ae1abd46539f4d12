/*
 * Wraps one stored entity as a node that serves as tree node, list source and list row at once.
 * Each node reads its children, columns, cells and entity type from the client on first use and
 * keeps them, and Invalidate drops those caches so the next access reloads them. Columns come from
 * the node's configuration set and describe its children's list, so a row's cells are laid out by
 * its parent's columns. Width changes are written back to that configuration, and MoveTo reshapes
 * only the in-memory tree.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using RenteTo.Common;
using HandyVault.Data;
using HandyVault.Plugins;

namespace HandyVault.Services.Plugin
{
    public class EntityNode : IPluginTreeNode, IPluginListDataSource, IPluginListRow
    {
        /// <summary>
        /// These caches stay null until first read and are reset by Invalidate. entityType is
        /// shared by ImageKey and SelectedImageKey.
        /// </summary>
        private List<PluginCell> cells;
        private IList<IPluginItem> children;
        private List<PluginColumnHeader> columns;
        private EntityType entityType;

        /// <summary>
        /// parentNode is null only for the root, while client and entity are required. The other
        /// arguments are stored as given.
        /// </summary>
        public EntityNode(ServicePlugin plugin, IPluginHost host, HandyVaultClient client, EntityNode parentNode, Entity entity)
        {
            if (client == null)
                throw new ArgumentNullException("client");
            if (entity == null)
                throw new ArgumentNullException("entity");

            this.Plugin = plugin;
            Host = host;
            Client = client;
            ParentEntityNode = parentNode;
            Entity = entity;
        }

        public IList<PluginCell> Cells
        {
            get
            {
                // Built once per node. Cell 0 is the entity's name and cell i holds the attribute
                // named by the parent's column i, so the row lines up with the parent's headers.
                // An attribute the record lacks gives a cell with null text.
                if (cells == null)
                {
                    IList<PluginColumnHeader> columns = ParentEntityNode.Columns;
                    NameValueCollection values = Client.GetAttributeValues(Entity, AttributeSet.Attribute);
                    cells = new List<PluginCell>(columns.Count);

                    cells.Add(new PluginCell { Text = Text });

                    for (int i = 1; i < columns.Count; i++)
                    {
                        cells.Add(new PluginCell { Text = values[columns[i].Text] });
                    }
                }

                return cells;
            }
        }

        public IList<IPluginItem> Children
        {
            get
            {
                // Loaded on first access and then kept. Entities added later show up only after
                // Invalidate, or through GetChildNode and MoveTo, which add to this same list.
                if (children == null)
                {
                    children = new List<IPluginItem>();
                    foreach (Entity child in Client.GetEntities(Entity))
                    {
                        EntityNode childNode = new EntityNode(Plugin, Host, Client, this, child);
                        children.Add(childNode);
                    }
                }
                return children;
            }
        }

        public HandyVaultClient Client { get; private set; }

        public IList<PluginColumnHeader> Columns
        {
            get
            {
                // Column 0 is always the fixed Name header. The ListColumns names follow, skipping
                // blank ones, and each starts at width 100.
                if (columns == null)
                {
                    NameValueCollection values = Client.GetAttributeValues(Entity, AttributeSet.Configuration);

                    DelimitedStringCollection names = new DelimitedStringCollection(values["ListColumns"]);
                    DelimitedStringCollection widths = new DelimitedStringCollection(values["ListWidths"]);

                    columns = new List<PluginColumnHeader>(names.Count);

                    columns.Add(new PluginColumnHeader { Text = Properties.Resources.EntityNode_Columns_Name, Width = 100 });
                    foreach (string name in names)
                    {
                        if (!String.IsNullOrWhiteSpace(name))
                        {
                            columns.Add(new PluginColumnHeader { Text = name, Width = 100 });
                        }
                    }

                    // Stored widths map to columns by position, including the Name column. For
                    // example, names Url and User with widths 150 and 80 give Name 150, Url 80 and
                    // User 100. Widths beyond the column count are ignored.
                    for (int i = 0; i < widths.Count && i < columns.Count; i++)
                    {
                        columns[i].Width = widths[i].ToInt32(100);
                    }
                }
                return columns;
            }
        }

        public Entity Entity { get; private set; }

        public IPluginHost Host { get; private set; }

        public String ImageKey
        {
            get
            {
                // Fetched once and shared with SelectedImageKey until Invalidate clears it.
                if (entityType == null)
                {
                    entityType = Client.GetEntityType(Entity.TypeName);
                }
                return entityType.ImageKey;
            }
        }

        public IPluginTreeNode Parent { get { return ParentEntityNode; } }

        public EntityNode ParentEntityNode { get; private set; }

        public ServicePlugin Plugin { get; private set; }

        public String SelectedImageKey
        {
            get
            {
                if (entityType == null)
                {
                    entityType = Client.GetEntityType(Entity.TypeName);
                }
                return entityType.SelectedImageKey;
            }
        }

        public String Text
        {
            get { return Entity.Name; }
        }

        public System.Windows.Forms.Control View
        {
            get
            {
                // A record without its own View falls back to its type's default. That choice is
                // stored back on every read, so later reads find it set.
                string viewType = Client.GetAttributeValue(Entity, AttributeSet.Configuration, "View");
                if (String.IsNullOrEmpty(viewType))
                {
                    viewType = Client.GetEntityType(Entity.TypeName).DefaultView;
                }
                Client.SetAttributeValue(Entity, AttributeSet.Configuration, "View", viewType);

                // Matching ignores case. LIST and any unknown value yield no control.
                switch (viewType.ToUpperInvariant())
                {
                    case "LIST":
                        return null;

                    case "GRID":
                        return new GridView(this);

                    case "TEXT":
                        return new TextView(this);

                    case "COMBO":
                        return new EntityView(this);
                }
                return null;
            }
        }

        public void ColumnWidthChanged(int index, int width)
        {
            // Widths are saved only once Columns has been built, since before that there is no
            // list to update. All column widths, Name included, are stored in column order so
            // Columns can read them back by position.
            if (columns != null && index < columns.Count)
            {
                columns[index].Width = width;
                DelimitedStringCollection widths = new DelimitedStringCollection();
                foreach (PluginColumnHeader column in columns)
                {
                    widths.Add(column.Width.ToString(System.Globalization.CultureInfo.InvariantCulture));
                }

                // The whole configuration set is read and written back so that other values such
                // as "ListColumns" and "View" are kept.
                NameValueCollection values = Client.GetAttributeValues(Entity, AttributeSet.Configuration);
                values["ListWidths"] = widths.ToString();
                Client.UpdateAttributeValues(Entity, AttributeSet.Configuration, values);
            }
        }

        public EntityNode GetChildNode(Entity entity)
        {
            if (entity == null)
                return null;

            // Children are matched by id, so an entity under another parent is refused rather than
            // attached here.
            if (entity.ParentId != Entity.EntityId)
                throw new ArgumentException("Entity is not a child of this entity.");

            // Reading Children loads the list if needed, and that list may already hold a node for
            // this entity, such as one just created. Reusing that node avoids a duplicate.
            foreach (IPluginItem childObject in Children)
            {
                EntityNode childNode = childObject as EntityNode;
                if (childNode != null
                    && childNode.Entity.EntityId == entity.EntityId)
                {
                    return childNode;
                }
            }
            EntityNode newNode = new EntityNode(Plugin, Host, Client, this, entity);
            Children.Add(newNode);
            return newNode;
        }

        public void Invalidate()
        {
            // Only this node's caches are cleared. Child nodes are dropped with the list and
            // rebuilt on next access, and this node's cells are rebuilt against its parent's
            // current columns.
            children = null;
            entityType = null;
            columns = null;
            cells = null;
        }

        /// <summary>
        /// Only the in-memory tree is changed here. The stored parent of the entity is not updated.
        /// Children of the new parent that are loaded only now may already hold the moved record,
        /// so a node for the same entity is replaced by this one. The cells are read again, since
        /// they follow the new parent's columns.
        /// </summary>
        public void MoveTo(EntityNode parentNode)
        {
            if (parentNode == null)
                throw new ArgumentNullException("parentNode");

            // The node is taken out of the old parent's list first. Accessing that list loads it
            // if it was not yet loaded.
            ParentEntityNode.Children.Remove(this);
            foreach (IPluginItem childObject in parentNode.Children)
            {
                EntityNode childNode = childObject as EntityNode;
                if (childNode != null
                    && childNode.Entity.EntityId == Entity.EntityId)
                {
                    parentNode.Children.Remove(childNode);
                    // Stops at the first match, since removing an item while the foreach keeps
                    // enumerating would break the loop.
                    break;
                }
            }
            parentNode.Children.Add(this);
            ParentEntityNode = parentNode;
            cells = null;
        }
    }
}
