/*
 * Opens the summary panel that the element refers to. Exec reads summaryPanelReference and
 * resolves it against the instance's model with GetKBObject before opening it. Query disables the
 * command when that reference is null.
 */
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Common.Properties;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common.Objects;

using Messages = GarmeLin.GarroTix.Resources.Messages;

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
            // The reference is resolved at the moment the command runs, so the panel that opens is
            // whatever the reference points to then. Exec does no null check of its own.
            UIServices.DocumentManager.OpenDocument(BaseElement.Attributes.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("summaryPanelReference").GetKBObject(BaseElement.Instance.Model), new OpenDocumentOptions());
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            // Only the null case sets the status; a non-null reference leaves the incoming state
            // unchanged.
            if (BaseElement.Attributes.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("summaryPanelReference") == null)
            {
                status.State = CommandState.Disabled;
            }
        }
    }
}
