// Stand-in for the host IDE SDK: how a document is opened (on the object's model version or the current one).
namespace Artech.Architecture.UI.Framework.Services
{
    public class OpenDocumentOptions
    {
        public static OpenDocumentOptions CurrentVersion => new OpenDocumentOptions { UseModelVersion = false };

        public bool UseModelVersion { get; set; } = true;

        /// <summary>Whether the document's window is brought to the front.</summary>
        public bool ActivateWindow { get; set; }
    }
}
