/*
 * Wraps an HtmlMessageBox and passes Title, Message, CloseAfterNavigate, ShowCancelButton and the
 * dialog result straight through to it. Link-click subscribers are kept in a private delegate and
 * hooked onto the inner box only when Show runs, and only if at least one subscriber exists by
 * then. The static Show builds a box with CloseAfterNavigate set to true and shows it at once.
 */
using CefSharp.WinForms;
using System;
using System.Threading;
using System.Windows.Forms;


namespace LanviRa.Utils.UI
{
    public class MessageBox
    {
        
        /// <summary>
        /// Created once per instance in the constructor; every property reads and writes this
        /// object directly.
        /// </summary>
        private HtmlMessageBox messageBox;
        public MessageBox()
        {
            messageBox = new HtmlMessageBox();
        }

        public string Title
        {
            get
            {
                return messageBox.Title;
            }
            set
            {
                messageBox.Title = value;
            }
        }

        public string Message
        {
            get
            {
                return messageBox.Message;
            }
            set
            {
                messageBox.Message = value;
            }
        }
        public bool CloseAfterNavigate
        {
            get
            {
                return messageBox.CloseAfterNavigate;
            }
            set
            {
                messageBox.CloseAfterNavigate = value;
            }
        }


        public bool ShowCancelButton
        {
            get
            {
                return messageBox.ShowCancelButton;
            }
            set
            {
                messageBox.ShowCancelButton = value;
            }
        }
        /// <summary>
        /// Reads the inner box's DialogResult, so it is meaningful once Show has run.
        /// </summary>
        public DialogResult Result
        {
            get
            {
                return messageBox.DialogResult;
            }
        }
        /// <summary>
        /// Combined delegate of all LinkEventHandler subscribers, changed only through the add and
        /// remove accessors below.
        /// </summary>
        private LinkEventHandler aa;
        public event LinkEventHandler LinkEventHandler
        {
            add
            {
                LinkEventHandler _aa;
                // Compare-exchange loop: if another thread replaced aa between the read and the
                // swap, the exchange fails and the combine is retried, so concurrent subscriptions
                // are not lost.
                do
                {
                    _aa = aa;
                } while (_aa != System.Threading.Interlocked.CompareExchange<LinkEventHandler>(ref aa, (LinkEventHandler)(Delegate.Combine(_aa, value)), _aa));
            }
            remove
            {
                LinkEventHandler _aa;
                do
                {
                    _aa = aa;
                } while (_aa != System.Threading.Interlocked.CompareExchange<LinkEventHandler>(ref aa, (LinkEventHandler)(Delegate.Remove(_aa, value)), _aa));
            }
        }
        public void Show()
        {
            // With no subscribers at this point, link events from the inner box are not forwarded
            // at all.
            if (aa != null)
                messageBox.LinkEventHandler += MessageBox_LinkHandler;
            messageBox.Show();
        }
        private bool MessageBox_LinkHandler(Uri Url)
        {
            // Because aa is multicast, the bool returned is the one from the last handler in its
            // invocation list.
            return aa.Invoke(Url);                        
        }
        public static void Show(string message, string title)
        {
            MessageBox messageBox = new MessageBox() { Title = title, Message = message, CloseAfterNavigate = true };
            messageBox.Show();
        }

    }
}
