// Stand-in for the host IDE SDK: the knowledge base open in the IDE.
using Artech.Architecture.Common.Objects;

namespace Artech.Architecture.UI.Framework.Services
{
    public interface IKBService
    {
        KnowledgeBase CurrentKB { get; set; }

        KBModel CurrentModel { get; }
    }
}
