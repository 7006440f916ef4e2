/*
 * Adapts the Common DataProviderItemDescriptionsResolver to this builder. The control type comes
 * from the ControlInfoNode that owns the property bag. The data provider and data-source-from
 * property definitions handed to the base class are this builder's own singletons.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
	using Jalnora.SELDAZO.Common.Types;
	using Artech.Common.Properties;
	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
	
	public class DataProviderItemDescriptionsResolver : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.DataProviderItemDescriptionsResolver
	{
		protected override LanviRaControlType_Enum GetControlType (IPropertyBag properties)
		{
			// Looks up the ControlInfoNode that owns the bag and returns its ControlType.
			return ((Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ControlInfoNode)Jalnora.SELDAZO.ObjectDesigner.Resolvers.ObjectDesignerResolverHelper.GetOwnerNode<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ControlInfoNode> (properties)).ControlType;
		}

		protected override Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.DatasourceDataProviderProperty GetDatasourceDataproviderProperty ()
		{
			// Returns the builder's singleton, upcast to the Common property type that the base
			// class works with.
			return (Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.DatasourceDataProviderProperty)Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.DatasourceDataProviderProperty.Instance;
		}

		protected override Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.DatasourceFromProperty GetDatasourceFromProperty ()
		{
			// Same pattern as the data provider property: the builder's instance is passed on
			// under the Common type.
			return (Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.DatasourceFromProperty)Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.DatasourceFromProperty.Instance;
		}
	}
}
