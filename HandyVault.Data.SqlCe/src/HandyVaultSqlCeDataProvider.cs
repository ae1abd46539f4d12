/*
 * Keeps a tree of named entities, their name/value attributes, long text split into pages, and
 * entity type definitions in an encrypted SQL Server Compact database file, behind
 * IHandyVaultDataProvider. Create and Upgrade prepare a file using short-lived connections and
 * then hand off to the constructor. The constructor opens one exclusive-mode connection, checks
 * the schema version stored in the Configuration table, and keeps that connection in Connection
 * for every later call. Each data method builds its own SqlCeCommand on that shared connection,
 * and attribute and text replacements run inside a SqlCeTransaction. Engine errors are mostly
 * rewrapped as HandyVaultSqlCeException, while version mismatches surface as
 * IncorrectVersionException carrying the engine version read from the file header.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.SqlServerCe;
using System.Globalization;
using System.IO;
using System.Text;

using RenteTo.Common;

namespace HandyVault.Data.SqlCe
{
   /// <summary>
   /// Owns one open SqlCeConnection for its lifetime. Dispose closes that connection and sets
   /// Connection to null, so any data method called afterwards reaches CreateCommand on a null
   /// reference.
   /// </summary>
   public class HandyVaultSqlCeDataProvider : IHandyVaultDataProvider
   {
      #region Schema Versions

      /// <summary>
      ///     The current schema version.
      /// </summary>
      private static readonly Version CurrentVersion =
         new Version("1.0.0.0");

      /// <summary>
      ///     The unknown schema version.
      /// </summary>
      private static readonly Version UnknownVersion =
         new Version("0.0.0.0");

      #endregion

      /// <summary>
      ///     Initializes a new instance of the HandyVaultSqlCeDataProvider
      ///     class.
      /// </summary>
      public HandyVaultSqlCeDataProvider(string fileName, string password)
      {
         // The path is made absolute once. The same file is then named in the connection string,
         // in header reads and in later ChangePassword calls, even if the current directory
         // changes.
         FileName = new FileInfo(fileName).FullName;

         // GetConnectionString swaps a null or empty password for the built-in default, so a file
         // created without a password also opens here without one.
         string connectionString = GetConnectionString(FileName, password);

         try
         {
            Connection = new SqlCeConnection(connectionString);
            // Mode=Exclusive in the connection string keeps the file held by this connection until
            // Dispose or ChangePassword closes it.
            Connection.Open();
         }
         catch (SqlCeInvalidDatabaseFormatException e)
         {
            // The engine could not read the file as its own format, so this is reported as a
            // version problem. The engine version comes from the file header, and UnknownVersion
            // stands for the schema because no table could be read.
            throw new IncorrectVersionException(GetSqlCeVersion(FileName), CurrentVersion, UnknownVersion, e);
         }
         catch (SqlCeException e)
         {
            // Any other engine error while opening is wrapped without version details.
            throw new HandyVaultSqlCeException(e);
         }

         try
         {
            // GetSchemaVersion returns UnknownVersion when the Configuration table has no Version
            // row, so that case also fails the comparison below.
            Version schemaVersion = GetSchemaVersion(Connection);
            if (schemaVersion != CurrentVersion)
            {
               // The connection is disposed before throwing because the constructor fails and no
               // caller ever receives an object to dispose.
               Connection.Dispose();

               // IncorrectVersionException is not a SqlCeException, so the catch below lets it
               // pass to the caller unchanged.
               throw new IncorrectVersionException(GetSqlCeVersion(FileName), CurrentVersion, schemaVersion);
            }
         }
         catch (SqlCeException e)
         {
            // A query error, such as a missing Configuration table, means the file does not hold
            // this schema. The connection is closed and the failure is reported with
            // UnknownVersion as the schema.
            Connection.Dispose();

            throw new IncorrectVersionException(GetSqlCeVersion(FileName), CurrentVersion, UnknownVersion, e);
         }
      }

      /// <summary>
      /// The finalizer passes false, and Dispose(false) releases nothing; the connection is closed
      /// only by an explicit Dispose.
      /// </summary>
      ~HandyVaultSqlCeDataProvider()
      {
         Dispose(false);
      }

      #region Interface IHandyVaultDataProvider

      /// <summary>
      /// This is the single open connection that every data method uses. ChangePassword replaces
      /// it, and Dispose sets it to null.
      /// </summary>
      public SqlCeConnection Connection { get; private set; }

      /// <summary>
      /// Holds the absolute path resolved in the constructor.
      /// </summary>
      public string FileName { get; private set; }

      /// <summary>
      ///     Creates a HandyVault database.
      /// </summary>
      /// <param name="password">
      ///     A password that is used to encrypt the database.
      /// </param>
      /// <returns>
      ///     A <see cref="IHandyVaultDataProvider"/> that can be used
      ///     for accessing the HandyVault database.
      /// </returns>
      public static HandyVaultSqlCeDataProvider Create(string fileName, string password)
      {
         // The same string, with its password and Encrypt=true, both creates the file and opens it
         // for schema setup.
         string connectionString = GetConnectionString(fileName, password);

         using (SqlCeEngine engine = new SqlCeEngine(connectionString))
         {
            // This call sits outside the try below, so an engine error raised here reaches the
            // caller unwrapped.
            engine.CreateDatabase();
         }

         try
         {
            using (SqlCeConnection connection = new SqlCeConnection(connectionString))
            {
               connection.Open();

               // The schema script must run first because the two following steps write rows into
               // the Configuration table that it creates.
               CreateSchema(connection);
               SetDatabaseIdentifier(connection);
               // Writing CurrentVersion here is what lets the constructor below accept the new
               // file.
               SetSchemaVersion(connection);
            }
         }
         catch (SqlCeException e)
         {
            throw new HandyVaultSqlCeException(e);
         }

         // The temporary connection is already disposed at this point, before the provider opens
         // its own exclusive connection on the same file.
         return new HandyVaultSqlCeDataProvider(fileName, password);
      }

      public static HandyVaultSqlCeDataProvider Upgrade(string fileName, string password)
      {
         string connectionString = GetConnectionString(fileName, password);
         // The engine version is read straight from the file header, without opening a connection.
         Version sqlCeVersion = GetSqlCeVersion(fileName);

         // A 3.5 file is converted in place by SqlCeEngine.Upgrade. A 4.0 file goes straight to
         // the schema check. A 2.0, 3.0 or unrecognized header is rejected.
         if (sqlCeVersion == new Version(3, 5))
         {
            using (SqlCeEngine engine = new SqlCeEngine(connectionString))
            {
               engine.Upgrade();
            }
         }
         else if (sqlCeVersion != new Version(4, 0))
         {
            // The schema is reported as UnknownVersion because the file was never opened.
            throw new IncorrectVersionException(sqlCeVersion, CurrentVersion, UnknownVersion);
         }

         try
         {
            using (SqlCeConnection connection = new SqlCeConnection(connectionString))
            {
               connection.Open();

               Version schemaVersion = GetSchemaVersion(connection);

               // Only the engine format is upgraded here. A stored schema version other than
               // CurrentVersion still fails, since this method does no schema migration.
               if (schemaVersion != CurrentVersion)
               {
                  // This exception is not a SqlCeException, so it leaves through the catch below
                  // unwrapped, after the using block has closed the connection.
                  throw new IncorrectVersionException(sqlCeVersion, CurrentVersion, schemaVersion);
               }
            }
         }
         catch (SqlCeException e)
         {
            throw new HandyVaultSqlCeException(e);
         }

         // The constructor repeats the open and the schema check, this time with an exclusive
         // connection that it keeps.
         return new HandyVaultSqlCeDataProvider(fileName, password);
      }

      public void ChangePassword(string oldPassword, string newPassword)
      {
         try
         {
            // Both strings are built from the absolute FileName. An empty new password becomes the
            // built-in default, just as it would in the constructor.
            string oldConnectionString = GetConnectionString(FileName, oldPassword);
            string newConnectionString = GetConnectionString(FileName, newPassword);

            // The exclusive connection is closed first so the engine can work on the file itself.
            Connection.Close();

            using (SqlCeEngine engine = new SqlCeEngine(oldConnectionString))
            {
               // Compact opens the source with the old password and rewrites the database using
               // newConnectionString, which carries the new password.
               engine.Compact(newConnectionString);
            }

            // The closed connection object is replaced rather than reopened, so later methods use
            // a connection that is bound to the new password.
            Connection = new SqlCeConnection(newConnectionString);
            Connection.Open();
         }
         catch (SqlCeException e)
         {
            // A failed change, such as a wrong old password, leaves the provider connected again.
            Connection.Open();
            throw new HandyVaultSqlCeException(e);
         }
      }

      public void CreateEntity(Entity entity)
      {
         if (entity == null)
         {
            throw new ArgumentNullException("entity");
         }

         try
         {
            using (SqlCeCommand command = Connection.CreateCommand())
            {
               // The new ID and the cleared Deleted flag are written onto the caller's object
               // before the insert. The caller therefore sees the new ID afterwards, and it is set
               // even if the insert throws.
               entity.EntityId = Guid.NewGuid();
               entity.Deleted = false;

               command.CommandText =
                  "INSERT INTO Entities " +
                  "   (EntityID, ParentID, Type, Name, Deleted) " +
                  "VALUES " +
                  "   (@EntityID, @ParentID, @Type, @Name, @Deleted);";
               // Type and Name are sent as NVarChar(255). ParentId is stored as given, so callers
               // decide whether the entity sits at the root or under a parent.
               command.Parameters.Add("@EntityID", SqlDbType.UniqueIdentifier).Value = entity.EntityId.ToDbValue();
               command.Parameters.Add("@ParentID", SqlDbType.UniqueIdentifier).Value = entity.ParentId.ToDbValue();
               command.Parameters.Add("@Type", SqlDbType.NVarChar, 255).Value = entity.TypeName.ToDbValue();
               command.Parameters.Add("@Name", SqlDbType.NVarChar, 255).Value = entity.Name.ToDbValue();
               command.Parameters.Add("@Deleted", SqlDbType.Bit).Value = entity.Deleted.ToDbValue();

               command.ExecuteNonQuery();
            }
         }
         catch (SqlCeException e)
         {
            throw new HandyVaultSqlCeException(e);
         }
      }

      public void CreateEntityType(EntityType entityType)
      {
         if (entityType == null)
         {
            throw new ArgumentNullException("entityType");
         }

         try
         {
            using (SqlCeCommand command = Connection.CreateCommand())
            {
               // All four parameters are added before either statement is chosen, so the same
               // values serve the INSERT or the UPDATE below. The SELECT uses only @Name.
               command.Parameters.Add("@Name", SqlDbType.NVarChar, 255).Value = entityType.Name.ToDbValue();
               command.Parameters.Add("@Views", SqlDbType.NVarChar, 255).Value = entityType.Views.ToString().ToDbValue();
               command.Parameters.Add("@Icons", SqlDbType.NVarChar, 255).Value = entityType.Icons.ToString().ToDbValue();
               // Unlike Views and Icons, Children is sent with no declared size.
               command.Parameters.Add("@Children", SqlDbType.NVarChar).Value = entityType.Children.ToString().ToDbValue();

               command.CommandText = "SELECT [Name] FROM [Types] WHERE [Name] = @Name;";
               // ExecuteScalar gives null when no row has this name. A new name is therefore
               // inserted and an existing one has its columns overwritten, making this an upsert
               // keyed by Name.
               if (command.ExecuteScalar() == null)
               {
                  command.CommandText =
                     "INSERT INTO [Types] " +
                     "   ([Name], [Views], [Icons], [Children]) " +
                     "VALUES " +
                     "   (@Name, @Views, @Icons, @Children);";
               }
               else
               {
                  command.CommandText =
                     "UPDATE [Types] " +
                     "SET [Name] = @Name, [Views] = @Views, [Icons] = @Icons, [Children] = @Children " +
                     "WHERE [Name] = @Name;";
               }

               command.ExecuteNonQuery();
            }
         }
         catch (SqlCeException e)
         {
            throw new HandyVaultSqlCeException(e);
         }
      }

      public void DeleteEntity(Entity entity)
      {
         if (entity == null)
         {
            throw new ArgumentNullException("entity");
         }

         // The caller's object is flagged before any database work, so it reads as deleted even if
         // a later statement throws.
         entity.Deleted = true;

         try
         {
            using (SqlCeCommand command = Connection.CreateCommand())
            {
               // Soft-deletes this one row first. The statements that follow spread the flag to
               // its descendants and then purge every flagged row.
               command.CommandText =
                  "UPDATE Entities " +
                  "SET Deleted = @Deleted " +
                  "WHERE EntityID = @EntityID;";
               command.Parameters.Add("@EntityID", SqlDbType.UniqueIdentifier).Value = entity.EntityId.ToDbValue();
               command.Parameters.Add("@Deleted", SqlDbType.Bit).Value = entity.Deleted.ToDbValue();

               command.ExecuteNonQuery();
            }

            using (SqlCeCommand command = Connection.CreateCommand())
            {
               // Each pass flags every not-yet-flagged entity whose parent is flagged, which
               // reaches one more tree level per pass. It works on the whole table, not only this
               // entity's subtree.
               command.CommandText =
               "UPDATE Entities " +
               "SET Deleted = 1 " +
               "WHERE EXISTS (SELECT Deleted " +
               "              FROM Entities AS parent " +
               "              WHERE parent.EntityID = Entities.ParentID " +
               "                    AND parent.Deleted = 1 " +
               "                    AND Entities.Deleted = 0);";
               // The loop runs until a pass changes no rows. For A with child B and grandchild C,
               // pass one flags B, pass two flags C, and pass three updates 0 rows and ends the
               // loop.
               int recordsUpdated = 1;
               while (recordsUpdated > 0)
               {
                  recordsUpdated = command.ExecuteNonQuery();
               }

               // A single statement removes the attributes of every flagged entity, including the
               // text pages stored as attributes.
               command.CommandText =
                  "DELETE FROM Attributes " +
                  "WHERE EXISTS (SELECT Deleted " +
                  "              FROM Entities AS parent " +
                  "              WHERE parent.EntityID = Attributes.EntityID " +
                  "                    AND parent.Deleted = 1);";
               command.ExecuteNonQuery();

               // Only flagged rows that have no child row at all are removed, so a flagged subtree
               // is purged from the leaves upward.
               command.CommandText =
                  "DELETE FROM Entities " +
                  "WHERE Deleted = 1 AND " +
                  "      NOT EXISTS (SELECT Deleted " +
                  "                  FROM Entities AS child " +
                  "                  WHERE child.ParentID = Entities.EntityID);";
               // For A, B and C this deletes C, then B, then A, and a fourth pass deletes nothing.
               // The flagging loop above has already flagged every child of a flagged row, so no
               // flagged row is kept alive by an unflagged child.
               recordsUpdated = 1;
               while (recordsUpdated > 0)
               {
                  recordsUpdated = command.ExecuteNonQuery();
               }
            }
         }
         catch (SqlCeException e)
         {
            throw new HandyVaultSqlCeException(e);
         }
      }

      public void DeleteEntityType(EntityType entityType)
      {
         if (entityType == null)
         {
            throw new ArgumentNullException("entityType");
         }

         try
         {
            using (SqlCeCommand command = Connection.CreateCommand())
            {
               // Only the type row is removed. Entities whose Type column holds this name are left
               // untouched.
               command.CommandText = "DELETE FROM [Types] WHERE [Name] = @Name;";
               command.Parameters.Add("@Name", SqlDbType.NVarChar, 255).Value = entityType.Name.ToDbValue();

               command.ExecuteNonQuery();
            }
         }
         catch (SqlCeException e)
         {
            throw new HandyVaultSqlCeException(e);
         }
      }

      public void Dispose()
      {
         // Dispose(true) closes the connection. SuppressFinalize is called because nothing is left
         // for the finalizer to do.
         Dispose(true);
         GC.SuppressFinalize(this);
      }

      public string GetAttributeValue(Entity entity, AttributeSet attributeSet, string attributeName)
      {
         if (entity == null)
         {
            throw new ArgumentNullException("entity");
         }

         try
         {
            using (SqlCeCommand command = Connection.CreateCommand())
            {
               command.CommandText =
                  "SELECT Value " +
                  "FROM Attributes " +
                  "WHERE EntityID = @EntityID " +
                  "      AND Type = @Type " +
                  "      AND Name = @Name;";
               command.Parameters.Add("@EntityID", SqlDbType.UniqueIdentifier).Value = entity.EntityId.ToDbValue();
               // The attribute set is stored as its integer value, so the enum's numbers must stay
               // stable for existing files to be read correctly.
               command.Parameters.Add("@Type", SqlDbType.Int).Value = (int)attributeSet;
               command.Parameters.Add("@Name", SqlDbType.NVarChar, 255).Value = attributeName.ToDbValue();

               object value = command.ExecuteScalar();
               // When no row matches, the method falls through and returns string.Empty, the same
               // result as a stored empty value. A found value is trimmed, so " x " comes back as
               // "x".
               if (value != null)
               {
                  return value.ToString().Trim();
               }
            }
         }
         catch (SqlCeException e)
         {
            throw new HandyVaultSqlCeException(e);
         }

         return string.Empty;
      }

      public NameValueCollection GetAttributeValues(Entity entity, AttributeSet attributeSet)
      {
         if (entity == null)
         {
            throw new ArgumentNullException("entity");
         }

         // An empty collection is returned when the entity has no attributes in this set.
         NameValueCollection attributes = new NameValueCollection();

         try
         {
            using (SqlCeCommand command = Connection.CreateCommand())
            {
               command.CommandText =
                  "SELECT Name, Value " +
                  "FROM Attributes " +
                  "WHERE EntityID = @EntityID " +
                  "      AND Type = @Type " +
                  "ORDER BY Name;";
               command.Parameters.Add("@EntityID", SqlDbType.UniqueIdentifier).Value = entity.EntityId.ToDbValue();
               command.Parameters.Add("@Type", SqlDbType.Int).Value = (int)attributeSet;

               using (SqlCeDataReader reader = command.ExecuteReader())
               {
                  while (reader.Read())
                  {
                     // Rows arrive ordered by Name. NameValueCollection.Add under a key that
                     // already exists appends to that key's values instead of replacing them.
                     attributes.Add(
                        reader.ToString(0),
                        reader.ToString(1));
                  }
               }
            }
         }
         catch (SqlCeException e)
         {
            throw new HandyVaultSqlCeException(e);
         }

         return attributes;
      }

      public string[] GetChildAttributeNames(Entity parentEntity)
      {
         if (parentEntity == null)
         {
            throw new ArgumentNullException("parentEntity");
         }

         List<string> names = new List<string>();

         try
         {
            using (SqlCeCommand command = Connection.CreateCommand())
            {
               // Collects the distinct names in the Attribute set across the parent's direct
               // children only, so grandchildren are not included. The join does not check
               // Deleted, so flagged children that are not yet purged still contribute names.
               command.CommandText =
                  "SELECT DISTINCT a.Name " +
                  "FROM Entities AS e " +
                  "   JOIN Attributes AS a " +
                  "      ON a.EntityID = e.EntityID " +
                  "WHERE e.ParentID = @ParentID " +
                  "      AND a.Type = @Type;";

               command.Parameters.Add("@ParentID", SqlDbType.UniqueIdentifier).Value = parentEntity.EntityId.ToDbValue();
               command.Parameters.Add("@Type", SqlDbType.Int).Value = (int)AttributeSet.Attribute;

               using (SqlCeDataReader reader = command.ExecuteReader())
               {
                  while (reader.Read())
                  {
                     names.Add(reader.ToString(0));
                  }
               }
            }
         }
         catch (SqlCeException e)
         {
            throw new HandyVaultSqlCeException(e);
         }

         // An empty array is returned when no child has any attribute in that set.
         return names.ToArray();
      }

      public IList<Entity> GetEntities(Entity parentEntity)
      {
         List<Entity> entities = new List<Entity>();

         try
         {
            using (SqlCeCommand command = Connection.CreateCommand())
            {
               // A null parent selects root entities through ParentID IS NULL. A comparison with a
               // NULL parameter would match no rows in SQL, which is why there are two query
               // texts.
               if (parentEntity == null)
               {
                  command.CommandText =
                     "SELECT EntityID, ParentID, Type, Name, Deleted " +
                     "FROM Entities " +
                     "WHERE ParentID IS NULL " +
                     "      AND Deleted = 0 " +
                     "ORDER BY Name;";
               }
               else
               {
                  command.CommandText =
                     "SELECT EntityID, ParentID, Type, Name, Deleted " +
                     "FROM Entities " +
                     "WHERE ParentID = @ParentID " +
                     "      AND Deleted = 0 " +
                     "ORDER BY Name;";
                  command.Parameters.Add("@ParentID", SqlDbType.UniqueIdentifier).Value = parentEntity.EntityId.ToDbValue();
               }

               // Flagged entities are excluded, and the result is ordered by name; the list is
               // empty when nothing matches.
               using (SqlCeDataReader reader = command.ExecuteReader())
               {
                  while (reader.Read())
                  {
                     Entity entity = new Entity();
                     entity.EntityId = reader.ToGuid("EntityID");
                     entity.ParentId = reader.ToGuid("ParentID");
                     entity.TypeName = reader.ToString("Type");
                     entity.Name = reader.ToString("Name");
                     entity.Deleted = reader.ToBoolean("Deleted");

                     entities.Add(entity);
                  }
               }
            }
         }
         catch (SqlCeException e)
         {
            throw new HandyVaultSqlCeException(e);
         }

         return entities;
      }

      public Entity GetEntity(Entity parentEntity, string entityName)
      {
         try
         {
            using (SqlCeCommand command = Connection.CreateCommand())
            {
               // As in GetEntities, a null parent searches the root level with IS NULL.
               if (parentEntity == null)
               {
                  command.CommandText =
                     "SELECT EntityID, ParentID, Type, Name, Deleted " +
                     "FROM Entities " +
                     "WHERE ParentID IS NULL " +
                     "      AND Name = @Name " +
                     "      AND Deleted = 0;";
                  command.Parameters.Add("@Name", SqlDbType.NVarChar, 255).Value = entityName.ToDbValue();
               }
               else
               {
                  command.CommandText =
                     "SELECT EntityID, ParentID, Type, Name, Deleted " +
                     "FROM Entities " +
                     "WHERE ParentID = @ParentID " +
                     "      AND Name = @Name " +
                     "      AND Deleted = 0;";
                  command.Parameters.Add("@ParentID", SqlDbType.UniqueIdentifier).Value = parentEntity.EntityId.ToDbValue();
                  command.Parameters.Add("@Name", SqlDbType.NVarChar, 255).Value = entityName.ToDbValue();
               }

               using (SqlCeDataReader reader = command.ExecuteReader())
               {
                  // Only the first row is read. There is no ORDER BY, so if two live entities
                  // share a name under one parent, whichever row the engine returns first is used.
                  if (reader.Read())
                  {
                     Entity entity = new Entity();
                     entity.EntityId = reader.ToGuid("EntityID");
                     entity.ParentId = reader.ToGuid("ParentID");
                     entity.TypeName = reader.ToString("Type");
                     entity.Name = reader.ToString("Name");
                     entity.Deleted = reader.ToBoolean("Deleted");

                     return entity;
                  }
               }
            }
         }
         catch (SqlCeException e)
         {
            throw new HandyVaultSqlCeException(e);
         }

         // Returns null when no live entity has this name under the given parent.
         return null;
      }

      public EntityType GetEntityType(string typeName)
      {
         try
         {
            using (SqlCeCommand command = Connection.CreateCommand())
            {
               command.CommandText = "SELECT [Name], [Views], [Icons], [Children] FROM [Types] WHERE [Name] = @Name;";
               command.Parameters.Add("@Name", SqlDbType.NVarChar, 255).Value = typeName.ToDbValue();

               using (SqlCeDataReader reader = command.ExecuteReader())
               {
                  if (reader.Read())
                  {
                     EntityType type = new EntityType();
                     type.Name = reader.ToString("Name");
                     // Views, Icons and Children are rebuilt by Parse from the strings that their
                     // ToString produced in CreateEntityType or UpdateEntityType.
                     type.Views.Parse(reader.ToString("Views"));
                     type.Icons.Parse(reader.ToString("Icons"));
                     type.Children.Parse(reader.ToString("Children"));
                     return type;
                  }
               }
            }
         }
         catch (SqlCeException e)
         {
            throw new HandyVaultSqlCeException(e);
         }

         // Returns null when no type has that name.
         return null;
      }

      public IList<EntityType> GetEntityTypes()
      {
         List<EntityType> types = new List<EntityType>();

         try
         {
            using (SqlCeCommand command = Connection.CreateCommand())
            {
               // Types are ordered by name, and the list is empty when the table has no rows.
               command.CommandText = "SELECT [Name], [Views], [Icons], [Children] FROM [Types] ORDER BY [Name];";

               using (SqlCeDataReader reader = command.ExecuteReader())
               {
                  while (reader.Read())
                  {
                     EntityType type = new EntityType();
                     type.Name = reader.ToString("Name");
                     type.Views.Parse(reader.ToString("Views"));
                     type.Icons.Parse(reader.ToString("Icons"));
                     type.Children.Parse(reader.ToString("Children"));

                     types.Add(type);
                  }
               }
            }
         }
         catch (SqlCeException e)
         {
            throw new HandyVaultSqlCeException(e);
         }

         return types;
      }

      public string GetText(Entity entity)
      {
         if (entity == null)
         {
            throw new ArgumentNullException("entity");
         }

         StringBuilder text = new StringBuilder();

         try
         {
            using (SqlCeCommand command = Connection.CreateCommand())
            {
               // SetText stores pages under the names "00000", "00001" and so on. ORDER BY Name
               // puts them back in sequence because the zero padding makes text order match page
               // order.
               command.CommandText =
                  "SELECT Value " +
                  "FROM Attributes " +
                  "WHERE EntityID = @EntityID " +
                  "      AND Type = @Type " +
                  "ORDER BY Name;";
               command.Parameters.Add("@EntityID", SqlDbType.UniqueIdentifier).Value = entity.EntityId.ToDbValue();
               command.Parameters.Add("@Type", SqlDbType.Int).Value = (int)AttributeSet.Blob;

               using (SqlCeDataReader reader = command.ExecuteReader())
               {
                  while (reader.Read())
                  {
                     text.Append(reader.ToString(0));
                  }
               }
            }
         }
         catch (SqlCeException e)
         {
            throw new HandyVaultSqlCeException(e);
         }

         // Returns an empty string when the entity has no pages.
         return text.ToString();
      }

      public string GetUniqueEntityName(Entity parentEntity, string entityName)
      {
         try
         {
            using (SqlCeCommand command = Connection.CreateCommand())
            {
               if (parentEntity == null)
               {
                  // Neither query filters on Deleted. A name held by a flagged entity that has not
                  // yet been purged therefore still counts as taken.
                  command.CommandText =
                     "SELECT Name " +
                     "FROM Entities " +
                     "WHERE Name = @Name " +
                     "      AND ParentID IS NULL;";
               }
               else
               {
                  command.CommandText =
                     "SELECT Name " +
                     "FROM Entities " +
                     "WHERE Name = @Name " +
                     "      AND ParentID = @ParentID;";
                  command.Parameters.Add("@ParentID", SqlDbType.UniqueIdentifier).Value = parentEntity.EntityId.ToDbValue();
               }

               // The parameter is created once, and its value is changed on each pass of the loop.
               SqlCeParameter nameParameter = command.Parameters.Add("@Name", SqlDbType.NVarChar, 255);

               int nameSequence = 1;
               while (true)
               {
                  // The first try is the bare name, then " (2)", " (3)" and so on. For "Card" when
                  // "Card" and "Card (2)" exist, the passes test "Card", "Card (2)" and "Card
                  // (3)", and the method returns "Card (3)".
                  string suffixedEntityName =
                     entityName + (nameSequence > 1 ? " (" + nameSequence + ")" : string.Empty);
                  nameParameter.Value = suffixedEntityName.ToDbValue();

                  // A null result means no row under this parent has the candidate name, so that
                  // name is free.
                  object value = command.ExecuteScalar();
                  if (value == null)
                  {
                     return suffixedEntityName;
                  }

                  nameSequence++;
               }
            }
         }
         catch (SqlCeException e)
         {
            throw new HandyVaultSqlCeException(e);
         }
      }

      public void MoveEntity(Entity parentEntity, Entity entity)
      {
         // A null parent is rejected, so this method cannot move an entity to the root level.
         if (parentEntity == null)
         {
            throw new ArgumentNullException("parentEntity");
         }

         if (entity == null)
         {
            throw new ArgumentNullException("entity");
         }

         try
         {
            using (SqlCeCommand command = Connection.CreateCommand())
            {
               // Only the ParentID column changes. The passed entity object's ParentId property is
               // not updated, and neither is the Deleted flag.
               command.CommandText =
                  "UPDATE Entities " +
                  "SET ParentID = @ParentID " +
                  "WHERE EntityID = @EntityID;";
               command.Parameters.Add("@ParentID", SqlDbType.UniqueIdentifier).Value = parentEntity.EntityId.ToDbValue();
               command.Parameters.Add("@EntityID", SqlDbType.UniqueIdentifier).Value = entity.EntityId.ToDbValue();

               command.ExecuteNonQuery();
            }
         }
         catch (SqlCeException e)
         {
            throw new HandyVaultSqlCeException(e);
         }
      }

      public void SetAttributeValue(Entity entity, AttributeSet attributeSet, string attributeName, string value)
      {
         if (entity == null)
         {
            throw new ArgumentNullException("entity");
         }

         // Flagged entities are skipped silently, without an error.
         if (entity.Deleted == true)
         {
            return;
         }

         try
         {
            using (SqlCeCommand command = Connection.CreateCommand())
            {
               // The delete and the insert share one transaction, so either both take effect or
               // neither does. The named attribute is replaced rather than duplicated.
               using (SqlCeTransaction transaction = Connection.BeginTransaction())
               {
                  command.CommandText =
                     "DELETE FROM Attributes " +
                     "WHERE EntityID = @EntityID " +
                     "      AND Type = @Type " +
                     "      AND Name = @Name;";
                  command.Parameters.Add("@EntityID", SqlDbType.UniqueIdentifier).Value = entity.EntityId.ToDbValue();
                  command.Parameters.Add("@Type", SqlDbType.Int).Value = (int)attributeSet;
                  command.Parameters.Add("@Name", SqlDbType.NVarChar, 255).Value = attributeName.ToDbValue();

                  // The transaction is attached before the first execution, and both statements
                  // run in it because they reuse this command.
                  command.Transaction = transaction;
                  command.ExecuteNonQuery();

                  command.CommandText =
                     "INSERT INTO Attributes " +
                     "   (EntityID, Type, Name, Value) " +
                     "VALUES " +
                     "   (@EntityID, @Type, @Name, @Value);";
                  // @Value is added only for the INSERT, as NVarChar with no declared size. The
                  // DELETE above does not reference it.
                  command.Parameters.Add("@Value", SqlDbType.NVarChar).Value = value.ToDbValue();
                  command.ExecuteNonQuery();

                  // If an exception escapes before Commit, disposing the uncommitted transaction
                  // rolls back the delete.
                  transaction.Commit();
               }
            }
         }
         catch (SqlCeException e)
         {
            throw new HandyVaultSqlCeException(e);
         }
      }

      public void SetText(Entity entity, string text)
      {
         if (entity == null)
         {
            throw new ArgumentNullException("entity");
         }

         if (entity.Deleted == true)
         {
            return;
         }

         try
         {
            using (SqlCeCommand command = Connection.CreateCommand())
            {
               using (SqlCeTransaction transaction = Connection.BeginTransaction())
               {
                  command.CommandText =
                     "DELETE FROM Attributes " +
                     "WHERE EntityID = @EntityID " +
                     "      AND Type = @Type;";
                  command.Parameters.Add("@EntityID", SqlDbType.UniqueIdentifier).Value = entity.EntityId.ToDbValue();
                  command.Parameters.Add("@Type", SqlDbType.Int).Value = (int)AttributeSet.Blob;

                  command.Transaction = transaction;
                  // All earlier pages for the entity are removed first, so a shorter new text
                  // leaves no stale pages behind.
                  command.ExecuteNonQuery();

                  // Null or empty text leaves the entity with no pages, which GetText reads back
                  // as an empty string.
                  if (!string.IsNullOrEmpty(text))
                  {
                     const int maximumLength = 4000;

                     // pageCount is the length divided by 4000, plus one. For 9000 characters that
                     // gives 3 pages of 4000, 4000 and 1000 characters. For exactly 8000 it is
                     // also 3, and the last page is the empty Substring(8000).
                     int pageCount = (text.Length / maximumLength) + 1;

                     command.CommandText =
                        "INSERT INTO Attributes " +
                        "   (EntityID, Type, Name, Value) " +
                        "VALUES " +
                        "   (@EntityID, @Type, @Name, @Value);";
                     SqlCeParameter nameParameter =
                        command.Parameters.Add("@Name", SqlDbType.NVarChar, 255);
                     SqlCeParameter valueParameter =
                        command.Parameters.Add("@Value", SqlDbType.NVarChar);

                     for (int i = 0; i < pageCount; i++)
                     {
                        // The page index is formatted with five digits in the invariant culture,
                        // so page 12 becomes "00012" and text order matches page order in GetText.
                        nameParameter.Value = i.ToString("00000", CultureInfo.InvariantCulture);
                        int offset = i * maximumLength;
                        // The last page takes whatever remains through Substring(offset), since it
                        // can be shorter than 4000 characters or even empty.
                        if (i == (pageCount - 1))
                        {
                           valueParameter.Value = text.Substring(offset);
                        }
                        else
                        {
                           valueParameter.Value = text.Substring(offset, maximumLength);
                        }

                        command.ExecuteNonQuery();
                     }
                  }

                  transaction.Commit();
               }
            }
         }
         catch (SqlCeException e)
         {
            throw new HandyVaultSqlCeException(e);
         }
      }

      public void UpdateAttributeValues(Entity entity, AttributeSet attributeSet, NameValueCollection values)
      {
         if (entity == null)
         {
            throw new ArgumentNullException("entity");
         }

         if (entity.Deleted == true)
         {
            return;
         }

         try
         {
            using (SqlCeCommand command = Connection.CreateCommand())
            {
               using (SqlCeTransaction transaction = Connection.BeginTransaction())
               {
                  // Replaces the whole set. Every existing attribute of this entity in this set is
                  // deleted, and only the given values are inserted afterwards.
                  command.CommandText =
                     "DELETE FROM Attributes " +
                     "WHERE EntityID = @EntityID " +
                     "      AND Type = @Type;";
                  command.Parameters.Add("@EntityID", SqlDbType.UniqueIdentifier).Value = entity.EntityId.ToDbValue();
                  command.Parameters.Add("@Type", SqlDbType.Int).Value = (int)attributeSet;

                  command.Transaction = transaction;
                  command.ExecuteNonQuery();

                  // A null collection leaves the set empty after the delete above.
                  if (values != null)
                  {
                     command.CommandText =
                        "INSERT INTO Attributes " +
                        "   (EntityID, Type, Name, Value) " +
                        "VALUES " +
                        "   (@EntityID, @Type, @Name, @Value);";
                     SqlCeParameter nameParameter =
                        command.Parameters.Add("@Name", SqlDbType.NVarChar, 255);
                     SqlCeParameter valueParameter =
                        command.Parameters.Add("@Value", SqlDbType.NVarChar);

                     foreach (String name in values.Keys)
                     {
                        nameParameter.Value = name.ToDbValue();
                        // The NameValueCollection indexer joins multiple values stored under one
                        // key with commas. A key added twice with "a" and "b" is therefore stored
                        // as a single row "a,b".
                        valueParameter.Value = values[name].ToDbValue();

                        command.ExecuteNonQuery();
                     }
                  }

                  transaction.Commit();
               }
            }
         }
         catch (SqlCeException e)
         {
            throw new HandyVaultSqlCeException(e);
         }
      }

      public void UpdateEntity(Entity entity)
      {
         if (entity == null)
         {
            throw new ArgumentNullException("entity");
         }

         try
         {
            using (SqlCeCommand command = Connection.CreateCommand())
            {
               // Only Type, Name and Deleted are written, and ParentID is changed only by
               // MoveEntity. Setting Deleted to true here flags just this row; descendants are
               // flagged and rows purged only by DeleteEntity.
               command.CommandText =
                  "UPDATE Entities " +
                  "SET Type = @Type, Name = @Name, Deleted = @Deleted " +
                  "WHERE EntityID = @EntityID;";
               command.Parameters.Add("@EntityID", SqlDbType.UniqueIdentifier).Value = entity.EntityId.ToDbValue();
               command.Parameters.Add("@Type", SqlDbType.NVarChar, 255).Value = entity.TypeName.ToDbValue();
               command.Parameters.Add("@Name", SqlDbType.NVarChar, 255).Value = entity.Name.ToDbValue();
               command.Parameters.Add("@Deleted", SqlDbType.Bit).Value = entity.Deleted.ToDbValue();

               command.ExecuteNonQuery();
            }
         }
         catch (SqlCeException e)
         {
            throw new HandyVaultSqlCeException(e);
         }
      }

      public void UpdateEntityType(EntityType entityType)
      {
         if (entityType == null)
         {
            throw new ArgumentNullException("entityType");
         }

         try
         {
            using (SqlCeCommand command = Connection.CreateCommand())
            {
               // Updates the row matched by Name, and changes nothing when no row has that name.
               // Unlike CreateEntityType, this method never inserts.
               command.CommandText =
                  "UPDATE [Types] " +
                  "SET [Views] = @Views, [Icons] = @Icons, [Children] = @Children " +
                  "WHERE [Name] = @Name;";
               command.Parameters.Add("@Name", SqlDbType.NVarChar, 255).Value = entityType.Name.ToDbValue();
               command.Parameters.Add("@Views", SqlDbType.NVarChar, 255).Value = entityType.Views.ToString().ToDbValue();
               command.Parameters.Add("@Icons", SqlDbType.NVarChar, 255).Value = entityType.Icons.ToString().ToDbValue();
               command.Parameters.Add("@Children", SqlDbType.NVarChar).Value = entityType.Children.ToString().ToDbValue();

               command.ExecuteNonQuery();
            }
         }
         catch (SqlCeException e)
         {
            throw new HandyVaultSqlCeException(e);
         }
      }

      #endregion

      /// <summary>
      ///     Disposes of the unmanaged resources that are associated with the
      /// <see cref="HandyVaultSqlCeDataProvider"/>.
      /// </summary>
      /// <param name="disposing">
      ///     A value indicating whether the method is being called
      ///     programmatically or by the garbage collector thread.
      /// </param>
      protected virtual void Dispose(Boolean disposing)
      {
         // The connection is closed only on the disposing path. The null check makes every Dispose
         // call after the first do nothing.
         if (disposing && (Connection != null))
         {
            Connection.Close();

            Connection = null;
         }
      }

      private static void CreateSchema(SqlCeConnection connection)
      {
         // The script is an embedded resource whose name is built from this class's namespace, so
         // moving the class to another namespace changes the name that is looked up.
         string script = Resource.GetString(typeof(HandyVaultSqlCeDataProvider).Namespace + ".Resources.Create Schema.sqlce");

         SqlCeUtility.ExecuteBatch(connection, script);
      }

      private static string GetConnectionString(string filename, string password)
      {
         // The substitution happens for every caller, so Create, the constructor, Upgrade and
         // ChangePassword all agree on the password used when none is given.
         if (string.IsNullOrEmpty(password))
         {
            // Base 64 encoded default password.
            byte[] passwordBytes = Convert.FromBase64String("UEhCG6WWC3jSGGO=");
            password = Encoding.ASCII.GetString(passwordBytes);
         }

         // The file name and password are placed inside single quotes. Every connection and engine
         // call in this class gets Encrypt=true and Mode=Exclusive from here.
         return string.Format(
            CultureInfo.InvariantCulture,
            "Data Source='{0}';Password='{1}';Encrypt=true;Mode=Exclusive;",
            filename,
            password);
      }

      private static Version GetSchemaVersion(SqlCeConnection connection)
      {
         using (SqlCeCommand command = connection.CreateCommand())
         {
            // Reads the row that SetSchemaVersion writes.
            command.CommandText = "SELECT Value FROM Configuration WHERE Name = 'Version';";
            object result = command.ExecuteScalar();
            if (result != null)
            {
               return new Version((String)result);
            }
         }

         return UnknownVersion;
      }

      private static Version GetSqlCeVersion(string fileName)
      {
         // Maps the integer read from the file header to an engine version. Any value not listed
         // falls through to UnknownVersion.
         Dictionary<int, Version> sqlCeVersionMap = new Dictionary<int, Version>();
         sqlCeVersionMap.Add(0x73616261, new Version(2, 0));    // Version 2.0
         sqlCeVersionMap.Add(0x002DD714, new Version(3, 0));    // Version 3.0
         sqlCeVersionMap.Add(0x00357B9D, new Version(3, 5));    // Version 3.5
         sqlCeVersionMap.Add(0x003D0900, new Version(4, 0));    // Version 4.0

         Int32 sqlCeMagicNumber;

         FileStream fs = null;
         BinaryReader br = null;
         try
         {
            // The file is read directly rather than through the engine. FileMode.Open throws if
            // the file does not exist.
            fs = new FileStream(fileName, FileMode.Open);
            // The version value is read at byte offset 0x10, which is 16.
            fs.Seek(0x10, SeekOrigin.Begin);
            br = new BinaryReader(fs);
            // BinaryReader.ReadInt32 reads four bytes in little-endian order.
            sqlCeMagicNumber = br.ReadInt32();
         }
         finally
         {
            if (br != null)
            {
               // Disposing the reader also disposes the stream, so fs is cleared to avoid
               // disposing it twice. fs is disposed on its own only when the reader was never
               // created, for example after a failed Seek.
               br.Dispose();
               fs = null;
            }

            if (fs != null)
            {
               fs.Dispose();
            }
         }

         if (sqlCeVersionMap.ContainsKey(sqlCeMagicNumber))
         {
            return sqlCeVersionMap[sqlCeMagicNumber];
         }

         return UnknownVersion;
      }

      private static void SetDatabaseIdentifier(SqlCeConnection connection)
      {
         using (SqlCeCommand command = connection.CreateCommand())
         {
            // A new GUID is stored as uppercase text under the name ID, once, when the database is
            // created.
            string databaseIdentifier = Guid.NewGuid().ToString().ToUpper(CultureInfo.InvariantCulture);

            command.CommandText = "INSERT INTO Configuration (Name, Value) VALUES ('ID', @Value);";
            command.Parameters.Add("@Value", SqlDbType.NVarChar, 255).Value = databaseIdentifier;

            command.ExecuteNonQuery();
         }
      }

      private static void SetSchemaVersion(SqlCeConnection connection)
      {
         // Deleting and inserting inside one transaction leaves exactly one Version row, even when
         // a row was already present.
         using (SqlCeTransaction transaction = connection.BeginTransaction())
         {
            using (SqlCeCommand command = connection.CreateCommand())
            {
               command.Transaction = transaction;
               command.CommandText = "DELETE FROM Configuration WHERE Name = 'Version';";
               command.ExecuteNonQuery();

               command.CommandText = "INSERT INTO Configuration (Name, Value) VALUES ('Version', '" + CurrentVersion + "');";
               command.ExecuteNonQuery();

               transaction.Commit();
            }
         }
      }
   }
}
