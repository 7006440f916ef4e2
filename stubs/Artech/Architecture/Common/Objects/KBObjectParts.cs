// Stand-in for the host IDE SDK: the parts of an object.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Common.Properties;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Descriptors;
using Artech.Udm.Framework.References;

namespace Artech.Architecture.Common.Objects
{
    public class KBObjectParts : IEnumerable<KBObjectPart>
    {
        private readonly List<KBObjectPart> m_parts = new List<KBObjectPart>();

        public void Add(KBObjectPart part) => m_parts.Add(part);

        public T Get<T>() where T : KBObjectPart => m_parts.OfType<T>().FirstOrDefault();

        public KBObjectPart Get(Guid partType) => m_parts.FirstOrDefault(p => p.Type == partType);

        /// <summary>The part of the type given (null when the object has none).</summary>
        public KBObjectPart this[Guid partType] => Get(partType);

        public bool ContainsKey(Guid partType) => Get(partType) != null;

        public int Count => m_parts.Count;

        public IEnumerable<KBObjectPart> Values => m_parts.ToList();

        public bool TryGetValue(Guid partType, out KBObjectPart part)
        {
            part = Get(partType);
            return part != null;
        }

        /// <summary>Whether the part of that type holds its default content (true when the object has no such part).</summary>
        public bool IsDefault(Guid partType) => Get(partType)?.IsDefault ?? true;

        public IEnumerator<KBObjectPart> GetEnumerator() => m_parts.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
