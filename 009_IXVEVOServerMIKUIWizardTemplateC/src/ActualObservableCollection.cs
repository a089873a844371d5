/*
 * Keeps an observable list of items that raise their own property changes, and turns each item's
 * change into collection-level notifications. The constructors, Add, Remove and AddRange attach or
 * detach HandlePropertyChanged on the items. That handler re-raises the item's event as the
 * collection's own PropertyChanged and also raises a Replace CollectionChanged, so bound views
 * refresh when an item changes in place.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity
{
    public sealed class ActualObservableCollection<T> : ObservableCollection<T> where T : INotifyPropertyChanged
    {
        public ActualObservableCollection()
        {
        }

        public ActualObservableCollection(IEnumerable<T> enumerable)
        {
            CopyFrom(enumerable);
        }

        public ActualObservableCollection(IReadOnlyCollection<T> list)
        {
            CopyFrom(list);
        }

        private void CopyFrom(IEnumerable<T> collection)
        {
            // Writing to Items bypasses the observable overrides, so construction raises no change
            // events; the Contains check keeps only the first occurrence of a repeated item.
            IList<T> items = Items;
            if (collection != null && items != null)
            {
                using (IEnumerator<T> enumerator = collection.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        enumerator.Current.PropertyChanged += HandlePropertyChanged;
                        if (!items.Contains(enumerator.Current))
                            items.Add(enumerator.Current);
                    }
                }
            }
        }

        /// <summary>
        /// This hides the base Add rather than overriding it, so the subscription happens only when
        /// the call goes through an ActualObservableCollection reference.
        /// </summary>
        public new void Add(T item)
        {
            item.PropertyChanged += HandlePropertyChanged;
            base.Add(item);
        }

        public new void Remove(T item)
        {
            item.PropertyChanged -= HandlePropertyChanged;
            base.Remove(item);
        }

        public void AddRange(IEnumerable<T> range)
        {
            foreach (var item in range)
            {
                item.PropertyChanged += HandlePropertyChanged;
                // Adding to Items directly raises no per-item events; the batch is announced
                // afterwards as one Reset.
                Items.Add(item);
            }
            OnPropertyChanged(new PropertyChangedEventArgs("Count"));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        private void HandlePropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            OnPropertyChanged(propertyChangedEventArgs);
            // The changed item is passed as both the old and the new value, with no index.
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, sender, sender));
        }
    }
}
