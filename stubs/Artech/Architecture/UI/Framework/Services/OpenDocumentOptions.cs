// Stand-in for the host IDE SDK: how a document is opened (on the object's model version or the current one).
namespace Artech.Architecture.UI.Framework.Services
{
    public class OpenDocumentOptions
    {
        public static OpenDocumentOptions CurrentVersion => new OpenDocumentOptions { UseModelVersion = false };

        public bool UseModelVersion { get; set; } = true;
    }
}
