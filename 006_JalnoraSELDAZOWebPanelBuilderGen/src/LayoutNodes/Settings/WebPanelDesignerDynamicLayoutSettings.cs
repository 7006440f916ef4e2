namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.Settings
{
	/// <summary>
	/// Settings node for the dynamic layout; adds nothing beyond the base designer node settings.
	/// </summary>
	internal class WebPanelDesignerDynamicLayoutSettings : Jalnora.SELDAZO.ObjectDesigner.UDM.Settings.BaseDesignerNodeSettings
	{
		public WebPanelDesignerDynamicLayoutSettings()
		{
		}
	}
}
