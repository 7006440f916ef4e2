/*
 * Adapts the Common ItemImageFromAttributesVisibleResolver to this builder. It supplies the
 * control type and the data-source-from value read from the ControlInfoNode that owns the property
 * bag. It also returns the names of the two properties that hold them.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
	using Jalnora.SELDAZO.Common.Types;
	using Artech.Common.Properties;
	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
	
	public class ItemImageFromAttributesVisibleResolver : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ItemImageFromAttributesVisibleResolver
	{
		protected override LanviRaControlType_Enum GetControlType (IPropertyBag properties)
		{
			// The owning node, not the bag, is the source of the control type.
			return ((Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ControlInfoNode)Jalnora.SELDAZO.ObjectDesigner.Resolvers.ObjectDesignerResolverHelper.GetOwnerNode<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ControlInfoNode> (properties)).ControlType;
		}

		protected override System.String GetControlTypePropertyName ()
		{
			return "ControlType";
		}

		protected override System.String GetDataSourceFromPropertyName ()
		{
			// This name matches the ControlInfoNode member read by LoadDataSourceFromString.
			return "DataSourceFrom";
		}

		protected override Jalnora.SELDAZO.Common.Types.ControlDataSourceFrom_Enum LoadDataSourceFromString (IPropertyBag properties)
		{
			// The enum value comes straight from the node; nothing is converted from a string.
			return ((Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ControlInfoNode)Jalnora.SELDAZO.ObjectDesigner.Resolvers.ObjectDesignerResolverHelper.GetOwnerNode<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ControlInfoNode> (properties)).DataSourceFrom;
		}
	}
}
