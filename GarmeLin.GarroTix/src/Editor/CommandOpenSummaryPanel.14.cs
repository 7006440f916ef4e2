/*
 * Opens the summary panel linked to the selected pattern element. Exec resolves the element's
 * "summaryPanelReference" property against the instance's model to get the KBObject, then opens it
 * with default options. Query disables the command when that reference is null.
 */
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.UI.Framework.Designer;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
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
			PatternInstanceElement element = (PatternInstanceElement)this.BaseElement;
			// The reference is resolved against the model of the element's own instance rather
			// than opened directly.
			KBObject summaryPanel = ((PropertiesObject)element.Attributes).GetPropertyValue<KBObjectReference>("summaryPanelReference").GetKBObject(element.Instance.Model);

			UIServices.DocumentManager.OpenDocument(summaryPanel, new OpenDocumentOptions());
		}

		public override void Query(CommandData cmdData, Common.Framework.Commands.CommandStatus status)
		{
			// Nothing here sets Enabled, so a non-null reference keeps the incoming state.
			if (((PropertiesObject)((PatternInstanceElement)this.BaseElement).Attributes).GetPropertyValue<KBObjectReference>("summaryPanelReference") == null)
				status.State = CommandState.Disabled;
		}
	}
}
