/*
 * Adapts the Common PropertyVisibleIfDataProviderDatasourceUsed rule to this builder. The control
 * type comes from the ControlInfoNode that owns the property bag. The data-source-from definition
 * is the builder's own singleton.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
	using Jalnora.SELDAZO.Common.Types;
	using Artech.Common.Properties;
	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
	
	public class PropertyVisibleIfDataProviderDatasourceUsed : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.PropertyVisibleIfDataProviderDatasourceUsed
	{
		protected override LanviRaControlType_Enum GetControlType (IPropertyBag properties)
		{
			// The control type is read from the owning node, not from the bag.
			return ((Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ControlInfoNode)Jalnora.SELDAZO.ObjectDesigner.Resolvers.ObjectDesignerResolverHelper.GetOwnerNode<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ControlInfoNode> (properties)).ControlType;
		}

		protected override Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.DatasourceFromProperty GetDatasourceFromProperty ()
		{
			// Upcast to the Common type that the base class expects.
			return (Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.DatasourceFromProperty)Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.DatasourceFromProperty.Instance;
		}
	}
}
