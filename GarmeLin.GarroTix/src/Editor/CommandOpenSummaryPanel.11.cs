/*
 * Opens the summary panel named by the element's summaryPanelReference property. Exec resolves
 * that reference to a KB object, and Query disables the command when the reference is null.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Packages.Patterns.Custom;
using GarmeLin.GarroTix.Resources;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandOpenSummaryPanel : PatternEditorCommand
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
			// The reference is resolved against BaseElement.Instance.Model and dereferenced
			// without a null check, relying on Query having disabled the command when it is null.
			UIServices.DocumentManager.
					OpenDocument(((PropertiesObject)BaseElement.Attributes).GetPropertyValue<KBObjectReference>("summaryPanelReference").GetKBObject(BaseElement.Instance.Model),
					new OpenDocumentOptions());
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			// Only the null case sets a state; a non-null reference leaves status as the caller
			// passed it.
			if (((PropertiesObject)BaseElement.Attributes).GetPropertyValue<KBObjectReference>("summaryPanelReference") == null)
			{
				status.State = Jalnora.Common.Framework.Commands.CommandState.Disabled;
			}
		}
	}
}
