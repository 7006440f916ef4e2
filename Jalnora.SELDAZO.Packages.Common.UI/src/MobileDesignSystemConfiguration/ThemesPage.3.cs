/*
 * Handles the preset-selection step of the mobile design system wizard. Its HTML is generated once
 * and cached. Each activation runs the script bridge's Initialize, which picks a preset and loads
 * its settings into the options object held by the page's container. Initialize then refreshes the
 * preview frame and the preset description text.
 */
using System.Linq;
using System.Runtime.CompilerServices;
using Jalnora.SELDAZO.SDPanelBuilderGen.MobileDesignSystemConfiguration;
using LanviRa.Utils.UI.HtmlWizard;

namespace Jalnora.SELDAZO.Packages.Common.UI.MobileDesignSystemConfiguration
{
	public partial class ThemesPage : Page
	{

		public override string Description
		{
			 [MethodImpl(MethodImplOptions.NoInlining)] get { return "Design System"; }
		}

		public override string Html
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// The markup is built on first access, and later reads reuse the cached string.
				if (m_html == null)
					m_html = new ThemesPageHtml(this).TransformText();

				return m_html;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)] public ThemesPage(Container container) : base(container, new JavascriptMethods()) { }

		/// <summary>
		/// Initialize runs before base.OnActivate, so the options and preview already reflect a
		/// preset when base activation runs.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)] public override void OnActivate()
		{
			((JavascriptMethods) JavascriptMethodsClass).Initialize();
			base.OnActivate();
		}

		private partial class JavascriptMethods : IJavascriptMethods
		{

			public string JsNamespace
			{
				[MethodImpl(MethodImplOptions.NoInlining)] get { return "mobileDSCTheme"; }
			}

			public LanviRa.Utils.UI.Controls.WebPage Parent
			{
				[MethodImpl(MethodImplOptions.NoInlining)] set { this.Page = (ThemesPage) value; }
				[MethodImpl(MethodImplOptions.NoInlining)] get { return this.Page; }
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal void Initialize()
			{
				string presetName = ((MobileDSCOptions)Page.MobileDSCContainer.Result).PresetName;
				// A preset name already stored in the options wins; otherwise the first available
				// preset is selected.
				if (!string.IsNullOrEmpty(presetName))
					SelectPreset(presetName);
				else
					SelectPreset(MobileDSCController.GetAllPresetOptions().FirstOrDefault().Name);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public void SelectPreset(string presetName)
			{
				SelectedPreset = MobileDSCController.GetAllPresetOptions().FirstOrDefault(p => p.Name == presetName);
				// An unknown name, such as one not among the current presets, falls back to the
				// first preset.
				if (SelectedPreset == null)
					SelectedPreset = MobileDSCController.GetAllPresetOptions().FirstOrDefault();

				((MobileDSCOptions)Page.MobileDSCContainer.Result).LoadFromPreset((Preset)SelectedPreset);
				UpdateSelectedPreset();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public void UpdateSelectedPreset()
			{
				// The preview is rendered from the options object that LoadFromPreset has just
				// filled, so this call must come after the load.
				Page.SetHtml(MobileDSCController.GetPreview((MobileDSCOptions)Page.MobileDSCContainer.Result, Jalnora.Architecture.UI.Framework.Services.UIServices.KB.CurrentModel), Page.PreviewFrame);
				Page.SetText("presetDescription", ((Preset)SelectedPreset).Description);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public JavascriptMethods()
			{
			}
		}
	}
}
