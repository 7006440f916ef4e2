/*
 * Adapts the Common ItemCategoryFromAttributesVisibleResolver to this builder. The base class gets
 * two values from here, the control type and the data-source-from setting. Both are read from the
 * ControlInfoNode that owns the property bag. The names of the properties that hold them are
 * returned as well.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
	using Jalnora.SELDAZO.Common.Types;
	using Artech.Common.Properties;
	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
	
	public class ItemCategoryFromAttributesVisibleResolver : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ItemCategoryFromAttributesVisibleResolver
	{
		protected override LanviRaControlType_Enum GetControlType (IPropertyBag properties)
		{
			return ((Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ControlInfoNode)Jalnora.SELDAZO.ObjectDesigner.Resolvers.ObjectDesignerResolverHelper.GetOwnerNode<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ControlInfoNode> (properties)).ControlType;
		}

		protected override System.String GetControlTypePropertyName ()
		{
			return "ControlType";
		}

		protected override System.String GetDataSourceFromPropertyName ()
		{
			// This name matches the ControlInfoNode member that LoadDataSourceFromString reads.
			return "DataSourceFrom";
		}

		protected override Jalnora.SELDAZO.Common.Types.ControlDataSourceFrom_Enum LoadDataSourceFromString (IPropertyBag properties)
		{
			// Returns the node's enum value as it is; nothing is parsed from text here.
			return ((Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ControlInfoNode)Jalnora.SELDAZO.ObjectDesigner.Resolvers.ObjectDesignerResolverHelper.GetOwnerNode<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ControlInfoNode> (properties)).DataSourceFrom;
		}
	}
}
