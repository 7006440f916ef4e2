/*
 * Adapts the Common ToggleStylePropertyVisibleResolver to this builder. It takes the control type
 * from the owning ControlInfoNode and returns the name of the property that holds it.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
	using Jalnora.SELDAZO.Common.Types;
	using Artech.Common.Properties;
	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
	
	public class ToggleStylePropertyVisibleResolver : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ToggleStylePropertyVisibleResolver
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
	}
}
