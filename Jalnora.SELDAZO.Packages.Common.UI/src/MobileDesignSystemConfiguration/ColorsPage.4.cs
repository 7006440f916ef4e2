/*
 * Drives the color step of a mobile design-system configuration, reading and writing a shared
 * options object held by the container. A nested JavaScript bridge receives scheme clicks and
 * single-color edits from the page and updates that object. It sends the chosen scheme's colors
 * back to the page as JSON through a "colorSchemeChanged" event, then regenerates the preview.
 * Activating the page replays the stored scheme so the page and preview match the current options.
 */
using LanviRa.Utils.UI.MobileDesignSystemConfiguration;
using LanviRa.Utils.UI.Controls;
using Jalnora.SELDAZO.SDPanelBuilderGen.MobileDesignSystemConfiguration;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Jalnora.Architecture.UI.Framework.Services;

namespace Jalnora.SELDAZO.Packages.Common.UI.MobileDesignSystemConfiguration
{
	public class ColorsPage : global::LanviRa.Utils.UI.MobileDesignSystemConfiguration.Page
	{
		public MobileDSCOptions Result
		{
			get { return (MobileDSCOptions)MobileDSCContainer.Result; }
		}
		public string ThemeName { get { return Result.ThemeName; } }
		public ColorsPage(Container container)
			: base(container, new JavascriptMethods())
		{
			this.OptionsPageHtml = new ColorsPageHtml(this);
		}
		public override string Description { get { return "Colors"; } }
		public override string Html { get { return OptionsPageHtml.Html; } }

		/// <summary>
		/// Calls SetColorScheme directly rather than SelectColorScheme, so the page and preview are
		/// refreshed even though the stored scheme name has not changed.
		/// </summary>
		public override void OnActivate()
		{
			((JavascriptMethods)JavascriptMethodsClass).SetColorScheme(Result.ColorSchemeName);
			base.OnActivate();
		}

		private class JavascriptMethods : WebPage.IJavascriptMethods
		{
			private ColorsPage ColorsPage;

			public string JsNamespace { get { return "colors"; } }
			public WebPage Parent
			{
				get { return ColorsPage; }
				set { ColorsPage = (ColorsPage)value; }
			}
			private class ColorScheme
			{
				public string Id { get; set; }
				public List<ColorValue> Colors { get; set; }

				public ColorScheme()
				{
				}
			}
			private class ColorValue
			{
				public string Id { get; set; }
				public string Value { get; set; }
				public bool Enabled { get; set; }

				public ColorValue()
				{
				}
			}
			public void ColorSchemeClicked(string colorSchemeName)
			{
				SelectColorScheme(colorSchemeName);
			}
			public void ColorItemChanged(string colorName, string value)
			{
				// A color name with no match is ignored, but the preview is still regenerated.
				var selectedColor = ((MobileDSCOptions)ColorsPage.Result).SelectedColors.FirstOrDefault(c => c.Name == colorName);
				if (selectedColor != null)
					selectedColor.Value = value;
				UpdatePreview();
			}
			public void SelectColorScheme(string colorSchemeName)
			{
				// Ignores a click on the already-selected scheme, and any name that the theme's
				// scheme list does not contain.
				if (((MobileDSCOptions)ColorsPage.Result).ColorSchemeName == colorSchemeName || MobileDSCController.GetColorSchemes(ColorsPage.ThemeName).Find(x => x.Name == colorSchemeName) == null)
					return;
				SetColorScheme(colorSchemeName);
			}
			public void SetColorScheme(string colorSchemeName)
			{
				ColorsPage.Result.ColorSchemeName = colorSchemeName;
				((MobileDSCOptions)ColorsPage.Result).SetColorsFromScheme();
				var colorScheme = new ColorScheme()
				{
					Id = colorSchemeName,
					Colors = new List<ColorValue>(MobileDSCController.GetThemeColors(ColorsPage.ThemeName).Select(x => new ColorValue() { Id = x.Name, Value = string.Empty, Enabled = false }))
				};
				// The placeholder empty values and false flags are replaced here with each theme
				// color's selected value, and every color is marked enabled.
				foreach (var item in colorScheme.Colors)
				{
					item.Value = ((MobileDSCOptions)ColorsPage.Result).SelectedColors.FirstOrDefault(x => x.Name == item.Id).Value;
					item.Enabled = true;
				}
				var serializedColorScheme = JsonConvert.SerializeObject(colorScheme);
				ColorsPage.RaiseEvent("colorSchemeChanged", serializedColorScheme);
				UpdatePreview();
			}

			public void UpdatePreview()
			{
				// Renders the preview from the container's current options and the current model
				// into the preview frame.
				ColorsPage.SetHtml(MobileDSCController.GetPreview((MobileDSCOptions)((Container)ColorsPage.MobileDSCContainer).Result, UIServices.KB.CurrentModel), ColorsPage.PreviewFrame);
			}
		}
	}
}
