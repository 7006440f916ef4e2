/*
 * Describes the designer node for wizard steps. The attribute registers it as "WizardSteps" with a
 * resource icon and its internal name hidden. It shows the caption "Steps", returns a fixed help
 * page id and offers one command.
 */
using System.Collections.Generic;

using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;

using ControlResources = LanviRa.Resources.Icons;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("WizardSteps", false, "LanviRa.Resources.Icons, Steps_Wizard", typeof(ControlResources), InternalNameVisible = false, InternalNameDescription = "WizardSteps")]
    public class WizardStepsNode : BaseDesignerNode, IGetCommands
    {
        public override string InternalCaption
        {
            get
            {
                return "Steps";
            }
        }

        public override int GetHelpPageId()
        {
            return 21510;
        }

        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // As an iterator, each enumeration yields a fresh command instance, and this is the
            // only one.
            yield return new CommandCreateWizardStep();
        }
    }
}
