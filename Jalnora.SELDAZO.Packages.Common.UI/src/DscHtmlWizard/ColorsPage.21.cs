/*
 * Runs a wizard page where the user picks a color scheme and edits single colors, keeping the
 * shared Result and a rendered preview in step. OnActivate loads sample layouts into the preview
 * provider and pushes the selected scheme through the nested JavascriptMethods, which page script
 * reaches under the "colors" namespace. Scheme and color changes write into Result, copy colors
 * into the color configuration items where needed, send the script a JSON scheme description
 * through the colorSchemeChanged event, and re-render the preview. The Parent setter must run
 * before these methods, since they reach Result only through the page it stores.
 */
using Artech.Architecture.UI.Framework;
using LanviRa.Utils;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.Preview;
using LanviRa.Utils.Threading;
using LanviRa.Utils.UI.Controls;
using LanviRa.Utils.UI.HtmlWizard;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public class ColorsPage : Page
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ColorsPage(Result result) : base(result, new JavascriptMethods())
		{
			// The page HTML comes from this object; the Html property just returns its Html.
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
			// When NonGridSampleLayout is null, the placeholder object and both sample components
			// below are set to null.
			Result.PreviewProvider.ObjectInContentPlaceHolder = Result.SelectedWebLayoutSet.NonGridSampleLayout?.Get(Context.Model);
			Result.PreviewProvider.ClearSampleComponents();
			Result.PreviewProvider.AddSampleComponent("General",
				Result.SelectedWebLayoutSet.NonGridSampleLayout?.FormComponentSample(Context.Model));
			Result.PreviewProvider.AddSampleComponent("SubWW",
				Result.SelectedWebLayoutSet.NonGridSampleLayout?.GridComponentSample(Context.Model));
			((JavascriptMethods)JavascriptMethodsClass).SetColorScheme(Result.SelectedColorScheme);

			base.OnActivate();
		}

		private class JavascriptMethods : WebPage.IJavascriptMethods
		{
            /// <summary>
            /// Re-entry guard for UpdatePreview: a call arriving while a preview is being built is
            /// dropped, not queued.
            /// </summary>
            SafeFlag updatingPreview = new SafeFlag(false);

			/// <summary>
			/// Assigned only by the Parent setter; every method below dereferences it.
			/// </summary>
			private ColorsPage ColorsPage;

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

				public bool Enabled { get; set; }

				[MethodImpl(MethodImplOptions.NoInlining)]
				public ColorValue()
				{
				}
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public JavascriptMethods()
			{
			}

			public string JsNamespace
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get { return "colors"; }
			}

			public WebPage Parent
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				set { ColorsPage = (ColorsPage)value; }
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public void ColorSchemeClicked(string colorSchemeName)
			{
				SelectColorScheme(colorSchemeName);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public void ColorItemChanged(string colorName, string value)
			{
				// An empty map means the name has no known color, so the change is ignored.
				HtmlColorMap colorMap = ColorsPage.Result.GetColorMap(colorName);
				if (colorMap.IsEmpty)
				{
					return;
				}

				// Normalizing to hex lets the comparison below match the stored color, so an
				// unchanged value causes no preview rebuild.
				value = LanviRa.Utils.ColorHandling.Helpers.RgbToHex(value);

				if (colorMap.SelectedHtmlColor == value)
					return;

				// The stored map is replaced by an edited clone instead of being changed in place.
				HtmlColorMap newColorMap = colorMap.Clone();
				newColorMap.SelectedHtmlColor = value;
				ColorsPage.Result.SelectedColorSchemeColors[colorName] = newColorMap;

                SynchColorSizableItemd();
				UpdatePreview();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public void SelectColorScheme(string colorSchemeName)
			{
				// Returns early when the scheme is already selected or not among the theme's
				// actual schemes.
				if (ColorsPage.Result.SelectedColorScheme == colorSchemeName)
					return;
				if (ColorsPage.Result.DscTheme.ActualColorSchemes.Find(x => x.Name == colorSchemeName) == null)
					return;

				ChangeColorScheme(colorSchemeName);
				// For the current scheme the sized color items go back to their defaults;
				// otherwise they take this scheme's colors.
				if (ColorsPage.Result.IsCurrentColorScheme)
				{
					// Restore default sized colors
					ColorsPage.Result.DscTheme.RestoreSizableColorItemsDefaults();
				}
				else
				{
					// Keep actual sized colors
					SynchColorSizableItemd();
				}
				UpdatePreview();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			private void SynchColorSizableItemd()
			{
				foreach (SizableItem sizableItem in ColorsPage.Result.ColorCfgItems)
				{
					// Items with no variable id or no known color keep their values.
					if (sizableItem.ActualVariableId == null)
					{
						continue;
					}
					HtmlColorMap htmlColorMap = ColorsPage.Result.GetColorMap((sizableItem.ActualVariableId));
					if (htmlColorMap.IsEmpty)
					{
						continue;
					}
					sizableItem.CfgProperty.Value = htmlColorMap.SelectedHtmlColor;
					// Setting DefaultValue too makes the scheme color the item's new baseline.
					sizableItem.CfgProperty.DefaultValue = sizableItem.CfgProperty.Value;
				}
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public void SetColorScheme(string colorSchemeName)
			{
				ChangeColorScheme(colorSchemeName);
				UpdatePreview();

			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			private void ChangeColorScheme(string colorSchemeName)
			{
				ColorsPage.Result.SelectedColorScheme = colorSchemeName;

				// Every actual theme color is listed with an empty, disabled value; the loop
				// enables only those with a non-empty color map.
				ColorScheme colorScheme = new ColorScheme()
				{
					Id = colorSchemeName,
					Colors = ColorsPage.Result.DscTheme.ActualColors.Select(x => new ColorValue()
					 {
						 Id = x.Name,
						 Value = string.Empty,
						 Enabled = false
					 }).ToList()
				};

				foreach (var item in colorScheme.Colors)
				{
					HtmlColorMap colorMap = ColorsPage.Result.GetColorMap(item.Id);
					if (colorMap.IsEmpty)
					{
						continue;
					}

					item.Value = colorMap.SelectedHtmlColor;
					item.Enabled = true;
				}

				// Newtonsoft uses the property names, giving e.g.
				// {"Id":"Dark","Colors":[{"Id":"Primary","Value":"#112233","Enabled":true}]}.
				string colorSchemeItems = JsonConvert.SerializeObject(colorScheme);
				ColorsPage.RaiseEvent("colorSchemeChanged", colorSchemeItems);

			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			private void UpdatePreview()
			{
				if (updatingPreview.Value)
				{
					return;
				}
				else
				{

					// The frame shows the wait HTML while the preview HTML is generated, then the
					// result replaces it.
					updatingPreview.Value = true;
					(this.ColorsPage).SetWaitHtml((this.ColorsPage).PreviewFrame);
					string htmlPreview = Helpers.GetPreviewHtml(ColorsPage.Result);
					(this.ColorsPage).SetHtml(htmlPreview, (this.ColorsPage).PreviewFrame);

					
					updatingPreview.Value = false;
				}
			}
		}
	}
}
