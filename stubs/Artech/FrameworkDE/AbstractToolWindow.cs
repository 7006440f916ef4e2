// Stand-in for the host IDE SDK: a tool window of the IDE, a plain user control whose content can be reset.
using System.Windows.Forms;

namespace Artech.FrameworkDE
{
    public abstract class AbstractToolWindow : UserControl
    {
        public virtual void Reset()
        {
        }
    }
}
