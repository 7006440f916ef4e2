/*
 * Opens the web panel linked to a pattern element and dims the command when the element has no
 * linked reference.
 */
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using LanviRa.Resources;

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

        public override void Exec(CommandData cmdData)
        {
            // Opens the WebPanel held in the "webComponent" property, which is a different
            // property from the "webComponentReference" that Query checks.
            UIServices.DocumentManager.OpenDocument(BaseElement.Attributes.GetPropertyValue<WebPanel>("webComponent"), new OpenDocumentOptions());
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            // The state is set only when the reference is null; otherwise the status keeps
            // whatever state it already had on entry.
            if (BaseElement.Attributes.GetPropertyValue<KBObjectReference>("webComponentReference") == null)
                status.State = CommandState.Dimmed;

        }
    }
}
