/*
 * Opens the web panel held in the element's webComponent property. Query checks a different
 * property, webComponentReference, and disables the command only when that reference is null. Exec
 * reads webComponent directly as a WebPanel.
 */
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Common.Properties;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common.Objects;

using LanviRa;

using Messages = LanviRa.Resources.Messages;

namespace GarmeLin.GarroTix.Editor
{
    class CommandOpenPopOverPanel : PatternEditorCommand
    {
        public override string Text
        {
            get
            {
                return Messages.CommandOpenPopOverPanel;
            }
        }

        public override void Exec(CommandData cmdData)
        {
            UIServices.DocumentManager.OpenDocument(BaseElement.Attributes.GetPropertyValue<WebPanel>("webComponent"), new OpenDocumentOptions());
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            // Only the null case sets the status; otherwise the status keeps whatever state it had
            // on entry.
            if (BaseElement.Attributes.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("webComponentReference") == null)
            {
                status.State = CommandState.Disabled;
            }
        }
    }
}
