/*
 * Opens the web panel held in the element's "webComponent" property. Query only ever disables the
 * command, which it does when the "webComponentReference" property is null; otherwise it leaves
 * the state it was given.
 */
using Artech.Architecture.UI.Framework.Services;
using Artech.Packages.Patterns.Custom;
using Artech.Genexus.Common.Objects;
using Artech.Common.Framework.Commands;
using LanviRa.Resources;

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
            UIServices.DocumentManager.OpenDocument(this.BaseElement.Attributes.GetPropertyValue<WebPanel>("webComponent"), new OpenDocumentOptions());
        }
        public override void Query(CommandData cmdData, CommandStatus status)
        {
            // This checks the reference property, not the "webComponent" value that Exec opens.
            if (this.BaseElement.Attributes.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("webComponentReference") == null)
            {
                status.State = CommandState.Disabled;
            }
        }
    }
}
