/*
 * Runs a wizard page where the user picks a color scheme and variant, edits or resets single
 * colors, and sees a live preview. On activation it configures the shared preview provider from
 * the wizard State and pushes the selected scheme to the page's script. Methods exposed to that
 * script under the "colors" namespace update the State. They then send a JSON snapshot of the
 * scheme's visible colors through the "colorSchemeChanged" event and re-render the preview frame.
 */
using Artech.Common.Framework.KBObj;
using LanviRa.Utils;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.Preview;
using LanviRa.Utils.UI.Controls;
using LanviRa.Utils.UI.HtmlWizard;
using LanviRa.Utils.UI.Helpers;
using LanviRa.Utils.DesignSystemOptions;
using System.Linq;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public class ColorsPage : LanviRa.Utils.UI.HtmlWizard.Page
	{
		/// <summary>
		/// The same JavascriptMethods instance is cast back in OnActivate to push the initial
		/// scheme.
		/// </summary>
		public ColorsPage(State result) : base(result, new JavascriptMethods())
		{
			this.OptionsPageHtml = new ColorsPageHtml(this);
		}
		
		public override string Description => "Colors";
		
		public override string Html => this.OptionsPageHtml.Html;

		public override void OnActivate()
		{
			Helpers.CheckMasterPage(Result);
			Result.PreviewProvider.ObjectInContentPlaceHolder = Result.SelectedWebLayoutSet.NonGridSampleLayout.Get(Context.Model);
			// Provider settings are assigned before SetColorScheme runs below, because that call
			// renders the preview from them.
			Result.PreviewProvider.ColorVariant = Result.SelectedColorVariant;
			Result.PreviewProvider.ClearSampleComponents();
			Result.PreviewProvider.AddSampleComponent("General", Result.SelectedWebLayoutSet.NonGridSampleLayout?.FormComponentSample(Context.Model));
			Result.PreviewProvider.AddSampleComponent("SubWW", Result.SelectedWebLayoutSet.NonGridSampleLayout?.GridComponentSample(Context.Model));
			((JavascriptMethods)JavascriptMethodsClass).SetColorScheme(Result.SelectedColorScheme);
			base.OnActivate();
		}

		private class JavascriptMethods : LanviRa.Utils.UI.Controls.WebPage.IJavascriptMethods
        {
			private ColorsPage ColorsPage;
			private readonly LanviRa.Utils.Threading.SafeFlag updatingPreview = new LanviRa.Utils.Threading.SafeFlag(false);

			private State Result => ColorsPage.Result;

			public string JsNamespace => "colors";
			
			/// <summary>
			/// Every member reads State through this page, so this setter must run before any
			/// script call reaches the methods.
			/// </summary>
			public WebPage Parent { set => ColorsPage = (ColorsPage)value; }

            public void ColorSchemeClicked(string colorSchemeName)
            {
				// Re-selecting the current scheme is ignored, which avoids resending the colors
				// and re-rendering the preview.
				if (Result.SelectedColorScheme == colorSchemeName)
					return;
				SelectColorScheme(colorSchemeName, Result.SelectedColorVariant);
			}
			
            public void ColorVariantClicked(string colorVariant)
            {
				if (Result.SelectedColorVariant == colorVariant)
					return;
				SelectColorScheme(Result.SelectedColorScheme, colorVariant);
			}
			
			/// <summary>
			/// Unknown color names and values equal to the current color are ignored. The value is
			/// converted to hex first, so an rgb string and its hex equivalent count as equal.
			/// </summary>
			public void ColorItemChanged(string colorName, string value)
            {
				HtmlColorMap colorMap = Result.GetColorMap(colorName);
				if (colorMap == null)
					return;
				value = LanviRa.Utils.ColorHandling.Helpers.RgbToHex(value);
				LanviRa.Utils.HtmlColorMap.ColorState colorState = GetVariantColorState(colorMap, colorName);
                if (colorState == null || colorState.SelectedHtmlColor == value)
					return;
				// The full scheme snapshot is resent only when SetColorMap reports true; the
				// preview is refreshed in either case.
				if (Result.SetColorMap(colorMap, Result.SelectedColorVariant, value))
					ChangeColorSchemeColors(Result.SelectedColorScheme, Result.SelectedColorVariant);
				UpdatePreview();
            }

			public void ResetColorItem(string colorName)
			{
				HtmlColorMap colorMap = Result.GetColorMap(colorName);
				if (colorMap == null)
					return;
				HtmlColorMap.ColorState resetState = GetVariantColorState(colorMap, colorName);
				if (resetState == null || resetState.IsDefaultColor)
					return;
				// When SetColorMap returns false, only a "reset" event naming this one color is
				// raised instead of a full snapshot.
				if (Result.SetColorMap(colorMap, Result.SelectedColorVariant, resetState.DefaultHtmlColor))
					ChangeColorSchemeColors(Result.SelectedColorScheme, Result.SelectedColorVariant);
				else
					ColorsPage.RaiseEvent("reset", new object[] { colorName });
				UpdatePreview();
			}

			/// <summary>
			/// Prefers the map's stored state for the selected variant. Otherwise it builds one
			/// from the theme's scheme definition. Returns null when neither exists.
			/// </summary>
			private HtmlColorMap.ColorState GetVariantColorState(HtmlColorMap colorMap, string colorName)
			{
				HtmlColorMap.ColorState colorState = colorMap.GetColorState(Result.SelectedColorVariant);
				if (colorState != null)
					return colorState;
				LanviRa.Utils.SchemeColor.ColorVariant schemeColorVariant = Result.DscTheme.GetColorScheme(Result.SelectedColorScheme)?.GetSchemeColorVariant(colorMap.Name, Result.SelectedColorVariant);
				return schemeColorVariant == null ? null : new HtmlColorMap.ColorState(schemeColorVariant, colorName);
			}

			class ColorScheme
			{
				public string Id { get; set; }
				public List<ColorValue> Colors { get; set; }
			}

			class ColorValue
			{
				public string Id { get; set; }
				public string Value { get; set; }
				public bool Enabled { get; set; }
				public string DefaultValue { get; set; }
			}

			void SelectColorScheme(string colorSchemeName, string colorVariant)
            {
				// Rejects a scheme the theme doesn't list or an invalid variant, leaving State and
				// preview untouched.
				if (Result.DscTheme.ActualColorSchemes.Find(x => x.Name == colorSchemeName) == null)
					return;
				if (!Definitions.ColorVariant.IsValidColorVariant(colorVariant))
					return;
				ChangeColorScheme(colorSchemeName, colorVariant);
				// Defaults are recomputed only when the chosen scheme isn't the current one.
				if (!Result.IsCurrentColorScheme)
					Result.UpdateColorDefaults();
				UpdatePreview();
			}

			/// <summary>
			/// Unlike SelectColorScheme, applies the name with the current variant without
			/// validating it.
			/// </summary>
			public void SetColorScheme(string colorSchemeName)
			{
				ChangeColorScheme(colorSchemeName, Result.SelectedColorVariant);
				UpdatePreview();
			}

			void ChangeColorScheme(string colorSchemeName, string colorVariant)
			{
				Result.SelectedColorScheme = colorSchemeName;
				Result.SelectedColorVariant = colorVariant;
				Result.PreviewProvider.ColorVariant = Result.SelectedColorVariant;
				ChangeColorSchemeColors(colorSchemeName, colorVariant);
			}

			void ChangeColorSchemeColors(string colorSchemeName, string variantName)
            {
				// Every visible theme color starts disabled with an empty value. For example, with
				// three visible colors where one has no color map, the JSON still lists three
				// entries and that one stays disabled.
				var o = new ColorScheme
				{
					Id = colorSchemeName,
					Colors = Result.DscTheme.ActualColors.Where(y => y.Visible).Select(x => new ColorValue {
						Id = x.Name,
						Value = string.Empty,
						Enabled = false
					}).ToList()
				};
				LanviRa.Utils.ColorScheme systemColorScheme = Result.DscTheme.GetColorScheme(colorSchemeName);
				foreach (ColorValue colorJson in o.Colors)
				{
					HtmlColorMap htmlColorMap = Result.GetColorMap(colorJson.Id);
					if (htmlColorMap == null)
					{
						continue;
					}
					HtmlColorMap.ColorState colorState = htmlColorMap.GetColorState(variantName);
					// Without a stored state, falls back to the scheme's variant definition;
					// colors lacking both stay disabled.
					if (colorState == null)
					{
						LanviRa.Utils.SchemeColor.ColorVariant schemeColorVariant = null;
						if (systemColorScheme != null)
						{
							schemeColorVariant = systemColorScheme.GetSchemeColorVariant(htmlColorMap.Name, variantName);
						}
						if (schemeColorVariant == null)
						{
							continue;
						}
						colorState = new HtmlColorMap.ColorState(schemeColorVariant, colorJson.Id);
					}
					colorJson.Value = colorState.SelectedHtmlColor;
					colorJson.Enabled = true;
					colorJson.DefaultValue = colorState.DefaultHtmlColor;
				}
				// Serialized with default Newtonsoft settings, so the script receives the property
				// names Id, Colors, Value, Enabled and DefaultValue.
				string o2 = Newtonsoft.Json.JsonConvert.SerializeObject(o);
				ColorsPage.RaiseEvent("colorSchemeChanged", o2);
			}

			void UpdatePreview() //Avoid recursion.
            {
                // A call arriving while a render is in progress returns at once instead of
                // starting a nested render.
                if (updatingPreview.Value)
                {
					return;
                }
				updatingPreview.Value = true;
				// The wait HTML is shown in the preview frame while GetPreviewHtml builds the new
				// preview.
				ColorsPage.SetWaitHtml(ColorsPage.PreviewFrame);
				string previewHtml = Helpers.GetPreviewHtml(Result);
                ColorsPage.SetHtml(previewHtml, ColorsPage.PreviewFrame);
                updatingPreview.Value = false;
			}
		}
	}
}
