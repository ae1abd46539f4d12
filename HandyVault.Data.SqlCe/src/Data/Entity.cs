using System;

namespace HandyVault.Data
{
   /// <summary>
   /// A record of a vault: the root, a folder or an item.
   /// </summary>
   public class Entity
   {
      public Guid EntityId { get; set; }

      /// <summary>
      /// The parent's id; null for the root.
      /// </summary>
      public Guid? ParentId { get; set; }

      public string TypeName { get; set; }

      public string Name { get; set; }

      public bool Deleted { get; set; }
   }
}
