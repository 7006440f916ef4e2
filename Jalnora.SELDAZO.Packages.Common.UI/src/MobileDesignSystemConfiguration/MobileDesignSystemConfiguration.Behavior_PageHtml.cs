/*
 * Design-system page of the mobile configuration wizard. Its HTML is generated once and cached. A
 * nested object exposed to script under the "mobileDSCTheme" namespace drives preset selection. On
 * each activation it picks the preset already stored in the container's result, or the first
 * preset option when none is stored. It loads that preset into the result, renders a preview into
 * the preview frame and shows the preset's description.
 */
namespace Jalnora.SELDAZO.Packages.Common.UI.MobileDesignSystemConfiguration
{
	using System.Linq;
	using Jalnora.SELDAZO.SDPanelBuilderGen.MobileDesignSystemConfiguration;
	using LanviRa.Utils.UI;
	using LanviRa.Utils.UI.Controls;
using CefSharp.WinForms;
using CefSharp;
using LanviRa.Utils.UI.HtmlWizard;

	public class ThemesPage : Page
	{
		private string m_html;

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
				// The template is transformed only on the first read, and later reads return the
				// same cached string.
				if (m_html == null)
					m_html = new ThemesPageHtml(this).TransformText();
				return m_html;
			}
		}

		public ThemesPage(Container container) : base(container, new JavascriptMethods()) { }

		public override void OnActivate()
		{
			((JavascriptMethods)this.JavascriptMethodsClass).Initialize();
			base.OnActivate();
		}

		class JavascriptMethods : WebPage.IJavascriptMethods
		{
			private ThemesPage Page;
			private Preset SelectedPreset;

			public string JsNamespace { get { return "mobileDSCTheme"; } }

			public WebPage Parent
			{
				get { return this.Page; }
				// A non-null parent that is not a ThemesPage makes this cast throw
				// InvalidCastException.
				set { this.Page = (ThemesPage)value; }
			}

			internal void Initialize()
			{
				string presetName = this.Page.MobileDSCContainer.Result.PresetName;
				if (!string.IsNullOrEmpty(presetName))
					SelectPreset(presetName);
				else
					SelectPreset(MobileDSCController.GetAllPresetOptions().FirstOrDefault().Name);
			}

			public void SelectPreset(string presetName)
			{
				// The lookup is an exact, case-sensitive name match, and when nothing matches, the
				// code below falls back to the first preset option.
				this.SelectedPreset = MobileDSCController.GetAllPresetOptions().FirstOrDefault(p => p.Name == presetName);
				
				if (this.SelectedPreset != null)
				{
					// The preset is loaded into the shared result before the preview is rendered,
					// because the preview is built from that result.
					this.Page.MobileDSCContainer.Result.LoadFromPreset(this.SelectedPreset);
					UpdateSelectedPreset();
					return;
				}
					
				this.SelectedPreset = MobileDSCController.GetAllPresetOptions().FirstOrDefault();
				this.Page.MobileDSCContainer.Result.LoadFromPreset(this.SelectedPreset);
				UpdateSelectedPreset();
			}

			public void UpdateSelectedPreset()
			{
				this.Page.SetHtml(MobileDSCController.GetPreview(this.Page.MobileDSCContainer.Result, Artech.Architecture.UI.Framework.Services.UIServices.KB.CurrentModel), this.Page.PreviewFrame);
				// The description comes from the preset chosen above, so it matches the preview
				// just rendered.
				this.Page.SetText("presetDescription", SelectedPreset.Description);
			}
		}
	}
}
