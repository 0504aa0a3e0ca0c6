/*
 * Copies any sequence into a new ObservableCollection, enumerating it once and adding each element
 * in order.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace MasterDrummer
{
    public static class CollectionExtensions
    {
        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> coll)
        {
            var c = new ObservableCollection<T>();
            foreach (var e in coll) c.Add(e);
            return c;
        }
    }
}
