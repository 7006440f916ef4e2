/*
 * Drives the colors step of an HTML wizard, where calls from the embedded web page (JavaScript
 * namespace "colors") arrive in the nested JavascriptMethods class. Each handler updates the
 * selection held on the shared Result state. Where needed, it sends the page a JSON list of
 * per-color values through the "colorSchemeChanged" event and then rebuilds the preview frame.
 * OnActivate sets up the preview provider with sample layout components and then replays the
 * current scheme through SetColorScheme. The page keeps no color state of its own; everything is
 * read from and written to Result.
 */
using System.Collections.Generic;
using System.Linq;
using LanviRa.KBUtilities.DesignSystemConfiguration;
using LanviRa.Utils;
using LanviRa.Utils.UI.Controls;
using Newtonsoft.Json;
using Jalnora.Genexus.Common;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.Threading;
using System.Windows.Forms;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using LanviRa.Utils.DesignSystemOptions;
using CefSharp;
using LanviRa.Utils.Preview;
using Jalnora.Architecture.UI.Framework.Packages;
using Jalnora.Architecture.UI.Framework.Services;

using LanviRa.Utils.UI.HtmlWizard;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public class ColorsPage : Page
	{
		/// <summary>
		/// Bridge between page script and the wizard state; it reaches that state only through the
		/// ColorsPage assigned via Parent, so Parent must be set before any handler runs.
		/// </summary>
		private class JavascriptMethods : LanviRa.Utils.UI.Controls.WebPage.IJavascriptMethods
		{
			private ColorsPage ColorsPage;

			public string JsNamespace
			{
				get
				{
					return "colors";
				}
			}
			/// <summary>
			/// The setter casts, so assigning a WebPage that is not a ColorsPage throws
			/// InvalidCastException.
			/// </summary>
			public LanviRa.Utils.UI.Controls.WebPage Parent
			{
				get
				{
					return this.ColorsPage;
				}
				set
				{
					this.ColorsPage = (ColorsPage)value;
				}
			}
			/// <summary>
			/// Shape of the JSON payload sent with "colorSchemeChanged": one entry per visible
			/// theme color.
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
			/// <summary>
			/// Clicking the scheme already selected does nothing; otherwise the current variant and
			/// base color are kept and the change goes through the validation in SelectColorScheme.
			/// </summary>
			public void ColorSchemeClicked(string colorSchemeName)
			{
				if (this.ColorsPage.Result.SelectedColorScheme == colorSchemeName)
					return;
				SelectColorScheme(colorSchemeName, this.ColorsPage.Result.SelectedColorVariant, this.ColorsPage.Result.SelectedBaseColor);
			}
			public void ColorVariantClicked(string colorVariant)
			{
				if (this.ColorsPage.Result.SelectedColorVariant == colorVariant)
					return;
				SelectColorScheme(this.ColorsPage.Result.SelectedColorScheme, colorVariant, this.ColorsPage.Result.SelectedBaseColor);
			}
			public void BaseColorClicked(string baseColor)
			{
				if (this.ColorsPage.Result.SelectedBaseColor == baseColor)
				{
					return;
				}
				// While base color selection is disabled, the clicked base color also becomes the
				// default base color.
				if (!this.ColorsPage.Result.EnableBaseColorSelection)
				{
					this.ColorsPage.Result.DefaultBaseColor = baseColor;
				}
				SelectColorScheme(this.ColorsPage.Result.SelectedColorScheme, this.ColorsPage.Result.SelectedColorVariant, baseColor);
			}
			/// <summary>
			/// Only records the default; no event is raised and the preview is not rebuilt.
			/// </summary>
			public void DefaultBaseColorClicked(string baseColor)
			{
				if (this.ColorsPage.Result.DefaultBaseColor == baseColor)
					return;
				this.ColorsPage.Result.DefaultBaseColor = baseColor;
			}
			public void DefaultColorVariantClicked(string colorVariant)
			{
				if (this.ColorsPage.Result.DefaultColorVariant == colorVariant)
					return;
				this.ColorsPage.Result.DefaultColorVariant = colorVariant;
			}
			/// <summary>
			/// The page sends the color in RGB form; it is converted to hex so the comparison with
			/// the stored SelectedHtmlColor matches like with like, and an unchanged value returns
			/// early. When SetColorMap returns true, the whole color list is sent again; the
			/// preview is rebuilt in either case.
			/// </summary>
			public void ColorItemChanged(string colorName, string value)
			{
				HtmlColorMap htmlColorMap = this.ColorsPage.Result.GetColorMap(colorName);
				if (htmlColorMap == null)
					return;
				value = LanviRa.Utils.ColorHandling.Helpers.RgbToHex(value);
				if (htmlColorMap.GetColorState(this.ColorsPage.Result.SelectedColorVariant, this.ColorsPage.Result.SelectedBaseColor)?.SelectedHtmlColor == value)
					return;
				if (this.ColorsPage.Result.SetColorMap(htmlColorMap, this.ColorsPage.Result.SelectedColorVariant, this.ColorsPage.Result.SelectedBaseColor, value))
				{
					ChangeColorSchemeColors(this.ColorsPage.Result.SelectedColorScheme, this.ColorsPage.Result.SelectedColorVariant, this.ColorsPage.Result.SelectedBaseColor);
				}
				UpdatePreview();
			}
			/// <summary>
			/// Returns early when the color already holds its default. Otherwise the default is
			/// written back; if SetColorMap returns false, only a "reset" event naming this color
			/// is raised instead of resending the full list.
			/// </summary>
			public void ResetColorItem(string colorName)
			{
				HtmlColorMap htmlColorMap = this.ColorsPage.Result.GetColorMap(colorName);
				if (htmlColorMap == null)
					return;
				if (htmlColorMap.GetColorState(this.ColorsPage.Result.SelectedColorVariant, this.ColorsPage.Result.SelectedBaseColor).IsDefaultColor)
					return;
				if (this.ColorsPage.Result.SetColorMap(htmlColorMap, this.ColorsPage.Result.SelectedColorVariant, this.ColorsPage.Result.SelectedBaseColor, htmlColorMap.GetColorState(this.ColorsPage.Result.SelectedColorVariant, this.ColorsPage.Result.SelectedBaseColor).DefaultHtmlColor))
				{
					ChangeColorSchemeColors(this.ColorsPage.Result.SelectedColorScheme, this.ColorsPage.Result.SelectedColorVariant, this.ColorsPage.Result.SelectedBaseColor);
				}
				else
				{
					ColorsPage.RaiseEvent("reset", new object[] { colorName });
				}
				UpdatePreview();
			}
			/// <summary>
			/// The scheme must exist in ActualColorSchemes and both option values must be valid;
			/// any failure is ignored with no state change and no preview rebuild. Color defaults
			/// are recomputed only when Result reports that the selected scheme is not the current
			/// one.
			/// </summary>
			private void SelectColorScheme(string colorSchemeName, string colorVariant, string baseColor)
			{
				if (ColorsPage.Result.DscTheme.ActualColorSchemes.Find((LanviRa.Utils.ColorScheme x) => (x.Name == colorSchemeName)) == null)
				{
					return;
				}
				if (!Definitions.ColorVariant.IsValidOptionValue(colorVariant))
				{
					return;
				}
				if (!Definitions.BaseColor.IsValidOptionValue(baseColor))
				{
					return;
				}
				ChangeColorScheme(colorSchemeName, colorVariant, baseColor);
				if (!ColorsPage.Result.IsCurrentColorScheme)
				{
					ColorsPage.Result.UpdateColorDefaults();
				}
				UpdatePreview();
			}
			/// <summary>
			/// Unlike SelectColorScheme it skips validation and the defaults update; OnActivate
			/// uses it to push the stored selection to the page.
			/// </summary>
			public void SetColorScheme(string colorSchemeName)
			{
				ChangeColorScheme(colorSchemeName, ColorsPage.Result.SelectedColorVariant, ColorsPage.Result.SelectedBaseColor);
				UpdatePreview();
			}
			/// <summary>
			/// The preview provider receives the variant and base color, but the scheme name is
			/// stored only on Result.
			/// </summary>
			private void ChangeColorScheme(string colorSchemeName, string colorVariant, string baseColor)
			{
				ColorsPage.Result.SelectedColorScheme = colorSchemeName;
				ColorsPage.Result.SelectedColorVariant = colorVariant;
				ColorsPage.Result.SelectedBaseColor = baseColor;

				ColorsPage.Result.PreviewProvider.ColorVariant = colorVariant;
				ColorsPage.Result.PreviewProvider.BaseColor = baseColor;

				ChangeColorSchemeColors(colorSchemeName, colorVariant, baseColor);
			}
			/// <summary>
			/// Every visible theme color starts disabled with an empty value and is enabled only
			/// when a color state is found. Example: visible colors A and B, where A has a map with
			/// a state and B has no map, gives A with its selected and default values and Enabled
			/// true, and B as {Id B, Value "", Enabled false}.
			/// </summary>
			private void ChangeColorSchemeColors(string colorSchemeName, string variantName, string baseColor)
			{
				ColorScheme data = new ColorScheme()
				{
					Id = colorSchemeName,
					Colors = new List<ColorValue>(ColorsPage.Result.DscTheme.ActualColors.Where(y => y.Visible).Select(x => new ColorValue()
					{
						Id = x.Name,
						Value = string.Empty,
						Enabled = false
					}))
				};
				LanviRa.Utils.ColorScheme colorScheme = ColorsPage.Result.DscTheme.GetColorScheme(colorSchemeName);
				foreach (ColorValue color in data.Colors)
				{
					HtmlColorMap htmlColorMap = ColorsPage.Result.GetColorMap(color.Id);
					if (htmlColorMap == null)
						continue;
					HtmlColorMap.ColorState colorState = htmlColorMap.GetColorState(variantName, baseColor);
					if (colorState == null)
					{
						// When the map has no state for this variant and base color, one is built
						// from the scheme's own variant color; with no scheme or no such variant
						// the entry stays disabled.
						SchemeColor.ColorVersion version = (colorScheme == null) ? null : colorScheme.GetSchemeColorVariant(htmlColorMap.Name, variantName, baseColor);
						if (version == null)
							continue;
						colorState = new HtmlColorMap.ColorState(version, color.Id);
					}
					color.Value = colorState.SelectedHtmlColor;
					color.DefaultValue = colorState.DefaultHtmlColor;
					color.Enabled = true;
				}
				string json = JsonConvert.SerializeObject(data);
				ColorsPage.RaiseEvent("colorSchemeChanged", json);
			}
			/// <summary>
			/// Prevents a preview rebuild from starting while another is in progress.
			/// </summary>
			private LanviRa.Utils.Threading.SafeFlag updatingPreview;
			public JavascriptMethods()
			{
				updatingPreview = new SafeFlag(false);
			}
			/// <summary>
			/// The preview frame shows the wait HTML first and is then replaced by HTML generated
			/// from the whole Result.
			/// </summary>
			private void UpdatePreview()
			{
				if (updatingPreview.Value == true)
					return;
				updatingPreview.Value = true;
				ColorsPage.SetWaitHtml(ColorsPage.PreviewFrame);
				var html = Helpers.GetPreviewHtml(ColorsPage.Result);
				ColorsPage.SetHtml(html, ColorsPage.PreviewFrame);
				updatingPreview.Value = false;
			}
		}
		/// <summary>
		/// Each page gets its own JavascriptMethods instance, and its HTML object is built with a
		/// reference back to the page.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public ColorsPage(LanviRa.KBUtilities.DesignSystemConfiguration.State result)
			: base(result, new JavascriptMethods())
		{
			this.OptionsPageHtml = new ColorsPageHtml(this);
		}
		public override string Description
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return "Colors";
			}
		}
		public override string SelectedIconName
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return "Colors_Selected.svg";
			}
		}
		public override string UnselectedIconName
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return "Colors_Normal.svg";
			}
		}

		public override string Html
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				// Relies on the constructor having assigned a ColorsPageHtml to OptionsPageHtml.
				return ((ColorsPageHtml)OptionsPageHtml).Html;
			}
		}
		/// <summary>
		/// The preview provider is configured before SetColorScheme because that call rebuilds the
		/// preview from Result; the base activation runs last.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void OnActivate()
		{
			Helpers.CheckMasterPage(Result);
			Result.PreviewProvider.ObjectInContentPlaceHolder = Result.SelectedWebLayoutSet.NonGridSampleLayout.Get(LanviRa.Utils.Context.Model);
			Result.PreviewProvider.ColorVariant = Result.SelectedColorVariant;
			Result.PreviewProvider.ClearSampleComponents();
			Result.PreviewProvider.AddSampleComponent("General", this.Result.SelectedWebLayoutSet.NonGridSampleLayout?.FormComponentSample(LanviRa.Utils.Context.Model));
			Result.PreviewProvider.AddSampleComponent("SubWW", this.Result.SelectedWebLayoutSet.NonGridSampleLayout?.GridComponentSample(LanviRa.Utils.Context.Model));
			((ColorsPage.JavascriptMethods)this.JavascriptMethodsClass).SetColorScheme(Result.SelectedColorScheme);
			base.OnActivate();
		}
		/// <summary>
		/// The swatch for a base color is the selected "K2BT_Accent" color in the Light variant for
		/// that base color.
		/// </summary>
		public string GetBaseColorSampleColor(string baseColor)
		{
			return Result.GetColorMap("K2BT_Accent").GetColorState(Definitions.ColorVariantDefinition.Light, baseColor).SelectedHtmlColor;
		}

	}
}
