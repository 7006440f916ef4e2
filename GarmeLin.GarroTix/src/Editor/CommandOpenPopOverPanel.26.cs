/*
 * Opens the web panel that the selected pattern element names as its web component, and disables
 * the command while no reference to one is set.
 */
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Custom;
using GarmeLin.GarroTix.Resources;
namespace GarmeLin.GarroTix.Editor
{
    internal class CommandOpenPopOverPanel : PatternEditorCommand
    {
        /// <summary>
        /// Comand text into object explorer
        /// </summary>
        public override string Text => LanviRa.Resources.Messages.CommandOpenPopOverPanel;

        public override void Exec(CommandData cmdData)
        {
            // Reads the webComponent property as a WebPanel and opens it with default options.
            UIServices.DocumentManager.OpenDocument(BaseElement.Attributes.GetPropertyValue<WebPanel>("webComponent"), new OpenDocumentOptions());
        }

        /// <summary>
        /// Query only ever sets Disabled; if a reference exists, it leaves the status as it was
        /// given.
        /// </summary>
        public override void Query(CommandData cmdData, CommandStatus status)
        {

            // Checks webComponentReference rather than webComponent, so what enables the command
            // is a stored reference and not the resolved panel.
            if (BaseElement.Attributes.GetPropertyValue<Architecture.Common.Objects.KBObjectReference>("webComponentReference") == null)
            {
                status.State = CommandState.Disabled;
            }
        }
    }
}
