// Stand-in for the host IDE SDK: a part of an open document; marking it dirty marks its document.
using Artech.Architecture.Common.Objects;

namespace Artech.Architecture.UI.Framework.Objects
{
    public class GxDocumentPart : IGxDocumentPart
    {
        private bool m_dirty;

        public GxDocumentPart(IGxDocument document, KBObjectPart part)
        {
            Document = document;
            Part = part;
        }

        public IGxDocument Document { get; }

        public KBObjectPart Part { get; }

        public bool Dirty
        {
            get => m_dirty;
            set
            {
                m_dirty = value;
                if (value && Document != null)
                    Document.Dirty = true;
            }
        }
    }
}
