/*
 * Drives a wizard page where the user picks a color scheme, a color variant and per-color
 * overrides, with a live preview. Activation loads sample layouts into the preview provider and
 * sends the chosen scheme to the page script. The nested JavascriptMethods class handles the
 * script's callbacks in the "colors" namespace. Each callback updates the shared wizard State
 * (Result), then raises events back to the script and rebuilds the preview. Every callback reads
 * state through Parent, so Parent must hold this ColorsPage before any callback runs.
 */
using Jalnora.SELDAZO.ObjectDesigner.UI;
using LanviRa.Utils;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.Preview;
using LanviRa.Utils.UI.HtmlWizard;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

using SELDAZOUtils = LanviRa.Utils.UI;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
    public class ColorsPage : Page
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
		public ColorsPage(State result) :
			base(result, new JavascriptMethods())
		{
			// Created after the base constructor so it receives the fully built page; Html simply
			// returns its markup.
			OptionsPageHtml = new ColorsPageHtml(this);
		}

        public override string Description => "Colors";

        public override string Html { [MethodImpl(MethodImplOptions.NoInlining)] get
			{
                return OptionsPageHtml.Html;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void OnActivate()
		{
			Helpers.CheckMasterPage(Result);

			// Sample components are cleared before being added again, so an earlier activation's
			// samples are replaced rather than accumulated.
			Result.PreviewProvider.ObjectInContentPlaceHolder = Result.SelectedWebLayoutSet.NonGridSampleLayout.Get(Context.Model);
			Result.PreviewProvider.ColorVariant = Result.SelectedColorVariant;
			Result.PreviewProvider.ClearSampleComponents();

            var selectedWebLayout = Result.SelectedWebLayoutSet.NonGridSampleLayout;
            Result.PreviewProvider.AddSampleComponent("General", selectedWebLayout?.FormComponentSample(Context.Model));
            Result.PreviewProvider.AddSampleComponent("SubWW", selectedWebLayout?.GridComponentSample(Context.Model));

            ((JavascriptMethods)JavascriptMethodsClass).SetColorScheme(Result.SelectedColorScheme);
				
            // The base activation runs last, after the preview provider and script state are
            // ready.
            base.OnActivate();
		}

		private class JavascriptMethods : SELDAZOUtils.Controls.WebPage.IJavascriptMethods
        {
			private ColorsPage ColorsPage;

			public string JsNamespace => "colors";

			public SELDAZOUtils.Controls.WebPage Parent { get => ColorsPage; set => ColorsPage = (ColorsPage)value; }

			[MethodImpl(MethodImplOptions.NoInlining)]
			public void ColorSchemeClicked(string colorSchemeName)
            {
				// Clicking the scheme already selected returns early, so no event is raised and no
				// preview is rebuilt.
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
				var colorState = ColorsPage.Result.GetColorMap(colorName);

                if (colorState == null)
					return;

				// The incoming value goes through RgbToHex before the comparison below, so it is
				// compared with SelectedHtmlColor through the same conversion.
				value = LanviRa.Utils.ColorHandling.Helpers.RgbToHex(value);

				if (colorState.GetColorState(ColorsPage.Result.SelectedColorVariant).SelectedHtmlColor == value)
					return;
				
                // When SetColorMap returns true, the whole scheme color list is sent again; the
                // preview is rebuilt either way.
                if (ColorsPage.Result.SetColorMap(colorState, ColorsPage.Result.SelectedColorVariant, value))
					ChangeColorSchemeColors(ColorsPage.Result.SelectedColorScheme, ColorsPage.Result.SelectedColorVariant);

				UpdatePreview();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public void ResetColorItem(string colorName)
            {
				var colorState = ColorsPage.Result.GetColorMap(colorName);

                if (colorState == null)
					return;

				// Resetting a color that already has its default is a no-op.
				if (colorState.GetColorState(ColorsPage.Result.SelectedColorVariant).IsDefaultColor)
					return;

				// When SetColorMap returns false, only a "reset" event carrying the color name
				// goes to the script, not the full list.
				if (ColorsPage.Result.SetColorMap(colorState, ColorsPage.Result.SelectedColorVariant, colorState.GetColorState(ColorsPage.Result.SelectedColorVariant).DefaultHtmlColor))
					ChangeColorSchemeColors(ColorsPage.Result.SelectedColorScheme, ColorsPage.Result.SelectedColorVariant);
				else
					ColorsPage.RaiseEvent("reset", new object[] { colorName });

				UpdatePreview();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			private void SelectColorScheme(string colorSchemeName, string colorVariant)
            {
				var dsc = ColorsPage.Result.DscTheme;

                // An unknown scheme name or an invalid variant is ignored without changing any
                // state.
                if (dsc.ActualColorSchemes.Find(x => x.Name == colorSchemeName) == null)
					return;

                if (!LanviRa.Utils.DesignSystemOptions.Definitions.ColorVariant.IsValidColorVariant(colorVariant))
					return;

				ChangeColorScheme(colorSchemeName, colorVariant);

                // Color defaults are refreshed only when Result reports that the selection is not
                // the current color scheme.
                if (!ColorsPage.Result.IsCurrentColorScheme)
                {
                    ColorsPage.Result.UpdateColorDefaults();
                }

				UpdatePreview();
            }

			[MethodImpl(MethodImplOptions.NoInlining)]
			public void SetColorScheme(string colorSchemeName)
            {
				// Unlike SelectColorScheme, this path does not validate the name and keeps the
				// current variant; OnActivate calls it.
				ChangeColorScheme(colorSchemeName, ColorsPage.Result.SelectedColorVariant);
				UpdatePreview();
			}


			[MethodImpl(MethodImplOptions.NoInlining)]
			private void ChangeColorScheme(string colorSchemeName, string colorVariant)
            {
				ColorsPage.Result.SelectedColorScheme = colorSchemeName;
				ColorsPage.Result.SelectedColorVariant = colorVariant;
				// Keeps the preview provider's variant in step with the stored selection.
				ColorsPage.Result.PreviewProvider.ColorVariant = ColorsPage.Result.SelectedColorVariant;

				ChangeColorSchemeColors(colorSchemeName, colorVariant);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			private void ChangeColorSchemeColors(string colorSchemeName, string variantName)
            {
				DscTheme dsc = ColorsPage.Result.DscTheme;

                // The payload has one entry per visible color, each starting with an empty value
                // and disabled; an entry stays that way when no color map or scheme variant is
                // found.
                var colorSchemeValues = new ColorScheme
				{
					Id = colorSchemeName,
					Colors = new List<ColorValue>(dsc.ActualColors
												.Where(y => y.Visible == true)
												.Select(x => new ColorValue
												{ 
													Id = x.Name,
													Value = string.Empty,				//No color as state/variant value
													Enabled = false
												}))
				};

                LanviRa.Utils.ColorScheme scheme = dsc.GetColorScheme(colorSchemeName);

				foreach (var colorValue in colorSchemeValues.Colors)
				{
					ColorValue x = colorValue;
					var colorMap = ColorsPage.Result.GetColorMap(x.Id);

					if (colorMap != null)
					{
						var colorState = colorMap.GetColorState(variantName);

						if (colorState != null)
						{
							x.Value = colorState.SelectedHtmlColor;
						}
						else 
						{
							// With no stored state for the variant, the value falls back to the
							// scheme's definition; a null scheme or variant skips the color,
							// leaving it disabled.
							var variant = scheme?.GetSchemeColorVariant(colorMap.Name, variantName);

							if (variant == null)
								continue;

							colorState = new HtmlColorMap.ColorState(variant, x.Id);
							x.Value = colorState.SelectedHtmlColor;
						}

						// DefaultValue is sent with the current value so the script can offer a
						// reset.
						x.DefaultValue = colorState.DefaultHtmlColor;
						x.Enabled = true;
					}
				}

				// Serialized with Newtonsoft's default settings, so the JSON uses the property
				// names of the private classes below.
				string jsonColorsScheme = JsonConvert.SerializeObject(colorSchemeValues);

				ColorsPage.RaiseEvent("colorSchemeChanged", jsonColorsScheme);
			}

			/// <summary>
			/// Guards against re-entry: an UpdatePreview call made while a preview is being built
			/// returns at once.
			/// </summary>
			readonly LanviRa.Utils.Threading.SafeFlag updatingPreview = new LanviRa.Utils.Threading.SafeFlag(false);

			[MethodImpl(MethodImplOptions.NoInlining)]
			private void UpdatePreview()
			{
				if (updatingPreview.Value)
					return;

				updatingPreview.Value = true;

				// The preview frame first shows wait HTML, then the generated preview replaces it.
				ColorsPage.SetWaitHtml(ColorsPage.PreviewFrame);
				ColorsPage.SetHtml(Helpers.GetPreviewHtml(ColorsPage.Result), ColorsPage.PreviewFrame);

				updatingPreview.Value = false;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public JavascriptMethods()
			{
			}

			/// <summary>
			/// A private data shape that exists only to form the JSON for the "colorSchemeChanged"
			/// event.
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
