/*
 * Adds an editor command that opens the web panel held in the selected element's "webComponent"
 * property. The command hides itself from the menu when the element has no
 * "webComponentReference".
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Custom;
using LanviRa.Resources;

namespace GarmeLin.GarroTix.Editor
{
    internal class CommandOpenPopOverPanel : PatternEditorCommand
    {
        public override string Text
        {
            get { return Messages.CommandOpenPopOverPanel; }
        }

        public override void Exec(CommandData cmdData)
        {
            UIServices.DocumentManager.OpenDocument(this.BaseElement.Attributes.GetPropertyValue<WebPanel>("webComponent"), new OpenDocumentOptions());
        }

        /// <summary>
        /// Only the invisible case is set here; when a reference exists, the status is left as the
        /// framework passed it in.
        /// </summary>
        public override void Query(CommandData cmdData, Jalnora.Common.Framework.Commands.CommandStatus status)
        {
            if (BaseElement.Attributes.GetPropertyValue<KBObjectReference>("webComponentReference") == null)
            {
                status.State = Jalnora.Common.Framework.Commands.CommandState.Invisible;
            }
        }
    }
}
