/*
 * Copies any sequence into a new ObservableCollection, so that bound lists raise change events.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Pelsaza.Organizer.Extensions
{
    public static class ObservableExtension
    {
        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> items)
        {
            // The items are enumerated once, into the new collection's own list.
            return new ObservableCollection<T>(items);
        }
    }
}
