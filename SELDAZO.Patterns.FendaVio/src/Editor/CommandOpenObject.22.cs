/*
 * Adds a pattern editor command labelled "Open Object" that reads the node's "gxobject" attribute
 * as a WebPanel and opens it through the document manager.
 */
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common.Objects;
using SELDAZO.Patterns.FendaVio.Resources;
namespace SELDAZO.Patterns.FendaVio.Editor
{
	class CommandOpenObject : PatternEditorCommand
	{
		public override void Exec(CommandData cmdData)
		{
			WebPanel webObject = BaseElement.Attributes["gxobject"] as WebPanel;
			UIServices.DocumentManager.OpenDocument(webObject, new OpenDocumentOptions());

		}

		public override string Text
		{
			get
			{
				return "Open Object";
			}
		}
	}
}
