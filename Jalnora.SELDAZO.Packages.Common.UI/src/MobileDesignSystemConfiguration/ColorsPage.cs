/*
 * Runs the Colors page of a mobile design system setup, keeping the chosen color scheme and its
 * color values in the shared result and sending them to the page script. Script calls reach the
 * nested methods class under the "colors" namespace. Choosing a scheme resets the colors from that
 * scheme, while editing a color changes one value. Each path ends by rebuilding the preview HTML
 * from the current result.
 */
using Jalnora.SELDAZO.SDPanelBuilderGen.MobileDesignSystemConfiguration;
using Artech.Architecture.UI.Framework.Services;
using LanviRa.Utils;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.UI.Controls;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace Jalnora.SELDAZO.Packages.Common.UI.MobileDesignSystemConfiguration
{
	public class ColorsPage : Page
	{
		private readonly ColorsPageHtml OptionsPageHtml;

		public MobileDSCOptions Result => MobileDSCContainer.Result;

		public string ThemeName => Result.ThemeName;

		public ColorsPage(Container container) : base(container, new JavascriptMethods())
		{
			OptionsPageHtml = new ColorsPageHtml(this);
		}

		public override string Description => "Colors";

		public override string Html => OptionsPageHtml.Html;

		/// <summary>
		/// Before base activation runs, sends the stored scheme and its colors to the script again
		/// and refreshes the preview.
		/// </summary>
		public override void OnActivate()
		{
			((JavascriptMethods)JavascriptMethodsClass).SetColorScheme(Result.ColorSchemeName);
			base.OnActivate();
		}

		private class JavascriptMethods : IJavascriptMethods
		{
			private class ColorScheme
			{
				[JsonProperty("id")]
				public string Id;
				[JsonProperty("colors")]
				public List<ColorValue> Colors;
			}

			/// <summary>
			/// Set through Parent, and every handler reads it, so Parent must be assigned before
			/// the script calls any method.
			/// </summary>
			private ColorsPage ColorsPage;

			private class ColorValue
			{
				[JsonProperty("id")]
				public string Id;
				[JsonProperty("value")]
				public string Value;
				[JsonProperty("enabled")]
				public bool Enabled;
			}

			public string JsNamespace
			{
				get
				{
					return "colors";
				}
			}

			public WebPage Parent
			{
				get
				{
					return ColorsPage;
				}
				set
				{
					ColorsPage = (ColorsPage)value;
				}
			}

			public void ColorSchemeClicked(string colorSchemeName)
			{
				SelectColorScheme(colorSchemeName);
			}

			public void ColorItemChanged(string colorName, string value)
			{
				// If no selected color has this name, nothing changes, but the preview is still
				// rebuilt.
				var colorValue = ColorsPage.Result.SelectedColors.FirstOrDefault(c => c.Name == colorName);
				if (colorValue != null)
				{
					colorValue.Value = value;
				}

				UpdatePreview();
			}

			public void SelectColorScheme(string colorSchemeName)
			{
				// Choosing the current scheme again returns early, so edited colors are not reset;
				// unknown scheme names are ignored too.
				if (ColorsPage.Result.ColorSchemeName == colorSchemeName)
					return;

				var colorScheme = MobileDSCController.GetColorSchemes(ColorsPage.ThemeName).Find(x => x.Name == colorSchemeName);
				if (colorScheme == null)
					return;

				ColorsPage.Result.ColorSchemeName = colorSchemeName;
				ColorsPage.Result.SetColorsFromScheme();
				SetColorScheme(colorSchemeName);
			}


			public void SetColorScheme(string colorSchemeName)
			{
				ColorsPage.Result.ColorSchemeName = colorSchemeName;

				// Builds one entry for each theme color, in theme order; the loop below then fills
				// in each value.
				var data = new ColorScheme()
				{
					Id = colorSchemeName,
					Colors = new List<ColorValue>(MobileDSCController.GetThemeColors(ColorsPage.ThemeName).Select(x => new ColorValue()
					{
						Id = x.Name,
						Value = string.Empty,
						Enabled = false
					}))
				};

				foreach (ColorValue item in data.Colors)
				{
					// Each theme color name needs a matching entry in SelectedColors.
					item.Value = ColorsPage.Result.SelectedColors.FirstOrDefault(x => x.Name == item.Id).Value;
					item.Enabled = true;
				}

				string serializedObject = JsonConvert.SerializeObject(data);
				// The script receives JSON shaped as {"id": scheme, "colors": [{"id", "value",
				// "enabled"}]}.
				ColorsPage.RaiseEvent("colorSchemeChanged", serializedObject);

				UpdatePreview();
			}

			public void UpdatePreview()
			{

				string html = MobileDSCController.GetPreview(ColorsPage.MobileDSCContainer.Result, UIServices.KB.CurrentModel);
				ColorsPage.SetHtml(html, ColorsPage.PreviewFrame);
			}
		}
	}
}
