/*
 * Editor command that opens the web panel stored in the element's webComponent property and hides
 * itself when no webComponentReference is set.
 */
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Selection;
using Artech.Genexus.Common.Objects;
using LanviRa.Resources;

namespace GarmeLin.GarroTix.Editor
{
    class CommandOpenPopOverPanel : PatternEditorCommand
    {
        public override string Text => Messages.CommandOpenPopOverPanel;

        public override void Exec(CommandData cmdData)
        {
            // Exec reads webComponent as a WebPanel, while Query checks the separate
            // webComponentReference property.
            UIServices.DocumentManager.OpenDocument(this.BaseElement.Attributes.GetPropertyValue<WebPanel>("webComponent"), new OpenDocumentOptions());
        }
        public override void Query(CommandData cmdData, CommandStatus status)
        {
            // When the reference is present, the status is left as received, so the command keeps
            // whatever state it already had.
            if(this.BaseElement.Attributes.GetPropertyValue<KBObjectReference>("webComponentReference") == null)
            {
                status.State = CommandState.Invisible;
            }
        }

    }
}
