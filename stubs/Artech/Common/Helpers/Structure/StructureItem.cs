// Stand-in for the host IDE SDK: the common behaviour of structure levels and items.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Common.Helpers.Structure
{
    public abstract class StructureItem : IStructureItem
    {
        private readonly List<IStructureItem> m_items = new List<IStructureItem>();

        public virtual string Name { get; set; }
        public IStructureItem Parent { get; protected set; }
        public abstract bool IsLeafItem { get; }
        public List<IStructureItem> Items => m_items;

        public string FullName => Parent is StructureItem p ? p.FullName + "." + Name : Name;

        public void AddItem(StructureItem item)
        {
            item.Parent = this;
            m_items.Add(item);
        }

        public IEnumerable<T> GetAllItems<T>() where T : IStructureItem
        {
            if (this is T self)
                yield return self;
            foreach (IStructureItem child in m_items)
                foreach (T t in child.GetAllItems<T>())
                    yield return t;
        }

        public IEnumerable<T> GetItems<T>() where T : IStructureItem => m_items.OfType<T>();

        public override string ToString() => Name;
    }
}
