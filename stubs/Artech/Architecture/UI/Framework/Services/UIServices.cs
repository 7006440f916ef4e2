// Stand-in for the host IDE SDK: the IDE's UI services (the environment, the open knowledge base and the open documents), replaceable by the host.
namespace Artech.Architecture.UI.Framework.Services
{
    public static class UIServices
    {
        public static IEnvironmentService Environment { get; set; } = new EnvironmentService();

        public static IKBService KB { get; set; } = new KBService();

        public static IDocumentManagerService DocumentManager { get; set; } = new DocumentManagerService();
    }
}
