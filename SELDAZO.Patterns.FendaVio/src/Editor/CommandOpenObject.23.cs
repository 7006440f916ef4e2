/*
 * Opens the element's gxobject attribute as a document through the UI document manager, with
 * default open options.
 */
using System;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Custom;

namespace SELDAZO.Patterns.FendaVio.Editor
{
	internal class CommandOpenObject : PatternEditorCommand
	{
		public override void Exec(Jalnora.Common.Framework.Commands.CommandData cmdData)
		{
			// Only a WebPanel value survives the as-cast; anything else becomes null.
			var webObject = BaseElement.Attributes["gxobject"] as WebPanel;
			var service = UIServices.DocumentManager;

			service.OpenDocument(webObject, new OpenDocumentOptions());
		}

		public override string Text
		{
			get { return "Open Object"; }
		}
	}
}
