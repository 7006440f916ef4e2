// Stand-in for the host IDE SDK: the tool windows service, keeping the added tool windows by id in memory.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Artech.Architecture.UI.Framework.Controls;

namespace Artech.Architecture.UI.Framework.Services
{
    public class ToolWindowsService : IToolWindowsService
    {
        private readonly Dictionary<Guid, IToolWindow> m_windows = new Dictionary<Guid, IToolWindow>();

        public bool TryGet(Guid id, out IToolWindow window) => m_windows.TryGetValue(id, out window);

        public void AddMdiToolWindow(IToolWindow window, bool show)
        {
            m_windows[window.Id] = window;
            if (show)
                ShowToolWindow(window.Id);
        }

        public void ShowToolWindow(Guid id)
        {
            if (m_windows.TryGetValue(id, out IToolWindow window) && window is Control control)
                control.Show();
        }

        public void FocusToolWindow(Guid id)
        {
            if (m_windows.TryGetValue(id, out IToolWindow window) && window is Control control)
                control.Focus();
        }
    }
}
