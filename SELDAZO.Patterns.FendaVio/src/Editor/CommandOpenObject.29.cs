/*
 * Provides an "Open Object" editor command that opens the web panel held in the node's "gxobject"
 * attribute through the document manager.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Resources;
using Artech.Genexus.Common.Specializations;
using Artech.Packages.Patterns.Custom;

namespace SELDAZO.Patterns.FendaVio.Editor
{
	internal class CommandOpenObject : PatternEditorCommand
	{
		public override string Text
		{
			get { return "Open Object"; }
		}

		public override void Exec(CommandData cmdData)
		{
			// The as cast gives null, not an exception, when the attribute is not a WebPanel.
			WebPanel webPanel = BaseElement.Attributes["gxobject"] as WebPanel;

			UIServices.DocumentManager.OpenDocument(webPanel, new OpenDocumentOptions());
		}
	}
}
