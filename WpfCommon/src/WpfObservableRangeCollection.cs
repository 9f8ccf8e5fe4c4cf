/*
 * Adds bulk add and predicate removal to ObservableCollection<T>; both edit the inner Items list
 * directly, so no per-item events fire, then announce the whole change once through OnReset.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace WpfCommon
{
    /// <summary>
    /// ObservableCollection with range changes. WPF views accept no change event carrying several
    /// items, so a range change raises a single Reset.
    /// </summary>
    public class WpfObservableRangeCollection<T> : ObservableCollection<T>
    {
        public WpfObservableRangeCollection()
        {
        }

        public WpfObservableRangeCollection(IEnumerable<T> collection)
            : base(collection)
        {
        }

        public void AddRange(IEnumerable<T> collection)
        {
            // Throws if this runs inside a CollectionChanged handler while several handlers are
            // attached.
            CheckReentrancy();
            foreach (T item in collection)
                Items.Add(item);
            OnReset();
        }

        public void RemoveAll(Predicate<T> match)
        {
            CheckReentrancy();
            int count = Items.Count;
            // Walks backwards so RemoveAt never shifts untested items; going forward over [a,b,c],
            // removing b would skip c.
            for (int i = count - 1; i >= 0; i--)
            {
                if (match(Items[i]))
                    Items.RemoveAt(i);
            }
            // If nothing was removed, no notification is raised.
            if (Items.Count != count)
                OnReset();
        }

        private void OnReset()
        {
            OnPropertyChanged(new PropertyChangedEventArgs("Count"));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
