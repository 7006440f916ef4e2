/*
 * Runs a pattern-editor command that reads the object stored in the selected node's "gxobject"
 * attribute and opens it through the UI document manager. Text supplies the command's fixed label.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Exceptions;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Properties;
using LanviRa.Utils;
using System;
namespace SELDAZO.Patterns.FendaVio.Editor
{
    internal class CommandOpenObject : PatternEditorCommand
    {

        public override void Exec(Jalnora.Common.Framework.Commands.CommandData cmdData)
        {
            //1.1 Get gxobject value
            WebPanel webPanel = this.BaseElement.Attributes["gxobject"] as Jalnora.Genexus.Common.Objects.WebPanel;
            // The object is opened with a default OpenDocumentOptions instance, so no custom open
            // settings are passed.
            Jalnora.Architecture.UI.Framework.Services.UIServices.DocumentManager.OpenDocument(webPanel, new OpenDocumentOptions());
        }
        /// <summary>
        /// The label is a literal string, unlike the help command, which reads its label from the
        /// Messages resources.
        /// </summary>
        public override string Text { get { return "Open Object"; } }
    }
}
