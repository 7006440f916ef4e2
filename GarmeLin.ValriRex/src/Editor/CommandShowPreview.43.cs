/*
 * Opens a preview window built from the element this pattern editor command is run on, and shows
 * the command only for element types found in supportedElements.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using System;
using System.Linq;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Objects;
using Artech.Common.Editors;
using Artech.Genexus.Common;
using Artech.Common;
using Artech.Common.Helpers;
using K2B.WebPanelBuilderGen.Business;
using SELDAZO.Packages.Editors.UI;

namespace GarmeLin.ValriRex.Editor
{
	class CommandShowPreview : PatternEditorCommand
	{
		public override string Text => "Show Preview";

		public override void Exec(CommandData cmdData)
		{
			LanviRaPreviewWindow.GetPreviewWindow(new ValriRexPatternPreviewProvider(BaseElement));
		}

		public override void Query(Jalnora.Common.Framework.Commands.CommandData cmdData, Jalnora.Common.Framework.Commands.CommandStatus status)
		{
			// The base Query runs first so its status settings apply, and then visibility is
			// narrowed to the supported element types.
			base.Query(cmdData, status);
			status.Visible(supportedElements.Contains(BaseElement.Type));
		}
	}
}
