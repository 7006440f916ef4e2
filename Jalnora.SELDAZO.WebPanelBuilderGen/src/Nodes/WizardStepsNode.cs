/*
 * Container node whose children are WizardStepNode entries, with a fixed "Steps" caption.
 */
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Architecture.Common.Descriptors;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The two flags allow more than one step and set how children are created; each child's parent
    /// is this node.
    /// </summary>
    [ChildDefinition(typeof(WizardStepNode), true, true)]
    [NodeDefinition("WizardSteps", false, "Steps_wizard", InternalNameVisible = false, InternalNameDescription = "WizardSteps")]

    public class WizardStepsNode : BaseDesignerNode
    {
        public WizardStepsNode(BaseDesignerNode parent, FormDesignerPart part) : base(parent, part)
        {
        }

        public override string InternalCaption
        {
            get
            {
                return "Steps";
            }
        }

        #region BaseDesignerNode overrides

        public override int GetHelpPageId()
        {
            return 21510;
        }

        #endregion
    }
}
