/*
 * Adds an editor command that opens the summary panel named by the element's
 * "summaryPanelReference" attribute. Query disables the command when that reference is null.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers.Errors;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Properties;
using GarmeLin.GarroTix.Resources;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandOpenSummaryPanel : PatternEditorCommand
	{
		public override string Text
		{
			get { return Messages.CmdOpenSummaryPanel; }
		}

		public override void Exec(CommandData cmdData)
		{
			// The reference is resolved to a KB object against the pattern instance's model before
			// it is opened with default options.
			UIServices.DocumentManager.OpenDocument(
				(BaseElement.Attributes.GetPropertyValue<KBObjectReference>("summaryPanelReference").GetKBObject(BaseElement.Instance.Model)),
				new OpenDocumentOptions());
			
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			// Query only sets Disabled and otherwise leaves the incoming state unchanged.
			if (BaseElement.Attributes.GetPropertyValue<KBObjectReference>("summaryPanelReference") == null)
				status.State = CommandState.Disabled;
		}


	}
}
