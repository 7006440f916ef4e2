/*
 * Opens a preview window for the selected pattern element. The command is visible only when the
 * element's type is listed in supportedElements.
 */
using System;
using System.Windows.Forms;
using Artech.Common.Framework.Commands;
using Artech.Common;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Architecture.Common.Objects;
using Artech.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Types;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Helpers;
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
			// Each run wraps the current BaseElement in a new preview provider and passes it to
			// the shared preview window.
			LanviRaPreviewWindow.GetPreviewWindow(new ValriRexPatternPreviewProvider(this.BaseElement));
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			base.Query(cmdData, status);
			// The base query runs first, then visibility is set from whether supportedElements
			// contains the element's type.
			status.Visible(supportedElements.Contains(this.BaseElement.Type));
		}
	}
}
