/*
 * Opens the WebPanel held in the selected pattern element's "webComponent" property. Query
 * disables the command when the element's "webComponentReference" property is null.
 */
using Jalnora.Common.Framework.Commands;
using Jalnora.Architecture.Language.Services;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common.Objects;

namespace GarmeLin.GarroTix.Editor
{
    class CommandOpenPopOverPanel : PatternEditorCommand
    {
        public override string Text
        {
            get { return LanviRa.Resources.Messages.CommandOpenPopOverPanel; }
        }

        public override void Exec(CommandData cmdData)
        {
            // The opened object comes from "webComponent", while Query gates the command on
            // "webComponentReference", a different property.
            UIServices.DocumentManager.OpenDocument((BaseElement as Jalnora.Packages.Patterns.Objects.PatternInstanceElement).Attributes.GetPropertyValue<WebPanel>("webComponent"), new OpenDocumentOptions());
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            KBObjectReference webCompDynLayout = (BaseElement as Jalnora.Packages.Patterns.Objects.PatternInstanceElement).Attributes.GetPropertyValue<KBObjectReference>("webComponentReference");
            // Only a null reference changes the status; otherwise the state passed in is left as
            // it is.
            if (webCompDynLayout == null)
            {
                status.State = CommandState.Disabled;
            }

        }
    }
}
