/*
 * Opens the object held in the selected element's "gxobject" attribute in a document editor.
 */
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common.Objects;

namespace SELDAZO.Patterns.FendaVio.Editor
{

	class CommandOpenObject : Jalnora.Packages.Patterns.Custom.PatternEditorCommand
	{
		public override void Exec(CommandData cmdData)
		{
			// The as-cast gives null when the attribute is not a WebPanel, and that null goes to
			// OpenDocument unchecked.
			WebPanel destinationWPObject = this.BaseElement.Attributes["gxobject"] as WebPanel;
			UIServices.DocumentManager.OpenDocument(destinationWPObject, new OpenDocumentOptions());
		}

		public override string Text { get { return "Open Object"; } }
	}
}
