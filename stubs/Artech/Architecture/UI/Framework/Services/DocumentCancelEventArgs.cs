// Stand-in for the host IDE SDK: the arguments of a document event a handler can cancel (the document concerned).
using Artech.Architecture.UI.Framework.Objects;

namespace Artech.Architecture.UI.Framework.Services
{
    public class DocumentCancelEventArgs : DocumentEventArgs
    {
        public DocumentCancelEventArgs(IGxDocument document) : base(document) { }

        public bool Cancel { get; set; }
    }
}
