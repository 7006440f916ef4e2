// Stand-in for the host IDE SDK: a read-write list that raises ItemAdded / ItemRemoved for each item added or removed.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Common.Collections
{
    public class BaseCollection<T> : List<T>, IBaseCollection<T>, IList<T>, ICollection<T>
    {
        public BaseCollection() { }

        public BaseCollection(IEnumerable<T> items) : base(items) { }

        public new IBaseCollection<T> AsReadOnly() => new BaseCollection<T>(this);

        public event EventHandler<CollectionItemEventArgs<T>> ItemAdded;

        public event EventHandler<CollectionItemEventArgs<T>> ItemRemoved;

        /// <summary>The items, each cast to U.</summary>
        public IEnumerable<U> ConvertEnumerable<U>() => this.Cast<U>().ToList();

        public new BaseCollection<TOut> ConvertAll<TOut>(Converter<T, TOut> converter) => new BaseCollection<TOut>(this.Select(i => converter(i)));

        /// <summary>The items that match, in order, as a new collection (no events raised).</summary>
        public new BaseCollection<T> FindAll(Predicate<T> match) => new BaseCollection<T>(base.FindAll(match));

        IBaseCollection<T> IBaseCollection<T>.FindAll(Predicate<T> match) => FindAll(match);

        public new void Add(T item)
        {
            base.Add(item);
            OnItemAdded(item);
        }

        public new void AddRange(IEnumerable<T> items)
        {
            foreach (T item in items.ToList())
                Add(item);
        }

        public new void Insert(int index, T item)
        {
            base.Insert(index, item);
            OnItemAdded(item);
        }

        public new bool Remove(T item)
        {
            if (!base.Remove(item))
                return false;
            OnItemRemoved(item);
            return true;
        }

        /// <summary>Removes each of the items, as Remove does.</summary>
        public void RemoveAll(IEnumerable<T> items)
        {
            foreach (T item in items.ToList())
                Remove(item);
        }

        public new void RemoveAt(int index)
        {
            T item = this[index];
            base.RemoveAt(index);
            OnItemRemoved(item);
        }

        public new void Clear()
        {
            List<T> removed = this.ToList();
            base.Clear();
            foreach (T item in removed)
                OnItemRemoved(item);
        }

        private void OnItemAdded(T item) => ItemAdded?.Invoke(this, new CollectionItemEventArgs<T>(item));

        private void OnItemRemoved(T item) => ItemRemoved?.Invoke(this, new CollectionItemEventArgs<T>(item));

        IBaseCollection<TOut> IBaseCollection<T>.ConvertAll<TOut>(Converter<T, TOut> converter) => ConvertAll(converter);
    }
}
