/*
 * Opens the object that the element's summaryPanelReference points to and disables the command
 * while that reference is null.
 */
using GarmeLin.GarroTix.Resources;
using Artech.Packages.Patterns.Custom;
using Artech.Common.Framework.Commands;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.Common.Objects;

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
			// The reference is resolved to a KBObject against the instance's model before it
			// reaches the document manager.
			UIServices.DocumentManager.OpenDocument(
				BaseElement.Attributes.GetPropertyValue<KBObjectReference>("summaryPanelReference").GetKBObject(BaseElement.Instance.Model),
				new OpenDocumentOptions());
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			// Status changes only in the null case; otherwise the incoming state is kept.
			if (BaseElement.Attributes.GetPropertyValue<KBObjectReference>("summaryPanelReference") == null)
			{
				status.State = Jalnora.Common.Framework.Commands.CommandState.Disabled;
			}
		}
	}
}
