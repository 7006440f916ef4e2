// Stand-in for the host IDE SDK: the IDE's open editor documents, one per knowledge base object.
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Objects;

namespace Artech.Architecture.UI.Framework.Services
{
    public interface IDocumentManagerService
    {
        IGxDocument OpenDocument(KBObject obj, OpenDocumentOptions options);

        bool IsOpenDocument(KBObject obj, out IGxDocument document);

        void CloseDocument(KBObject obj);

        event System.EventHandler<DocumentEventArgs> AfterSaveDocument;

        /// <summary>Raised before a document is saved; a handler that sets Cancel stops the save.</summary>
        event System.EventHandler<DocumentCancelEventArgs> BeforeSaveDocument;
    }
}
