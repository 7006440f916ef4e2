/*
 * Opens the web panel held in the selected element's "webComponent" property in the document
 * manager. Query disables the command when the element has no "webComponentReference". The caption
 * is read from the LanviRa resources.
 */
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Packages.Patterns.Custom;

using GarmeLin.GarroTix;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;

namespace GarmeLin.GarroTix.Editor
{
    internal class CommandOpenPopOverPanel:PatternEditorCommand
    {
        public override string Text
        {
            get
            {
                return LanviRa.Resources.Messages.CommandOpenPopOverPanel;
            }
        }

        public override void Exec(CommandData cmdData)
        {
            UIServices.DocumentManager.OpenDocument(this.BaseElement.Attributes.GetPropertyValue<WebPanel>("webComponent"), new OpenDocumentOptions());
            return;
        }

        /// <summary>
        /// This only ever sets Disabled and never enables, so when the reference is present the
        /// state stays as it was passed in. It checks the reference property, not the webComponent
        /// value that Exec opens.
        /// </summary>
        public override void Query(CommandData cmdData, CommandStatus status)
        {
            if (this.BaseElement.Attributes.GetPropertyValue<KBObjectReference>("webComponentReference")==null)
            {
                status.State = CommandState.Disabled;
            }
        }
    }
}
