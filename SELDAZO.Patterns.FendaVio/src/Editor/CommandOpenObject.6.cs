/*
 * Opens the object held in the selected element's "gxobject" attribute in the document manager.
 * The command shows the label "Open Object" and has a single action, Exec.
 */
using System;
using Artech.Packages.Patterns.Borrar.Editor;
using Artech.Packages.Patterns.Custom;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.Common;
using SELDAZO.Patterns.FendaVio.Resources;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common.Objects;
using Artech.Common.Helpers;
using System.Runtime.CompilerServices;

namespace SELDAZO.Patterns.FendaVio.Editor
{
    class CommandOpenObject : PatternEditorCommand
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Exec(CommandData cmdData)
        {
            // The `as` cast keeps the value only when it is a WebPanel; any other value becomes
            // null.
            WebPanel objToOpen = this.BaseElement.Attributes["gxobject"] as WebPanel;
            // The object is opened with default OpenDocumentOptions.
            UIServices.DocumentManager.OpenDocument(objToOpen, new OpenDocumentOptions());
        }

        public override string Text
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return "Open Object"; }
        }
    }
}
