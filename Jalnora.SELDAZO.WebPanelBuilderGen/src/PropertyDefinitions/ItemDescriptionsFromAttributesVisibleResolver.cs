/*
 * Adapts the Common ItemDescriptionFromAttributesVisibleResolver to this builder. The control type
 * and the attribute input type both come from the ControlInfoNode that owns the property bag. The
 * data-source-from definition passed to the base class is the builder's own singleton.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
	using Jalnora.SELDAZO.Common.Types;
	using Artech.Common.Properties;
	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
	using static Artech.Genexus.Common.Properties.ATT;
	
	public class ItemDescriptionsFromAttributesVisibleResolver : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ItemDescriptionFromAttributesVisibleResolver
	{
		protected override LanviRaControlType_Enum GetControlType (IPropertyBag properties)
		{
			return ((Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ControlInfoNode)Jalnora.SELDAZO.ObjectDesigner.Resolvers.ObjectDesignerResolverHelper.GetOwnerNode<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ControlInfoNode> (properties)).ControlType;
		}

		protected override Artech.Genexus.Common.Properties.ATT.InputType_Enum GetInputType (IPropertyBag properties)
		{
			// InputType is the attribute input-type enum from the Artech ATT property set, read
			// straight off the owning node.
			return ((Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ControlInfoNode)Jalnora.SELDAZO.ObjectDesigner.Resolvers.ObjectDesignerResolverHelper.GetOwnerNode<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ControlInfoNode> (properties)).InputType;
		}

		protected override Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.DatasourceFromProperty GetDatasourceFromProperty ()
		{
			// Upcast so that the base class receives the builder's instance through the Common
			// type.
			return (Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.DatasourceFromProperty)Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.DatasourceFromProperty.Instance;
		}
	}
}
