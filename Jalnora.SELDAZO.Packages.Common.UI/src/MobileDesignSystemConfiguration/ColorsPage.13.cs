/*
 * Lets page scripts pick a color scheme and edit colors of the mobile design options held by the
 * container. Script calls arrive through the nested JavascriptMethods class under the "colors"
 * namespace, and its Parent must be set to this page before use. Applying a scheme stores its name
 * in Result, raises a "colorSchemeChanged" event carrying the theme's colors and their current
 * values as JSON, and rebuilds the preview HTML. Color edits write into Result.SelectedColors and
 * also rebuild the preview.
 */
using System.Collections.Generic;
using System.Linq;
using Jalnora.Architecture.UI.Framework.Services;

namespace Jalnora.SELDAZO.Packages.Common.UI.MobileDesignSystemConfiguration
{
#pragma warning disable IDE1006 // Naming Styles
	public class ColorsPage : Page
	{
		new public Jalnora.SELDAZO.SDPanelBuilderGen.MobileDesignSystemConfiguration.MobileDSCOptions Result
		{
			get
			{
				return (Jalnora.SELDAZO.SDPanelBuilderGen.MobileDesignSystemConfiguration.MobileDSCOptions)MobileDSCContainer.Result;
			}
		}

		public string ThemeName
		{
			get
			{
				return Result.ThemeName;
			}
		}

		private class JavascriptMethods : LanviRa.Utils.UI.Controls.WebPage.IJavascriptMethods
		{
			private ColorsPage ColorsPage;

			public string JsNamespace
			{
				get
				{
					return "colors";
				}
			}

			public LanviRa.Utils.UI.Controls.WebPage Parent
			{
				set
				{
					// The cast requires the parent to be a ColorsPage; the other methods read
					// Result and ThemeName through this reference.
					ColorsPage = (ColorsPage)value;
				}
			}

			public void ColorSchemeClicked(string colorSchemeName)
			{
				SelectColorScheme(colorSchemeName);
			}

			public void ColorItemClicked(string colorName)
			{
				
			}

			public void ColorItemChanged(string colorName, string value)
			{
				// An unknown color name leaves the options unchanged, but the preview is still
				// rebuilt.
				Jalnora.SELDAZO.SDPanelBuilderGen.MobileDesignSystemConfiguration.ColorValue colorValue = ColorsPage.Result.SelectedColors.FirstOrDefault(c => c.Name == colorName);
				if (colorValue != null)
				{
					colorValue.Value = value;
				}
				UpdatePreview();
			}

			public void SelectColorScheme(string colorSchemeName)
			{
				// Selecting the scheme that is already current returns early, so no event is
				// raised and the preview is not rebuilt.
				if (ColorsPage.Result.ColorSchemeName == colorSchemeName)
					return;

				// Names not among the theme's color schemes are ignored.
				if(Jalnora.SELDAZO.SDPanelBuilderGen.MobileDesignSystemConfiguration.MobileDSCController.GetColorSchemes(ColorsPage.ThemeName).Find(x => x.Name == colorSchemeName) != null)
				SetColorScheme(colorSchemeName);
			}

			public void SetColorScheme(string colorSchemeName)
			{
				ColorsPage.Result.ColorSchemeName = colorSchemeName;
				ColorScheme colorSchemeResult = new ColorScheme();
				colorSchemeResult.Id = colorSchemeName;
				colorSchemeResult.Colors = new List<ColorValue>(Jalnora.SELDAZO.SDPanelBuilderGen.MobileDesignSystemConfiguration.MobileDSCController.GetThemeColors(ColorsPage.ThemeName).Select(x=>new ColorValue() { Id = x.Name, Value = string.Empty, Enabled = false }));
				foreach (var item in colorSchemeResult.Colors)
				{
					// Assumes every theme color has a SelectedColors entry whose Name equals this
					// Id; that entry's value is copied and the color is marked enabled.
					item.Value = ColorsPage.Result.SelectedColors.FirstOrDefault(x => x.Name == item.Id).Value;
					item.Enabled = true;
				}
				string json = Newtonsoft.Json.JsonConvert.SerializeObject(colorSchemeResult);
				ColorsPage.RaiseEvent("colorSchemeChanged", json);
				UpdatePreview();
			}

			public void UpdatePreview()
			{
				ColorsPage.SetHtml(Jalnora.SELDAZO.SDPanelBuilderGen.MobileDesignSystemConfiguration.MobileDSCController.GetPreview(ColorsPage.Result, UIServices.KB.CurrentModel), ColorsPage.PreviewFrame);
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

		/// <summary>
		/// Calls SetColorScheme directly, skipping the same-name check in SelectColorScheme, so
		/// each activation sends the current scheme to the page script and refreshes the preview.
		/// </summary>
		public override void OnActivate()
		{
			((JavascriptMethods)JavascriptMethodsClass).SetColorScheme(Result.ColorSchemeName);
			base.OnActivate();
		}
		public override string Html { get { return this.OptionsPageHtml.Html; } }

		public ColorsPage(Container container) : base(container, new ColorsPage.JavascriptMethods())
		{
			this.OptionsPageHtml = new ColorsPageHtml(this);
		}
		public override string Description { get { return "Colors"; } }
	}
#pragma warning restore IDE1006 // Naming Styles
}
