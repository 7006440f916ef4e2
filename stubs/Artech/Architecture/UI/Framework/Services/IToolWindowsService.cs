// Stand-in for the host IDE SDK: the IDE's tool windows, by id.
using System;
using Artech.Architecture.UI.Framework.Controls;

namespace Artech.Architecture.UI.Framework.Services
{
    public interface IToolWindowsService
    {
        bool TryGet(Guid id, out IToolWindow window);
        void AddMdiToolWindow(IToolWindow window, bool show);
        void ShowToolWindow(Guid id);
        void FocusToolWindow(Guid id);
    }
}
