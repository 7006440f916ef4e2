/*
 * Groups the UI elements of a dynamic layout. Its children can be variables, single actions,
 * textblocks, attributes groups and actions groups. The root node walks these children to build
 * the unused-items section, to remap names in an edited layout and to list the customizable
 * fields.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Packages.Patterns.WorkWithDevices.Objects;

using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes
{
    #region NodeDefinition
    // The root finds this node by type and walks its Children, so the order of the children sets
    // the order of the cells in the unused section.
    [NodeDefinition("LayoutDefinitionUIElementsNode", false, "Layout", InternalNameVisible = false, Description = "Components")]
    [ChildDefinition(typeof(LayoutDefinitionVariableNode), true, true)]
    [ChildDefinition(typeof(LayoutDefinitionActionNode), true, true)]
    [ChildDefinition(typeof(LayoutDefinitionTextblockNode), true, true)]
    [ChildDefinition(typeof(LayoutDefinitionAttributesNode), true, true)]
    [ChildDefinition(typeof(LayoutDefinitionActionsNode), true, true)]
    #endregion
    public class LayoutDefinitionUIElementsNode : BaseDesignerNode
    {
        public LayoutDefinitionUIElementsNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
            : base(parent, formDesignerPart)
        {
        }
        
		public override int GetHelpPageId()
		{
			return 20788;
		}
	}
}
