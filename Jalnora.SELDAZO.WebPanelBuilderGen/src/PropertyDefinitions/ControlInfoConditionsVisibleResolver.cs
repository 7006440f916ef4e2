/*
 * Connects the common control-info conditions visibility resolver to this builder's nodes. Each
 * override finds the ControlInfoNode that owns the property bag and reads one of its values, so
 * the base class's visibility rules work on the node's current Suggest, ControlType and InputType.
 */
using Jalnora.SELDAZO.Common.Types;
using Artech.Common.Properties;
using static Artech.Genexus.Common.Properties.ATT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
    public class ControlInfoConditionsVisibleResolver : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ControlInfoConditionsVisibleResolver
    {
        protected override Suggest_Enum GetSuggestValue  (IPropertyBag properties) {return Jalnora.SELDAZO.ObjectDesigner.Resolvers.ObjectDesignerResolverHelper.GetOwnerNode<ControlInfoNode>(properties).Suggest; }
        protected override LanviRaControlType_Enum GetControlType(IPropertyBag properties) { return Jalnora.SELDAZO.ObjectDesigner.Resolvers.ObjectDesignerResolverHelper.GetOwnerNode<ControlInfoNode>(properties).ControlType; }
        protected override InputType_Enum GetInputType(IPropertyBag properties){return Jalnora.SELDAZO.ObjectDesigner.Resolvers.ObjectDesignerResolverHelper.GetOwnerNode<ControlInfoNode>(properties).InputType; }
        /// <summary>
        /// Gives the base class the shared DatasourceFromProperty instance; it is the same object
        /// for every bag.
        /// </summary>
        protected override Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.DatasourceFromProperty GetDatasourceFromProperty() { return DatasourceFromProperty.Instance;}
    }
}
