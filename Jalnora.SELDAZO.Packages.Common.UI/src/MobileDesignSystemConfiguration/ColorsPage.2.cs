/*
 * Implements a wizard page for choosing a color scheme and editing single colors of a mobile
 * design system, with all edits stored in the shared Result options. Browser-side calls arrive
 * through the nested JavascriptMethods class, registered under the "colors" namespace. Each change
 * updates Result, sends the scheme's colors back as JSON through a "colorSchemeChanged" event and
 * rebuilds the preview HTML.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.Common.Utils;
using Jalnora.SELDAZO.SDPanelBuilderGen.MobileDesignSystemConfiguration;
using CefSharp;
using LanviRa.Utils;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.UI.Controls;
using LanviRa.Utils.UI.HtmlWizard;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace Jalnora.SELDAZO.Packages.Common.UI.MobileDesignSystemConfiguration
{
	public class ColorsPage : Page
	{
		public MobileDSCOptions Result => MobileDSCContainer.Result;
		public string ThemeName => Result.ThemeName;
		public ColorsPage(Container container) : base(container, new JavascriptMethods())
		{
			OptionsPageHtml = new ColorsPageHtml(this);
		}
		public override string Description
		{
			get { return "Colors"; }
		}
		public override string Html => OptionsPageHtml.Html;

		/// <summary>
		/// Reapplies the stored scheme each time the page is shown, so the browser and preview
		/// match Result before base activation runs.
		/// </summary>
		public override void OnActivate()
		{
			((JavascriptMethods)JavascriptMethodsClass).SetColorScheme(Result.ColorSchemeName);
			base.OnActivate();
		}

		private class JavascriptMethods : WebPage.IJavascriptMethods
		{
			private ColorsPage ColorsPage;

			public string JsNamespace => "colors";
			/// <summary>
			/// The setter casts, so only a ColorsPage can be assigned as the parent.
			/// </summary>
			public WebPage Parent { get => ColorsPage; set => ColorsPage = (ColorsPage)value; }

			public void ColorSchemeClicked(string colorSchemeName)
			{
				SelectColorScheme(colorSchemeName);
			}
			public void ColorItemChanged(string colorName, string value)
			{
				// An unknown color name changes nothing, but the preview is still rebuilt.
				var colorValue = ColorsPage.Result.SelectedColors.FirstOrDefault(c => c.Name == colorName);
				if (colorValue != null)
				{
					colorValue.Value = value;
				}
				UpdatePreview();
			}
			public void SelectColorScheme(string colorSchemeName)
			{
				// Reselecting the current scheme, or naming one the theme does not offer, is
				// ignored.
				if (ColorsPage.Result.ColorSchemeName != colorSchemeName)
				{
					if (MobileDSCController.GetColorSchemes(ColorsPage.ThemeName).Find(x => x.Name == colorSchemeName) != null)
					{
						SetColorScheme(colorSchemeName);
					}
				}
			}
			class ColorScheme
			{
				public string Id;
				public List<ColorValue> Colors;
			}
			class ColorValue
			{
				public string Id;
				public string Value;
				public bool Enabled;
			}
			/// <summary>
			/// Unlike SelectColorScheme, this does no checking, so callers must pass a valid scheme
			/// name.
			/// </summary>
			public void SetColorScheme(string colorSchemeName)
			{
				ColorsPage.Result.ColorSchemeName = colorSchemeName;
				ColorsPage.Result.SetColorsFromScheme();
				ColorScheme obj = new ColorScheme()
				{
					Id = colorSchemeName,
					Colors = new List<ColorValue>(MobileDSCController.GetThemeColors(ColorsPage.ThemeName).Select(x => new ColorValue()
					{
						Id = x.Name,
						Value = string.Empty,
						Enabled = false
					}))
				};
				// Each theme color takes its value from SelectedColors, which SetColorsFromScheme
				// has just filled, and every entry ends up enabled.
				foreach (ColorValue item in obj.Colors)
				{
					item.Value = ColorsPage.Result.SelectedColors.FirstOrDefault(c => c.Name == item.Id).Value;
					item.Enabled = true;
				}
				// Produces {"Id":scheme,"Colors":[{"Id":name,"Value":value,"Enabled":true},...]}.
				string json = JsonConvert.SerializeObject(obj);
				ColorsPage.RaiseEvent("colorSchemeChanged", json);
				UpdatePreview();
			}
			public void UpdatePreview()
			{
				ColorsPage.SetHtml(MobileDSCController.GetPreview(ColorsPage.MobileDSCContainer.Result, UIServices.KB.CurrentModel), ColorsPage.PreviewFrame);
			}
		}
	}
}
