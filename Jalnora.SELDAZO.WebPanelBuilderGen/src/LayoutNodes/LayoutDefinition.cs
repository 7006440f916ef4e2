/*
 * Declares four designer node types, each registered through a NodeDefinition attribute with its
 * element name and display options. Only the action node adds behaviour: it implements the
 * method-properties contract, where loading does nothing and saving forwards to the node's own
 * SaveProperties. The layout content node creates and matches the variable and action nodes when
 * it synchronizes slot definitions.
 */
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using LanviRa.Utils.UI;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes
{
     [NodeDefinition("LayoutDefinitionAction", InternalNameVisible = false)]
    class LayoutDefinitionActionNode : BaseDesignerNode, IMethodPropertiesNode
    {
        #region IMethodPropertiesNode Members

        /// <summary>
        /// Loading is left empty, so the alertOnError flag has no effect.
        /// </summary>
        void IMethodPropertiesNode.LoadProperties(bool alertOnError)
        {
        }

        void IMethodPropertiesNode.SaveProperties()
        {
            this.SaveProperties();
        }

        #endregion
    }

    [NodeDefinition("LayoutDefinitionVariable", InternalNameVisible = false)]
    class LayoutDefinitionVariableNode : BaseDesignerNode
    {
    }

    [NodeDefinition("LayoutHandler")]
    class PanelHandlerNode : BaseDesignerNode
    {
    }

    [NodeDefinition("ControlOnPostBackEvent", false, typeof(Icons), "ControlOnPostBackEvent", InternalNameVisible=false)]
    class PostBackEventNode : BaseDesignerNode
    {

    }
}
