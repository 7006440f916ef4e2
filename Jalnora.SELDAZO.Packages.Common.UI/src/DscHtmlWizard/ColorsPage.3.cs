/*
 * Runs a wizard page where the user picks a color scheme, color variant and base color, edits
 * single colors, and sees a live preview. Browser callbacks in the "colors" namespace reach the
 * nested JavascriptMethods class. Each handler ignores a value that is already selected, then
 * writes the new selection into the Result state. It sends the scheme's visible colors back to the
 * page as JSON through the "colorSchemeChanged" event and rebuilds the preview HTML. OnActivate
 * sets up the preview provider's sample layout and components before pushing the current scheme,
 * so the preview built at that point already uses them.
 */
using CefSharp;
using LanviRa.Utils;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.DesignSystemOptions;
using LanviRa.Utils.Threading;
using LanviRa.Utils.UI.Controls;
using LanviRa.Utils.UI.HtmlWizard;
using LanviRa.Utils.Preview;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using LanviRa.KBUtilities.DesignSystemConfiguration;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public class ColorsPage : Page
	{
		public ColorsPage(State result) : base(result, new JavascriptMethods())
		{
			// The page's markup comes from ColorsPageHtml, and Html below simply returns it.
			OptionsPageHtml = new ColorsPageHtml(this);
		}

		public override string Description { get { return "Colors"; } }
		public override string SelectedIconName { get { return "Colors_Selected.svg"; } }
		public override string UnselectedIconName { get { return "Colors_Normal.svg"; } }
		public override string Html { get { return OptionsPageHtml.Html; } }

		public override void OnActivate()
		{
			Helpers.CheckMasterPage(Result);

			// Variant and sample components are set on the shared preview provider before
			// SetColorScheme renders the preview.
			Result.PreviewProvider.ObjectInContentPlaceHolder = Result.SelectedWebLayoutSet.NonGridSampleLayout.Get(Context.Model);
			Result.PreviewProvider.ColorVariant = Result.SelectedColorVariant;
			Result.PreviewProvider.ClearSampleComponents();

			Result.PreviewProvider.AddSampleComponent("General", Result.SelectedWebLayoutSet.NonGridSampleLayout?.FormComponentSample(Context.Model));
			Result.PreviewProvider.AddSampleComponent("SubWW", Result.SelectedWebLayoutSet.NonGridSampleLayout?.GridComponentSample(Context.Model));

			((JavascriptMethods)JavascriptMethodsClass).SetColorScheme(Result.SelectedColorScheme);

			base.OnActivate();
		}

		public string GetBaseColorSampleColor(string baseColor)
		{
			// The sample for a base color is the Light-variant selected color of the "K2BT_Accent"
			// map for that base color.
			return Result.GetColorMap("K2BT_Accent").GetColorState(Definitions.ColorVariantDefinition.Light, baseColor).SelectedHtmlColor;
		}

		private class JavascriptMethods : WebPage.IJavascriptMethods
		{
			private ColorsPage ColorsPage;
			/// <summary>
			/// Set while UpdatePreview is rendering; a nested call sees it and returns without
			/// rendering again.
			/// </summary>
			private SafeFlag updatingPreview;

			public JavascriptMethods()
			{
				updatingPreview = new SafeFlag(false);
			}

			public string JsNamespace { get { return "colors"; } }
			/// <summary>
			/// The setter casts to ColorsPage, so Parent must be assigned before any callback runs.
			/// </summary>
			public WebPage Parent { get { return ColorsPage; } set { ColorsPage = (ColorsPage)value; } }

			/// <summary>
			/// The click handlers change one of scheme, variant or base color and pass the other
			/// two current selections through unchanged.
			/// </summary>
			public void ColorSchemeClicked(string colorSchemeName)
			{
				if (ColorsPage.Result.SelectedColorScheme == colorSchemeName)
				{
					return;
				}

				SelectColorScheme(colorSchemeName,
					ColorsPage.Result.SelectedColorVariant,
					ColorsPage.Result.SelectedBaseColor);
			}
			public void ColorVariantClicked(string colorVariant)
			{
				if (ColorsPage.Result.SelectedColorVariant == colorVariant)
				{
					return;
				}

				SelectColorScheme(ColorsPage.Result.SelectedColorScheme,
					colorVariant,
					ColorsPage.Result.SelectedBaseColor);
			}
			public void BaseColorClicked(string baseColor)
			{
				if (ColorsPage.Result.SelectedBaseColor == baseColor)
				{
					return;
				}

				// When base color selection is disabled, the clicked base color also becomes the
				// default.
				if (!ColorsPage.Result.EnableBaseColorSelection)
				{
					ColorsPage.Result.DefaultBaseColor = baseColor;
				}

				SelectColorScheme(ColorsPage.Result.SelectedColorScheme,
					ColorsPage.Result.SelectedColorVariant,
					baseColor);
			}
			public void DefaultBaseColorClicked(string baseColor)
			{
				if (ColorsPage.Result.DefaultBaseColor == baseColor)
				{
					return;
				}

				ColorsPage.Result.DefaultBaseColor = baseColor;
			}

			public void DefaultColorVariantClicked(string colorVariant)
			{
				if (ColorsPage.Result.DefaultColorVariant == colorVariant)
				{
					return;
				}

				ColorsPage.Result.DefaultColorVariant = colorVariant;
			}

			public void ColorItemChanged(string colorName, string value)
			{
				HtmlColorMap htmlColorMap = ColorsPage.Result.GetColorMap(colorName);

				if (htmlColorMap == null)
				{
					return;
				}

				// The incoming value is converted with RgbToHex so it can be compared with the
				// stored SelectedHtmlColor.
				value = LanviRa.Utils.ColorHandling.Helpers.RgbToHex(value);

				if (htmlColorMap.GetColorState(ColorsPage.Result.SelectedColorVariant, ColorsPage.Result.SelectedBaseColor)?.SelectedHtmlColor == value)
				{
					return;
				}

				// When SetColorMap returns true, the whole scheme is re-sent to the page; in
				// either case the preview is rebuilt.
				if (ColorsPage.Result.SetColorMap(htmlColorMap, ColorsPage.Result.SelectedColorVariant, ColorsPage.Result.SelectedBaseColor, value))
				{
					ChangeColorSchemeColors(ColorsPage.Result.SelectedColorScheme, ColorsPage.Result.SelectedColorVariant, ColorsPage.Result.SelectedBaseColor);
				}

				UpdatePreview();
			}
			public void ResetColorItem(string colorName)
			{
				HtmlColorMap htmlColorMap = ColorsPage.Result.GetColorMap(colorName);

				if (htmlColorMap == null)
				{
					return;
				}

				// A missing color state counts as already default, so nothing is reset.
				if (htmlColorMap.GetColorState(ColorsPage.Result.SelectedColorVariant, ColorsPage.Result.SelectedBaseColor)?.IsDefaultColor ?? true)
				{
					return;
				}

				if (ColorsPage.Result.SetColorMap(htmlColorMap, ColorsPage.Result.SelectedColorVariant, ColorsPage.Result.SelectedBaseColor,
					htmlColorMap.GetColorState(ColorsPage.Result.SelectedColorVariant, ColorsPage.Result.SelectedBaseColor).DefaultHtmlColor))
				{
					ChangeColorSchemeColors(ColorsPage.Result.SelectedColorScheme, ColorsPage.Result.SelectedColorVariant, ColorsPage.Result.SelectedBaseColor);
				}
				else
				{
					// When SetColorMap returns false, the page gets only a "reset" event naming
					// the color instead of a full scheme refresh.
					ColorsPage.RaiseEvent("reset", new object[] { colorName });
				}

				UpdatePreview();
			}

			private void SelectColorScheme(string colorSchemeName, string colorVariant, string baseColor)
			{
				// An unknown scheme, variant or base color is ignored silently and changes no
				// state.
				if (ColorsPage.Result.DscTheme.ActualColorSchemes.Find(x => x.Name == colorSchemeName) == null)
				{
					return;
				}

				if (Definitions.ColorVariant.IsValidOptionValue(colorVariant) &&
					Definitions.BaseColor.IsValidOptionValue(baseColor))
				{
					ChangeColorScheme(colorSchemeName, colorVariant, baseColor);

					if (!ColorsPage.Result.IsCurrentColorScheme)
					{
						// Color defaults are recomputed only when Result reports this is not the
						// current scheme.
						ColorsPage.Result.UpdateColorDefaults();
					}

					UpdatePreview();
				}
			}

			/// <summary>
			/// Called from OnActivate; skips the checks and the defaults update done by
			/// SelectColorScheme and re-applies the given scheme with the current variant and base
			/// color.
			/// </summary>
			public void SetColorScheme(string colorSchemeName)
			{
				ChangeColorScheme(colorSchemeName, ColorsPage.Result.SelectedColorVariant, ColorsPage.Result.SelectedBaseColor);
				UpdatePreview();
			}

			private void ChangeColorScheme(string colorSchemeName, string colorVariant, string baseColor)
			{
				ColorsPage.Result.SelectedColorScheme = colorSchemeName;
				ColorsPage.Result.SelectedColorVariant = colorVariant;
				ColorsPage.Result.SelectedBaseColor = baseColor;
				// The new variant and base color are mirrored into the preview provider so the
				// next preview renders with them.
				ColorsPage.Result.PreviewProvider.ColorVariant = ColorsPage.Result.SelectedColorVariant;
				ColorsPage.Result.PreviewProvider.BaseColor = ColorsPage.Result.SelectedBaseColor;

				ChangeColorSchemeColors(colorSchemeName, colorVariant, baseColor);
			}

			private void ChangeColorSchemeColors(string colorSchemeName, string variantName, string baseColor)
			{
				// Every visible color starts as a disabled entry with an empty value. It is
				// enabled only when a color state can be found for it.
				ColorScheme colorScheme = new ColorScheme()
				{
					Id = colorSchemeName,
					Colors = new List<ColorValue>(ColorsPage.Result.DscTheme.ActualColors.Where(y => y.Visible == true).Select(x => new ColorValue()
					{
						Id = x.Name,
						Value = string.Empty,
						Enabled = false
					}))
				};

				// Fully qualified because the nested ColorScheme class hides this type's name
				// here.
				LanviRa.Utils.ColorScheme dsc = ColorsPage.Result.DscTheme.GetColorScheme(colorSchemeName);
				HtmlColorMap htmlColorMap;

				foreach (ColorValue c in colorScheme.Colors)
				{
					htmlColorMap = ColorsPage.Result.GetColorMap(c.Id);

					if (htmlColorMap == null)
					{
						continue;
					}

					HtmlColorMap.ColorState colorState = htmlColorMap.GetColorState(variantName, baseColor);

					if (colorState == null)
					{
						// With no stored state for this variant and base color, the color falls
						// back to the scheme definition; dsc is null when the scheme is not found,
						// and the entry then stays disabled.
						SchemeColor.ColorVersion schemeColorVariant = dsc == null ? null : dsc.GetSchemeColorVariant(htmlColorMap.Name, variantName, baseColor);

						if (schemeColorVariant == null)
						{
							continue;
						}

						colorState = new HtmlColorMap.ColorState(schemeColorVariant, c.Id);
					}

					// Example: visible colors A and B, where A has a state and B has no color map,
					// serialize as A enabled with its values and B as Value "" with Enabled false.
					c.Value = colorState.SelectedHtmlColor;
					c.DefaultValue = colorState.DefaultHtmlColor;
					c.Enabled = true;
				}

				string json = JsonConvert.SerializeObject(colorScheme);
				ColorsPage.RaiseEvent("colorSchemeChanged", json);
			}

			private void UpdatePreview()
			{
				if (updatingPreview.Value)
				{
					return;
				}

				updatingPreview.Value = true;

				// The wait markup shows in the preview frame while GetPreviewHtml builds the new
				// page.
				ColorsPage.SetWaitHtml(ColorsPage.PreviewFrame);
				string html = Helpers.GetPreviewHtml(ColorsPage.Result);
				ColorsPage.SetHtml(html, ColorsPage.PreviewFrame);

				updatingPreview.Value = false;
			}

			/// <summary>
			/// Serialized by Newtonsoft into the "colorSchemeChanged" payload, keyed by these
			/// property names.
			/// </summary>
			private class ColorScheme
			{
				public ColorScheme()
				{ }

				public string Id { get; set; }
				public List<ColorValue> Colors { get; set; }
			}

			/// <summary>
			/// DefaultValue stays null for entries that were never enabled.
			/// </summary>
			private class ColorValue
			{
				public ColorValue()
				{ }

				public string Id { get; set; }
				public string Value { get; set; }
				public string DefaultValue { get; set; }
				public bool Enabled { get; set; }
			}
		}
	}
}
