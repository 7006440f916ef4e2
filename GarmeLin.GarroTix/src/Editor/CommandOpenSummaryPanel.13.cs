/*
 * Opens the summary panel linked to the pattern element by resolving its "summaryPanelReference"
 * against the instance's model. Query disables the command when that reference is null.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Language;
using Artech.Architecture.UI.Framework.Services;
using GarmeLin.GarroTix.Resources;
using Artech.Packages.Patterns.Custom;
using Artech.Common.Framework.Commands;

namespace GarmeLin.GarroTix.Editor
{
	class CommandOpenSummaryPanel : PatternEditorCommand
	{
		public override string Text
		{
			get
			{
				return Messages.CmdOpenSummaryPanel;
			}
		}

		public override void Exec(CommandData cmdData)
		{
			// The reference is used here without a null check. Query is what disables the command
			// when the reference is absent.
			UIServices.DocumentManager.OpenDocument(this.BaseElement.Attributes.GetPropertyValue<KBObjectReference>("summaryPanelReference").GetKBObject(this.BaseElement.Instance.Model), new OpenDocumentOptions());
		}
		
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			if (this.BaseElement.Attributes.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("summaryPanelReference") == null)
			{
				status.State = CommandState.Disabled;
			}
		}
	}
}
