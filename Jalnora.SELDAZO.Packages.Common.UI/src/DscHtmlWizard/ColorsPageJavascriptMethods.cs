/*
 * Serves script calls under the "colors" namespace that change the selected color scheme, variant
 * or single colors in the wizard's shared Result. Scheme and variant clicks ignore unchanged
 * values and validate their input. ChangeColorScheme then stores the selection, and
 * ChangeColorSchemeColors sends a JSON snapshot of the visible colors back as a colorSchemeChanged
 * event. Single-color edits and resets go through Result.SetColorMap, and a true result triggers a
 * full scheme resend. Every change path ends in UpdatePreview, which rebuilds the preview frame.
 */
using LanviRa.Utils;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.DesignSystemOptions;
using LanviRa.Utils.Threading;
using LanviRa.Utils.UI.Controls;
using LanviRa.Utils.UI.HtmlWizard;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public partial class ColorsPage : LanviRa.Utils.UI.HtmlWizard.Page
	{
		class JavascriptMethods : LanviRa.Utils.UI.Controls.WebPage.IJavascriptMethods
		{
			/// <summary>
			/// Assigned only through the Parent setter, and every method dereferences it, so Parent
			/// has to be set before any script call arrives.
			/// </summary>
			private ColorsPage ColorsPage;

			public string JsNamespace
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return "colors";
				}
			}

			public WebPage Parent
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return ColorsPage;
				}
				[MethodImpl(MethodImplOptions.NoInlining)]
				set
				{
					ColorsPage = (ColorsPage)value;
				}
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			public void ColorSchemeClicked(string colorSchemeName)
			{
				// Clicking the already selected scheme returns at once, so no event is raised and
				// the preview is not rebuilt; the current variant is kept.
				if (ColorsPage.Result.SelectedColorScheme == colorSchemeName)
					return;
				SelectColorScheme(colorSchemeName, ColorsPage.Result.SelectedColorVariant);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			public void ColorVariantClicked(string colorVariant)
			{
				if (ColorsPage.Result.SelectedColorVariant == colorVariant)
					return;
				SelectColorScheme(ColorsPage.Result.SelectedColorScheme, colorVariant);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			public void ColorItemChanged(string colorName, string value)
			{
				HtmlColorMap colorMap = ColorsPage.Result.GetColorMap(colorName);
				if (colorMap == null)
					return;
				// The incoming value goes through RgbToHex before it is compared with
				// SelectedHtmlColor, so the comparison works on the stored form.
				value = LanviRa.Utils.ColorHandling.Helpers.RgbToHex(value);
				HtmlColorMap.ColorState colorState = colorMap.GetColorState(ColorsPage.Result.SelectedColorVariant);
				if (colorState == null || colorState.SelectedHtmlColor == value)
					return;
				// When SetColorMap reports true, the whole scheme is resent to the page; otherwise
				// only the preview is refreshed.
				if (ColorsPage.Result.SetColorMap(colorMap, ColorsPage.Result.SelectedColorVariant, value))
					ChangeColorSchemeColors(ColorsPage.Result.SelectedColorScheme, ColorsPage.Result.SelectedColorVariant);
				UpdatePreview();
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			public void ResetColorItem(string colorName)
			{
				HtmlColorMap colorMap = ColorsPage.Result.GetColorMap(colorName);
				if (colorMap == null)
					return;
				HtmlColorMap.ColorState colorState = colorMap.GetColorState(ColorsPage.Result.SelectedColorVariant);
				if (colorState == null || colorState.IsDefaultColor)
					return;
				if (ColorsPage.Result.SetColorMap(colorMap, ColorsPage.Result.SelectedColorVariant, colorState.DefaultHtmlColor))
					ChangeColorSchemeColors(ColorsPage.Result.SelectedColorScheme, ColorsPage.Result.SelectedColorVariant);
				else
					ColorsPage.RaiseEvent("reset", new object[] { colorName });
				UpdatePreview();
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			private void SelectColorScheme(string colorSchemeName, string colorVariant)
			{
				// An unknown scheme name or an invalid variant ends silently, leaving the
				// selection and the preview untouched.
				if (ColorsPage.Result.DscTheme.ActualColorSchemes.Find(x => x.Name == colorSchemeName) == null)
				{
					return;
				}
				if (!Definitions.ColorVariant.IsValidColorVariant(colorVariant))
				{
					return;
				}
				ChangeColorScheme(colorSchemeName, colorVariant);
				// Defaults are recomputed only when Result reports that the selection is not the
				// current scheme.
				if (!ColorsPage.Result.IsCurrentColorScheme)
					ColorsPage.Result.UpdateColorDefaults();
				UpdatePreview();
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			public void SetColorScheme(string colorSchemeName)
			{
				ChangeColorScheme(colorSchemeName, ColorsPage.Result.SelectedColorVariant);
				UpdatePreview();
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			private void ChangeColorScheme(string colorSchemeName, string colorVariant)
			{
				ColorsPage.Result.SelectedColorScheme = colorSchemeName;
				ColorsPage.Result.SelectedColorVariant = colorVariant;
				ColorsPage.Result.PreviewProvider.ColorVariant = ColorsPage.Result.SelectedColorVariant;
				ChangeColorSchemeColors(colorSchemeName, colorVariant);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			private void ChangeColorSchemeColors(string colorSchemeName, string variantName)
			{
				// Every visible theme color starts disabled with an empty value. Only colors that
				// resolve to a color state below become enabled, so the page receives the full
				// list even when some colors are missing.
				var scheme = new ColorScheme()
				{
					Id = colorSchemeName,
					Colors = new List<ColorValue>(ColorsPage.Result.DscTheme.ActualColors.Where(y => y.Visible).Select(x => new ColorValue() { Id = x.Name, Value = string.Empty, Enabled = false })),
				};

				LanviRa.Utils.ColorScheme jscheme = ColorsPage.Result.DscTheme.GetColorScheme(colorSchemeName);

				foreach (ColorValue jcolor in scheme.Colors)
				{
					HtmlColorMap colorMap = ColorsPage.Result.GetColorMap(jcolor.Id);
					if (colorMap == null)
						continue;
					HtmlColorMap.ColorState colorState = colorMap.GetColorState(variantName);
					if (colorState == null)
					{
						// Without a stored state for the variant, the value falls back to the
						// scheme's own definition. A null jscheme or a missing entry skips the
						// color, so it stays disabled.
						LanviRa.Utils.SchemeColor.ColorVariant schemeColor = jscheme?.GetSchemeColorVariant(colorMap.Name, variantName);
						if (schemeColor == null)
							continue;
						colorState = new HtmlColorMap.ColorState(schemeColor, jcolor.Id);
					}
					jcolor.Value = colorState.SelectedHtmlColor;
					jcolor.DefaultValue = colorState.DefaultHtmlColor;
					jcolor.Enabled = true;
				}
				var json = JsonConvert.SerializeObject(scheme);
				ColorsPage.RaiseEvent("colorSchemeChanged", json);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			private void UpdatePreview()
			{
				// A call that arrives while a rebuild is running is dropped, not queued.
				if (updatingPreview.Value)
				{
					return;
				}
				updatingPreview.Value = true;
				// The wait markup fills the frame while GetPreviewHtml builds the new content.
				ColorsPage.SetWaitHtml(ColorsPage.PreviewFrame);

				string html = Helpers.GetPreviewHtml(ColorsPage.Result);
				ColorsPage.SetHtml(html, ColorsPage.PreviewFrame);

				updatingPreview.Value = false;
			}
			private readonly SafeFlag updatingPreview = new SafeFlag(false);
			[MethodImpl(MethodImplOptions.NoInlining)]
			public JavascriptMethods()
			{
			}

			/// <summary>
			/// Serialized by JsonConvert with default property names, so the page reads Id and
			/// Colors as named here.
			/// </summary>
			private class ColorScheme
			{
				public string Id { get; set; }
				public List<ColorValue> Colors { get; set; }

				[MethodImpl(MethodImplOptions.NoInlining)]
				public ColorScheme()
				{
				}
			}

			/// <summary>
			/// Each entry carries the selected value, its default, and Enabled to mark whether a
			/// color was resolved.
			/// </summary>
			private class ColorValue
			{
				public string Id { get; set; }
				public string Value { get; set; }
				public string DefaultValue { get; set; }
				public bool Enabled { get; set; }

				[MethodImpl(MethodImplOptions.NoInlining)]
				public ColorValue()
				{
				}
			}
		}
	}
}
