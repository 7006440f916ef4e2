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

		// The settings belong to the dynamic layout generator (as the web panel designer's settings name theirs).
		public override System.Guid Id
		{
			get { return WebPanelDesignerDynamicLayoutEntryPoint._Id; }
		}
	}
}
