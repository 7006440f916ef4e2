/*
 * Label with auto-sizing turned off so its text wraps inside a box, 100 by 36 pixels by default.
 */
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

namespace SELDAZO.Patterns.FendaVio.Editor
{
  [ToolboxItem(false)]
  public class TextWrappingLabel : Label
  {
    public TextWrappingLabel()
    {
      this.AutoSize = false;
    }

    protected override Size DefaultSize
    {
      get
      {
        return new Size(100, 36);
      }
    }

  }
}
