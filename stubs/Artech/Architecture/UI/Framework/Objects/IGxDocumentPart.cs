// Stand-in for the host IDE SDK: a part of an open document (the object's part shown in an editor).
using Artech.Architecture.Common.Objects;

namespace Artech.Architecture.UI.Framework.Objects
{
    public interface IGxDocumentPart
    {
        IGxDocument Document { get; }

        KBObjectPart Part { get; }

        bool Dirty { get; set; }
    }
}
