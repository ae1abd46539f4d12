using RenteTo.Common;

namespace HandyVault.Data
{
   /// <summary>
   /// Describes a kind of entity: the views that show it, its icons and the kinds of its children.
   /// </summary>
   public class EntityType
   {
      public EntityType()
      {
         Views = new DelimitedStringCollection();
         Icons = new DelimitedStringCollection();
         Children = new DelimitedStringCollection();
      }

      public string Name { get; set; }

      public DelimitedStringCollection Views { get; private set; }

      public DelimitedStringCollection Icons { get; private set; }

      public DelimitedStringCollection Children { get; private set; }

      /// <summary>
      /// The first icon.
      /// </summary>
      public string ImageKey
      {
         get { return Icons.Count > 0 ? Icons[0] : null; }
      }

      /// <summary>
      /// The second icon, or the first where there is one only.
      /// </summary>
      public string SelectedImageKey
      {
         get { return Icons.Count > 1 ? Icons[1] : ImageKey; }
      }

      /// <summary>
      /// The first view; a type without views is shown as a list.
      /// </summary>
      public string DefaultView
      {
         get { return Views.Count > 0 ? Views[0] : "List"; }
      }
   }
}
