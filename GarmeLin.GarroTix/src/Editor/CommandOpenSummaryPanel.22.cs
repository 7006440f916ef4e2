/*
 * Opens the summary panel by resolving the element's summaryPanelReference against the instance's
 * model. Query disables the command whenever that same reference equals its type's default value.
 */
namespace GarmeLin.GarroTix.Editor
{
	using Artech.Architecture.UI.Framework.Services;
	using Artech.Common.Framework.Commands;
	using Artech.Packages.Patterns.Custom;

	class CommandOpenSummaryPanel : PatternEditorCommand
	{
		public override string Text { get => Resources.Messages.CmdOpenSummaryPanel; }

		public override void Exec(CommandData cmdData)
		{
			// The stored value is a reference, not an object, so it is resolved through
			// GetKBObject with the instance's Model before it is opened.
			UIServices.DocumentManager.OpenDocument(this.BaseElement.Attributes.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("summaryPanelReference").GetKBObject(this.BaseElement.Instance.Model), new OpenDocumentOptions());
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			// This checks the same property that Exec resolves, so the command is disabled when
			// there is no reference to pass to GetKBObject.
			if (this.BaseElement.Attributes.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("summaryPanelReference") == default(Jalnora.Architecture.Common.Objects.KBObjectReference))
			{
				status.State = Jalnora.Common.Framework.Commands.CommandState.Disabled;
			}
		}
	}
}
