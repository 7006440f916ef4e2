/*
 * Opens the object stored in the selected element's "gxobject" attribute in the IDE's document
 * manager, treating it as a web panel.
 */
using Artech.Common.Framework.Commands;
using Artech.Architecture.UI.Framework.Services;
using Artech.Packages.Patterns.Custom;
using Artech.Genexus.Common.Objects;

namespace SELDAZO.Patterns.FendaVio.Editor
{
    class CommandOpenObject : PatternEditorCommand
    {
        public override string Text
        {
            get { return "Open Object"; }
        }

        public override void Exec(CommandData cmdData)
        {
			// The cast with "as" yields null instead of throwing when the attribute holds
			// something other than a WebPanel.
			WebPanel webPanel = this.BaseElement.Attributes["gxobject"] as WebPanel;
            UIServices.DocumentManager.OpenDocument(webPanel, new OpenDocumentOptions());
        }
    }
}
