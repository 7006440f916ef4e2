/*
 * Adds an editor command that reads the selected element's "gxobject" attribute as a WebPanel and
 * asks the document manager to open it with default options.
 */
using System;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;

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
            // The cast uses as, so an attribute of any other type yields null.
            var kbObject = this.BaseElement.Attributes["gxobject"] as WebPanel;

            var options = new OpenDocumentOptions();

            UIServices.DocumentManager.OpenDocument(kbObject, options);

        }
    }
}
