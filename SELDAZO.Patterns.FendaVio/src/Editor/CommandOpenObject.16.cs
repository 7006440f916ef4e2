/*
 * Opens, through the UI document manager, the object stored in the selected node's "gxobject"
 * attribute.
 */
using System;
using Artech.Architecture.UI.Framework;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common.Objects;



namespace SELDAZO.Patterns.FendaVio.Editor
{
    class CommandOpenObject : PatternEditorCommand
    {
        public override void Exec(CommandData cmdData)
        {
            // The as cast yields null when the attribute holds anything other than a WebPanel.
            WebPanel webPanel = this.BaseElement.Attributes["gxobject"] as WebPanel;
            UIServices.DocumentManager.OpenDocument(webPanel, new OpenDocumentOptions() );
        }

        public override string Text
        {
            // This caption is a fixed literal rather than a resource string.
            get { return "Open Object"; }
        }
    }
}
