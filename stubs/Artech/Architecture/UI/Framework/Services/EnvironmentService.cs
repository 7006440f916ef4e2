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

        /// <summary>The feedback dialogs open: a plain form with the message, shown without blocking.</summary>
        readonly System.Collections.Generic.Dictionary<Guid, Form> m_feedback = new System.Collections.Generic.Dictionary<Guid, Form>();

        public Guid StartFeedbackDialog(string message)
        {
            var form = new Form { Text = message, Width = 400, Height = 80 };
            form.Controls.Add(new Label { Text = message, Dock = DockStyle.Fill });
            form.Show();
            Guid id = Guid.NewGuid();
            m_feedback[id] = form;
            return id;
        }

        public void EndFeedbackDialog(Guid dialogId)
        {
            if (m_feedback.TryGetValue(dialogId, out Form form))
            {
                m_feedback.Remove(dialogId);
                form.Close();
            }
        }
    }
}
