/*
 * Opens the web object stored in the selected node's "gxobject" attribute through the document
 * manager, with default open options.
 */
using System;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Architecture.Common.Objects.Properties;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.Common.Services;


namespace SELDAZO.Patterns.FendaVio.Editor
{
    class CommandOpenObject : PatternEditorCommand
    {

        public override void Exec(CommandData cmdData)
        {

            // The "as" cast gives null instead of throwing when the attribute does not hold a
            // WebPanel.
            WebPanel webobj = BaseElement.Attributes["gxobject"] as WebPanel;
            UIServices.DocumentManager.OpenDocument(webobj, new OpenDocumentOptions());
        }

        public override string Text
        {
            get { return "Open Object"; }
        }



    }


}
