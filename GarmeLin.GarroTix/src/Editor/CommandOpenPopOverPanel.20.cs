/*
 * Opens the web panel kept in the selected element's webComponent property, and disables the
 * command while the element has no webComponentReference.
 */
using Artech.Common.Framework.Commands;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Common.Properties;
using Artech.Packages.Patterns.Objects;
using Artech.Genexus.Common.Objects;

using Messages = LanviRa.Resources.Messages;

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
			// Exec reads webComponent as a WebPanel, while Query tests the separate
			// webComponentReference property.
			UIServices.DocumentManager.OpenDocument(((Common.Properties.PropertiesObject)BaseElement.Attributes).GetPropertyValue<WebPanel>("webComponent"), new OpenDocumentOptions());
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			// When a reference exists, the status is left untouched.
			if (((Common.Properties.PropertiesObject)BaseElement.Attributes).GetPropertyValue<KBObjectReference>("webComponentReference") == null)
			{
				status.State = CommandState.Disabled;
			}
		}
	}
}
