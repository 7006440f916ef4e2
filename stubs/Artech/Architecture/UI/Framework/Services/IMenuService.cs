// Stand-in for the host IDE SDK: the IDE's menus.
using System;
using System.Drawing;

namespace Artech.Architecture.UI.Framework.Services
{
    public interface IMenuService
    {
        /// <summary>Shows the context menu a package defines under that key, at a screen point; its commands go to the command target.</summary>
        void ShowContextMenu(Guid package, string menuKey, Point screenPoint, object commandTarget);
    }
}
