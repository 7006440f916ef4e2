// Stand-in for the host IDE SDK: an item of a structure (a level or a leaf).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Common.Helpers.Structure
{
    public interface IStructureItem
    {
        string Name { get; }
        IStructureItem Parent { get; }
        bool IsLeafItem { get; }

        /// <summary>This item (when of type T) and every item below it.</summary>
        IEnumerable<T> GetAllItems<T>() where T : IStructureItem;

        /// <summary>The items directly below this one, of type T.</summary>
        IEnumerable<T> GetItems<T>() where T : IStructureItem;
    }
}
