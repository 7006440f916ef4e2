/*
 * Drives the Colors step of a wizard whose settings live in a shared State object. When the page
 * is activated it sets up the preview samples. A nested handler, exposed to script under the
 * "colors" namespace, reacts to scheme, variant and single-color edits. Edits update the State,
 * can resend the visible theme colors as JSON through a "colorSchemeChanged" event, and rebuild
 * the preview HTML. OnActivate pushes the already selected scheme into the handler before calling
 * the base activation.
 */
using System.Collections.Generic;
using System.Linq;
using LanviRa.Utils;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.Threading;
using LanviRa.Utils.UI.Controls;
using Newtonsoft.Json;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public class ColorsPage : Page
	{
		public ColorsPage(State result)
			: base(result, new JavascriptMethods())
		{
			this.OptionsPageHtml = new ColorsPageHtml(this);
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
				return ((ColorsPageHtml)this.OptionsPageHtml).Html;
			}
		}

		public override void OnActivate()
		{
			Helpers.CheckMasterPage(Result);
			Result.PreviewProvider.ObjectInContentPlaceHolder = Result.SelectedWebLayoutSet.NonGridSampleLayout == null ? null : Result.SelectedWebLayoutSet.NonGridSampleLayout.Get(Context.Model);
			Result.PreviewProvider.ColorVariant = Result.SelectedColorVariant;
			Result.PreviewProvider.ClearSampleComponents();

			WebLayout formLayout = Result.SelectedWebLayoutSet.NonGridSampleLayout;
			// A null layout still adds the "General" entry, only with a null sample.
			Result.PreviewProvider.AddSampleComponent("General", formLayout == null ? null : formLayout.FormComponentSample(Context.Model));

			WebLayout gridLayout = Result.SelectedWebLayoutSet.NonGridSampleLayout;
			Result.PreviewProvider.AddSampleComponent("SubWW", gridLayout == null ? null : gridLayout.GridComponentSample(Context.Model));

			((JavascriptMethods)this.JavascriptMethodsClass).SetColorScheme(Result.SelectedColorScheme);
			base.OnActivate();
		}

		/// <summary>
		/// Its only link to the page is the ColorsPage field, which only the Parent setter assigns,
		/// and every handler method dereferences it. The setter casts, so passing any other WebPage
		/// throws InvalidCastException.
		/// </summary>
		private class JavascriptMethods : WebPage.IJavascriptMethods
		{
			private ColorsPage ColorsPage;
			/// <summary>
			/// Guards UpdatePreview against re-entry while a preview is being built.
			/// </summary>
			private readonly SafeFlag updatingPreview;

			public JavascriptMethods()
			{
				updatingPreview = new SafeFlag(false);
			}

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
					this.ColorsPage = (ColorsPage)value;
				}
			}

			public void ColorSchemeClicked(string colorSchemeName)
			{
				// Clicking the scheme that is already selected does nothing, so no JSON event is
				// raised and the preview is not rebuilt.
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
				HtmlColorMap colorMap = ColorsPage.Result.GetColorMap(colorName);
				if (colorMap == null)
					return;

				// The value is normalized with RgbToHex before the comparison, so the hex form is
				// what gets compared and stored.
				value = LanviRa.Utils.ColorHandling.Helpers.RgbToHex(value);
				if (colorMap.GetColorState(ColorsPage.Result.SelectedColorVariant).SelectedHtmlColor == value)
					return;

				// The full scheme JSON is resent only when SetColorMap returns true, but the
				// preview is rebuilt either way.
				if (ColorsPage.Result.SetColorMap(colorMap, ColorsPage.Result.SelectedColorVariant, value))
					ChangeColorSchemeColors(ColorsPage.Result.SelectedColorScheme, ColorsPage.Result.SelectedColorVariant);
				UpdatePreview();
			}

			public void ResetColorItem(string colorName)
			{
				HtmlColorMap colorMap = ColorsPage.Result.GetColorMap(colorName);
				if (colorMap == null)
					return;

				HtmlColorMap.ColorState colorState = colorMap.GetColorState(ColorsPage.Result.SelectedColorVariant);
				if (colorState.IsDefaultColor)
					return;

				// When SetColorMap returns false, the script gets only a "reset" event naming the
				// color instead of the full scheme.
				if (ColorsPage.Result.SetColorMap(colorMap, ColorsPage.Result.SelectedColorVariant, colorState.DefaultHtmlColor))
					ChangeColorSchemeColors(ColorsPage.Result.SelectedColorScheme, ColorsPage.Result.SelectedColorVariant);
				else
					ColorsPage.RaiseEvent("reset", new object[] { colorName });
				UpdatePreview();
			}

			private void SelectColorScheme(string colorSchemeName, string colorVariant)
			{
				// An unknown scheme name or an invalid variant is dropped without notice, and the
				// State is left untouched.
				if (ColorsPage.Result.DscTheme.ActualColorSchemes.Find(x => x.Name == colorSchemeName) == null)
					return;
				if (!LanviRa.Utils.DesignSystemOptions.Definitions.ColorVariant.IsValidColorVariant(colorVariant))
					return;

				ChangeColorScheme(colorSchemeName, colorVariant);
				// Defaults are refreshed only after ChangeColorScheme has already raised the
				// colors event.
				if (!ColorsPage.Result.IsCurrentColorScheme)
					ColorsPage.Result.UpdateColorDefaults();
				UpdatePreview();
			}

			/// <summary>
			/// Unlike SelectColorScheme, this does no validation and no same-value check.
			/// OnActivate uses it to resend the stored scheme.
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
			/// Every visible theme color starts out disabled with an empty value. Value,
			/// DefaultValue and Enabled are then filled from the State's color map for the variant,
			/// or from the theme scheme's variant entry when the map has no state for it. Colors
			/// found in neither stay disabled. Example: with visible colors A and B, where only A
			/// has a map state, the JSON lists A enabled with its colors, and B disabled with an
			/// empty Value and a null DefaultValue.
			/// </summary>
			private void ChangeColorSchemeColors(string colorSchemeName, string variantName)
			{
				ColorScheme scheme = new ColorScheme
				{
					Id = colorSchemeName,
					Colors = new List<ColorValue>(((IEnumerable<ThemeColor>)ColorsPage.Result.DscTheme.ActualColors)
						.Where(y => y.Visible)
						.Select(x => new ColorValue { Id = x.Name, Value = string.Empty, Enabled = false }))
				};

				global::LanviRa.Utils.ColorScheme themeScheme = ColorsPage.Result.DscTheme.GetColorScheme(colorSchemeName);

				foreach (ColorValue color in scheme.Colors)
				{
					HtmlColorMap colorMap = ColorsPage.Result.GetColorMap(color.Id);
					if (colorMap == null)
						continue;

					HtmlColorMap.ColorState colorState = colorMap.GetColorState(variantName);
					if (colorState == null)
					{
						SchemeColor.ColorVariant schemeVariant = themeScheme == null ? null : themeScheme.GetSchemeColorVariant(colorMap.Name, variantName);
						if (schemeVariant == null)
							continue;
						colorState = new HtmlColorMap.ColorState(schemeVariant, color.Id);
					}

					color.Value = colorState.SelectedHtmlColor;
					color.DefaultValue = colorState.DefaultHtmlColor;
					color.Enabled = true;
				}

				string json = JsonConvert.SerializeObject(scheme);
				ColorsPage.RaiseEvent("colorSchemeChanged", json);
			}

			/// <summary>
			/// Builds the preview synchronously: the frame first shows the wait HTML, and the
			/// generated preview then replaces it.
			/// </summary>
			private void UpdatePreview()
			{
				if (updatingPreview.Value)
					return;

				updatingPreview.Value = true;
				ColorsPage.SetWaitHtml(ColorsPage.PreviewFrame);
				string html = Helpers.GetPreviewHtml(ColorsPage.Result);
				ColorsPage.SetHtml(html, ColorsPage.PreviewFrame);
				updatingPreview.Value = false;
			}

			/// <summary>
			/// Shape of the colorSchemeChanged payload, serialized with property names as declared.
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
				public bool Enabled { get; set; }
				public string DefaultValue { get; set; }
			}
		}
	}
}
