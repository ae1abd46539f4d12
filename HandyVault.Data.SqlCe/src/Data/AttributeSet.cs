namespace HandyVault.Data
{
   /// <summary>
   /// The sets of named values that an entity holds; the numbers are what the Attributes table
   /// stores.
   /// </summary>
   public enum AttributeSet
   {
      /// <summary>An item's fields: its names and values.</summary>
      Attribute = 0,

      /// <summary>The entity's view settings.</summary>
      Configuration = 1,

      /// <summary>Maps a web form's field names to the item's fields.</summary>
      InputMap = 2,

      /// <summary>The pages of the entity's text.</summary>
      Blob = 3
   }
}
