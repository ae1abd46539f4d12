using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using HandyVault.Data;
using HandyVault.Data.SqlCe;

namespace HandyVault.Services
{
    /// <summary>
    /// One open vault file: creates, opens and upgrades vaults, and hands the plugin's reads and
    /// writes on to the data provider.
    /// </summary>
    public sealed class HandyVaultClient : IDisposable
    {
        private IHandyVaultDataProvider provider;

        private HandyVaultClient(IHandyVaultDataProvider provider)
        {
            this.provider = provider;
        }

        /// <summary>
        /// Creates the file with the entity types Root, Folder and Item and the one root entity,
        /// named after the file.
        /// </summary>
        public static HandyVaultClient Create(string fileName, string password)
        {
            var client = new HandyVaultClient(HandyVaultSqlCeDataProvider.Create(fileName, password));
            client.provider.CreateEntityType(NewEntityType("Root", "", "chest", "Folder,Item"));
            client.provider.CreateEntityType(NewEntityType("Folder", "", "folder_closed,folder_open", "Folder,Item"));
            client.provider.CreateEntityType(NewEntityType("Item", "Grid,Text,Combo", "row", ""));
            client.CreateEntity(null, "Root", Path.GetFileNameWithoutExtension(fileName), false);
            return client;
        }

        /// <summary>
        /// Opens the file; returns null where the file must be upgraded first.
        /// </summary>
        public static HandyVaultClient Open(string fileName, string password)
        {
            try
            {
                return new HandyVaultClient(new HandyVaultSqlCeDataProvider(fileName, password));
            }
            catch (IncorrectVersionException)
            {
                return null;
            }
        }

        public static HandyVaultClient Upgrade(string fileName, string password)
        {
            return new HandyVaultClient(HandyVaultSqlCeDataProvider.Upgrade(fileName, password));
        }

        public void ChangePassword(string oldPassword, string newPassword)
        {
            provider.ChangePassword(oldPassword, newPassword);
        }

        public void Close()
        {
            Dispose();
        }

        public void Dispose()
        {
            if (provider != null)
            {
                provider.Dispose();
                provider = null;
            }
        }

        /// <summary>
        /// Creates a child of the parent; where unique is true, the name gets a number that no
        /// sibling's name has.
        /// </summary>
        public Entity CreateEntity(Entity parent, string typeName, string name, bool unique)
        {
            var entity = new Entity
            {
                ParentId = parent == null ? (Guid?)null : parent.EntityId,
                TypeName = typeName,
                Name = unique ? provider.GetUniqueEntityName(parent, name) : name
            };
            provider.CreateEntity(entity);
            return entity;
        }

        public void DeleteEntity(Entity entity)
        {
            provider.DeleteEntity(entity);
        }

        public void MoveEntity(Entity parent, Entity entity)
        {
            provider.MoveEntity(parent, entity);
        }

        public void UpdateEntity(Entity entity)
        {
            provider.UpdateEntity(entity);
        }

        public IList<Entity> GetEntities(Entity parent)
        {
            return provider.GetEntities(parent);
        }

        public EntityType GetEntityType(string typeName)
        {
            return provider.GetEntityType(typeName);
        }

        public string GetAttributeValue(Entity entity, AttributeSet attributeSet, string attributeName)
        {
            return provider.GetAttributeValue(entity, attributeSet, attributeName);
        }

        public NameValueCollection GetAttributeValues(Entity entity, AttributeSet attributeSet)
        {
            return provider.GetAttributeValues(entity, attributeSet);
        }

        public void SetAttributeValue(Entity entity, AttributeSet attributeSet, string attributeName, string value)
        {
            provider.SetAttributeValue(entity, attributeSet, attributeName, value);
        }

        public void UpdateAttributeValues(Entity entity, AttributeSet attributeSet, NameValueCollection values)
        {
            provider.UpdateAttributeValues(entity, attributeSet, values);
        }

        public string[] GetChildAttributeNames(Entity parent)
        {
            return provider.GetChildAttributeNames(parent);
        }

        public string GetText(Entity entity)
        {
            return provider.GetText(entity);
        }

        public void SetText(Entity entity, string text)
        {
            provider.SetText(entity, text);
        }

        private static EntityType NewEntityType(string name, string views, string icons, string children)
        {
            var entityType = new EntityType { Name = name };
            entityType.Views.Parse(views);
            entityType.Icons.Parse(icons);
            entityType.Children.Parse(children);
            return entityType;
        }
    }
}
