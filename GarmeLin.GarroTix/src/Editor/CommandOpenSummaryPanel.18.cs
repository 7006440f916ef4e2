/*
 * Opens the summary panel that the selected element's summaryPanelReference points to, and
 * disables the command while that reference is null.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.GarroTix.Resources;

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
			// The stored reference is resolved against the pattern instance's model with
			// GetKBObject before the document manager opens it.
			UIServices.DocumentManager.OpenDocument(((PropertiesObject)BaseElement.Attributes).GetPropertyValue<KBObjectReference>("summaryPanelReference").GetKBObject(BaseElement.Instance.Model), new OpenDocumentOptions());
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			// Any non-null reference leaves the status unchanged.
			if (((PropertiesObject)BaseElement.Attributes).GetPropertyValue<KBObjectReference>("summaryPanelReference") == null)
			{
				status.State = CommandState.Disabled;
			}
		}
	}
}
