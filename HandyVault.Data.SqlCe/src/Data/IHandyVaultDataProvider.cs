using System;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace HandyVault.Data
{
   /// <summary>
   /// Reads and writes the entities, types and attributes of one vault file.
   /// </summary>
   public interface IHandyVaultDataProvider : IDisposable
   {
      string FileName { get; }

      void ChangePassword(string oldPassword, string newPassword);

      void CreateEntity(Entity entity);

      void CreateEntityType(EntityType entityType);

      void DeleteEntity(Entity entity);

      void DeleteEntityType(EntityType entityType);

      string GetAttributeValue(Entity entity, AttributeSet attributeSet, string attributeName);

      NameValueCollection GetAttributeValues(Entity entity, AttributeSet attributeSet);

      string[] GetChildAttributeNames(Entity parentEntity);

      IList<Entity> GetEntities(Entity parentEntity);

      Entity GetEntity(Entity parentEntity, string entityName);

      EntityType GetEntityType(string typeName);

      IList<EntityType> GetEntityTypes();

      string GetText(Entity entity);

      string GetUniqueEntityName(Entity parentEntity, string entityName);

      void MoveEntity(Entity parentEntity, Entity entity);

      void SetAttributeValue(Entity entity, AttributeSet attributeSet, string attributeName, string value);

      void SetText(Entity entity, string text);

      void UpdateAttributeValues(Entity entity, AttributeSet attributeSet, NameValueCollection values);

      void UpdateEntity(Entity entity);

      void UpdateEntityType(EntityType entityType);
   }
}
