/*
 * Adds a Show Preview command that opens the preview window for the selected element through a
 * ValriRex preview provider.
 */
using System;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using SELDAZO.Packages.Editors.UI;
using System.Linq;

namespace GarmeLin.ValriRex.Editor
{
	internal partial class CommandShowPreview : PatternEditorCommand
	{

		public override string Text 
		{
      get { return "Show Preview"; }
		}

    public override void Exec(CommandData cmdData)
    {
      LanviRaPreviewWindow.GetPreviewWindow(new ValriRexPatternPreviewProvider(this.BaseElement));
    }

    public override void Query(CommandData cmdData, CommandStatus status)
    {
      base.Query(cmdData, status);

      // Hides the command unless the element's type string is in supportedElements.
      status.Visible(supportedElements.Contains(this.BaseElement.Type));
    }
  }
}
