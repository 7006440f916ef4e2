/*
 * Adapts the Common NoResultsFoundTextVisibleResolver to this builder. It gives the base class the
 * control type of the owning ControlInfoNode and the name of the property that holds it.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
	using Jalnora.SELDAZO.Common.Types;
	using Artech.Common.Properties;
	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
	
	public class NoResultsFoundTextVisibleResolver : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.NoResultsFoundTextVisibleResolver
	{
		protected override LanviRaControlType_Enum GetControlType (IPropertyBag properties)
		{
			return ((Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ControlInfoNode)Jalnora.SELDAZO.ObjectDesigner.Resolvers.ObjectDesignerResolverHelper.GetOwnerNode<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ControlInfoNode> (properties)).ControlType;
		}

		protected override System.String GetControlTypePropertyName ()
		{
			// This name matches the node member read by GetControlType.
			return "ControlType";
		}
	}
}
