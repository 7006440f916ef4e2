/*
 * Runs the wizard's color step, where the user picks a color scheme and edits single colors.
 * ColorsPage builds its HTML through ColorsPageHtml and, on activation, prepares the preview
 * samples and pushes the selected scheme to the page script. The nested JavascriptMethods receives
 * script calls under the "colors" namespace, updates Result, copies the chosen colors into sizable
 * color items, raises "colorSchemeChanged" with a JSON description of the scheme and rebuilds the
 * preview. All of these methods read ColorsPage, so Parent must be assigned before any script
 * call.
 */
using System.Linq;
using System.Collections.Generic;
using Newtonsoft.Json;

using Artech.Architecture.Common;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;

using LanviRa.Utils;
using LanviRa.Utils.UI.Controls;
using LanviRa.Utils.UI.HtmlWizard;
using LanviRa.Utils.ColorHandling;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.Threading;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public class ColorsPage : Page
	{
		// Constructor -------------------------------------------------
		public ColorsPage(Result result) : base(result, new JavascriptMethods())
		{
			OptionsPageHtml = new ColorsPageHtml(this);
		}
		// Description -------------------------------------------------
		public override string Description
		{
			get { return "Colors"; }
		}
		// Html --------------------------------------------------------
		public override string Html
		{
			get { return this.OptionsPageHtml.Html; }
		}
		// OnActivate --------------------------------------------------
		public override void OnActivate()
		{
			// WebPanel design system sample preview component
			Helpers.CheckMasterPage(Result);
			Result.PreviewProvider.ObjectInContentPlaceHolder = Result.SelectedWebLayoutSet.NonGridSampleLayout.Get(Context.Model);
			// Samples are cleared before they are added, so repeated activations do not pile up
			// components.
			Result.PreviewProvider.ClearSampleComponents();
			Result.PreviewProvider.AddSampleComponent("General", Result.SelectedWebLayoutSet.NonGridSampleLayout?.FormComponentSample(Context.Model));
			Result.PreviewProvider.AddSampleComponent("SubWW", Result.SelectedWebLayoutSet.NonGridSampleLayout?.GridComponentSample(Context.Model));
			((JavascriptMethods)JavascriptMethodsClass).SetColorScheme(Result.SelectedColorScheme);
			// Runs after SetColorScheme, which has already sent the scheme and rebuilt the
			// preview.
			base.OnActivate();
		}

		//---------------------------------------------------------------
		//  JAVASCRIPT METHODS
		//---------------------------------------------------------------
		private class JavascriptMethods : WebPage.IJavascriptMethods
		{
			// JsNamespace ---------------------------------------------
			public string JsNamespace { get { return "colors"; } }

			// Parent --------------------------------------------------
			public WebPage Parent { set { ColorsPage = (ColorsPage)value; } }

			// Function: ColorSchemeClicked ----------------------------
			public void ColorSchemeClicked(string colorSchemeName)
			{
				SelectColorScheme(colorSchemeName); 
			}

			// Function: ColorItemChanged ------------------------------
			public void ColorItemChanged(string colorName, string value)
			{
				// An empty map means the name is not a color of the current scheme, so the change
				// is ignored.
				HtmlColorMap colorMap = ColorsPage.Result.GetColorMap(colorName);
				if(!colorMap.IsEmpty)
				{
					// The script reports the color as RGB text; converting it to hex makes the
					// comparison match the stored format, so re-sending the same color does
					// nothing.
					value = LanviRa.Utils.ColorHandling.Helpers.RgbToHex(value);
					if(colorMap.SelectedHtmlColor != value)
					{
						// The map is cloned and stored back under colorName instead of being
						// edited in place, which leaves the earlier map object untouched.
						colorMap = colorMap.Clone();
						colorMap.SelectedHtmlColor = value;
						ColorsPage.Result.SelectedColorSchemeColors[colorName] = colorMap;
						SynchColorSizableItemd();
						UpdatePreview();
					}
				}
			}

			// Function: SelectColorScheme -----------------------------
			public void SelectColorScheme(string colorSchemeName)
			{
				// Picking the scheme that is already selected, or a name missing from
				// ActualColorSchemes, does nothing.
				if(ColorsPage.Result.SelectedColorScheme != colorSchemeName && ColorsPage.Result.DscTheme.ActualColorSchemes.Find(x => x.Name == colorSchemeName) != null)
				{
					ChangeColorScheme(colorSchemeName);
					// For the current scheme, sizable color items go back to the theme defaults;
					// any other scheme pushes its own colors into them.
					if(ColorsPage.Result.IsCurrentColorScheme)
						ColorsPage.Result.DscTheme.RestoreSizableColorItemsDefaults();
					else
						SynchColorSizableItemd();
					UpdatePreview();
				}
			}

			// Function: SynchColorSizableItemd ------------------------
			private void SynchColorSizableItemd()
			{
				// Only items with an ActualVariableId whose map is not empty change; DefaultValue
				// is set equal to Value, so the scheme color becomes the item's default.
				foreach(SizableItem item in ColorsPage.Result.ColorCfgItems)
				{
					if(item.ActualVariableId != null)
					{
						HtmlColorMap map = ColorsPage.Result.GetColorMap(item.ActualVariableId);
						if(!map.IsEmpty)
						{
							item.CfgProperty.Value = map.SelectedHtmlColor;
							item.CfgProperty.DefaultValue = item.CfgProperty.Value;
						}
					}
				}
			}

			// Function: SetColorScheme --------------------------------
			public void SetColorScheme(string colorSchemeName)
			{
				// Unlike SelectColorScheme, this neither checks the name nor syncs sizable items.
				ChangeColorScheme(colorSchemeName);
				UpdatePreview();
			}

			// Function: ChangeColorScheme -----------------------------
			private void ChangeColorScheme(string colorSchemeName)
			{
				ColorsPage.Result.SelectedColorScheme = colorSchemeName;
				// Every theme color starts empty and disabled and is enabled only if it has a
				// non-empty map. For example, theme colors A and B with only A mapped to "#FF0000"
				// give A with that value enabled and B with an empty value disabled.
				ColorScheme colorScheme = new ColorScheme()
				{
					Id = colorSchemeName,
					Colors = new List<ColorValue>(ColorsPage.Result.DscTheme.ActualColors.Select(x => new ColorValue() { Id = x.Name, Value = string.Empty, Enabled = false }))
				};
				foreach(ColorValue c in colorScheme.Colors)
				{
					HtmlColorMap colorMap = ColorsPage.Result.GetColorMap(c.Id);
					if(!colorMap.IsEmpty)
					{
						c.Value = colorMap.SelectedHtmlColor;
						c.Enabled = true;
					}
				}
				string json = JsonConvert.SerializeObject(colorScheme);
				ColorsPage.RaiseEvent("colorSchemeChanged", json);
			}

			// Function: UpdatePreview ---------------------------------
			private void UpdatePreview()
			{
				// Skips the rebuild if one is already in progress; the wait HTML is shown until
				// the new preview HTML replaces it.
				if(!updatingPreview.Value)
				{
					updatingPreview.Value = true;
					ColorsPage.SetWaitHtml(ColorsPage.PreviewFrame);
					string html = Helpers.GetPreviewHtml(ColorsPage.Result);
					ColorsPage.SetHtml(html, ColorsPage.PreviewFrame);
					updatingPreview.Value = false;
				}
			}

			//===========           P R I V A T E           ========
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
			}

			/// <summary>
			/// Assigned by the Parent setter.
			/// </summary>
			private ColorsPage ColorsPage;
			private SafeFlag updatingPreview = new SafeFlag(false);
		}
	}
}
