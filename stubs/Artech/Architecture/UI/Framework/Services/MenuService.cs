// Stand-in for the host IDE SDK: the menu service; it keeps the last context menu asked for (package, key, point, command target).
using System;
using System.Drawing;

namespace Artech.Architecture.UI.Framework.Services
{
    public class MenuService : IMenuService
    {
        public Guid LastPackage { get; private set; }
        public string LastMenuKey { get; private set; }
        public Point LastScreenPoint { get; private set; }
        public object LastCommandTarget { get; private set; }

        public void ShowContextMenu(Guid package, string menuKey, Point screenPoint, object commandTarget)
        {
            LastPackage = package;
            LastMenuKey = menuKey;
            LastScreenPoint = screenPoint;
            LastCommandTarget = commandTarget;
        }
    }
}
