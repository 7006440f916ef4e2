namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
	using Jalnora.Common.Properties;
	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
	
	/// <summary>
	/// Decides whether the enable-add-item option shows, based on the control type of the owning
	/// node.
	/// </summary>
	public class EnableAddItemVisibleResolver : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.EnableAddItemVisibleResolver
	{
		protected override LanviRaControlType_Enum GetControlType (IPropertyBag properties)
		{
			return ((Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ControlInfoNode)Jalnora.SELDAZO.WebPanelBuilderGen.CommonHelpers.GetOwnerNode<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ControlInfoNode> (properties)).ControlType;
		}

		protected override System.String GetControlTypePropertyName ()
		{
			// If the ControlType property is renamed, this string must change too.
			return "ControlType";
		}
	}
}
