/*
 * Opens the summary panel referenced by the selected pattern element. Exec resolves the
 * summaryPanelReference property to a KB object within the pattern instance's model, then opens it
 * with default options. Query disables the command when that reference is null, so Exec is only
 * offered when a reference exists to resolve.
 */
using Jalnora.Architecture.Common;
using Jalnora.Architecture.Common.Helpers;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Architecture.UI.Framework.Helpers;
using Jalnora.Common.Helpers.Errors;
using Jalnora.Common.Properties;
using Jalnora.Common.Framework.Commands;
using Jalnora.Udm.Framework;

using Jalnora.Packages.Patterns.Custom;
using GarmeLin.WorkWithDevices;
using Jalnora.Packages.Patterns.Objects;
using GarmeLin.GarroTix.GeneratorsInfo;


namespace GarmeLin.GarroTix.Editor
{
	internal class CommandOpenSummaryPanel : PatternEditorCommand
	{
		public override string Text
		{
			get
			{
				return GarmeLin.GarroTix.Resources.Messages.CmdOpenSummaryPanel;  
			}
		}

		public override void Exec(CommandData cmdData)
		{
			var instance = BaseElement.Instance;
			KBModel model = instance.Model;
			PropertiesObject attributes = this.BaseElement.Attributes;
			// GetKBObject resolves the stored reference within the model of the pattern instance
			// that owns this element.
			var gxObj = attributes.GetPropertyValue<KBObjectReference>("summaryPanelReference").GetKBObject(model);
			UIServices.DocumentManager.OpenDocument(gxObj, new OpenDocumentOptions());
			
		}
		
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			// A non-null reference leaves the state unchanged, as in the pop-over command.
			if (BaseElement.Attributes.GetPropertyValue<KBObjectReference>("summaryPanelReference") == null)
			{
				status.State = CommandState.Disabled;
			}
		}
	}
}
