/*
 * Adapts the Common ItemFromDataproviderVisibleResolver to this builder. The control type and the
 * data-source-from value come from the ControlInfoNode that owns the property bag. The resolver
 * also names the DataProvider property and supplies this builder's data provider property
 * definition.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
	using Jalnora.SELDAZO.Common.Types;
	using Artech.Common.Properties;
	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
	
	public class ItemFromDataproviderVisibleResolver : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ItemFromDataproviderVisibleResolver
	{
		protected override LanviRaControlType_Enum GetControlType (IPropertyBag properties)
		{
			return ((Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ControlInfoNode)Jalnora.SELDAZO.ObjectDesigner.Resolvers.ObjectDesignerResolverHelper.GetOwnerNode<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ControlInfoNode> (properties)).ControlType;
		}

		protected override System.String GetControlTypePropertyName ()
		{
			return "ControlType";
		}

		protected override System.String GetDataProviderPropertyName ()
		{
			// This is the property name the base class is given for the data provider setting.
			return "DataProvider";
		}

		protected override Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.DatasourceDataProviderProperty GetDataProviderProperty ()
		{
			// Builds a fresh instance on each call, whereas the sibling resolvers use the shared
			// DatasourceDataProviderProperty.Instance.
			return new Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.DatasourceDataProviderProperty ();
		}

		protected override System.String GetDataSourceFromPropertyName ()
		{
			return "DataSourceFrom";
		}

		protected override Jalnora.SELDAZO.Common.Types.ControlDataSourceFrom_Enum LoadDataSourceFromString (IPropertyBag properties)
		{
			// Returns the node's DataSourceFrom enum directly, without parsing text.
			return ((Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ControlInfoNode)Jalnora.SELDAZO.ObjectDesigner.Resolvers.ObjectDesignerResolverHelper.GetOwnerNode<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ControlInfoNode> (properties)).DataSourceFrom;
		}
	}
}
