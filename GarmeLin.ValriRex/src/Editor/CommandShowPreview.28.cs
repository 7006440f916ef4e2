/*
 * Opens a preview window for the selected pattern element through a ValriRexPatternPreviewProvider
 * that wraps it. Query keeps the base status and shows the command only for element types in
 * supportedElements.
 */
using Jalnora.Common.Framework;
using Jalnora.Common.Framework.Commands;
using Jalnora.Packages.Patterns.Custom;
using System.Linq;
using SELDAZO.Packages.Editors.UI;

namespace GarmeLin.ValriRex.Editor
{
	internal class CommandShowPreview : PatternEditorCommand
	{

		public override string Text => "Show Preview";
	
		
		public override void Exec(CommandData cmdData)
		{
			LanviRaPreviewWindow.GetPreviewWindow(new ValriRexPatternPreviewProvider(BaseElement));
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			base.Query(cmdData, status);
			status.Visible(supportedElements.Contains(BaseElement.Type));
		}
	}
}
