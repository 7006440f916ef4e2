/*
 * Adapts the Common EnableAddItemVisibleResolver to this builder. It supplies the control type of
 * the ControlInfoNode that owns the property bag and the name of the property that stores that
 * type.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
	using Jalnora.SELDAZO.Common.Types;
	using Artech.Common.Properties;
	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
	
	public class EnableAddItemVisibleResolver : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.EnableAddItemVisibleResolver
	{
		// 001's resolver reads the control info through a proxy; this builder's proxy is ControlInfoResolverProxy.
		public EnableAddItemVisibleResolver() : base(ControlInfoResolverProxy.Instance)
		{
		}

		protected override LanviRaControlType_Enum GetControlType (IPropertyBag properties)
		{
			// The owning node, not the bag, is the source of the control type.
			return ((Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ControlInfoNode)Jalnora.SELDAZO.ObjectDesigner.Resolvers.ObjectDesignerResolverHelper.GetOwnerNode<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ControlInfoNode> (properties)).ControlType;
		}

		protected override System.String GetControlTypePropertyName ()
		{
			// This name matches the ControlInfoNode member that GetControlType reads.
			return "ControlType";
		}
	}
}
