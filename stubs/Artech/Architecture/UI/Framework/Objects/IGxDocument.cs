// Stand-in for the host IDE SDK: an open editor document of a knowledge base object.
using Artech.Architecture.Common.Objects;

namespace Artech.Architecture.UI.Framework.Objects
{
    public interface IGxDocument
    {
        KBObject Object { get; }

        bool Dirty { get; set; }

        System.Collections.Generic.IEnumerable<IGxDocumentPart> GetDocumentParts();
    }
}
