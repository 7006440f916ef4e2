// Stand-in for the host IDE's own Work With pattern: the base of its element lists (the children of one name).
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Objects;

namespace Artech.Packages.Patterns.WorkWith
{
    public abstract class WorkWithElements<T> : WorkWithInstanceElement, IEnumerable<T>
    {
        private readonly string m_childName;
        private readonly Func<PatternInstanceElement, WorkWithInstance, T> m_make;

        protected WorkWithElements(PatternInstanceElement element, WorkWithInstance instance, string childName, Func<PatternInstanceElement, WorkWithInstance, T> make)
            : base(element, instance)
        {
            m_childName = childName;
            m_make = make;
        }

        public IEnumerator<T> GetEnumerator() => All(m_childName, m_make).GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
