/*
 * Presents a non-generic sequence as an IEnumerable<T>, casting each element to T lazily while it
 * is enumerated.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace RenteTo.Common
{
   /// <summary>
   /// A typed view of a non-generic collection.
   /// </summary>
   public class DerivedCollection<T> : IEnumerable<T>
   {
      private readonly IEnumerable source;

      public DerivedCollection(IEnumerable source)
      {
         this.source = source;
      }

      public IEnumerator<T> GetEnumerator()
      {
         // Cast runs anew on each enumeration, so an element that is not a T throws
         // InvalidCastException only when it is reached.
         return source.Cast<T>().GetEnumerator();
      }

      IEnumerator IEnumerable.GetEnumerator()
      {
         return GetEnumerator();
      }
   }
}
