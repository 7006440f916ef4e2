// Stand-in for the host IDE SDK: a read-write list.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Common.Collections
{
    public interface IBaseCollection<T> : IList<T>
    {
        IEnumerable<U> ConvertEnumerable<U>();
    }
}
