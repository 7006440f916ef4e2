/*
 * Opens the object held in the selected element's "gxobject" attribute as a document in the
 * editor's document manager.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Activation;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers.Errors;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using System;
using Artech.Genexus.Common.Objects;
using SELDAZO.Patterns.FendaVio.Resources;

namespace SELDAZO.Patterns.FendaVio.Editor
{
	class CommandOpenObject : PatternEditorCommand
	{
		public override string Text => "Open Object";

		public override void Exec(CommandData cmdData)
		{
			// The as cast keeps only a WebPanel. Any other attribute value, or a missing one,
			// becomes null before it is handed to OpenDocument.
			WebPanel destination = BaseElement.Attributes["gxobject"] as WebPanel;

			UIServices.DocumentManager.OpenDocument(destination, new OpenDocumentOptions());
		}
	}
}
