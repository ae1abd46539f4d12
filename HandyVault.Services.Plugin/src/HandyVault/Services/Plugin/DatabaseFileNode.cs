/*
 * Builds the tree's top node from the database: the one entity with no parent becomes the root
 * EntityNode, which has no parent node and loads its children through the base class.
 */
using System;
using HandyVault.Data;
using HandyVault.Plugins;

namespace HandyVault.Services.Plugin
{
    public class DatabaseFileNode : EntityNode
    {
        public DatabaseFileNode(ServicePlugin plugin, IPluginHost host, HandyVaultClient client)
            : base(plugin, host, client, null, GetRootEntity(client))
        {
        }

        #region Helpers

        private static Entity GetRootEntity(HandyVaultClient client)
        {
            System.Collections.Generic.IList<Entity> entities = client.GetEntities(null);
            // Exactly one parentless entity is accepted. None, several or a null list is treated
            // as a damaged database and stops construction.
            if (entities==null
                || entities.Count != 1)
            {
                throw new InvalidOperationException("Database is corrupt.");
            }

            return entities[0];
        }

        #endregion Helpers
    }
}
