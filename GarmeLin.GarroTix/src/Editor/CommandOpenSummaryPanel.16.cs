/*
 * Opens the summary panel referenced by the selected element. Exec resolves its
 * "summaryPanelReference" against the instance's model to get the object, and Query disables the
 * command when that reference is absent.
 */
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common.Objects;
using GarmeLin.GarroTix.Resources;
using Artech.Packages.Patterns.Custom;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Objects;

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
            // The reference is first turned into an object through the instance's model, then
            // opened; a null reference is the case Query disables.
            UIServices.DocumentManager.OpenDocument(BaseElement.Attributes.GetPropertyValue<KBObjectReference>("summaryPanelReference").GetKBObject(BaseElement.Instance.Model), new OpenDocumentOptions());
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            // As in the pop-over command, a non-null reference leaves status unchanged rather than
            // setting it to Enabled.
            if (BaseElement.Attributes.GetPropertyValue<KBObjectReference>("summaryPanelReference") == null)
            {
                status.State = CommandState.Disabled;
                return;
            }
        }
    }
}
