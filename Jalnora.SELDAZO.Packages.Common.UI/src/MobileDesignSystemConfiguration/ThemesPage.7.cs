/*
 * Page of the mobile design system configuration where the user picks a preset. On activation it
 * selects the preset name stored in the shared options, or the first available preset, and loads
 * that preset's settings into the options. It then renders a preview and shows the preset's
 * description. The page HTML is generated on first request and cached afterwards.
 */
using System;
using System.Linq;
using LanviRa.Utils;
using LanviRa.Utils.UI.Controls;
using LanviRa.Utils.UI.HtmlWizard;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.Preview;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Packages.Common.UI.PreviewProviders;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.Common.Objects;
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
				if (m_html == null)
					m_html = new ThemesPageHtml(this).TransformText();
				return m_html;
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

		private partial class JavascriptMethods : LanviRa.Utils.UI.Controls.WebPage.IJavascriptMethods
		{

			public string JsNamespace
			{
				get
				{
					return "mobileDSCTheme";
				}
			}

			public LanviRa.Utils.UI.Controls.WebPage Parent
			{
				set
				{
					// The parent must be a ThemesPage or this cast throws; the other methods read
					// the options, preview frame and text elements through Page.
					Page = (ThemesPage)value;
				}
			}

			internal void Initialize()
			{
				string presetName = ((MobileDSCOptions)Page.MobileDSCContainer.Result).PresetName;
				if (!String.IsNullOrEmpty(presetName))
				{
					SelectPreset(presetName);
				}
				else
				{
					SelectPreset(MobileDSCController.GetAllPresetOptions().FirstOrDefault().Name);
				}				
			}

			public void SelectPreset(string presetName)
			{
				// Presets are matched by exact name. An unknown name falls back to the first
				// preset, but that preset is not loaded into the options and the preview is not
				// refreshed.
				SelectedPreset = MobileDSCController.GetAllPresetOptions().FirstOrDefault(p => p.Name == presetName);
				if (SelectedPreset != null)
				{
					((MobileDSCOptions)Page.MobileDSCContainer.Result).LoadFromPreset((Preset)SelectedPreset);
					UpdateSelectedPreset();
				}
				else
				{
					SelectedPreset = MobileDSCController.GetAllPresetOptions().FirstOrDefault();
				}
			}

			public void UpdateSelectedPreset()
			{
				Page.SetHtml(MobileDSCController.GetPreview((MobileDSCOptions)Page.MobileDSCContainer.Result, UIServices.KB.CurrentModel), Page.PreviewFrame);
				Page.SetText("presetDescription", ((Preset)SelectedPreset).Description);
			}
		}
	}
}
