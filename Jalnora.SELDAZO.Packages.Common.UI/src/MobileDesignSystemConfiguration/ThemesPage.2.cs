/*
 * Renders the mobile Design System page once and caches the HTML. Activation runs the JavaScript
 * helper's Initialize before the base activation. Initialize picks a preset, and SelectPreset
 * resolves it against the controller's preset options and loads it into the container's
 * MobileDSCOptions. UpdateSelectedPreset then refreshes the preview frame and the description text
 * from those options.
 */
using System.Linq;
using LanviRa.Utils.UI.Controls;
using LanviRa.Utils.UI.HtmlWizard;
using Jalnora.SELDAZO.SDPanelBuilderGen.MobileDesignSystemConfiguration;

namespace Jalnora.SELDAZO.Packages.Common.UI.MobileDesignSystemConfiguration
{
	public partial class ThemesPage : Page
	{
		public override string Description
		{
			get
			{
				return "Design System";
			}
		}

		public override string Html
		{
			get
			{
				// The template is rendered only on first access, and later reads return the stored
				// string.
				return m_html ?? (m_html = new ThemesPageHtml(this).TransformText());
			}
		}

		public ThemesPage(Container container)
			: base(container, new JavascriptMethods())
		{
		}

		public override void OnActivate()
		{
			((JavascriptMethods)JavascriptMethodsClass).Initialize();
			base.OnActivate();
		}

		private partial class JavascriptMethods : WebPage.IJavascriptMethods
		{
			public string JsNamespace
			{
				get
				{
					return "mobileDSCTheme";
				}
			}

			public WebPage Parent
			{
				set
				{
					Page = (ThemesPage)value;
				}
				get
				{
					return Page;
				}
			}

			internal void Initialize()
			{
#pragma warning disable CS0162 // Se ha detectado código inalcanzable
				if (true)
				{
					var presetName = ((MobileDSCOptions)Page.MobileDSCContainer.Result).PresetName;
					// A preset name already stored in the options is selected again; otherwise the
					// first available preset is used.
					if (!string.IsNullOrEmpty(presetName))
						SelectPreset(presetName);
					else
						SelectPreset(MobileDSCController.GetAllPresetOptions().FirstOrDefault().Name);
				}
#pragma warning restore CS0162 // Se ha detectado código inalcanzable
			}

			public void SelectPreset(string presetName)
			{
#pragma warning disable CS0162 // Se ha detectado código inalcanzable
				if (true)
				{
					SelectedPreset = MobileDSCController.GetAllPresetOptions().FirstOrDefault(p => p.Name == presetName);
				}
#pragma warning restore CS0162 // Se ha detectado código inalcanzable

				// An unknown name falls back to the first preset option.
				if (SelectedPreset == null)
					SelectedPreset = MobileDSCController.GetAllPresetOptions().FirstOrDefault();

				((MobileDSCOptions)Page.MobileDSCContainer.Result).LoadFromPreset((Preset)SelectedPreset);
				// Must come after LoadFromPreset, because the preview is generated from the
				// options that call just filled.
				UpdateSelectedPreset();
			}

			public void UpdateSelectedPreset()
			{
				Page.SetHtml(MobileDSCController.GetPreview((MobileDSCOptions)Page.MobileDSCContainer.Result, Jalnora.Architecture.UI.Framework.Services.UIServices.KB.CurrentModel), Page.PreviewFrame);
				Page.SetText("presetDescription", ((Preset)SelectedPreset).Description);
			}
		}
	}
}
