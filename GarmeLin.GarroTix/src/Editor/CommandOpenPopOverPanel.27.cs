/*
 * Opens the web panel held in the current element's webComponent property as a document. Query
 * disables the command when the separate webComponentReference property is null; the check reads a
 * different property than the one Exec opens.
 */
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Architecture.Common.Descriptors;
using Jalnora.SELDAZO.Common.Patterns.Editing;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.UI.Framework;
using Artech.Common.Framework.Commands;
using Artech.Architecture.UI.Framework.Services;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandOpenPopOverPanel : PatternEditorCommand
	{
		public override string Text => LanviRa.Resources.Messages.CommandOpenPopOverPanel;

		public override void Exec(Jalnora.Common.Framework.Commands.CommandData cmdData)
		{
			UIServices.DocumentManager.OpenDocument(
				BaseElement.Attributes.GetPropertyValue<WebPanel>("webComponent"),
				new OpenDocumentOptions());
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			// Only a null reference changes the state; otherwise the status is left as it was
			// passed in.
			if (BaseElement.Attributes.GetPropertyValue<KBObjectReference>("webComponentReference") == null)
				status.State = CommandState.Disabled;
		}
	}
}
