// Stand-in for the host IDE SDK: a read-write list.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Common.Collections
{
    public interface IBaseCollection<T> : IList<T>
    {
        IEnumerable<U> ConvertEnumerable<U>();

        void AddRange(IEnumerable<T> items);

        void ForEach(Action<T> action);

        /// <summary>The first item that matches (default when none).</summary>
        T Find(Predicate<T> match);

        /// <summary>The items that match, in order, as a new collection.</summary>
        IBaseCollection<T> FindAll(Predicate<T> match);

        /// <summary>The items as a collection of their own (changes to it do not reach this one).</summary>
        IBaseCollection<T> AsReadOnly();

        /// <summary>Removes the items that match; returns how many.</summary>
        int RemoveAll(Predicate<T> match);

        /// <summary>Each item converted, in order, as a new collection.</summary>
        IBaseCollection<TOut> ConvertAll<TOut>(Converter<T, TOut> converter);
    }
}
