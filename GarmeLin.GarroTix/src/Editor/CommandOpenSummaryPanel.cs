/*
 * Opens the summary panel referenced by the element's summaryPanelReference attribute, the same
 * attribute CommandCreateSummaryPanel's Query checks off transaction nodes. Query sets None when
 * the reference is null and otherwise leaves the incoming state.
 */
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using GarmeLin.GarroTix.Resources;
using Artech.Packages.Patterns.Custom;
using Jalnora.SELDAZO.Common; 
using LanviRa.Resources;
using Artech.Common.Properties; 

namespace GarmeLin.GarroTix.Editor
{
    class CommandOpenSummaryPanel: PatternEditorCommand
    {

        public CommandOpenSummaryPanel(Artech.Packages.Patterns.Objects.PatternInstanceElement onElement)
            : base(onElement)
        {
           
        }
        public override string Text 
        { 
            get { return GarmeLin.GarroTix.Resources.Messages.CmdOpenSummaryPanel; } 
        }

        public override void Exec(CommandData cmdData)
        {
            // The stored reference is resolved against the model of the element's own instance
            // before it is opened.
            UIServices.DocumentManager.OpenDocument(BaseElement.Attributes.GetPropertyValue<Artech.Architecture.Common.Objects.KBObjectReference>("summaryPanelReference").GetKBObject(BaseElement.Instance.Model), 
                                                    new OpenDocumentOptions());
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            if (BaseElement.Attributes.GetPropertyValue<Artech.Architecture.Common.Objects.KBObjectReference>("summaryPanelReference") == null)
            {
                status.State = CommandState.None;
            }
        }
    }
}
