/*
 * Runs a wizard page where the user picks a color scheme, a color variant and single color
 * overrides, through callbacks that page script invokes in the "colors" namespace. Every callback
 * reads and writes the shared wizard State held by the owning page. OnActivate loads the preview
 * with sample content from the selected web layout set, then pushes the current scheme to the
 * page. Scheme and variant changes serialize the visible theme colors to JSON and raise
 * "colorSchemeChanged" so the page can redraw its color inputs. Edits to a single color do the
 * same only when SetColorMap returns true. Each accepted change re-renders the preview frame.
 */
using System.Collections.Generic;
using System.Linq;
using LanviRa.Utils;
using LanviRa.Utils.ColorHandling;
using LanviRa.Utils.DesignSystemOptions;
using LanviRa.Utils.Preview;
using LanviRa.Utils.Threading;
using LanviRa.Utils.UI.Controls;
using LanviRa.Utils.UI.HtmlWizard;
using Artech.Common.Helpers;
using Newtonsoft.Json;
using CefSharp;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public class ColorsPage : Page
	{
		public ColorsPage(State result)
		  : base(result, new JavascriptMethods())
		{
			OptionsPageHtml = new ColorsPageHtml(this);
		}

		public override string Description
		{
			get
			{
				return "Colors";
			}
		}

		public override string Html
		{
			get
			{
				return OptionsPageHtml.Html;
			}
		}

		public override void OnActivate()
		{
		    Helpers.CheckMasterPage(Result);
		    // The null-conditional means a layout set without a non-grid sample layout puts null
		    // into the placeholder instead of throwing.
		    Result.PreviewProvider.ObjectInContentPlaceHolder = Result.SelectedWebLayoutSet.NonGridSampleLayout?.Get(LanviRa.Utils.Context.Model);
		    Result.PreviewProvider.ColorVariant = Result.SelectedColorVariant;
		    Result.PreviewProvider.ClearSampleComponents();
		    // Both samples come from the same non-grid layout, so when it is missing, null is
		    // passed for each.
		    Result.PreviewProvider.AddSampleComponent("General", Result.SelectedWebLayoutSet.NonGridSampleLayout?.FormComponentSample(LanviRa.Utils.Context.Model));
		    Result.PreviewProvider.AddSampleComponent("SubWW", Result.SelectedWebLayoutSet.NonGridSampleLayout?.GridComponentSample(LanviRa.Utils.Context.Model));
		    ((JavascriptMethods)JavascriptMethodsClass).SetColorScheme(Result.SelectedColorScheme);
		    base.OnActivate();
		}

		private class JavascriptMethods : WebPage.IJavascriptMethods
		{
			private ColorsPage ColorsPage;

			private SafeFlag updatingPreview = new SafeFlag(false);

			public string JsNamespace
			{
				get
				{
					return "colors";
				}
			}

			public WebPage Parent
			{
				set
				{
					ColorsPage = (ColorsPage)value;
				}
			}

			/// <summary>
			/// The current variant is kept, and clicking the scheme already selected does nothing.
			/// </summary>
			public void ColorSchemeClicked(string colorSchemeName)
			{
				if (ColorsPage.Result.SelectedColorScheme == colorSchemeName)
					return;

				SelectColorScheme(colorSchemeName, ColorsPage.Result.SelectedColorVariant);
			}

			public void ColorVariantClicked(string colorVariant)
			{
				if (ColorsPage.Result.SelectedColorVariant == colorVariant)
					return;

				SelectColorScheme(ColorsPage.Result.SelectedColorScheme, colorVariant);
			}

			public void ColorItemChanged(string colorName, string value)
			{
				HtmlColorMap map = ColorsPage.Result.GetColorMap(colorName);
				if (map == null)
					return;

				// The page sends RGB text. Converting it to hex first lets the comparison below
				// match the stored hex value, so an unchanged pick returns early.
				value = LanviRa.Utils.ColorHandling.Helpers.RgbToHex(value);
				if (map.GetColorState(ColorsPage.Result.SelectedColorVariant).SelectedHtmlColor == value)
					return;

				// When this returns true, the whole scheme is re-sent to the page. Otherwise only
				// the preview is refreshed.
				if (ColorsPage.Result.SetColorMap(map, ColorsPage.Result.SelectedColorVariant, value))
					ChangeColorSchemeColors(ColorsPage.Result.SelectedColorScheme, ColorsPage.Result.SelectedColorVariant);

				UpdatePreview();
			}

			public void ResetColorItem(string colorName)
			{
				HtmlColorMap map = ColorsPage.Result.GetColorMap(colorName);
				if (map == null)
					return;

				if (map.GetColorState(ColorsPage.Result.SelectedColorVariant).IsDefaultColor)
					return;

				// When this returns false, the page is told through "reset" to restore just this
				// one color.
				if (ColorsPage.Result.SetColorMap(map, ColorsPage.Result.SelectedColorVariant,
				  map.GetColorState(ColorsPage.Result.SelectedColorVariant).DefaultHtmlColor))
					ChangeColorSchemeColors(ColorsPage.Result.SelectedColorScheme, ColorsPage.Result.SelectedColorVariant);
				else
					ColorsPage.RaiseEvent("reset", new object[] { colorName });

				UpdatePreview();
			}

			private void SelectColorScheme(string colorSchemeName, string colorVariant)
			{
				// Names or variants not known to the theme are ignored, and state stays unchanged.
				if (ColorsPage.Result.DscTheme.ActualColorSchemes.Find((LanviRa.Utils.ColorScheme x) => { return x.Name == colorSchemeName; }) == null)
					return;

				if (!LanviRa.Utils.DesignSystemOptions.Definitions.ColorVariant.IsValidColorVariant(colorVariant))
					return;

				ChangeColorScheme(colorSchemeName, colorVariant);
				// Color defaults are recomputed only when IsCurrentColorScheme is false.
				if (!ColorsPage.Result.IsCurrentColorScheme)
				{
					ColorsPage.Result.UpdateColorDefaults();
				}
				UpdatePreview();
			}

			/// <summary>
			/// Unlike SelectColorScheme, this does no validation and no same-value check, so
			/// OnActivate always re-sends the scheme.
			/// </summary>
			public void SetColorScheme(string colorSchemeName)
			{
				ChangeColorScheme(colorSchemeName, ColorsPage.Result.SelectedColorVariant);
				UpdatePreview();
			}

			private void ChangeColorScheme(string colorSchemeName, string colorVariant)
			{
				ColorsPage.Result.SelectedColorScheme = colorSchemeName;
				ColorsPage.Result.SelectedColorVariant = colorVariant;
				// Keeps the preview variant in step with the selection before the colors are sent.
				ColorsPage.Result.PreviewProvider.ColorVariant = ColorsPage.Result.SelectedColorVariant;
				ChangeColorSchemeColors(colorSchemeName, colorVariant);
			}

			private void ChangeColorSchemeColors(string colorSchemeName, string variantName)
			{
				string json;
				{
					// Every visible theme color starts disabled with an empty value. Only colors
					// resolved below become enabled.
					ColorScheme colorScheme = new ColorScheme
					{
						Id = colorSchemeName,
						Colors = new List<ColorValue>(from y in ColorsPage.Result.DscTheme.ActualColors
													  where y.Visible == true
													  select new ColorValue { Id = y.Name, Value = string.Empty, Enabled = false })
					};

					LanviRa.Utils.ColorScheme colorScheme2 = ColorsPage.Result.DscTheme.GetColorScheme(colorSchemeName);

					foreach (ColorValue colorValue in colorScheme.Colors)
					{
						HtmlColorMap map = ColorsPage.Result.GetColorMap(colorValue.Id);
						if (map == null)
							continue;

						HtmlColorMap.ColorState state = map.GetColorState(variantName);
						// With no stored state for this variant, a temporary state is built from
						// the scheme definition. If the scheme or its variant is missing, the
						// color stays disabled.
						if (state == null)
						{
							SchemeColor.ColorVariant colorVariant = ((object)colorScheme2 != null) ? colorScheme2.GetSchemeColorVariant(map.Name, variantName) : null;
							if (colorVariant == null)
								continue;

							state = new HtmlColorMap.ColorState(colorVariant, colorValue.Id);
						}
						colorValue.DefaultValue = state.DefaultHtmlColor;
						colorValue.Enabled = true;
						colorValue.Value = state.SelectedHtmlColor;
					}

					json = JsonConvert.SerializeObject(colorScheme);
				}

				this.ColorsPage.RaiseEvent("colorSchemeChanged", json);
			}

			private void UpdatePreview()
			{
				// A call made while a render is in progress returns without rendering.
				if (updatingPreview.Value)
					return;

				updatingPreview.Value = true;
				// The wait content shows until the generated preview replaces it.
				ColorsPage.SetWaitHtml(ColorsPage.PreviewFrame);
				string html = Helpers.GetPreviewHtml(ColorsPage.Result);
				ColorsPage.SetHtml(html, ColorsPage.PreviewFrame);
				updatingPreview.Value = false;
			}

			/// <summary>
			/// Mirrors the JSON shape that the page receives in "colorSchemeChanged".
			/// </summary>
			private class ColorScheme
			{
				public string Id { get; set; }

				public List<ColorValue> Colors { get; set; }
			}

			private class ColorValue
			{
				public string Id { get; set; }

				public string Value { get; set; }

				public string DefaultValue { get; set; }

				public bool Enabled { get; set; }
			}
		}
	}
}
