/*
 * Opens the web panel held in the selected element's "webComponent" property with default options,
 * and disables the command when the element has no "webComponentReference". The menu label comes
 * from a resource class in another namespace.
 */
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Objects;

namespace GarmeLin.GarroTix.Editor
{
    internal class CommandOpenPopOverPanel : PatternEditorCommand
    {
        public override string Text
        {
            get { return LanviRa.Resources.Messages.CommandOpenPopOverPanel; }
        }

        public override void Exec(CommandData cmdData)
        {
            UIServices.DocumentManager.OpenDocument(BaseElement.Attributes.GetPropertyValue<WebPanel>("webComponent"),
                            new OpenDocumentOptions());
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            // Only the null case sets a state; when a reference exists, status is left as it was
            // passed in.
            if (BaseElement.Attributes.GetPropertyValue<KBObjectReference>("webComponentReference") == null)
            {
                status.State = CommandState.Disabled;
                return;
            }
        }
    }
}
