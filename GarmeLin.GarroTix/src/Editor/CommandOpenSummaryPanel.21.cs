/*
 * Opens the summary panel that the element's "summaryPanelReference" attribute points to,
 * resolving that reference against the instance's model. The command is disabled when the
 * reference is unset.
 */
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Architecture.UI.Framework.Services;

namespace GarmeLin.GarroTix.Editor
{
    class CommandOpenSummaryPanel : PatternEditorCommand
    {
        #region Properties

        public override string Text
        {
            get
            {
                return Resources.Messages.CmdOpenSummaryPanel;
            }
        }
        #endregion Properties

        #region Public methods

        public override void Exec(CommandData cmdData)
        {
            // Exec calls GetKBObject on the reference without checking it; the null case is
            // handled in Query, which disables the command.
            UIServices.DocumentManager.OpenDocument(BaseElement.Attributes.GetPropertyValue<Architecture.Common.Objects.KBObjectReference>("summaryPanelReference").GetKBObject(BaseElement.Instance.Model), new OpenDocumentOptions());
        }
        public override void Query(CommandData cmdData, CommandStatus status)
        {
            // When a reference exists, the status is left unchanged rather than set to Enabled.
            if (BaseElement.Attributes.GetPropertyValue<Architecture.Common.Objects.KBObjectReference>("summaryPanelReference") == null)
                status.State = CommandState.Disabled;
        }
        #endregion Public methods
    }
}
