/*
 * A designer node captioned "Steps" that points to one fixed help page and offers exactly one
 * command, which creates a wizard step.
 */
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Commands;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The attribute hides the node's internal name and takes its icon from the Icons resources.
    /// </summary>
    [NodeDefinition("WizardSteps", false, "LanviRa.Resources.Icons, Steps_Wizard", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "WizardSteps")]   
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
        /// <summary>
        /// Because this is an iterator, each enumeration creates a new command instance instead of
        /// reusing one.
        /// </summary>
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            yield return new CommandCreateWizardStep();
        }
    }
}
