/*
 * Mobile design-system page whose HTML is generated once and cached, and whose nested
 * Javascript-callable methods handle preset selection. On activation the methods are initialized
 * from the stored preset name, which loads that preset's options into the shared result and
 * refreshes the preview frame and description text.
 */
using System.Linq;
using Artech.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.Packages.Common.UI;
using Jalnora.SELDAZO.SDPanelBuilderGen.MobileDesignSystemConfiguration;

namespace Jalnora.SELDAZO.Packages.Common.UI.MobileDesignSystemConfiguration
{
	public class ThemesPage : Page
	{
		public override string Description => "Design System";

		public override string Html
		{
			get
			{
				// The template is transformed only on first access; later reads return the cached
				// string.
				if (m_html == null)
				{
					var html = new ThemesPageHtml(this);
					m_html = html.TransformText();
				}

				return m_html;
			}
		}

		public ThemesPage(Container container) : base(container, new JavascriptMethods())
		{
		}

		public override void OnActivate()
		{
			((JavascriptMethods)JavascriptMethodsClass).Initialize();

			base.OnActivate();
		}

		private class JavascriptMethods : LanviRa.Utils.UI.Controls.WebPage.IJavascriptMethods
		{
			private Preset SelectedPreset;

			public string JsNamespace => "mobileDSCTheme";

			public Page Page { get; set; }

			public LanviRa.Utils.UI.Controls.WebPage Parent
			{
				get => Page;
				set => Page = (ThemesPage)value;
			}

			/// <summary>
			/// Initializes the javascript methods. It should be called after the HTML has loaded in the browser
			/// </summary>
			internal void Initialize()
			{
				string presetName = ((MobileDSCOptions)Page.MobileDSCContainer.Result).PresetName;

				// With no stored name, the first available preset is chosen.
				if (string.IsNullOrEmpty(presetName))
				{
					SelectPreset(MobileDSCController.GetAllPresetOptions().FirstOrDefault().Name);
				}
				else
					SelectPreset(presetName);
			}

			public void SelectPreset(string presetName)
			{
				SelectedPreset = MobileDSCController.GetAllPresetOptions()
					.FirstOrDefault(p => p.Name == presetName);
				// An unknown name falls back to the first preset, so a stale stored name still
				// yields a preset.
				if (SelectedPreset == null)
					SelectedPreset = MobileDSCController.GetAllPresetOptions().FirstOrDefault();

				((MobileDSCOptions)Page.MobileDSCContainer.Result).LoadFromPreset(SelectedPreset);
				UpdateSelectedPreset();
			}

			public void UpdateSelectedPreset()
			{
				// Renders a preview from the current options and model into the preview frame.
				Page.SetHtml(MobileDSCController.GetPreview((MobileDSCOptions)Page.MobileDSCContainer.Result,
						UIServices.KB.CurrentModel),
					Page.PreviewFrame);

				Page.SetText("presetDescription",
					((Preset)SelectedPreset).Description);
			}
		}
	}
}
