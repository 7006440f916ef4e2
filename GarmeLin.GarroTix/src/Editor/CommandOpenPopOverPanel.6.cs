/*
 * Editor command that opens the WebPanel stored in the element's "webComponent" property. Query
 * disables the command while "webComponentReference" is null.
 */
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Custom;
using Messages = LanviRa.Resources.Messages;
using Artech.Architecture.UI.Framework.Services;


namespace GarmeLin.GarroTix.Editor
{
    internal class CommandOpenPopOverPanel : PatternEditorCommand
    {

        public override string Text
        {
            get
            {
                return Messages.CommandOpenPopOverPanel;
            }
        }

        public override void Exec(Common.Framework.Commands.CommandData cmdData)
        {
            // Exec reads "webComponent" while Query checks "webComponentReference", so the
            // command's availability depends on the second property, not on the one opened here.
            UIServices.DocumentManager.OpenDocument(BaseElement.Attributes.GetPropertyValue<Jalnora.Genexus.Common.Objects.WebPanel>("webComponent"), new OpenDocumentOptions());
        }

        public override void Query(Common.Framework.Commands.CommandData cmdData, Common.Framework.Commands.CommandStatus status)
        {
            // Query only ever sets Disabled; when the reference exists, the state is left as it
            // was passed in.
            if (BaseElement.Attributes.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("webComponentReference") == null)
                status.State = Common.Framework.Commands.CommandState.Disabled;
        }

    }
}
