/*
 * Pattern-editor command that opens the web panel held in the element's webComponent property, and
 * offers it only when a reference is set.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Custom;
using LanviRa.Resources;

namespace GarmeLin.GarroTix.Editor
{
	class CommandOpenPopOverPanel : PatternEditorCommand
	{
		public override string Text => Messages.CommandOpenPopOverPanel;

		public override void Exec(CommandData cmdData)
		{
			UIServices.DocumentManager.OpenDocument(BaseElement.Attributes.GetPropertyValue<WebPanel>("webComponent"), new OpenDocumentOptions());
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			// Query only ever disables the command: it greys it out when webComponentReference is
			// null and otherwise leaves the status untouched.
			if (BaseElement.Attributes.GetPropertyValue<KBObjectReference>("webComponentReference") == null)
				status.State = CommandState.Disabled;
		}
	}
}
