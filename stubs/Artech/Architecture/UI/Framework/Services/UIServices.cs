// Stand-in for the host IDE SDK: the IDE's UI services (the environment, the open knowledge base and the open documents), replaceable by the host.
namespace Artech.Architecture.UI.Framework.Services
{
    public static class UIServices
    {
        public static IEnvironmentService Environment { get; set; } = new EnvironmentService();

        public static IKBService KB { get; set; } = new KBService();

        public static IDocumentManagerService DocumentManager { get; set; } = new DocumentManagerService();

        public static IMenuService Menu { get; set; } = new MenuService();

        public static IOutlinerService Outliner { get; set; } = new OutlinerService();

        public static ObjectsService Objects { get; set; } = new ObjectsService();

        public static IToolWindowsService ToolWindows { get; set; } = new ToolWindowsService();
        /// <summary>The installed product's information (null when the host has none).</summary>
        public static ProductInfo ProductInfo { get; set; }
        public static bool IsProductInfoAvailable => ProductInfo != null;

        /// <summary>The IDE's main window, owner of the dialogs (null when the host shows none).</summary>
        public static System.Windows.Forms.IWin32Window MainWindow { get; set; }

        public static ICommandDispatcherService CommandDispatcher { get; set; } = new CommandDispatcherService();
    }
}
