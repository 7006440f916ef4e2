/*
 * Opens the web panel held in the element's webComponent property. Query disables the command when
 * the webComponentReference property is null and otherwise leaves the incoming state unchanged.
 */
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Packages.Patterns.Custom;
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
			// The property is read directly as a WebPanel, with no lookup in the model, and is
			// opened with default options.
			UIServices.DocumentManager.OpenDocument(((PropertiesObject)BaseElement.Attributes).GetPropertyValue<Jalnora.Genexus.Common.Objects.WebPanel>("webComponent"),
				new OpenDocumentOptions());
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			if (((PropertiesObject)BaseElement.Attributes).GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("webComponentReference") == null)
			{
				status.State = Jalnora.Common.Framework.Commands.CommandState.Disabled;
			}
		}
	}
}
