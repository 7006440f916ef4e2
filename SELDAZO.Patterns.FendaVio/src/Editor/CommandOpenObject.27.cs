/*
 * Editor command that opens the object stored in the selected element's "gxobject" attribute
 * through the document manager.
 */
using System;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Custom;
using GarmeLin.GarroTix.Editor;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Services;

namespace SELDAZO.Patterns.FendaVio.Editor
{
    class CommandOpenObject : PatternEditorCommand
    {
        public override void Exec(CommandData cmdData)
        {
            object OP = this.BaseElement.Attributes["gxobject"];
			
			// The as-cast gives null when the stored value is not a WebPanel, and that value goes
			// on to OpenDocument unchanged.
			WebPanel wp = OP as WebPanel;            
            UIServices.DocumentManager.OpenDocument(wp, new OpenDocumentOptions());
        }

        public override string Text
        {
            // The label is a fixed string rather than a resource message.
            get { return "Open Object"; }
        }
    }
}
