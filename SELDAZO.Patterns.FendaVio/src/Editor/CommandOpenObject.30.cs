/*
 * Adds an "Open Object" command to the pattern editor that opens the object stored in the selected
 * element's gxobject attribute through the IDE's document manager.
 */
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;

namespace SELDAZO.Patterns.FendaVio.Editor
{
    class CommandOpenObject : PatternEditorCommand
    {
        public override string Text
        {
            get
            {
                return "Open Object";
            }
        }
      
        public override void Exec(CommandData cmdData)
        {
            PatternInstanceElement baseElement = this.BaseElement;
            // The "as" cast gives null for any attribute value that is not a WebPanel.
            WebPanel keyByAttribute = baseElement.Attributes["gxobject"] as WebPanel;
            UIServices.DocumentManager.OpenDocument(keyByAttribute, new OpenDocumentOptions());
        }
    }
}
