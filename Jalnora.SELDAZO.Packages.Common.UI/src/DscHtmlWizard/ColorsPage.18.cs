/*
 * Runs the colors step of a wizard, where the user picks a color scheme and a variant and edits
 * single colors, keeping the shared State and its preview in step. Browser callbacks go to the
 * nested JavascriptMethods object, which reaches back to the page through its Parent setter. Each
 * handler compares the request with Result's current selection, updates Result, sends a JSON list
 * of colors to the page script through the "colorSchemeChanged" event and re-renders the preview
 * frame. OnActivate loads the sample layout and components into PreviewProvider and pushes the
 * current scheme before base activation.
 */
using LanviRa.Utils.DesignSystemCfg;
using Newtonsoft.Json;
using System.Collections.Generic;
using LanviRa.Utils;
using Artech.Genexus.Common.Objects;
using System.Linq;
using LanviRa.Utils.UI.HtmlWizard;
using LanviRa.Utils.Threading;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.Common;
using LanviRa.Utils.Preview;
using LanviRa.Utils.UI.Controls;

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
			get { return "Colors"; }
		}

		public override string Html
		{
			get { return OptionsPageHtml.Html; }
		}

		public override void OnActivate()
		{
			Helpers.CheckMasterPage(Result);
			// The non-grid sample layout of the selected web layout set becomes the object shown
			// in the preview's content placeholder.
			Result.PreviewProvider.ObjectInContentPlaceHolder = Result.SelectedWebLayoutSet.NonGridSampleLayout.Get(LanviRa.Utils.Context.Model);
			Result.PreviewProvider.ColorVariant = Result.SelectedColorVariant;
			Result.PreviewProvider.ClearSampleComponents();
			Result.PreviewProvider.AddSampleComponent("General", Result.SelectedWebLayoutSet.NonGridSampleLayout?.FormComponentSample(LanviRa.Utils.Context.Model));
			Result.PreviewProvider.AddSampleComponent("SubWW", Result.SelectedWebLayoutSet.NonGridSampleLayout?.GridComponentSample(LanviRa.Utils.Context.Model));
			((JavascriptMethods)JavascriptMethodsClass).SetColorScheme(Result.SelectedColorScheme);
			// Base activation runs only after the preview provider and the scheme payload are
			// ready.
			base.OnActivate();
		}

		class JavascriptMethods : WebPage.IJavascriptMethods
		{
			public string JsNamespace
			{
				get { return "colors"; }
			}

			public WebPage Parent
			{
				set { ColorsPage = (ColorsPage)value; }
			}

			#region Handle WebPageMethods

			/// <summary>
			/// Clicking the scheme that is already selected does nothing; any other scheme is
			/// applied with the current variant kept.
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

			/// <summary>
			/// Incoming values go through RgbToHex first so they compare with the stored hex
			/// values; an unknown color name or an unchanged value returns early.
			/// </summary>
			public void ColorItemChanged(string colorName, string value)
			{
				HtmlColorMap htmlColorMap = ColorsPage.Result.GetColorMap(colorName);
				if (htmlColorMap == null)
					return;

				value = LanviRa.Utils.ColorHandling.Helpers.RgbToHex(value);

				HtmlColorMap.ColorState state = htmlColorMap.GetColorState(ColorsPage.Result.SelectedColorVariant);
				if (state.SelectedHtmlColor == value)
					return;

				// The whole scheme payload is resent only when SetColorMap returns true, but the
				// preview is refreshed after any real change.
				if (ColorsPage.Result.SetColorMap(htmlColorMap, ColorsPage.Result.SelectedColorVariant, value))
					ChangeColorSchemeColors(ColorsPage.Result.SelectedColorScheme, ColorsPage.Result.SelectedColorVariant);

				UpdatePreview();
			}

			public void ResetColorItem(string colorName)
			{
				HtmlColorMap htmlColorMap = ColorsPage.Result.GetColorMap(colorName);
				if (htmlColorMap == null)
					return;

				if (htmlColorMap.GetColorState(ColorsPage.Result.SelectedColorVariant).IsDefaultColor)
					return;

				// When SetColorMap returns false, the script gets a "reset" event for just this
				// color instead of the full scheme payload.
				if (!ColorsPage.Result.SetColorMap(htmlColorMap, ColorsPage.Result.SelectedColorVariant, htmlColorMap.GetColorState(ColorsPage.Result.SelectedColorVariant).DefaultHtmlColor))
					ColorsPage.RaiseEvent("reset", new object[] { colorName });
				else
					ChangeColorSchemeColors(ColorsPage.Result.SelectedColorScheme, ColorsPage.Result.SelectedColorVariant);

				UpdatePreview();
			}

			/// <summary>
			/// Silently ignores a scheme name not found in ActualColorSchemes or an invalid
			/// variant; defaults are recomputed only when the result is not the current color
			/// scheme.
			/// </summary>
			private void SelectColorScheme(string colorSchemeName, string colorVariant)
			{
				if (ColorsPage.Result.DscTheme.ActualColorSchemes.Find(x => x.Name == colorSchemeName) == null)
					return;

				if (!LanviRa.Utils.DesignSystemOptions.Definitions.ColorVariant.IsValidColorVariant(colorVariant))
					return;

				ChangeColorScheme(colorSchemeName, colorVariant);

				if (!ColorsPage.Result.IsCurrentColorScheme)
					ColorsPage.Result.UpdateColorDefaults();

				UpdatePreview();
			}

			/// <summary>
			/// Unlike SelectColorScheme, this skips validation and default updates; OnActivate uses
			/// it to push the stored selection.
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
				ColorsPage.Result.PreviewProvider.ColorVariant = ColorsPage.Result.SelectedColorVariant;

				ChangeColorSchemeColors(colorSchemeName, colorVariant);
			}

			/// <summary>
			/// Builds one entry per visible theme color, starting disabled with an empty value, and
			/// enables it only when a color map exists and a state comes from the map or from the
			/// scheme's variant. Example: visible A with a map, hidden B, visible C without a map
			/// gives [A enabled with its colors, C disabled and empty].
			/// </summary>
			private void ChangeColorSchemeColors(string colorSchemeName, string variantName)
			{
				var colorScheme = new ColorScheme
				{
					Id = colorSchemeName,
					Colors = new List<ColorValue>(ColorsPage.Result.DscTheme.ActualColors
						.Where(y => y.Visible)
						.Select(x => new ColorValue { Id = x.Name, Value = string.Empty, Enabled = false }))
				};

				LanviRa.Utils.ColorScheme scheme = ColorsPage.Result.DscTheme.GetColorScheme(colorSchemeName);
				foreach (ColorValue c in colorScheme.Colors)
				{
					HtmlColorMap htmlColorMap = ColorsPage.Result.GetColorMap(c.Id);
					if (htmlColorMap == null)
						continue;

					HtmlColorMap.ColorState colorState = htmlColorMap.GetColorState(variantName);

					if (colorState == null)
					{
						SchemeColor.ColorVariant colorVariant = null;
						if (scheme != null)
							colorVariant = scheme.GetSchemeColorVariant(htmlColorMap.Name, variantName);

						if (colorVariant == null)
							continue;

						// A state built from the scheme variant fills the entry but is not stored
						// back into the map.
						colorState = new HtmlColorMap.ColorState(colorVariant, c.Id);
					}

					c.Value = colorState.SelectedHtmlColor;
					c.DefaultValue = colorState.DefaultHtmlColor;
					c.Enabled = true;
				}
				string colorSchemeJson = JsonConvert.SerializeObject(colorScheme);
				ColorsPage.RaiseEvent("colorSchemeChanged", colorSchemeJson);
			}

			private void UpdatePreview()
			{
				// The flag drops a refresh requested while one is already in progress; the wait
				// HTML shows until the generated preview replaces it.
				if (updatingPreview.Value)
					return;

				updatingPreview.Value = true;
				ColorsPage.SetWaitHtml(ColorsPage.PreviewFrame);
				string html = Helpers.GetPreviewHtml(ColorsPage.Result);
				ColorsPage.SetHtml(html, ColorsPage.PreviewFrame);
				updatingPreview.Value = false;
			}

			#endregion

			#region Private

			private ColorsPage ColorsPage;

			private readonly SafeFlag updatingPreview = new SafeFlag(false);

			public JavascriptMethods()
			{
			}

			#endregion

			/// <summary>
			/// Shape of the JSON sent with "colorSchemeChanged".
			/// </summary>
			class ColorScheme
			{
				public string Id { get; set; }

				public List<ColorValue> Colors { get; set; }
			}

			class ColorValue
			{
				public string Id { get; set; }

				public string Value { get; set; }

				public string DefaultValue { get; set; }

				public bool Enabled { get; set; }
			}
		}
	}
}
