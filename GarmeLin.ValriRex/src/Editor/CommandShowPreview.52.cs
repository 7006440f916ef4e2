/*
 * Opens a preview window for the command's pattern element, and shows the command only for element
 * types found in supportedElements.
 */
using System;

using Jalnora.Common.Framework.Commands;
using Jalnora.Packages.Patterns.Objects;
using Jalnora.Packages.Patterns.Custom;

using LanviRa.Utils.Preview;
using SELDAZO.Packages.Editors.UI;
using System.Linq;


namespace GarmeLin.ValriRex.Editor
{
	class CommandShowPreview : PatternEditorCommand 
	{
		public override string Text
		{ get { return "Show Preview"; } }

		public override void Exec(CommandData cmdData)
		{
			ValriRexPatternPreviewProvider previewProvider = new ValriRexPatternPreviewProvider(this.BaseElement);
			LanviRaPreviewWindow preview = LanviRaPreviewWindow.GetPreviewWindow(previewProvider);
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			// The base class sets the status first, and then visibility is narrowed by the
			// element's type.
			base.Query(cmdData, status);
			status.Visible(supportedElements.Contains(BaseElement.Type));
		}
	}
}
