/*
 * Runs the wizard page where the user picks a color scheme, color variant and base color, edits
 * single colors and sees a live preview. The page and its nested JavascriptMethods class share the
 * wizard State held in Result. On activation the page points the preview provider at a sample
 * layout and sends the current scheme to the browser. Browser callbacks then run through
 * JavascriptMethods. Each one checks the choice, writes it into Result, sends the visible colors
 * as JSON in a "colorSchemeChanged" event and rebuilds the preview HTML.
 */
namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	using System.Collections.Generic;
	using System.Linq;
	using LanviRa.Utils;
	using LanviRa.Utils.Preview;
	using LanviRa.Utils.Threading;
	using LanviRa.Utils.UI.Controls;
	using LanviRa.Utils.UI.HtmlWizard;
	using LanviRa.KBUtilities.DesignSystemConfiguration;
	using LanviRa.Utils.DesignSystemCfg;

	public partial class ColorsPage : LanviRa.Utils.UI.HtmlWizard.Page
	{
		/// <summary>
		/// The HTML builder receives this page, and the Html property below returns whatever that
		/// builder produces.
		/// </summary>
		public ColorsPage(State result) : base(result, new JavascriptMethods())
		{
			this.OptionsPageHtml = new ColorsPageHtml(this);
		}

		public override string Description => "Colors";

		public override string SelectedIconName => "Colors_Selected.svg";
		public override string UnselectedIconName => "Colors_Normal.svg";

		public override string Html => this.OptionsPageHtml.Html;

		/// <summary>
		/// The preview must target the sample web panel and the current variant before the scheme
		/// is sent. Sending the scheme ends in an immediate preview rebuild that reads these
		/// settings.
		/// </summary>
		public override void OnActivate()
		{
			Helpers.CheckMasterPage(this.Result);

			var webPanel = this.Result.SelectedWebLayoutSet.NonGridSampleLayout.Get(Context.Model);
			this.Result.PreviewProvider.ObjectInContentPlaceHolder = webPanel;
			this.Result.PreviewProvider.ColorVariant = this.Result.SelectedColorVariant;

			// The sample list is cleared first, so that after this call it holds just the
			// "General" form sample and the "SubWW" grid sample of the current layout.
			this.Result.PreviewProvider.ClearSampleComponents();

			this.Result.PreviewProvider.AddSampleComponent("General", this.Result.SelectedWebLayoutSet.NonGridSampleLayout?.FormComponentSample(Context.Model));
			this.Result.PreviewProvider.AddSampleComponent("SubWW", this.Result.SelectedWebLayoutSet.NonGridSampleLayout?.GridComponentSample(Context.Model));

			((JavascriptMethods)this.JavascriptMethodsClass).SetColorScheme(this.Result.SelectedColorScheme);

			// The base activation runs last, after the preview and the browser colors already
			// match the stored selection.
			base.OnActivate();
		}

		/// <summary>
		/// Reads the "K2BT_Accent" color map at the Light variant for the given base color and
		/// returns its selected HTML color, so each base color can be shown by its accent swatch.
		/// </summary>
		public string GetBaseColorSampleColor(string baseColor) => this.Result.GetColorMap("K2BT_Accent").GetColorState(LanviRa.Utils.DesignSystemOptions.Definitions.ColorVariantDefinition.Light, baseColor).SelectedHtmlColor;

		private partial class JavascriptMethods : LanviRa.Utils.UI.Controls.WebPage.IJavascriptMethods
		{
			public string JsNamespace => "colors";

			public WebPage Parent
			{
				get => this.ColorsPage;
				// The cast throws InvalidCastException if the assigned page is not a ColorsPage.
				set => this.ColorsPage = (ColorsPage)value;
			}

			/// <summary>
			/// Clicking the scheme that is already selected does nothing. Any other scheme keeps
			/// the current variant and base color.
			/// </summary>
			public void ColorSchemeClicked(string colorSchemeName)
			{
				if (this.ColorsPage.Result.SelectedColorScheme == colorSchemeName)
				{
					return;
				}
				this.SelectColorScheme(colorSchemeName, this.ColorsPage.Result.SelectedColorVariant, this.ColorsPage.Result.SelectedBaseColor);
			}

			public void ColorVariantClicked(string colorVariant)
			{
				if (this.ColorsPage.Result.SelectedColorVariant == colorVariant)
				{
					return;
				}

				this.SelectColorScheme(this.ColorsPage.Result.SelectedColorScheme, colorVariant, this.ColorsPage.Result.SelectedBaseColor);
			}

			public void BaseColorClicked(string baseColor)
			{
				if (this.ColorsPage.Result.SelectedBaseColor == baseColor)
				{
					return;
				}

				// While base color selection is switched off, the clicked color also becomes the
				// default base color, so the default follows the choice.
				if (!this.ColorsPage.Result.EnableBaseColorSelection)
				{
					this.ColorsPage.Result.DefaultBaseColor = baseColor;
				}

				this.SelectColorScheme(this.ColorsPage.Result.SelectedColorScheme, this.ColorsPage.Result.SelectedColorVariant, baseColor);
			}

			/// <summary>
			/// Only the stored default changes. No event is raised and the preview is not rebuilt.
			/// </summary>
			public void DefaultBaseColorClicked(string baseColor)
			{
				if (this.ColorsPage.Result.DefaultBaseColor == baseColor)
				{
					return;
				}

				this.ColorsPage.Result.DefaultBaseColor = baseColor;
			}

			public void DefaultColorVariantClicked(string colorVariant)
			{
				if (this.ColorsPage.Result.DefaultColorVariant == colorVariant)
				{
					return;
				}

				this.ColorsPage.Result.DefaultColorVariant = colorVariant;
			}

			/// <summary>
			/// Unknown color names are ignored. The incoming value is converted to hex before it is
			/// compared, so a color sent in RGB form that matches the stored hex color causes no
			/// update.
			/// </summary>
			public void ColorItemChanged(string colorName, string value)
			{
				HtmlColorMap colorMap = this.ColorsPage.Result.GetColorMap(colorName);
				if (colorMap == null)
				{
					return;
				}

				value = LanviRa.Utils.ColorHandling.Helpers.RgbToHex(value);
				if (colorMap.GetColorState(this.ColorsPage.Result.SelectedColorVariant, this.ColorsPage.Result.SelectedBaseColor)?.SelectedHtmlColor == value)
				{
					return;
				}

				// The whole scheme is sent to the browser again only when SetColorMap reports
				// true. The preview is rebuilt in both cases.
				if (this.ColorsPage.Result.SetColorMap(colorMap, this.ColorsPage.Result.SelectedColorVariant, this.ColorsPage.Result.SelectedBaseColor, value))
				{
					this.ChangeColorSchemeColors(
						this.ColorsPage.Result.SelectedColorScheme,
						this.ColorsPage.Result.SelectedColorVariant,
						this.ColorsPage.Result.SelectedBaseColor);
				}

				this.UpdatePreview();
			}

			/// <summary>
			/// Puts the color for the current variant and base color back to its default, and does
			/// nothing if it is already the default. When SetColorMap returns false, a "reset"
			/// event naming the color replaces the full scheme resend.
			/// </summary>
			public void ResetColorItem(string colorName)
			{
				HtmlColorMap colorMap = this.ColorsPage.Result.GetColorMap(colorName);
				if (colorMap == null)
				{
					return;
				}

				var colorState = colorMap.GetColorState(this.ColorsPage.Result.SelectedColorVariant, this.ColorsPage.Result.SelectedBaseColor);
				if (colorState.IsDefaultColor)
				{
					return;
				}

				if (this.ColorsPage.Result.SetColorMap(
				colorMap,
				this.ColorsPage.Result.SelectedColorVariant,
				this.ColorsPage.Result.SelectedBaseColor,
				colorState.DefaultHtmlColor))
				{
					this.ChangeColorSchemeColors(
						this.ColorsPage.Result.SelectedColorScheme,
						this.ColorsPage.Result.SelectedColorVariant,
						this.ColorsPage.Result.SelectedBaseColor);
				}
				else
				{
					this.Parent.RaiseEvent("reset", new object[] { colorName });
				}

				this.UpdatePreview();
			}

			/// <summary>
			/// The scheme must exist in ActualColorSchemes, and the variant and base color must be
			/// valid option values. If any check fails, nothing changes.
			/// </summary>
			private void SelectColorScheme(string colorSchemeName, string colorVariant, string baseColor)
			{
				if (this.ColorsPage.Result.DscTheme.ActualColorSchemes.Find(x => x.Name == colorSchemeName) == null)
				{
					return;
				}

				if (!LanviRa.Utils.DesignSystemOptions.Definitions.ColorVariant.IsValidOptionValue(colorVariant))
				{
					return;
				}

				if (!LanviRa.Utils.DesignSystemOptions.Definitions.BaseColor.IsValidOptionValue(baseColor))
				{
					return;
				}

				this.ChangeColorScheme(colorSchemeName, colorVariant, baseColor);

				// Color defaults are recomputed only when the new selection is not the current
				// color scheme.
				if (!this.ColorsPage.Result.IsCurrentColorScheme)
				{
					this.ColorsPage.Result.UpdateColorDefaults();
				}

				this.UpdatePreview();
			}

			/// <summary>
			/// Unlike SelectColorScheme, this runs no validation and never recomputes the color
			/// defaults. It keeps the stored variant and base color.
			/// </summary>
			public void SetColorScheme(string colorSchemeName)
			{
				this.ChangeColorScheme(
					colorSchemeName,
					this.ColorsPage.Result.SelectedColorVariant,
					this.ColorsPage.Result.SelectedBaseColor);

				this.UpdatePreview();
			}

			private void ChangeColorScheme(
				string colorSchemeName,
				string colorVariant,
				string baseColor)
			{
				// The selection is stored and copied to the preview provider before the colors are
				// sent, so the later preview rebuild reads the new variant and base color.
				this.ColorsPage.Result.SelectedColorScheme = colorSchemeName;
				this.ColorsPage.Result.SelectedColorVariant = colorVariant;
				this.ColorsPage.Result.SelectedBaseColor = baseColor;
				this.ColorsPage.Result.PreviewProvider.ColorVariant = this.ColorsPage.Result.SelectedColorVariant;
				this.ColorsPage.Result.PreviewProvider.BaseColor = this.ColorsPage.Result.SelectedBaseColor;
				this.ChangeColorSchemeColors(colorSchemeName, colorVariant, baseColor);
			}

			/// <summary>
			/// Adds one entry per visible theme color, starting with an empty Value and Enabled set
			/// to false. Each entry is filled from its color map state, or, when the map has no
			/// state, from the scheme's definition for that variant and base color. Colors with
			/// neither source stay disabled with an empty Value and a null DefaultValue. For
			/// example, with three visible colors where one has no map, the JSON lists three
			/// entries and only two are enabled.
			/// </summary>
			private void ChangeColorSchemeColors(string colorSchemeName, string variantName, string baseColor)
			{
				var newColorScheme = new ColorScheme { Id = colorSchemeName };
				newColorScheme.Colors = new System.Collections.Generic.List<ColorValue>(this.ColorsPage.Result.DscTheme.ActualColors.Where(y => y.Visible).Select(x => new ColorValue { Id = x.Name, Value = string.Empty, Enabled = false }));

				string jsonColorScheme;
				var colorScheme = this.ColorsPage.Result.DscTheme.GetColorScheme(colorSchemeName);
				foreach (var colorValue in newColorScheme.Colors)
				{
					HtmlColorMap colorMap = this.ColorsPage.Result.GetColorMap(colorValue.Id);
					if (colorMap == null)
					{
						continue;
					}

					HtmlColorMap.ColorState colorState = colorMap.GetColorState(variantName, baseColor);
					if (colorState == null)
					{
						var colorVersion = colorScheme?.GetSchemeColorVariant(colorMap.Name, variantName, baseColor);
						if (colorVersion == null)
						{
							continue;
						}

						colorState = new HtmlColorMap.ColorState(colorVersion, colorValue.Id);
					}

					colorValue.Value = colorState.SelectedHtmlColor;
					colorValue.DefaultValue = colorState.DefaultHtmlColor;
					colorValue.Enabled = true;
				}

				jsonColorScheme = Newtonsoft.Json.JsonConvert.SerializeObject(newColorScheme);
				this.Parent.RaiseEvent("colorSchemeChanged", jsonColorScheme);
			}

			/// <summary>
			/// While a preview is being built, a second call returns at once instead of starting
			/// another build.
			/// </summary>
			private SafeFlag updatingPreview = new SafeFlag(false);

			private void UpdatePreview()
			{
				if (updatingPreview.Value)
				{
					return;
				}

				updatingPreview.Value = true;
				// The preview frame shows the wait HTML while the preview HTML is generated, and
				// the generated HTML then replaces it.
				this.ColorsPage.SetWaitHtml(this.ColorsPage.PreviewFrame);
				var html = Helpers.GetPreviewHtml(this.ColorsPage.Result);
				this.ColorsPage.SetHtml(html, this.ColorsPage.PreviewFrame);
				updatingPreview.Value = false;
			}

			public JavascriptMethods()
			{
			}

			/// <summary>
			/// These classes are the JSON payload. With the serializer's default settings, the
			/// property names become the JSON keys.
			/// </summary>
			private class ColorScheme
			{
				public string Id { get; set; }

				public System.Collections.Generic.List<ColorValue> Colors { get; set; }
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
