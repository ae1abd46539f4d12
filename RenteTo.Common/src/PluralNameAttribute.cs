using System;
using System.ComponentModel;

namespace RenteTo.Common {
  /// <summary>
  /// Specifies the localizable display name of a property, event, or public void method which
  /// is not the singular term of the variable or method for user rendering
  /// </summary>
  [AttributeUsage(AttributeTargets.Field)]
  public sealed class PluralNameAttribute : DisplayNameAttribute {
    /// <summary>  
    /// Initializes a new instance of the PluralNameAttribute class.  
    /// </summary>  
    public PluralNameAttribute() : base() { }

    /// <summary>  
    ///   Initializes a new instance of the PluralNameAttribute class using the plural name.
    /// </summary>
    /// <param name="displayName">
    ///   The display name.
    /// </param>
    public PluralNameAttribute(string displayName)
      : base(displayName) { }
  }
}
