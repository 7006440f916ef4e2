/*
 * Lets the user pick a color scheme and color variant and edit single colors, keeping the shared
 * State result and an HTML preview in step. On activation the page loads the sample layout and
 * sample components into the preview provider, then pushes the current scheme through its nested
 * JavascriptMethods object. Script calls under the "colors" namespace either select a scheme or
 * variant, or change or reset one color. Each of these paths writes to Result, may rebuild the
 * scheme's color list as JSON and raise "colorSchemeChanged", and then regenerates the preview.
 * ColorScheme and ColorValue only shape that JSON.
 */
using System;
using System.Collections.Generic;
using GarmeLin.GarroTix;
using LanviRa.Utils;
using LanviRa.Utils.UI;
using LanviRa.Utils.UI.Controls;
using LanviRa.Utils.UI.LanviRa;
using LanviRa.Utils.UI.HtmlWizard;
using Helpers = LanviRa.Utils.DesignSystemCfg.Helpers;
using Object = System.Object;
using Newtonsoft.Json;
using LanviRa.Utils.ColorHandling;
using LanviRa.Utils.DesignSystemOptions;
using LanviRa.Utils.Threading;
using System.Linq;


namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public class ColorsPage:Page
	{
		public ColorsPage(State result) : base(result, new JavascriptMethods())
		{
			OptionsPageHtml = new ColorsPageHtml(this);
		}

		public override string Description => "Colors";
		public override string Html => OptionsPageHtml.Html;

		public override void OnActivate()
		{
	          Helpers.CheckMasterPage(Result);

	          Result.PreviewProvider.ObjectInContentPlaceHolder = Result.SelectedWebLayoutSet.NonGridSampleLayout.Get(Context.Model);
	          Result.PreviewProvider.ColorVariant = Result.SelectedColorVariant;
	          Result.PreviewProvider.ClearSampleComponents();
	          Result.PreviewProvider.AddSampleComponent("General", Result.SelectedWebLayoutSet.NonGridSampleLayout?.FormComponentSample(Context.Model));
	          Result.PreviewProvider.AddSampleComponent("SubWW", Result.SelectedWebLayoutSet.NonGridSampleLayout?.GridComponentSample(Context.Model));

	          ((JavascriptMethods)JavascriptMethodsClass).SetColorScheme(Result.SelectedColorScheme);
	          
	          // Runs only after the preview provider and the color scheme have been prepared
	          // above.
	          base.OnActivate();
		}

		class JavascriptMethods : WebPage.IJavascriptMethods
		{
			/// <summary>
			/// Assigned only through the Parent setter, and every method reads it, so Parent must
			/// be set before any script call arrives.
			/// </summary>
			ColorsPage ColorsPage;

	  		public string JsNamespace => "colors";

	        /// <summary>
	        /// The setter casts, so assigning a parent that is not a ColorsPage throws
	        /// InvalidCastException.
	        /// </summary>
	        public WebPage Parent { get { return ColorsPage; } set { ColorsPage = (ColorsPage)value; } }

	        public void ColorSchemeClicked(string colorSchemeName)
			{
				// Clicking the scheme that is already selected does nothing, so no JSON is sent
				// and the preview is not rebuilt.
				if(ColorsPage.Result.SelectedColorScheme == colorSchemeName)
					return;

				SelectColorScheme(colorSchemeName, ColorsPage.Result.SelectedColorVariant);
			}
			

			public void ColorVariantClicked(string colorVariant)
			{
				if(ColorsPage.Result.SelectedColorVariant == colorVariant)
					return;
				
				SelectColorScheme(ColorsPage.Result.SelectedColorScheme, colorVariant);
			}

			public void ColorItemChanged(string colorName, string value)
			{
		        var item = (HtmlColorMap)ColorsPage.Result.GetColorMap(colorName);
				if(item == null)			
					return;
				// Converted to hex before the comparison below, so the check against
				// SelectedHtmlColor is made in hex form.
				value = ColorHandling.Helpers.RgbToHex(value);
				var colorState = (HtmlColorMap.ColorState)item.GetColorState(ColorsPage.Result.SelectedColorVariant);
				if(colorState != null && colorState.SelectedHtmlColor == value)
					return;

				var updateDscPropertiesResult = ColorsPage.Result.SetColorMap(item, ColorsPage.Result.SelectedColorVariant, value);
				// The full color list is resent only when SetColorMap returns true, but the
				// preview is refreshed either way.
				if(updateDscPropertiesResult) 
				   ChangeColorSchemeColors(ColorsPage.Result.SelectedColorScheme, ColorsPage.Result.SelectedColorVariant);

				UpdatePreview();
			}

			public void ResetColorItem(string colorName)
			{
		        var item = (HtmlColorMap)ColorsPage.Result.GetColorMap(colorName);            
				if(item == null)
					return;

				var colorState = (HtmlColorMap.ColorState)item.GetColorState(ColorsPage.Result.SelectedColorVariant);
				var isDefaultColor = colorState.IsDefaultColor;
				
				if(isDefaultColor)
					return;

				var updateDscPropertiesResult = ColorsPage.Result.SetColorMap(item, ColorsPage.Result.SelectedColorVariant, colorState.DefaultHtmlColor);
				// When SetColorMap returns false, only a "reset" event carrying the color name is
				// raised instead of the whole list.
				if(updateDscPropertiesResult) 
				   ChangeColorSchemeColors(ColorsPage.Result.SelectedColorScheme, ColorsPage.Result.SelectedColorVariant);
				else
					ColorsPage.RaiseEvent("reset", new object[] { colorName });
			    
				UpdatePreview();
			}

			/// <summary>
			/// Unknown scheme names and invalid variants are ignored silently, leaving Result
			/// unchanged.
			/// </summary>
			void SelectColorScheme(string colorSchemeName, string colorVariant)
			{
				if(ColorsPage.Result.DscTheme.ActualColorSchemes.Find(x => x.Name == colorSchemeName) == null)
					return;

			 	if (!DesignSystemOptions.Definitions.ColorVariant.IsValidColorVariant(colorVariant))
					return;

				ChangeColorScheme(colorSchemeName, colorVariant);
		    	
			    // Color defaults are recomputed only when Result reports that the selection is not
			    // the current color scheme.
			    if (!ColorsPage.Result.IsCurrentColorScheme)
			    	ColorsPage.Result.UpdateColorDefaults();

			    UpdatePreview();
			}
			
			/// <summary>
			/// Unlike SelectColorScheme, this does not validate its inputs and does not call
			/// UpdateColorDefaults.
			/// </summary>
			public void SetColorScheme(string colorSchemeName)
			{
				ChangeColorScheme(colorSchemeName, ColorsPage.Result.SelectedColorVariant);
				UpdatePreview();
			}

			void ChangeColorScheme(string colorSchemeName, string colorVariant)
			{
				ColorsPage.Result.SelectedColorScheme = colorSchemeName;
				ColorsPage.Result.SelectedColorVariant = colorVariant;
				ColorsPage.Result.PreviewProvider.ColorVariant = ColorsPage.Result.SelectedColorVariant;
				ChangeColorSchemeColors(colorSchemeName, colorVariant);
			}
			
			/// <summary>
			/// Starts every visible theme color as empty and disabled. A color is filled from its
			/// stored state for the variant, or else from the scheme's color for that variant. For
			/// example, with three visible colors where one has a state, one exists only in the
			/// scheme and one in neither, the JSON holds two enabled entries and one disabled entry
			/// with Value "".
			/// </summary>
			void ChangeColorSchemeColors(string colorSchemeName, string variantName)
			{
				var colorScheme = new ColorScheme()
				{
					Id = colorSchemeName,
					Colors = new List<ColorValue>(ColorsPage.Result.DscTheme.ActualColors.Where(y => y.Visible).Select(x => new ColorValue()
					{
						Id = x.Name,
						Value = string.Empty,
						Enabled = false
					}))
				};

				LanviRa.Utils.ColorScheme scheme;
				scheme = ColorsPage.Result.DscTheme.GetColorScheme(colorSchemeName);

				foreach (var item in colorScheme.Colors)
				{
					HtmlColorMap colorItem = (HtmlColorMap) ColorsPage.Result.GetColorMap(item.Id);
					if(colorItem == null)
						continue;

					var currentValue = (HtmlColorMap.ColorState)colorItem.GetColorState(variantName);
					if(currentValue == null)
					{
						// When scheme is null, every color without a stored state is skipped and
						// stays disabled.
						SchemeColor.ColorVariant value = scheme == null ? null : scheme.GetSchemeColorVariant(colorItem.Name, variantName);
						if(value == null)
							continue;

						currentValue = new HtmlColorMap.ColorState(value, item.Id);
					}

					item.Value = currentValue.SelectedHtmlColor;
				 	item.DefaultValue = currentValue.DefaultHtmlColor;
					item.Enabled = true;
				}

				string json = JsonConvert.SerializeObject(colorScheme);            
  		            
	   	   	    ColorsPage.RaiseEvent("colorSchemeChanged", json);
			}

			
			/// <summary>
			/// Set while a preview is being built, so a nested call skips rendering instead of
			/// starting a second build.
			/// </summary>
			volatile SafeFlag updatingPreview = new SafeFlag(false);
				
			void UpdatePreview()
			{
				 if (updatingPreview.Value) return;
				 updatingPreview.Value = true;
				 
	             // The wait HTML is shown in the preview frame while GetPreviewHtml builds the
	             // real content.
	             ColorsPage.SetWaitHtml(ColorsPage.PreviewFrame); 
				 var html = Helpers.GetPreviewHtml(ColorsPage.Result);
	             ColorsPage.SetHtml(html, ColorsPage.PreviewFrame);

                 updatingPreview.Value = false; 
			}
			
			public JavascriptMethods()
			{
			}

		    /// <summary>
		    /// Serialized as the payload of "colorSchemeChanged": the scheme Id plus one ColorValue
		    /// for each visible theme color.
		    /// </summary>
		    private class ColorScheme
		    {
		    	public ColorScheme()
		        {
		            
		        }

		        public string Id { get; set; }
		        public List<ColorValue> Colors { get; set; }
		    }	

			class ColorValue
		    {
		        public ColorValue()
                         {
                             
                         }

		        public string Id { get; set; }
		        public string Value { get; set; }
		        public string DefaultValue { get; set; }
		        public bool Enabled { get; set; }
		    }	

		}
	}

}
