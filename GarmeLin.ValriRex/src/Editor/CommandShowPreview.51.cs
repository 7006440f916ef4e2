/*
 * Adds a Show Preview command to the pattern editor that opens a preview window for the selected
 * instance element. Exec wraps BaseElement in a ValriRexPatternPreviewProvider and hands it to
 * LanviRaPreviewWindow.GetPreviewWindow. Query keeps the base class's status and then shows the
 * command only when the element's type is in supportedElements.
 */
using System;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Custom;
using SELDAZO.Packages.Editors.UI;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers.Types;
using Artech.Architecture.Common.Packages;
using Artech.Genexus.Common.Layout;
using Artech.Architecture.Common.Layout;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Services;
using GarmeLin.K2B.Common.Services;
using Artech.Architecture.Common.Delegators;
using Artech.Architecture.Common.Delegators.C2B;
using Artech.Architecture.Common.Objects.C2B;
using Artech.Packages.Patterns;
using Artech.Udm.Framework;
using Artech.Packages.K2B.Core;

namespace GarmeLin.ValriRex.Editor
{
	class CommandShowPreview : PatternEditorCommand
	{
		public override string Text { get { return "Show Preview"; } }

		public override void Exec(CommandData cmdData)
		{
			LanviRaPreviewWindow.GetPreviewWindow(new ValriRexPatternPreviewProvider(this.BaseElement));
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			// The base status is set first, so the visibility call that follows has the last word
			// for this command.
			base.Query(cmdData, status);
			status.Visible(supportedElements.Contains(this.BaseElement.Type));
		}
	}
}
