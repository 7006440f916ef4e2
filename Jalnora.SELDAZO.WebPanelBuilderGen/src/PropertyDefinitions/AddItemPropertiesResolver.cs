/*
 * Adapts the Common AddItemPropertiesResolver to this builder. It overrides two hooks: one returns
 * the control type of the ControlInfoNode that owns the property bag, and the other returns the
 * name of the property that holds that type.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
	using Jalnora.SELDAZO.Common.Types;
	using Artech.Common.Properties;
	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
	
	public class AddItemPropertiesResolver : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.AddItemPropertiesResolver
	{
		// 001's resolver reads the control info through a proxy; this builder's proxy is ControlInfoResolverProxy.
		public AddItemPropertiesResolver() : base(ControlInfoResolverProxy.Instance)
		{
		}

		protected override LanviRaControlType_Enum GetControlType (IPropertyBag properties)
		{
			// Reads the type from the node that owns the property bag, not from the bag itself.
			return ((Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ControlInfoNode)Jalnora.SELDAZO.ObjectDesigner.Resolvers.ObjectDesignerResolverHelper.GetOwnerNode<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ControlInfoNode> (properties)).ControlType;
		}

		protected override System.String GetControlTypePropertyName ()
		{
			return "ControlType";
		}
	}
}
