/*
 * Backs the Colors page: the browser page calls the nested methods under the "colors" namespace,
 * and each call updates the shared options object held in the container's Result. Choosing a
 * scheme copies its colors into the options, sends them as JSON through the "colorSchemeChanged"
 * event and rerenders the preview frame. Editing a single color only rerenders the preview.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using CefSharp;
using Newtonsoft.Json;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.SDPanelBuilderGen.MobileDesignSystemConfiguration;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.UI.Controls;
using LanviRa.Utils.UI.HtmlWizard;

namespace Jalnora.SELDAZO.Packages.Common.UI.MobileDesignSystemConfiguration
{
	public class ColorsPage : Page
	{
		public MobileDSCOptions Result => (MobileDSCOptions)MobileDSCContainer.Result;
		public string ThemeName => Result.ThemeName;

		public ColorsPage(Container container) : base(container, new JavascriptMethods())
		{
			OptionsPageHtml = new ColorsPageHtml(this);
		}

		public override string Description => "Colors";

		public override string Html => OptionsPageHtml.Html;

		/// <summary>
		/// Calls SetColorScheme directly, bypassing the same-name check in SelectColorScheme, so
		/// each activation resends the current scheme and preview.
		/// </summary>
		public override void OnActivate()
		{
			((JavascriptMethods) JavascriptMethodsClass).SetColorScheme(Result.ColorSchemeName);
			base.OnActivate();
		}

		private class JavascriptMethods : WebPage.IJavascriptMethods
		{
			private ColorsPage ColorsPage;

			public string JsNamespace => "colors";
			/// <summary>
			/// The cast requires a ColorsPage as Parent, and the callbacks dereference ColorsPage,
			/// so it must be assigned before they run.
			/// </summary>
			public WebPage Parent { get => ColorsPage; set => ColorsPage = (ColorsPage)value; }

			public void ColorSchemeClicked(string colorSchemeName)
			{
				SelectColorScheme(colorSchemeName);
			}

			public void ColorItemChanged(string colorName, string value)
			{
				var c = ((MobileDSCOptions) ColorsPage.Result)
					.SelectedColors.FirstOrDefault(x => x.Name == colorName);
				if (c != null)
				{
					c.Value = value;
				}
				// Runs even when no color matches colorName, so an unknown name changes nothing
				// but still refreshes the preview.
				UpdatePreview();
			}

			public void SelectColorScheme(string colorSchemeName)
			{
				// Clicking the active scheme, or a name absent from the current theme's schemes,
				// does nothing.
				if (ColorsPage.Result.ColorSchemeName == colorSchemeName)
				{
					return;
				}

				if (MobileDSCController.GetColorSchemes(ColorsPage.ThemeName)
					.Find(x => x.Name == colorSchemeName) == null)
				{
					return;
				}
				SetColorScheme(colorSchemeName);
			}

			public void SetColorScheme(string colorSchemeName)
			{
				((MobileDSCOptions) ColorsPage.Result).ColorSchemeName = colorSchemeName;
				((MobileDSCOptions) ColorsPage.Result).SetColorsFromScheme();

				var scheme = new ColorScheme
				{
					Id = colorSchemeName,
					Colors = new List<ColorValue>(MobileDSCController.GetThemeColors
							(ColorsPage.ThemeName)
						.Select(x => new ColorValue
						{
							Id = x.Name,
							Value = string.Empty,
							Enabled = false,
						}))
				};

				// Values are matched by name in SelectedColors, read after SetColorsFromScheme has
				// run.
				foreach (var item in scheme.Colors)
				{
					item.Value = ((MobileDSCOptions) ColorsPage.Result)
						.SelectedColors.FirstOrDefault(x => x.Name == item.Id).Value;
					item.Enabled = true;
				}
				var str = JsonConvert.SerializeObject(scheme);

				ColorsPage.RaiseEvent("colorSchemeChanged", str);
				UpdatePreview();
			}

			public void UpdatePreview()
			{
				// Replaces the frame's HTML with a preview built from the full options and the
				// current model.
				ColorsPage.SetHtml(MobileDSCController.GetPreview((MobileDSCOptions)ColorsPage.MobileDSCContainer.Result, UIServices.KB.CurrentModel), ColorsPage.PreviewFrame);
			}

			public JavascriptMethods()
			{
			}

			private class ColorScheme
			{
				public string Id { get; set; }
				public List<ColorValue> Colors { get; set; }
			}

			private class ColorValue
			{
				public string Id { get; set; }
				public string Value { get; set; }
				public bool Enabled { get; set; }
			}
		}
	}
}
