/*
 * Opens the KB object that the selected element's "summaryPanelReference" attribute points to.
 * Query disables the command when that reference is null.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Common.Properties;

using Messages = GarmeLin.GarroTix.Resources.Messages;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandOpenSummaryPanel : PatternEditorCommand
	{
		#region Public Properties

		public override string Text
		{
			get { return Messages.CmdOpenSummaryPanel; }
		}

		#endregion

		#region Public Methods

		public override void Exec(CommandData cmdData)
		{
			// The stored reference is resolved against the pattern instance's model before it is
			// handed to the document manager.
			UIServices.DocumentManager.OpenDocument((
				KBObject)BaseElement.Attributes.GetPropertyValue<KBObjectReference>("summaryPanelReference").GetKBObject(
				BaseElement.Instance.Model),
				new OpenDocumentOptions());
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			// When a reference exists, the status is left as it arrived, because only the null
			// case changes the state.
			if (BaseElement.Attributes.GetPropertyValue<KBObjectReference>("summaryPanelReference") == null)
				status.State = CommandState.Disabled;
		}
		#endregion
	}
}
