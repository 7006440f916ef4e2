// Stand-in for the host IDE SDK: the IDE environment that shows dialogs and runs work on its UI thread.
using System;
using System.Windows.Forms;

namespace Artech.Architecture.UI.Framework.Services
{
    public interface IEnvironmentService
    {
        DialogResult ShowModalDialog(Form form);

        void BeginInvoke(Delegate method);

        IWin32Window MainWindow { get; }

        /// <summary>Opens a feedback dialog showing the message while work runs; its id closes it.</summary>
        Guid StartFeedbackDialog(string message);

        bool EndFeedbackDialog(Guid dialogId);
    }
}
