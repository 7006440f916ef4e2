// Stand-in for the host IDE SDK: a tool window of the IDE, a plain user control (its id is its class's [Guid]) whose content can be reset.
using System;
using System.Drawing;
using System.Windows.Forms;
using Artech.Architecture.UI.Framework.Controls;

namespace Artech.FrameworkDE
{
    public abstract class AbstractToolWindow : UserControl, IToolWindow
    {
        public virtual Guid Id => GetType().GUID;

        public virtual string ToolName { get; set; }

        public virtual Icon Icon { get; set; }

        public virtual void Reset()
        {
        }

        /// <summary>Called by the IDE when the tool window is closed.</summary>
        public virtual void OnClose()
        {
        }
    }
}
