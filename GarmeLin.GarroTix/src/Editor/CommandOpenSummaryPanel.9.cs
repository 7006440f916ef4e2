/*
 * Opens the summary panel that the element's summaryPanelReference points to, and disables the
 * command while that reference is unset.
 */
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Udm.Framework;
using Artech.Packages.Patterns.Custom;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.Common.Objects;


namespace GarmeLin.GarroTix.Editor
{
	internal class CommandOpenSummaryPanel : PatternEditorCommand
	{
		public override string Text
		{
			get { return GarmeLin.GarroTix.Resources.Messages.CmdOpenSummaryPanel; }
		}

		public override void Exec(CommandData cmdData)
		{
			// The stored reference is resolved into a knowledge base object through the pattern
			// instance's model before opening; Query tests this same property for null.
			UIServices.DocumentManager.OpenDocument(((Jalnora.Common.Properties.PropertiesObject)(this.BaseElement.Attributes)).GetPropertyValue<KBObjectReference>("summaryPanelReference").GetKBObject(this.BaseElement.Instance.Model), new OpenDocumentOptions());
		}


		public override void Query(CommandData cmdData, CommandStatus status)
		{
			// Only the null case changes the state; otherwise the incoming status is left as it
			// is.
			if (((PropertiesObject)this.BaseElement.Attributes).GetPropertyValue<KBObjectReference>("summaryPanelReference") == null)
				status.State = CommandState.Disabled;		
		}

	}
}
