// Stand-in for the host IDE SDK: the document of an object opened in the IDE.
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
    }
}
