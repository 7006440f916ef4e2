// Stand-in for the host IDE SDK: the document manager, keeping the open documents in memory.
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Objects;

namespace Artech.Architecture.UI.Framework.Services
{
    public class DocumentManagerService : IDocumentManagerService
    {
        readonly Dictionary<KBObject, IGxDocument> m_documents = new Dictionary<KBObject, IGxDocument>();

        /// <summary>
        /// Opening an object that is already open returns its document.
        /// </summary>
        public IGxDocument OpenDocument(KBObject obj, OpenDocumentOptions options)
        {
            IGxDocument document;
            if (!m_documents.TryGetValue(obj, out document))
            {
                document = new GxDocument(obj);
                m_documents.Add(obj, document);
            }
            return document;
        }

        public bool IsOpenDocument(KBObject obj, out IGxDocument document)
        {
            return m_documents.TryGetValue(obj, out document);
        }

        public void CloseDocument(KBObject obj)
        {
            m_documents.Remove(obj);
        }

        public event System.EventHandler<DocumentEventArgs> AfterSaveDocument;

        /// <summary>The host's call: raises BeforeSaveDocument and the UI's BeforeSaveKBObject topic (a cancel stops here), saves the document's object, then raises AfterSaveDocument.</summary>
        public void SaveDocument(IGxDocument document)
        {
            var before = new DocumentCancelEventArgs(document);
            BeforeSaveDocument?.Invoke(this, before);
            // The IDE-wide topic of an object saved from the UI (a participant may cancel it too).
            var beforeObject = new Artech.Architecture.Common.Events.KBObjectCancelEventArgs(document.Object);
            Artech.Architecture.Common.Services.EventsService.Events.Raise("event://UI/BeforeSaveKBObject", this, beforeObject);
            if (before.Cancel || beforeObject.Cancel)
                return;
            document.Object.Save();
            document.Dirty = false;
            AfterSaveDocument?.Invoke(this, new DocumentEventArgs(document));
        }

        public event System.EventHandler<DocumentCancelEventArgs> BeforeSaveDocument;
    }
}
