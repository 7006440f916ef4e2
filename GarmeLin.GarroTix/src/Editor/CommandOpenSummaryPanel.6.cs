/*
 * Opens the summary panel that an element references, resolving the stored reference against the
 * instance's model, and disables the command when no reference is set.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;


namespace GarmeLin.GarroTix.Editor
{
	#region Command OpenSummaryPanel
	internal class CommandOpenSummaryPanel : PatternEditorCommand
	{
		public override string Text
		{
			get { return Resources.Messages.CmdOpenSummaryPanel; }
		}

		public override void Exec(CommandData cmdData)
		{
			PatternInstanceElement editorPropertiesElement = (PatternInstanceElement)this.BaseElement;

			// GetKBObject is called on the reference with no null check, so this call depends on
			// Query disabling the command when the reference is null.
			UIServices.DocumentManager.OpenDocument(
				((PropertiesObject)editorPropertiesElement.Attributes).GetPropertyValue<KBObjectReference>("summaryPanelReference").GetKBObject(editorPropertiesElement.Instance.Model), new OpenDocumentOptions());
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			PatternInstanceElement editorPropertiesElement = (PatternInstanceElement)this.BaseElement;

			// Only Disabled is ever set here; a non-null reference leaves the state untouched and
			// is not resolved.
			if (((PropertiesObject)editorPropertiesElement.Attributes).GetPropertyValue<KBObjectReference>("summaryPanelReference") == null)
				status.State = CommandState.Disabled;
		}
	}
	#endregion
}
