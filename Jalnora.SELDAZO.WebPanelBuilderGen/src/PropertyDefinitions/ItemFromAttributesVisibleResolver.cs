/*
 * Adapts the Common ItemFromAttributesVisibleResolver to this builder. It gives the base class the
 * control type and the data-source-from value of the ControlInfoNode that owns the property bag.
 * It also returns the names "ControlType" and "DataSourceFrom", the node members those values come
 * from.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
	using Jalnora.SELDAZO.Common.Types;
	using Artech.Common.Properties;
	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
	
	public class ItemFromAttributesVisibleResolver : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ItemFromAttributesVisibleResolver
	{
		protected override LanviRaControlType_Enum GetControlType (IPropertyBag properties)
		{
			return ((Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ControlInfoNode)Jalnora.SELDAZO.ObjectDesigner.Resolvers.ObjectDesignerResolverHelper.GetOwnerNode<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ControlInfoNode> (properties)).ControlType;
		}

		protected override System.String GetControlTypePropertyName ()
		{
			// This name matches the node member that GetControlType reads.
			return "ControlType";
		}

		protected override System.String GetDataSourceFromPropertyName ()
		{
			// This name matches the ControlInfoNode member that LoadDataSourceFromString reads.
			return "DataSourceFrom";
		}

		protected override Jalnora.SELDAZO.Common.Types.ControlDataSourceFrom_Enum LoadDataSourceFromString (IPropertyBag properties)
		{
			// Hands back the node's enum directly; no text is parsed.
			return ((Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ControlInfoNode)Jalnora.SELDAZO.ObjectDesigner.Resolvers.ObjectDesignerResolverHelper.GetOwnerNode<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ControlInfoNode> (properties)).DataSourceFrom;
		}
	}
}
