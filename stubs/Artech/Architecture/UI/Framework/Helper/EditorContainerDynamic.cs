// Stand-in for the host IDE SDK: a control an editor hosts and fills with its own controls at run time.
using System.Windows.Forms;

namespace Artech.Architecture.UI.Framework.Helper
{
    public class EditorContainerDynamic : UserControl
    {
    }
}
