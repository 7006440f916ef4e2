/*
 * Opens the summary panel that the element's "summaryPanelReference" points to, resolving that
 * reference against the pattern instance's model. The command is disabled when no reference is
 * set.
 */
using Jalnora.Architecture.UI.Framework;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Framework.Commands;
using Jalnora.Packages.Patterns.Custom;
using GarmeLin.GarroTix.Resources;

namespace GarmeLin.GarroTix.Editor
{
	class CommandOpenSummaryPanel : PatternEditorCommand
	{
		public override string Text
		{
			get { return Messages.CmdOpenSummaryPanel; }
		}

		public override void Exec(CommandData cmdData)
		{
			// GetKBObject resolves the stored reference to the actual object in this instance's
			// model, and that object is opened with default options.
			UIServices.DocumentManager.OpenDocument(this.BaseElement.Attributes.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("summaryPanelReference").GetKBObject(this.BaseElement.Instance.Model), new OpenDocumentOptions());
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			// The state is enabled only when the reference exists, which Exec relies on before calling
			// GetKBObject.
			if (this.BaseElement.Attributes.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("summaryPanelReference") != null)
			{
				status.State = CommandState.Enabled;
			}
			else
			{
				// Setting Disabled explicitly keeps the command from being offered when the
				// reference is missing.
				status.State = CommandState.Disabled;
			}
		}
	}
}
