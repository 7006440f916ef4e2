/*
 * A design-system wizard page for choosing colors: a color scheme, a color variant, a base color,
 * default values, and overrides for single colors. The page class builds its HTML and prepares the
 * preview when it is activated. Clicks from the page script arrive at the nested handler class,
 * exposed under the "colors" JS namespace. The handlers write choices into the shared State object
 * (Result), send the resulting color list back to the page as JSON in a "colorSchemeChanged"
 * event, and re-render the preview frame.
 */
using Jalnora.SELDAZO.Packages.Common.UI;
using LanviRa.KBUtilities.DesignSystemConfiguration;
using LanviRa.Utils;
using LanviRa.Utils.UI;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.Preview;
using LanviRa.Utils.UI.Controls;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public class ColorsPage : Page
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ColorsPage(LanviRa.KBUtilities.DesignSystemConfiguration.State result)
			: base(result, new JavascriptMethods())
		{
			// Created in the constructor body because it takes this page; Html then delegates to
			// it.
			OptionsPageHtml = new ColorsPageHtml(this);
		}

		public override string Description => "Colors";

		public override string SelectedIconName => "Colors_Selected.svg";

		public override string UnselectedIconName => "Colors_Normal.svg";

		public override string Html => OptionsPageHtml.Html;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void OnActivate()
		{
			// The preview provider gets its sample layout, variant and sample components before
			// SetColorScheme runs, so the preview rendered there already uses them.
			Helpers.CheckMasterPage(Result);
			Result.PreviewProvider.ObjectInContentPlaceHolder = Result.SelectedWebLayoutSet.NonGridSampleLayout.Get(LanviRa.Utils.Context.Model);
			Result.PreviewProvider.ColorVariant = Result.SelectedColorVariant;
			Result.PreviewProvider.ClearSampleComponents();
			Result.PreviewProvider.AddSampleComponent("General", Result.SelectedWebLayoutSet.NonGridSampleLayout?.FormComponentSample(LanviRa.Utils.Context.Model));
			Result.PreviewProvider.AddSampleComponent("SubWW", Result.SelectedWebLayoutSet.NonGridSampleLayout?.GridComponentSample(LanviRa.Utils.Context.Model));
			((JavascriptMethods)JavascriptMethodsClass).SetColorScheme(Result.SelectedColorScheme);
			base.OnActivate();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetBaseColorSampleColor(string baseColor)
		{
			// Always reads the "K2BT_Accent" map in the Light variant, so a base color's sample
			// does not follow the currently selected variant.
			return Result.GetColorMap("K2BT_Accent").GetColorState(DesignSystemOptions.Definitions.ColorVariantDefinition.Light, baseColor).SelectedHtmlColor;
		}

		private class JavascriptMethods : WebPage.IJavascriptMethods
		{
			/// <summary>
			/// Back-reference assigned through Parent. Every handler dereferences it, so Parent
			/// must be set before any script call.
			/// </summary>
			private ColorsPage ColorsPage;

			/// <summary>
			/// Guards UpdatePreview against starting a second render while one is running.
			/// </summary>
			private readonly LanviRa.Utils.Threading.SafeFlag updatingPreview;

			public string JsNamespace => "colors";

			public WebPage Parent { 
			get {
				return ColorsPage;
			}
			set {
				ColorsPage = (ColorsPage)value;
			}
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			public void ColorSchemeClicked(string colorSchemeName)
			{
				// Re-clicking the current scheme does nothing, so the page event and preview
				// render are skipped.
				if (ColorsPage.Result.SelectedColorScheme == colorSchemeName)
				{
					return;
				}
				SelectColorScheme(colorSchemeName, ColorsPage.Result.SelectedColorVariant, ColorsPage.Result.SelectedBaseColor);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public void ColorVariantClicked(string colorVariant)
			{
				if (ColorsPage.Result.SelectedColorVariant == colorVariant)
				{
					return;
				}
				SelectColorScheme(ColorsPage.Result.SelectedColorScheme, colorVariant, ColorsPage.Result.SelectedBaseColor);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public void BaseColorClicked(string baseColor)
			{
				if (ColorsPage.Result.SelectedBaseColor == baseColor)
				{
					return;
				}
				// While base color selection is disabled, the clicked base color also becomes the
				// default base color, so the default tracks the selection.
				if (!ColorsPage.Result.EnableBaseColorSelection)
				{
					ColorsPage.Result.DefaultBaseColor = baseColor;
				}
				SelectColorScheme(ColorsPage.Result.SelectedColorScheme, ColorsPage.Result.SelectedColorVariant, baseColor);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public void DefaultBaseColorClicked(string baseColor)
			{
				// Only changes state. No event is raised and the preview is not refreshed.
				if (ColorsPage.Result.DefaultBaseColor == baseColor)
				{
					return;
				}
				ColorsPage.Result.DefaultBaseColor = baseColor;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public void DefaultColorVariantClicked(string colorVariant)
			{
				if (ColorsPage.Result.DefaultColorVariant == colorVariant)
				{
					return;
				}
				ColorsPage.Result.DefaultColorVariant = colorVariant;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public void ColorItemChanged(string colorName, string value)
			{
				// Unknown color names are ignored.
				HtmlColorMap map = ColorsPage.Result.GetColorMap(colorName);
				if (map == null)
				{
					return;
				}
				// Converted before the comparison, so an unchanged color, given in any form
				// RgbToHex accepts, matches the stored value and stops here.
				value = LanviRa.Utils.ColorHandling.Helpers.RgbToHex(value);
				if (map.GetColorState(ColorsPage.Result.SelectedColorVariant, ColorsPage.Result.SelectedBaseColor).SelectedHtmlColor == value)
				{
					return;
				}
				// The full color list is resent only when SetColorMap reports true. The preview is
				// refreshed either way.
				if (ColorsPage.Result.SetColorMap(map, ColorsPage.Result.SelectedColorVariant, ColorsPage.Result.SelectedBaseColor, value))
				{
					ChangeColorSchemeColors(ColorsPage.Result.SelectedColorScheme, ColorsPage.Result.SelectedColorVariant, ColorsPage.Result.SelectedBaseColor);
				}
				UpdatePreview();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public void ResetColorItem(string colorName)
			{
				HtmlColorMap map = ColorsPage.Result.GetColorMap(colorName);
				if (map == null)
				{
					return;
				}
				// A color already at its default needs no reset.
				if (map.GetColorState(ColorsPage.Result.SelectedColorVariant, ColorsPage.Result.SelectedBaseColor).IsDefaultColor)
				{
					return;
				}
				// Writes back DefaultHtmlColor. When SetColorMap returns false, only a "reset"
				// event carrying the color name is raised instead of the whole list.
				if (ColorsPage.Result.SetColorMap(map, ColorsPage.Result.SelectedColorVariant, ColorsPage.Result.SelectedBaseColor, map.GetColorState(ColorsPage.Result.SelectedColorVariant, ColorsPage.Result.SelectedBaseColor).DefaultHtmlColor))
				{
					ChangeColorSchemeColors(ColorsPage.Result.SelectedColorScheme, ColorsPage.Result.SelectedColorVariant, ColorsPage.Result.SelectedBaseColor);
				}
				else
				{
					ColorsPage.RaiseEvent("reset", new object[] { colorName });
				}
				UpdatePreview();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			private void SelectColorScheme(string colorSchemeName, string colorVariant, string baseColor)
			{
				// Any unknown scheme, or an invalid variant or base color, leaves all state
				// unchanged without notice.
				if (ColorsPage.Result.DscTheme.ActualColorSchemes.Find(x => x.Name == colorSchemeName) == null)
				{
					return;
				}
				if (!DesignSystemOptions.Definitions.ColorVariant.IsValidOptionValue(colorVariant))
				{
					return;
				}
				if (!DesignSystemOptions.Definitions.BaseColor.IsValidOptionValue(baseColor))
				{
					return;
				}
				ChangeColorScheme(colorSchemeName, colorVariant, baseColor);
				// When the new selection is not the current color scheme, color defaults are
				// refreshed before the preview is rendered.
				if (!ColorsPage.Result.IsCurrentColorScheme)
				{
					ColorsPage.Result.UpdateColorDefaults();
				}
				UpdatePreview();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public void SetColorScheme(string colorSchemeName)
			{
				// Unlike SelectColorScheme, this does no validation. OnActivate uses it to
				// re-apply the stored scheme.
				ChangeColorScheme(colorSchemeName, ColorsPage.Result.SelectedColorVariant, ColorsPage.Result.SelectedBaseColor);
				UpdatePreview();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			private void ChangeColorScheme(string colorSchemeName, string colorVariant, string baseColor)
			{
				ColorsPage.Result.SelectedColorScheme = colorSchemeName;
				ColorsPage.Result.SelectedColorVariant = colorVariant;
				ColorsPage.Result.SelectedBaseColor = baseColor;
				// The preview provider mirrors the selection so the next render uses the new
				// variant and base color.
				ColorsPage.Result.PreviewProvider.ColorVariant = ColorsPage.Result.SelectedColorVariant;
				ColorsPage.Result.PreviewProvider.BaseColor = ColorsPage.Result.SelectedBaseColor;
				ChangeColorSchemeColors(colorSchemeName, colorVariant, baseColor);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			private void ChangeColorSchemeColors(string colorSchemeName, string variantName, string baseColor)
			{
				// Starts with one disabled, empty entry for each visible theme color. Entries that
				// end up with no color map or state stay disabled, and their DefaultValue stays
				// null.
				ColorScheme colorScheme = new ColorScheme
				{
					Id = colorSchemeName,
					Colors = new List<ColorValue>(ColorsPage.Result.DscTheme.ActualColors.Where(y => y.Visible).Select(
						x => new ColorValue
						{
							Id = x.Name,
							Value = string.Empty,
							Enabled = false
						}))
				};
				LanviRa.Utils.ColorScheme themeColorScheme = ColorsPage.Result.DscTheme.GetColorScheme(colorSchemeName);
				foreach (var colorItem in colorScheme.Colors)
				{
					HtmlColorMap colorMap = ColorsPage.Result.GetColorMap(colorItem.Id);
					if (colorMap == null)
					{
						continue;
					}
					HtmlColorMap.ColorState colorState = colorMap.GetColorState(variantName, baseColor);
					// Without a state in the map for this variant and base color, the theme
					// scheme's version is used. A missing scheme or version skips the entry.
					if (colorState == null)
					{
						SchemeColor.ColorVersion colorVersion = themeColorScheme?.GetSchemeColorVariant(colorMap.Name, variantName, baseColor);
						if (colorVersion == null)
						{
							continue;
						}
						colorState = new HtmlColorMap.ColorState(colorVersion, colorItem.Id);
					}
					colorItem.Value = colorState.SelectedHtmlColor;
					colorItem.DefaultValue = colorState.DefaultHtmlColor;
					colorItem.Enabled = true;
				}
				// Produces JSON shaped as
				// {"Id":scheme,"Colors":[{"Id","Value","DefaultValue","Enabled"}]}, which becomes
				// the event payload.
				string javascript = JsonConvert.SerializeObject(colorScheme);
				ColorsPage.RaiseEvent("colorSchemeChanged", javascript);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			private void UpdatePreview()
			{
				// A call that arrives while a render is running returns without rendering.
				if (this.updatingPreview.Value)
				{
					return;
				}
				this.updatingPreview.Value = true;
				// The wait content is shown in the preview frame while the preview HTML is
				// generated.
				ColorsPage.SetWaitHtml(ColorsPage.PreviewFrame);
				string html = Helpers.GetPreviewHtml(ColorsPage.Result);
				ColorsPage.SetHtml(html, ColorsPage.PreviewFrame);
				this.updatingPreview.Value = false;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public JavascriptMethods()
			{
				updatingPreview = new LanviRa.Utils.Threading.SafeFlag(false);
			}

			/// <summary>
			/// Shape of the JSON payload sent in "colorSchemeChanged".
			/// </summary>
			private class ColorScheme
			{
				public string Id { get; set; }

				public List<ColorValue> Colors { get; set; }
			}

			/// <summary>
			/// A single color in the payload. Enabled is true only when a value was resolved.
			/// </summary>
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
