/*
 * Editor command that opens the summary panel: Exec resolves the "summaryPanelReference" property
 * against the instance's model and opens the resulting KBObject. Query disables the command while
 * that reference is null.
 */
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Custom;
using Messages = GarmeLin.GarroTix.Resources.Messages;
using Artech.Architecture.UI.Framework.Services;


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

        public override void Exec(Common.Framework.Commands.CommandData cmdData)
        {
            // GetKBObject is called on the reference without a null check, so Exec relies on Query
            // having disabled the command when the reference is missing.
            UIServices.DocumentManager.OpenDocument(BaseElement.Attributes.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("summaryPanelReference").GetKBObject(BaseElement.Instance.Model), new OpenDocumentOptions());
        }

        public override void Query(Common.Framework.Commands.CommandData cmdData, Common.Framework.Commands.CommandStatus status)
        {
            // The state is set only to Disabled here; a present reference leaves the incoming
            // state unchanged.
            if (BaseElement.Attributes.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("summaryPanelReference") == null)
                status.State = Common.Framework.Commands.CommandState.Disabled;
        }

    }
}
