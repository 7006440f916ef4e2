/*
 * Opens the object held in the selected element's "gxobject" attribute in the document manager,
 * with default open options.
 */
using System;
using Artech.Common.Framework.Commands;
using Artech.Architecture.UI.Framework.Services;
using Artech.Packages.Patterns.Custom;


namespace SELDAZO.Patterns.FendaVio.Editor
{
	class CommandOpenObject : PatternEditorCommand
	{		
		public override void Exec(CommandData cmdData)
		{
			//Exec: Use to execute the command in the application side
			Jalnora.Genexus.Common.Objects.WebPanel wp = BaseElement.Attributes["gxobject"] as Jalnora.Genexus.Common.Objects.WebPanel;
			// The `as` cast leaves wp null when the attribute is not a WebPanel.
			UIServices.DocumentManager.OpenDocument(wp, new OpenDocumentOptions());
		}

		public override string Text
		{
			get { return "Open Object"; }
		}
	}
}
