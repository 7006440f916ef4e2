/*
 * Adapts the Common NewItemComponentParametersResolver to this builder. It supplies the control
 * type of the ControlInfoNode that owns the property bag and the name of the property that stores
 * it.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
	using Jalnora.SELDAZO.Common.Types;
	using Artech.Common.Properties;
	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
	
	public class NewItemComponentParametersResolver : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.NewItemComponentParametersResolver
	{
		// 001's resolver reads the control info through a proxy; this builder's proxy is ControlInfoResolverProxy.
		public NewItemComponentParametersResolver() : base(ControlInfoResolverProxy.Instance)
		{
		}

		protected override LanviRaControlType_Enum GetControlType (IPropertyBag properties)
		{
			// Finds the ControlInfoNode that owns the property bag and returns its ControlType,
			// not a value held in the bag itself.
			return ((Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ControlInfoNode)Jalnora.SELDAZO.ObjectDesigner.Resolvers.ObjectDesignerResolverHelper.GetOwnerNode<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ControlInfoNode> (properties)).ControlType;
		}

		protected override System.String GetControlTypePropertyName ()
		{
			return "ControlType";
		}
	}
}
