using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Artech.Packages.Patterns.Custom;
using SELDAZO.Patterns.FendaVio.Resources;
using System;

namespace SELDAZO.Patterns.FendaVio.Editor
{
    class CommandOpenObject : PatternEditorCommand
    {
        public override void Exec(CommandData cmdData)
        {
            // The "gxobject" attribute is read as a WebPanel; a value of any other type becomes
            // null through the as cast.
            WebPanel webPanel = this.BaseElement.Attributes["gxobject"] as WebPanel;
            UIServices.DocumentManager.OpenDocument(webPanel, new OpenDocumentOptions());
            return;
        }

        /// <summary>
        /// Da el nombre con el que va a ser usado el item del menu resultante en la generacion.
        /// </summary>
        public override string Text
        {
            get
            {                
                // A fixed label, unlike the help command, which reads its text from Messages.
                return "Open Object";
            }
        }
    }
}
