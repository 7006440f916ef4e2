// Stand-in for the host IDE SDK: the environment service; dialogs are shown modally and queued work runs on the thread that created the service's UI, through its message loop.
using System;
using System.Windows.Forms;

namespace Artech.Architecture.UI.Framework.Services
{
    public class EnvironmentService : IEnvironmentService
    {
        Control m_uiThread;

        public DialogResult ShowModalDialog(Form form)
        {
            return form.ShowDialog();
        }

        /// <summary>The IDE's main window, owner of the dialogs; the stand-in shell has none.</summary>
        public IWin32Window MainWindow => null;

        public void BeginInvoke(Delegate method)
        {
            if (m_uiThread == null)
            {
                m_uiThread = new Control();
                m_uiThread.CreateControl();
            }
            m_uiThread.BeginInvoke(method);
        }

        private readonly System.Collections.Generic.Dictionary<Guid, string> m_feedbackDialogs = new System.Collections.Generic.Dictionary<Guid, string>();

        /// <summary>The feedback dialogs open, by id, with their messages.</summary>
        public System.Collections.Generic.IReadOnlyDictionary<Guid, string> FeedbackDialogs => m_feedbackDialogs;

        public Guid StartFeedbackDialog(string message)
        {
            Guid id = Guid.NewGuid();
            m_feedbackDialogs[id] = message;
            return id;
        }

        public bool EndFeedbackDialog(Guid dialogId) => m_feedbackDialogs.Remove(dialogId);
    }
}
