/*
 * A wizard page for choosing a color scheme and editing single colors, storing each change in the
 * shared Result and rebuilding the preview. The page hands a nested JavascriptMethods object to
 * its base, and that object's JsNamespace is "colors". ColorSchemeClicked and ColorItemChanged
 * update Result, copy colors into the configuration items and regenerate the preview.
 * ChangeColorScheme also serializes the scheme's colors to JSON and raises "colorSchemeChanged" on
 * the page. OnActivate sets up the preview samples and pushes the current scheme before base
 * activation runs.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Udm.Framework;
using LanviRa.Utils;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.Preview;
using LanviRa.Utils.Threading;
using LanviRa.Utils.UI;
using LanviRa.Utils.UI.Controls;
using LanviRa.Utils.UI.HtmlWizard;
using CefSharp;
using LanviRa.Utils.ColorHandling;
using Newtonsoft.Json;
using System.Linq;
using Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public class ColorsPage : Page
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public ColorsPage(Result result)
			: base(result, new JavascriptMethods())
		{
			// Html returns what this helper builds, so the markup comes from ColorsPageHtml rather
			// than this class.
			this.OptionsPageHtml = new ColorsPageHtml(this);
		}

		public override string Description
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return "Colors"; }
		}

		public override string Html
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return OptionsPageHtml.Html; }
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void OnActivate()
		{
			// Clearing the samples before adding "General" and "SubWW" keeps repeated activations
			// from piling up sample components.
			Helpers.CheckMasterPage(Result);

			Result.PreviewProvider.ObjectInContentPlaceHolder = Result.SelectedWebLayoutSet.NonGridSampleLayout.Get(LanviRa.Utils.Context.Model);
			Result.PreviewProvider.ClearSampleComponents();
			Result.PreviewProvider.AddSampleComponent("General", Result.SelectedWebLayoutSet.NonGridSampleLayout?.FormComponentSample(LanviRa.Utils.Context.Model));
			Result.PreviewProvider.AddSampleComponent("SubWW", Result.SelectedWebLayoutSet.NonGridSampleLayout?.GridComponentSample(LanviRa.Utils.Context.Model));
			((JavascriptMethods)JavascriptMethodsClass).SetColorScheme(Result.SelectedColorScheme);

			// By this point the current scheme has been sent to the page and the preview rebuilt.
			base.OnActivate();
		}

		private class JavascriptMethods : WebPage.IJavascriptMethods
		{
			public string JsNamespace
			{
				[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
				get { return "colors"; }
			}

			public WebPage Parent
			{
				[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
				set
				{
					// Every other member reads ColorsPage, so this setter must run first.
					// Assigning a WebPage that is not a ColorsPage makes the cast throw.
					ColorsPage = (ColorsPage)value;
				}
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public void ColorSchemeClicked(string colorSchemeName)
			{
				SelectColorScheme(colorSchemeName);
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public void ColorItemChanged(string colorName, string value)
			{
				HtmlColorMap oldColorMap = ColorsPage.Result.GetColorMap(colorName);

				// A color with no map entry is ignored.
				if (oldColorMap.IsEmpty)
					return;

				// The value is converted to hex so that it compares in the same form as
				// SelectedHtmlColor. An unchanged color then returns early without rebuilding the
				// preview.
				value = LanviRa.Utils.ColorHandling.Helpers.RgbToHex(value);

				if (oldColorMap.SelectedHtmlColor == value)
					return;

				// Clone to create new HtmlColorMap which will be set on Result.SelectedColorSchemeColors.
				HtmlColorMap newColorMap = oldColorMap.Clone();
				newColorMap.SelectedHtmlColor = value;

				// The entry is replaced with a modified clone, and the old map object is left as
				// it was.
				ColorsPage.Result.SelectedColorSchemeColors[colorName] = newColorMap;

				SynchColorSizableItemd();
				UpdatePreview();
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public void SelectColorScheme(string colorSchemeName)
			{
				// Selecting the scheme that is already selected, or a name not among
				// ActualColorSchemes, does nothing.
				if (ColorsPage.Result.SelectedColorScheme == colorSchemeName)
					return;

				if (ColorsPage.Result.DscTheme.ActualColorSchemes.Find(x => x.Name == colorSchemeName) == null)
					return;

				ChangeColorScheme(colorSchemeName);

				// For the current scheme, the theme's sizable color defaults are restored. For any
				// other scheme, the scheme's colors are copied into the configuration items.
				if (ColorsPage.Result.IsCurrentColorScheme)
				{
					ColorsPage.Result.DscTheme.RestoreSizableColorItemsDefaults();
				}
				else
				{
					SynchColorSizableItemd();
				}

				UpdatePreview();
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			private void SynchColorSizableItemd()
			{
				foreach (var sizable in ColorsPage.Result.ColorCfgItems)
				{
					// Items without a variable id, or whose color has no map entry, keep their
					// values.
					if (sizable.ActualVariableId == null)
						continue;

					HtmlColorMap colorMap = ColorsPage.Result.GetColorMap(sizable.ActualVariableId);
					if (colorMap.IsEmpty)
						continue;

					sizable.CfgProperty.Value = colorMap.SelectedHtmlColor;
					// The default is set to the same value, so the scheme color becomes the item's
					// new baseline.
					sizable.CfgProperty.DefaultValue = sizable.CfgProperty.Value;
				}
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public void SetColorScheme(string colorSchemeName)
			{
				// Unlike SelectColorScheme, there is no validation or item sync here. The name is
				// applied as given.
				ChangeColorScheme(colorSchemeName);
				UpdatePreview();
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			private void ChangeColorScheme(string colorSchemeName)
			{
				ColorsPage.Result.SelectedColorScheme = colorSchemeName;

				// Each theme color starts out disabled with an empty value. For example, with
				// theme colors A and B where only A has a map, A gets its selected color and
				// Enabled true, while B stays empty and disabled.
				var colorScheme = new ColorScheme
				{
					Id = colorSchemeName,
					Colors = new System.Collections.Generic.List<ColorValue>(ColorsPage.Result.DscTheme.ActualColors.Select(x => new ColorValue
					{
						Id = x.Name,
						Value = string.Empty,
						Enabled = false
					}))
				};

				foreach (var color in colorScheme.Colors)
				{
					HtmlColorMap map = ColorsPage.Result.GetColorMap(color.Id);
					if (map.IsEmpty)
						continue;

					color.Value = map.SelectedHtmlColor;
					color.Enabled = true;
				}

				// Newtonsoft writes the Id, Colors, Value and Enabled property names as declared.
				string json = Newtonsoft.Json.JsonConvert.SerializeObject(colorScheme);
				ColorsPage.RaiseEvent("colorSchemeChanged", json);
			}

			private ColorsPage ColorsPage;
			private SafeFlag updatingPreview;

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			private void UpdatePreview()
			{
				// A call made while a preview update is in progress returns without rebuilding.
				if (updatingPreview.Value)
					return;

				updatingPreview.Value = true;

				// The wait content fills the preview frame while the preview HTML is generated.
				ColorsPage.SetWaitHtml(ColorsPage.PreviewFrame);

				string previewHtml = Helpers.GetPreviewHtml(ColorsPage.Result);
				ColorsPage.SetHtml(previewHtml, ColorsPage.PreviewFrame);

				updatingPreview.Value = false;
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public JavascriptMethods()
			{
				updatingPreview = new SafeFlag(false);
			}

			/// <summary>
			/// These shapes exist only to give the JSON sent with "colorSchemeChanged" its
			/// structure.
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

				public bool Enabled { get; set; }
			}
		}
	}
}
