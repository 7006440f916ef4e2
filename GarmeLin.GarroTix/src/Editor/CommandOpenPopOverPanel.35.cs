/*
 * Opens the web panel stored in the selected element's "webComponent" property. The command is
 * disabled while the element's "webComponentReference" property is null. Exec and Query read
 * different properties, so the two names must stay paired.
 */
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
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
			UIServices.DocumentManager.OpenDocument(((PropertiesObject)((PatternInstanceElement)BaseElement).Attributes).GetPropertyValue<WebPanel>("webComponent"), new OpenDocumentOptions());
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			if (((PropertiesObject)((PatternInstanceElement)BaseElement).Attributes).GetPropertyValue<Architecture.Common.Objects.KBObjectReference>("webComponentReference") == null)
			{
				// Query only ever disables the command; when the reference is set, the status is
				// left as it was passed in.
				status.State = CommandState.Disabled;
			}
		}
	}
}
