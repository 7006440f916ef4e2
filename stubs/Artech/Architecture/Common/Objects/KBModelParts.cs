// Stand-in for the host IDE SDK: the parts of a model.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Common.Properties;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Descriptors;

namespace Artech.Architecture.Common.Objects
{
    public class KBModelParts : IEnumerable<KBModelPart>
    {
        private readonly List<KBModelPart> m_parts = new List<KBModelPart>();

        public void Add(KBModelPart part) => m_parts.Add(part);

        public T Get<T>() where T : KBModelPart => m_parts.OfType<T>().FirstOrDefault();

        public IEnumerator<KBModelPart> GetEnumerator() => m_parts.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
