/*
 * Editor command that opens the web panel held in the selected element's "webComponent" property,
 * and that is disabled while the element has no web component reference.
 */
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Architecture.UI.Framework.Services;
using System.Windows.Forms;
using Artech.Genexus.Common.Objects;

namespace GarmeLin.GarroTix.Editor
{
    class CommandOpenPopOverPanel : PatternEditorCommand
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
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
			// The check reads "webComponentReference", while Exec opens the object from
			// "webComponent". A non-null reference leaves the status as it was.
			if (this.BaseElement.Attributes.GetPropertyValue<Architecture.Common.Objects.KBObjectReference>("webComponentReference") == null )
			{
				status.State = CommandState.Disabled;
			}
		}
    }
}
