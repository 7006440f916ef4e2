/*
 * Backs the wizard's Colors page, where the user picks a color scheme and variant and edits single
 * colors; every change is written into the shared wizard State and echoed back to the page's
 * script. Script calls in the "colors" namespace land in the nested JavascriptMethods class. Its
 * handlers check the input, update Result, send a JSON snapshot of the scheme's visible colors in
 * a "colorSchemeChanged" event, then rebuild the preview frame. OnActivate sets up the preview
 * provider and pushes the stored scheme to the script before base activation runs.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Artech.Architecture.Common.Objects;
using CefSharp;
using LanviRa.Utils;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.Preview;
using LanviRa.Utils.Threading;
using LanviRa.Utils.UI.Controls;
using LanviRa.Utils.UI.HtmlWizard;
using Newtonsoft.Json;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public class ColorsPage : Page
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ColorsPage(State result)
			: base(result, new JavascriptMethods())
		{
			// The Html property returns whatever this object builds, so it must be created in the
			// constructor before Html is read.
			OptionsPageHtml = new ColorsPageHtml(this);
		}

		public override string Description
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return "Colors"; }
		}

		public override string Html
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return OptionsPageHtml.Html; }
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void OnActivate()
		{
			Helpers.CheckMasterPage(Result);

			// The preview shows the non-grid sample layout in the content placeholder, in the
			// variant the user has already selected.
			Result.PreviewProvider.ObjectInContentPlaceHolder = Result.SelectedWebLayoutSet.NonGridSampleLayout.Get(Context.Model);
			Result.PreviewProvider.ColorVariant = Result.SelectedColorVariant;

			// Clearing first means each activation rebuilds the sample list from just the two
			// entries added below rather than adding to earlier ones.
			Result.PreviewProvider.ClearSampleComponents();

			Result.PreviewProvider.AddSampleComponent("General", Result.SelectedWebLayoutSet.NonGridSampleLayout?.FormComponentSample(Context.Model));
			Result.PreviewProvider.AddSampleComponent("SubWW", Result.SelectedWebLayoutSet.NonGridSampleLayout?.GridComponentSample(Context.Model));

			((JavascriptMethods)JavascriptMethodsClass).SetColorScheme(Result.SelectedColorScheme);
			// Base activation runs only after SetColorScheme has sent the scheme to the script and
			// rendered the preview.
			base.OnActivate();
		}

		private class JavascriptMethods : WebPage.IJavascriptMethods
		{
			/// <summary>
			/// Assigned through Parent; every handler dereferences it, so Parent must be set before
			/// any script call arrives.
			/// </summary>
			private ColorsPage ColorsPage;
			/// <summary>
			/// Stops UpdatePreview from starting a second rebuild while one is already running.
			/// </summary>
			private readonly SafeFlag updatingPreview;

			public string JsNamespace
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get { return "colors"; }
			}

			public WebPage Parent
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get { return ColorsPage; }
				[MethodImpl(MethodImplOptions.NoInlining)]
				set { ColorsPage = (ColorsPage)value; }
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public void ColorSchemeClicked(string colorSchemeName)
			{
				// Clicking the scheme that is already selected returns early, so no event is
				// raised and the preview is not rebuilt.
				if (ColorsPage.Result.SelectedColorScheme == colorSchemeName) return;
				SelectColorScheme(colorSchemeName, ColorsPage.Result.SelectedColorVariant);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public void ColorVariantClicked(string colorVariant)
			{
				if (ColorsPage.Result.SelectedColorVariant == colorVariant) return;
				SelectColorScheme(ColorsPage.Result.SelectedColorScheme, colorVariant);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public void ColorItemChanged(string colorName, string value)
			{
				HtmlColorMap colorMap = ColorsPage.Result.GetColorMap(colorName);
				if (colorMap == null)
				{
					return;
				}

				// The script sends an RGB value; it is converted to hex so it can be compared with
				// the stored selected color, and an unchanged color does nothing.
				value = LanviRa.Utils.ColorHandling.Helpers.RgbToHex(value);
				if (colorMap.GetColorState(ColorsPage.Result.SelectedColorVariant).SelectedHtmlColor == value)
				{
					return;
				}

				// A true result from SetColorMap makes the whole scheme get resent to the script;
				// the preview is rebuilt either way.
				if (ColorsPage.Result.SetColorMap(colorMap, ColorsPage.Result.SelectedColorVariant, value))
				{
					ChangeColorSchemeColors(ColorsPage.Result.SelectedColorScheme, ColorsPage.Result.SelectedColorVariant);
				}

				UpdatePreview();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public void ResetColorItem(string colorName)
			{
				HtmlColorMap colorMap = ColorsPage.Result.GetColorMap(colorName);
				if (colorMap == null)
				{
					return;
				}

				// The handler continues only when IsDefaultColor is exactly false: a null state
				// gives null, and null != false is true, so it returns, as does a color already at
				// its default.
				if (colorMap.GetColorState(ColorsPage.Result.SelectedColorVariant)?.IsDefaultColor != false)
				{
					return;
				}

				if (ColorsPage.Result.SetColorMap(colorMap, ColorsPage.Result.SelectedColorVariant, colorMap.GetColorState(ColorsPage.Result.SelectedColorVariant).DefaultHtmlColor))
				{
					ChangeColorSchemeColors(ColorsPage.Result.SelectedColorScheme, ColorsPage.Result.SelectedColorVariant);
				}
				else
				{
					// When SetColorMap returns false, only this color is reset on the script side
					// instead of the whole scheme being resent.
					ColorsPage.RaiseEvent("reset", colorName);
				}
				UpdatePreview();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			private void SelectColorScheme(string colorSchemeName, string colorVariant)
			{
				// An unknown scheme name or an invalid variant is ignored and leaves the selection
				// unchanged.
				if (ColorsPage.Result.DscTheme.ActualColorSchemes.Find(x => x.Name == colorSchemeName) == null)
				{
					return;
				}
				if (!LanviRa.Utils.DesignSystemOptions.Definitions.ColorVariant.IsValidColorVariant(colorVariant))
				{
					return;
				}
				ChangeColorScheme(colorSchemeName, colorVariant);
				if (!ColorsPage.Result.IsCurrentColorScheme)
				{
					ColorsPage.Result.UpdateColorDefaults();
				}
				UpdatePreview();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public void SetColorScheme(string colorSchemeName)
			{
				// Unlike SelectColorScheme, this path does no validation and does not refresh
				// defaults; OnActivate uses it to show the selection that is already stored.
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
				// Every visible theme color starts out disabled with an empty value; only colors
				// resolved in the loop get values and Enabled set to true.
				ColorScheme colorScheme = new ColorScheme
				{
					Id = colorSchemeName,
					Colors = new List<ColorValue>(ColorsPage.Result.DscTheme.ActualColors.Where(y => y.Visible).Select(x => new ColorValue { Id = x.Name, Value = string.Empty, Enabled = false }))
				};

				LanviRa.Utils.ColorScheme themeColorScheme = ColorsPage.Result.DscTheme.GetColorScheme(colorSchemeName);
				foreach (ColorValue colorValue in colorScheme.Colors)
				{
					HtmlColorMap colorMap = ColorsPage.Result.GetColorMap(colorValue.Id);
					if (colorMap == null)
					{
						continue;
					}

					// If the map has no state for this variant, a temporary state is built from
					// the theme scheme's variant and used only for this payload.
					HtmlColorMap.ColorState colorState = colorMap.GetColorState(variantName);
					if (colorState == null)
					{
						SchemeColor.ColorVariant schemeColorVariant = themeColorScheme != null
							? themeColorScheme.GetSchemeColorVariant(colorMap.Name, variantName)
							: null;
						if (schemeColorVariant == null)
						{
							continue;
						}
						colorState = new HtmlColorMap.ColorState(schemeColorVariant, colorValue.Id);
					}

					colorValue.Value = colorState.SelectedHtmlColor;
					colorValue.DefaultValue = colorState.DefaultHtmlColor;
					colorValue.Enabled = true;
				}

				// With the default Newtonsoft settings this produces an Id plus a Colors array
				// whose entries hold Id, Value, DefaultValue and Enabled.
				string data = JsonConvert.SerializeObject(colorScheme);
				ColorsPage.RaiseEvent("colorSchemeChanged", data);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			private void UpdatePreview()
			{
				if (updatingPreview.Value)
				{
					return;
				}

				updatingPreview.Value = true;
				// Wait content fills the preview frame while the preview HTML is generated from
				// Result.
				ColorsPage.SetWaitHtml(ColorsPage.PreviewFrame);
				string html = Helpers.GetPreviewHtml(ColorsPage.Result);
				ColorsPage.SetHtml(html, ColorsPage.PreviewFrame);
				updatingPreview.Value = false;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public JavascriptMethods()
			{
				updatingPreview = new SafeFlag(false);
			}

			/// <summary>
			/// Serialized payload for the "colorSchemeChanged" event.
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
			/// One color entry in that payload; Enabled is false and DefaultValue stays null when
			/// the color could not be resolved.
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
