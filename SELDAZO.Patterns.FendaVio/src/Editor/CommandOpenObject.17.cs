/*
 * Opens the object held in the selected node's "gxobject" attribute through the UI document
 * manager, using default open options.
 */
using System;
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;

using Artech.Architecture.UI.Framework.Services;
using Artech.Packages.Patterns.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;

namespace SELDAZO.Patterns.FendaVio.Editor
{
	class CommandOpenObject : PatternEditorCommand
	{
		public override void Exec(CommandData cmdData)
		{
			// The as cast yields null when the attribute does not hold a WebPanel.
			WebPanel gxObject = this.BaseElement.Attributes["gxobject"] as WebPanel;

			UIServices.DocumentManager.OpenDocument(gxObject, new OpenDocumentOptions());
		}

		public override string Text
		{
			get { return "Open Object"; }
		}
	}
}
