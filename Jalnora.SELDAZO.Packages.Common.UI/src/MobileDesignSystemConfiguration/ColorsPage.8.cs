/*
 * Runs a wizard page where the user picks a color scheme and edits single colors of a mobile
 * design system theme, storing the choices in the container's shared MobileDSCOptions result.
 * Calls from the page's script under the "colors" namespace reach the nested JavascriptMethods
 * object. Switching the scheme loads that scheme's colors into the result, sends them to the page
 * as JSON through a "colorSchemeChanged" event, and re-renders the preview. Editing one color only
 * updates its value and re-renders.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using LanviRa.Utils;
using Jalnora.SELDAZO.SDPanelBuilderGen.MobileDesignSystemConfiguration;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.UI.HtmlWizard;
using LanviRa.Utils.UI.Controls;
using Newtonsoft.Json;

namespace Jalnora.SELDAZO.Packages.Common.UI.MobileDesignSystemConfiguration
{
	public class ColorsPage : Page
	{
		public MobileDSCOptions Result
		{
			get { return (MobileDSCOptions)MobileDSCContainer.Result; }
		}

		public string ThemeName
		{
			get { return Result.ThemeName; }	
		}

		public ColorsPage(Container container)
			: base(container, new JavascriptMethods())
		{
			this.OptionsPageHtml = new ColorsPageHtml(this);
		}

		public override string Description
		{
			get { return "Colors"; }
		}

		public override string Html
		{
			get
			{
				return OptionsPageHtml.Html;
			}
		}
		/// <summary>
		/// Re-applies the stored scheme on each activation, so the page's colors and preview match
		/// the result before the base activation runs.
		/// </summary>
		public override void OnActivate()
		{
			((JavascriptMethods)JavascriptMethodsClass).SetColorScheme(Result.ColorSchemeName);

			base.OnActivate();
		}

		private class JavascriptMethods : WebPage.IJavascriptMethods
		{
			private ColorsPage ColorsPage;

			public string JsNamespace
			{
				get { return "colors"; }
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
				// A color name with no match is ignored, but the preview is still refreshed.
				var x = ColorsPage.Result.SelectedColors.FirstOrDefault(c => c.Name == colorName);

				if (x != null)
					x.Value = value;

				UpdatePreview();
			}

			public void SelectColorScheme(string colorSchemeName)
			{
				// Unknown scheme names are dropped, and picking the current scheme again does
				// nothing, so edited colors are not overwritten.
				if (!MobileDSCController.GetColorSchemes(ColorsPage.ThemeName).Find(x => x.Name == colorSchemeName).IsNotNull())
				{
					return;
				}

				if (ColorsPage.Result.ColorSchemeName != colorSchemeName)
					SetColorScheme(colorSchemeName);
			}


			public void SetColorScheme(string colorSchemeName)
			{
				ColorsPage.Result.ColorSchemeName = colorSchemeName;
				ColorsPage.Result.SetColorsFromScheme();


				ColorScheme item = new ColorScheme
				{
					Id = colorSchemeName,
					Colors = new List<ColorValue>(MobileDSCController.GetThemeColors(ColorsPage.ThemeName).Select(x => new ColorValue { Id = x.Name, Value = string.Empty, Enabled = false }))
				};
				// Each theme color takes the value of the selected color with the same name and is
				// marked enabled, replacing the empty, disabled defaults set above.
				foreach (var x in item.Colors)
				{
					x.Value = ColorsPage.Result.SelectedColors.FirstOrDefault(c => c.Name == x.Id).Value;
					x.Enabled = true;
				}
				string json = JsonConvert.SerializeObject(item);
				
				ColorsPage.RaiseEvent("colorSchemeChanged", json);

				UpdatePreview();
			}
			public void UpdatePreview()
			{
				ColorsPage.SetHtml(MobileDSCController.GetPreview(ColorsPage.Result, Jalnora.Architecture.UI.Framework.Services.UIServices.KB.CurrentModel), ColorsPage.PreviewFrame);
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
