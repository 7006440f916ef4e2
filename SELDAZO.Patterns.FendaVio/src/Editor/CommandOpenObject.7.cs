/*
 * Adds an editor command that opens the object stored in the selected element's "gxobject"
 * attribute through the IDE's document manager, using default open options.
 */
using System;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Artech.Genexus.Common.Objects;

namespace SELDAZO.Patterns.FendaVio.Editor
{
	internal class CommandOpenObject : PatternEditorCommand
	{
		public override void Exec(CommandData cmdData)
		{
			// The as cast gives null instead of throwing when the attribute does not hold a
			// WebPanel.
			WebPanel webPanel = this.BaseElement.Attributes["gxobject"] as WebPanel;
			UIServices.DocumentManager.OpenDocument(webPanel, new OpenDocumentOptions());
		}

		public override string Text
		{
			get { return "Open Object"; }
		}
	}
}
