// Stand-in for the host IDE SDK: the document of an object opened in the IDE.
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;

namespace Artech.Architecture.UI.Framework.Objects
{
    public class GxDocument : IGxDocument
    {
        public GxDocument(KBObject obj)
        {
            Object = obj;
        }

        public KBObject Object { get; }

        public bool Dirty { get; set; }

        private readonly Dictionary<KBObjectPart, IGxDocumentPart> m_parts = new Dictionary<KBObjectPart, IGxDocumentPart>();

        /// <summary>A document part for each part of the object (the same one on each call).</summary>
        public IEnumerable<IGxDocumentPart> GetDocumentParts()
        {
            foreach (KBObjectPart part in Object.Parts.Values)
                if (!m_parts.ContainsKey(part))
                    m_parts.Add(part, new GxDocumentPart(this, part));
            return Object.Parts.Values.Select(p => m_parts[p]).ToList();
        }
    }
}
