// Stand-in for the host IDE SDK: the arguments of a document event of the IDE's document manager (the document concerned).
using System;
using Artech.Architecture.UI.Framework.Objects;

namespace Artech.Architecture.UI.Framework.Services
{
    public class DocumentEventArgs : EventArgs
    {
        public DocumentEventArgs(IGxDocument document)
        {
            Document = document;
        }

        public IGxDocument Document { get; }
    }
}
