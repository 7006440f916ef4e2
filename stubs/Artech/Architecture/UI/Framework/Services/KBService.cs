// Stand-in for the host IDE SDK: holds the knowledge base the host opened; its design model is the current model.
using Artech.Architecture.Common.Objects;

namespace Artech.Architecture.UI.Framework.Services
{
    public class KBService : IKBService
    {
        public KnowledgeBase CurrentKB { get; set; }

        public KBModel CurrentModel => CurrentKB?.DesignModel;
    }
}
