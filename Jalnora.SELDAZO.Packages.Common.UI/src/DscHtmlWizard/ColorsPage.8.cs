/*
 * Drives the wizard page where a color scheme and variant are chosen and single colors are edited,
 * with a live preview beside them. Handlers in the nested JavascriptMethods class are exposed to
 * the page under the "colors" namespace. They update the shared Result state, send the scheme's
 * colors back to the page as JSON in a "colorSchemeChanged" event, and re-render the preview
 * frame. OnActivate prepares the preview provider and pushes the current scheme before the base
 * activation runs.
 */
using Artech.Architecture.UI.Framework.Tasks;
using System.Collections.Generic;
using System.Linq;
using LanviRa.Utils.UI.HtmlWizard;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils;
using LanviRa.Utils.Threading;
using Artech.Genexus.Common;
using LanviRa.Utils.UI.Controls;
using Newtonsoft.Json;
using Artech.Common.Helpers;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.TreeNodes;
using Jalnora.SELDAZO.Common.Import;
using Jalnora.SELDAZO.Common.Import.Parsers;
using GarmeLin.Common;
using Jalnora.SELDAZO.Common.OTM;
using Artech.Architecture.BL.Framework.Services;
using Artech.Common.Properties;
using Artech.Common.Resources;
using Artech.Common;
using Artech.Architecture.Common.Services;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public class ColorsPage : Page
	{
		public ColorsPage(State result)
			: base(result, new JavascriptMethods())
		{
			// Html casts OptionsPageHtml back to ColorsPageHtml, so assigning any other type here
			// would make that getter throw InvalidCastException.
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
				return ((ColorsPageHtml)OptionsPageHtml).Html;
			}
		}

		public override void OnActivate()
		{
			Helpers.CheckMasterPage(Result);
			// Preview setup happens before the scheme is pushed, because SetColorScheme ends by
			// rendering the preview from this provider.
			Result.PreviewProvider.ObjectInContentPlaceHolder = Result.SelectedWebLayoutSet.NonGridSampleLayout.Get(Context.Model);
			Result.PreviewProvider.ColorVariant = Result.SelectedColorVariant;
			// Sample components are cleared first, and then only the "General" and "SubWW" samples
			// are added.
			Result.PreviewProvider.ClearSampleComponents();
			Result.PreviewProvider.AddSampleComponent("General", Result.SelectedWebLayoutSet.NonGridSampleLayout?.FormComponentSample(Context.Model));
			Result.PreviewProvider.AddSampleComponent("SubWW", Result.SelectedWebLayoutSet.NonGridSampleLayout?.GridComponentSample(Context.Model));
			((JavascriptMethods)JavascriptMethodsClass).SetColorScheme(Result.SelectedColorScheme);
			base.OnActivate();
		}

		private class JavascriptMethods : WebPage.IJavascriptMethods
		{
			/// <summary>
			/// Set only through Parent; every handler dereferences it, so Parent must be assigned
			/// before the page calls any handler.
			/// </summary>
			private ColorsPage ColorsPage;

			public string JsNamespace
			{
				get
				{
					return "colors";
				}
			}

			public WebPage Parent
			{
				get
				{
					return ColorsPage;
				}
				set
				{
					ColorsPage = (ColorsPage)value;
				}
			}

			/// <summary>
			/// Clicking the scheme that is already selected does nothing; otherwise the current
			/// variant is kept.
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
			/// Unknown color names are ignored. The incoming value is converted to hex before the
			/// comparison, so a color the page reports in another notation but that matches the
			/// stored hex counts as unchanged and no re-render happens.
			/// </summary>
			public void ColorItemChanged(string colorName, string value)
			{
				HtmlColorMap colorMap = ColorsPage.Result.GetColorMap(colorName);
				if (colorMap == null)
				{
					return;
				}
				value = LanviRa.Utils.ColorHandling.Helpers.RgbToHex(value);
				if (colorMap.GetColorState(ColorsPage.Result.SelectedColorVariant).SelectedHtmlColor == value)
				{
					return; //no changes 
				}
				// The full color list is resent only when SetColorMap reports true; the preview is
				// refreshed in both cases.
				if (ColorsPage.Result.SetColorMap(colorMap, ColorsPage.Result.SelectedColorVariant, value))
				{
					ChangeColorSchemeColors(ColorsPage.Result.SelectedColorScheme, ColorsPage.Result.SelectedColorVariant);
				}
				UpdatePreview();
			}

			/// <summary>
			/// A color that is already at its default is left alone. When SetColorMap returns
			/// false, only a "reset" event for this one name is raised instead of the whole scheme.
			/// </summary>
			public void ResetColorItem(string colorName)
			{
				HtmlColorMap colorMap = ColorsPage.Result.GetColorMap(colorName);
				if (colorMap == null)
				{
					return;
				}
				if (colorMap.GetColorState(ColorsPage.Result.SelectedColorVariant).IsDefaultColor)
				{
					return;
				}
				if (ColorsPage.Result.SetColorMap(colorMap, ColorsPage.Result.SelectedColorVariant, colorMap.GetColorState(ColorsPage.Result.SelectedColorVariant).DefaultHtmlColor))
				{
					ChangeColorSchemeColors(ColorsPage.Result.SelectedColorScheme, ColorsPage.Result.SelectedColorVariant);
				}
				else
				{
					Parent.RaiseEvent("reset", new object[] { colorName });
				}
				UpdatePreview();
			}

			/// <summary>
			/// Unknown scheme names and invalid variants are dropped silently. Defaults are
			/// recomputed only when Result says the selection is not the current scheme.
			/// </summary>
			private void SelectColorScheme(string colorSchemeName, string colorVariant)
			{
				if (ColorsPage.Result.DscTheme.ActualColorSchemes.Find((x) => x.Name == colorSchemeName) == null)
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

			/// <summary>
			/// Unlike SelectColorScheme, this applies the name without checking it; OnActivate uses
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
				// Keeps the preview provider on the same variant as the selection.
				ColorsPage.Result.PreviewProvider.ColorVariant = ColorsPage.Result.SelectedColorVariant;
				ChangeColorSchemeColors(colorSchemeName, colorVariant);
			}

			/// <summary>
			/// Starts from every visible theme color, marked disabled with an empty value. A color
			/// gets filled from its color map state for the variant, or from a state built from the
			/// theme scheme's variant. Example: with 3 visible colors where only 2 resolve, the
			/// JSON holds 3 entries and the third stays Enabled=false.
			/// </summary>
			private void ChangeColorSchemeColors(string colorSchemeName, string variantName)
			{
				ColorScheme colorScheme = new ColorScheme()
				{
					Id = colorSchemeName,
					Colors = new List<ColorValue>(ColorsPage.Result.DscTheme.ActualColors.Where((y) => y.Visible).Select((x) => new ColorValue()
					{
						Id = x.Name,
						Value = string.Empty,
						Enabled = false
					}))
				};
				LanviRa.Utils.ColorScheme themeColorScheme = ColorsPage.Result.DscTheme.GetColorScheme(colorSchemeName);
				foreach (ColorValue color in colorScheme.Colors)
				{
					HtmlColorMap colorMap = ColorsPage.Result.GetColorMap(color.Id);
					if (colorMap == null)
						continue;
					HtmlColorMap.ColorState colorState = colorMap.GetColorState(variantName);
					if (colorState == null)
					{
						SchemeColor.ColorVariant colorVariantSource = themeColorScheme?.GetSchemeColorVariant(colorMap.Name, variantName);
						if (colorVariantSource == null)
							continue;
						colorState = new HtmlColorMap.ColorState(colorVariantSource, color.Id);
					}
					color.Enabled = true;
					color.Value = colorState.SelectedHtmlColor;
					color.DefaultValue = colorState.DefaultHtmlColor;
				}
				string serializedColorSchemeObject = JsonConvert.SerializeObject(colorScheme);
				Parent.RaiseEvent("colorSchemeChanged", serializedColorSchemeObject);
			}

			private SafeFlag updatingPreview = new SafeFlag(false);

			/// <summary>
			/// The flag makes a call that arrives while a render is in progress return without
			/// rendering. The wait HTML is shown before the preview HTML is generated.
			/// </summary>
			private void UpdatePreview()
			{
				if (updatingPreview.Value)
				{
					return;
				}
				updatingPreview.Value = true;
				ColorsPage.SetWaitHtml(ColorsPage.PreviewFrame);
				string html = Helpers.GetPreviewHtml(ColorsPage.Result);
				ColorsPage.SetHtml(html, ColorsPage.PreviewFrame);
				updatingPreview.Value = false;
			}

			/// <summary>
			/// Json.NET serializes these property names as they stand, so the page script reads Id,
			/// Colors, Value, DefaultValue and Enabled.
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
		} //JavascriptMethods
	}
}
