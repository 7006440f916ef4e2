// Stand-in for the host IDE SDK: the item added to or removed from a collection.
using System;

namespace Artech.Common.Collections
{
    public class CollectionItemEventArgs<T> : EventArgs
    {
        public CollectionItemEventArgs(T data)
        {
            Data = data;
        }

        public T Data { get; }
    }
}
