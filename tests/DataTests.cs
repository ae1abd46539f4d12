/*
 * Integration tests for the SQL Server Compact data provider. Each test creates a new database
 * file in the temp folder, drives the provider through its public methods, and checks what it
 * reads back. Entities form a tree through ParentId, and the tests check that listing, naming,
 * moving and deleting follow that tree. Each run uses a new GUID file name, so runs never collide.
 */
using System;
using System.Collections.Specialized;
using System.Data.SqlServerCe;
using System.IO;
using System.Linq;
using HandyVault.Data;
using HandyVault.Data.SqlCe;
using Xunit;

namespace HandyVault.Tests
{
   public class DataTests
   {
      internal static string NewFileName()
      {
         return Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".sdf");
      }

      private static Entity Create(HandyVaultSqlCeDataProvider provider, Entity parent, string type, string name)
      {
         // A null parent gives a top-level entity whose ParentId is null.
         var entity = new Entity { ParentId = parent == null ? (Guid?)null : parent.EntityId, TypeName = type, Name = name };
         provider.CreateEntity(entity);
         return entity;
      }

      [Fact]
      public void CreateThenOpenOnlyWithTheRightPassword()
      {
         string fileName = NewFileName();
         HandyVaultSqlCeDataProvider.Create(fileName, "secret").Dispose();
         new HandyVaultSqlCeDataProvider(fileName, "secret").Dispose();
         // A wrong password is expected to surface as the provider's own exception type, not as a
         // raw SqlCeException.
         Assert.Throws<HandyVaultSqlCeException>(() => new HandyVaultSqlCeDataProvider(fileName, "wrong"));
      }

      [Fact]
      public void EntitiesAreCreatedListedRenamedMovedAndDeletedWithTheirSubtree()
      {
         // A null password is accepted when creating the file.
         using (var provider = HandyVaultSqlCeDataProvider.Create(NewFileName(), null))
         {
            Entity root = Create(provider, null, "Root", "Vault");
            Entity folder = Create(provider, root, "Folder", "Mail");
            Entity item = Create(provider, folder, "Item", "Work");
            Entity other = Create(provider, root, "Folder", "Bank");
            provider.SetAttributeValue(item, AttributeSet.Attribute, "Password", "x");

            Assert.Equal("Vault", provider.GetEntities(null).Single().Name);
            // "Bank" was created after "Mail" but is listed first, so children are expected in
            // name order.
            Assert.Equal(new[] { "Bank", "Mail" }, provider.GetEntities(root).Select(e => e.Name));
            Assert.Equal(item.EntityId, provider.GetEntity(folder, "Work").EntityId);
            Assert.Null(provider.GetEntity(folder, "Nothing"));
            // "Mail" is already taken under root, so the first free variant is "Mail (2)". A name
            // that is free comes back unchanged.
            Assert.Equal("Mail (2)", provider.GetUniqueEntityName(root, "Mail"));
            Assert.Equal("Notes", provider.GetUniqueEntityName(root, "Notes"));

            item.Name = "Home";
            provider.UpdateEntity(item);
            Assert.Equal("Home", provider.GetEntities(folder).Single().Name);

            // The destination comes first: this moves item under other, leaving folder empty. The
            // next call moves item back into folder.
            provider.MoveEntity(other, item);
            Assert.Empty(provider.GetEntities(folder));
            provider.MoveEntity(folder, item);

            // Deleting folder is expected to remove its whole subtree, including item and item's
            // attributes.
            provider.DeleteEntity(folder);
            Assert.Equal(new[] { "Bank" }, provider.GetEntities(root).Select(e => e.Name));
            Assert.Empty(provider.GetEntities(folder));
            // An attribute that does not exist reads as an empty string, not null.
            Assert.Equal("", provider.GetAttributeValue(item, AttributeSet.Attribute, "Password"));
            // With the old "Mail" deleted, the name is free again and is returned as is.
            Assert.Equal("Mail", provider.GetUniqueEntityName(root, "Mail"));
         }
      }

      [Fact]
      public void AttributesAreSetReplacedAndNamedAcrossChildren()
      {
         using (var provider = HandyVaultSqlCeDataProvider.Create(NewFileName(), "p"))
         {
            Entity root = Create(provider, null, "Root", "Vault");
            Entity first = Create(provider, root, "Item", "First");
            Entity second = Create(provider, root, "Item", "Second");

            provider.SetAttributeValue(first, AttributeSet.Attribute, "User", " joe ");
            // Setting the same name again replaces the value, so " joe " is gone and only "ann"
            // remains.
            provider.SetAttributeValue(first, AttributeSet.Attribute, "User", "ann");
            // Attribute and Configuration are separate sets, so "View" does not show up among the
            // Attribute names.
            provider.SetAttributeValue(first, AttributeSet.Configuration, "View", "Grid");
            Assert.Equal("ann", provider.GetAttributeValue(first, AttributeSet.Attribute, "User"));
            Assert.Equal("Grid", provider.GetAttributeValue(first, AttributeSet.Configuration, "View"));

            provider.UpdateAttributeValues(second, AttributeSet.Attribute, new NameValueCollection { { "Pin", "1" }, { "Url", "u" } });
            // UpdateAttributeValues replaces the whole set, so "Url" from the first call is
            // dropped.
            provider.UpdateAttributeValues(second, AttributeSet.Attribute, new NameValueCollection { { "Pin", "2" } });
            NameValueCollection values = provider.GetAttributeValues(second, AttributeSet.Attribute);
            Assert.Equal(new[] { "Pin" }, values.AllKeys);
            Assert.Equal("2", values["Pin"]);

            // Names are gathered across all of root's children, User from First and Pin from
            // Second, with duplicates removed. The test sorts them because no order is asserted.
            Assert.Equal(new[] { "Pin", "User" }, provider.GetChildAttributeNames(root).OrderBy(n => n));
         }
      }

      [Fact]
      public void LongTextIsKeptInPagesAndTypesRoundTrip()
      {
         using (var provider = HandyVaultSqlCeDataProvider.Create(NewFileName(), "p"))
         {
            Entity item = Create(provider, null, "Item", "Notes");
            // 8003 characters, long enough to span several pages. The runs of different letters
            // make a dropped or reordered page change the text.
            string text = new string('a', 4000) + new string('b', 4000) + "end";
            provider.SetText(item, text);
            Assert.Equal(text, provider.GetText(item));
            // Clearing the text with null is expected to read back as an empty string.
            provider.SetText(item, null);
            Assert.Equal("", provider.GetText(item));

            var type = new EntityType { Name = "Folder" };
            type.Children.Add("Folder");
            type.Children.Add("Item");
            provider.CreateEntityType(type);
            type.Views.Add("Grid");
            // Creating a type with an existing name again is expected to update it, so a single
            // "Folder" type carries the added view.
            provider.CreateEntityType(type);

            EntityType read = provider.GetEntityType("Folder");
            Assert.True(read.Views.Contains("Grid"));
            Assert.True(read.Children.Contains("Item"));
            Assert.Single(provider.GetEntityTypes());
            Assert.Null(provider.GetEntityType("Nothing"));
         }
      }

      [Fact]
      public void AnotherSchemaVersionIsRefused()
      {
         string fileName = NewFileName();
         using (var provider = HandyVaultSqlCeDataProvider.Create(fileName, "p"))
         {
            using (SqlCeCommand command = provider.Connection.CreateCommand())
            {
               // The schema version is kept as the "Version" row of the Configuration table, so
               // changing it here imitates a file written by another version.
               command.CommandText = "UPDATE Configuration SET Value = '2.0.0.0' WHERE Name = 'Version'";
               command.ExecuteNonQuery();
            }
         }
         // Opening a file whose stored version differs must throw IncorrectVersionException
         // instead of using the file.
         Assert.Throws<IncorrectVersionException>(() => new HandyVaultSqlCeDataProvider(fileName, "p"));
      }
   }
}
