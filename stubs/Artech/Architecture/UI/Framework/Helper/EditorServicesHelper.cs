// Stand-in for the host IDE SDK: refreshes the IDE's services (command states, properties) for an editor's new
// selection. The stand-in shell has no menus, toolbars or property window that follow a selection, so there is
// nothing to refresh.
namespace Artech.Architecture.UI.Framework.Helper
{
    public static class EditorServicesHelper
    {
        public static void UpdateServices(object editor) { }
    }
}
