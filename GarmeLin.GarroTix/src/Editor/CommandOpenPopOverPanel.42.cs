/*
 * Opens the web panel held in the element's webComponent property. Query disables the command
 * while the separate webComponentReference property equals its type's default value.
 */
namespace GarmeLin.GarroTix.Editor
{
	using Artech.Architecture.UI.Framework.Services;
	using Artech.Common.Framework.Commands;
	using Artech.Genexus.Common.Objects;
	using Artech.Packages.Patterns.Custom;
	using LanviRa.Resources;

	class CommandOpenPopOverPanel : PatternEditorCommand
	{
		public override string Text { get => Messages.CommandOpenPopOverPanel; }

		public override void Exec(CommandData cmdData)
		{
			UIServices.DocumentManager.OpenDocument(this.BaseElement.Attributes.GetPropertyValue<Jalnora.Genexus.Common.Objects.WebPanel>("webComponent"), new OpenDocumentOptions());
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			// Query only ever sets Disabled; when a reference is present, the status is left as it
			// was received.
			if (this.BaseElement.Attributes.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("webComponentReference") == default(Jalnora.Architecture.Common.Objects.KBObjectReference))
			{
				status.State = Jalnora.Common.Framework.Commands.CommandState.Disabled;
			}
		}
	}
}
