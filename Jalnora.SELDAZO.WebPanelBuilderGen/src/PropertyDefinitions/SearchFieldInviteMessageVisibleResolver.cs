/*
 * Adapts the Common SearchFieldInviteMessageVisibleResolver to this builder. It reads the control
 * type from the owning ControlInfoNode and returns the name of the property that holds it.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
	using Jalnora.SELDAZO.Common.Types;
	using Artech.Common.Properties;
	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
	
	public class SearchFieldInviteMessageVisibleResolver : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.SearchFieldInviteMessageVisibleResolver
	{
		protected override LanviRaControlType_Enum GetControlType (IPropertyBag properties)
		{
			// The control type comes from the node that owns the bag.
			return ((Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ControlInfoNode)Jalnora.SELDAZO.ObjectDesigner.Resolvers.ObjectDesignerResolverHelper.GetOwnerNode<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ControlInfoNode> (properties)).ControlType;
		}

		protected override System.String GetControlTypePropertyName ()
		{
			return "ControlType";
		}
	}
}
