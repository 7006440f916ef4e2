/*
 * Opens the web panel held in the element's webComponent property, and disables the command when
 * webComponentReference holds no reference.
 */
using Artech.Common.Framework.Commands;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Custom;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandOpenPopOverPanel : PatternEditorCommand
	{
		public override string Text { get { return LanviRa.Resources.Messages.CommandOpenPopOverPanel; } }

		public override void Exec(CommandData cmdData)
		{
			UIServices.DocumentManager.OpenDocument(((PropertiesObject)this.BaseElement.Attributes).GetPropertyValue<WebPanel>("webComponent"), new OpenDocumentOptions());
		}
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			// The check reads webComponentReference rather than the webComponent value that Exec
			// opens; when a reference is present, the status is left as the caller set it.
			if (((PropertiesObject)this.BaseElement.Attributes).GetPropertyValue<KBObjectReference>("webComponentReference") == null)
			{
				status.State = CommandState.Disabled;
			}
		}

	}
}
