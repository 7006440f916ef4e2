/*
 * Opens the web panel held in the selected pattern element's "gxobject" attribute as a document
 * through the UI document manager service.
 */
using SELDAZO.Patterns.FendaVio.Resources;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Custom;

namespace SELDAZO.Patterns.FendaVio.Editor
{
    internal class CommandOpenObject : Jalnora.Packages.Patterns.Custom.PatternEditorCommand
    {
        public override void Exec(Jalnora.Common.Framework.Commands.CommandData cmdData)
        {
            // The as-cast gives null when the attribute holds something other than a WebPanel, and
            // that value goes straight to OpenDocument.
            Jalnora.Genexus.Common.Objects.WebPanel webPanel = this.BaseElement.Attributes["gxobject"] as Jalnora.Genexus.Common.Objects.WebPanel;
            IDocumentManagerService documentManagerService = Jalnora.Architecture.UI.Framework.Services.UIServices.DocumentManager;
            // A new OpenDocumentOptions is passed, so the document opens with default settings.
            documentManagerService.OpenDocument(webPanel,new OpenDocumentOptions());
        }

        public override string Text { get { return "Open Object"; } }
    }
}
