/*
 * Defines the container node that groups wizard steps. It has a hidden internal name, the fixed
 * caption "Steps" and a fixed help page id.
 */
using Jalnora.Architecture.Common;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Location;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Jalnora.Udm.Framework;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("WizardSteps", false, "Steps_wizard", InternalNameVisible = false, InternalNameDescription = "WizardSteps")]
    public class WizardStepsNode : BaseDesignerNode
    {
        /// <summary>
        /// The caption is constant, so it never depends on the node's properties or children.
        /// </summary>
        public override string InternalCaption
        {
            get { return "Steps"; }
        }

        public override int GetHelpPageId()
        {
            return 21510;
        }
    }
}
