/*
 * Keeps frame statistic items in insertion order in a linked list and offers indexed access,
 * LINQ-style queries, removal by predicate, sorting by key and deep cloning. Add and Clear lock on
 * the list, while reads, removals and sorting take no lock. First and Last throw on an empty or
 * unmatched list, while the indexer and FirstOrDefault return null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Peldatro.CameraStream
{
    /// <summary>
    /// Не синхронизируется.
    /// </summary>
    public class FrameDescriptorCollection<T> : IEnumerable
        where T : FrameStatisticItem
    {
        #region Properties

        public int Count
        {
            get
            {
                // Reports zero rather than throwing when the list is null.
                return items == null ? 0 : items.Count;
            }
        }
        #endregion

        #region Fields
        protected LinkedList<T> items;
        #endregion

        #region Constructors
        public FrameDescriptorCollection()
        {
            this.items = new LinkedList<T>();
        }
        public FrameDescriptorCollection(IEnumerable<T> items)
        {
            this.items = new LinkedList<T>(items);
        }
        #endregion

        #region Methods
        public virtual T this[int index]
        {
            get
            {
                // Out-of-range indexes, including negative ones, return null instead of throwing;
                // with 3 items, index 3 gives null.
                if (items == null || index <= -1 || index >= items.Count)
                    return null;

                // ElementAt walks the linked list from its head, so each lookup costs time
                // proportional to the index.
                return items.ElementAt(index);
            }
        }

        public IEnumerator GetEnumerator()
        {
            return items?.GetEnumerator();
        }

        public void Add(T item)
        {
            // Locks on the list object itself; only Add and Clear take this lock.
            lock (items)
                items.AddLast(item);
        }

        public void AddRange(IEnumerable<T> addedItems)
        {
            // A null sequence is ignored; otherwise each element is handed to Add.
            if (addedItems != null)
                addedItems.ForAll(i => Add(i));
        }

        public virtual void Clear()
        {
            lock (items)
                items.Clear();
        }

        public FrameDescriptorCollection<T> Clone()
        {
            // Returns null rather than an empty collection when there is no list.
            if (items == null)
                return null;

            FrameDescriptorCollection<T> clone = new FrameDescriptorCollection<T>();

            // The copy holds the result of each item's own Clone, cast back to T, rather than the
            // same items.
            foreach (T frame in items)
                clone.Add((T)frame.Clone());

            return clone;
        }

        public T First()
        {
            return items?.First();
        }

        public T First(Func<T, bool> predicate)
        {
            return items?.First(predicate);
        }

        public T FirstOrDefault(Func<T, bool> predicate)
        {
            return items?.FirstOrDefault(predicate);
        }

        public IEnumerable<T> FrameDescriptors()
        {
            // Returns the list itself as a sequence, not a copy, so later additions or removals
            // show up when it is enumerated.
            return items.AsEnumerable();
        }

        public T Last()
        {
            return items?.Last();
        }

        public T Last(Func<T, bool> predicate)
        {
            return items?.Last(predicate);
        }

        public TResult Max<TResult>(Func<T, TResult> selector)
        {
            return items.Max(selector);
        }

        public void Remove(Func<T, bool> predicate)
        {
            if (items != null)
            {
                LinkedListNode<T> node = items.First;

                while (node != null)
                {
                    LinkedListNode<T> temp = node;
                    // Moves on before removing, because LinkedList.Remove detaches the node and
                    // clears its Next link.
                    node = node.Next;

                    if (predicate(temp.Value)) items.Remove(temp);
                }
            }
        }

        public void RemoveFirstWhile(Func<T, bool> predicate)
        {
            if (items != null)
            {
                LinkedListNode<T>  node = items.First;

                while (node != null)
                {
                    LinkedListNode<T> temp = node;
                    node = node.Next;

                    // Stops at the first item that fails the predicate; for sizes 1, 2, 5, 1 and
                    // predicate x < 3, only the first two are removed.
                    if (!predicate(temp.Value)) break;
                    else items.Remove(temp);
                }
            }
        }

        public void RemoveLastWhile(Func<T, bool> predicate)
        {
            if (items != null)
            {
                LinkedListNode<T> node = items.Last;

                while (node != null)
                {
                    LinkedListNode<T> temp = node;
                    // Same trimming as RemoveFirstWhile but from the tail, following Previous
                    // links.
                    node = node.Previous;

                    if (!predicate(temp.Value)) break;
                    else items.Remove(temp);
                }
            }
        }

        public void Sort<TKey>(Func<T, TKey> keySelector)
        {
            if (items != null)
            {
                LinkedList<T> orderedItems = new LinkedList<T>(items.OrderBy(keySelector));

                items.Clear();

                // Swaps in a new list instance, so from then on Add and Clear lock that new
                // object; OrderBy is stable, so equal keys keep their insertion order.
                items = orderedItems;
            }
        }

        public void Sort<TKey>(Func<T, TKey> keySelector, IComparer<TKey> comparer)
        {
            if (items != null)
            {
                LinkedList<T> orderedItems = new LinkedList<T>(items.OrderBy(keySelector, comparer));

                items.Clear();

                items = orderedItems;
            }
        }

        public IEnumerable<T> Where(Func<T, bool> predicate)
        {
            // Deferred query: it runs against the current list each time it is enumerated.
            return items.Where(predicate);
        }
        #endregion
    }
}
