/*
 * Drives a wizard page where the user picks a color scheme, color variant and base color, edits
 * single colors, and sees a live preview. ColorsPage supplies the page HTML through
 * ColorsPageHtml. On activation it points the shared State's preview provider at sample layouts,
 * then pushes the current scheme to the browser. Browser callbacks arrive at the nested
 * JavascriptMethods object under the "colors" namespace. Most handlers return early when nothing
 * changed, write the new choice into State, send the rebuilt color list back as a
 * "colorSchemeChanged" event, and re-render the preview frame. Each handler reads State through
 * the ColorsPage field that is assigned via Parent.
 */
using System.Collections.Generic;
using System.Linq;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using LanviRa.KBUtilities.DesignSystemConfiguration;
using LanviRa.Utils;
using LanviRa.Utils.UI.HtmlWizard;
using LanviRa.Utils.UI.Controls;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.Preview;
using LanviRa.Utils.Threading;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
    public class ColorsPage : Page
    {
        /// <summary>
        /// The base page receives a fresh JavascriptMethods instance, and the HTML builder is given
        /// this page so it can read the page's state when producing markup.
        /// </summary>
        public ColorsPage(State result) : base(result, new JavascriptMethods())
        {
            OptionsPageHtml = new ColorsPageHtml(this);
        }

        public override string Description
        {
            get
            {
                return "Colors";
            }
        }

        public override string SelectedIconName
        {
            get
            {
                return "Colors_Selected.svg";
            }
        }

        public override string UnselectedIconName
        {
            get
            {
                return "Colors_Normal.svg";
            }
        }

        public override string Html
        {
            get
            {
                return OptionsPageHtml.Html;
            }
        }

        /// <summary>
        /// Order matters here: the master page is checked first, then the preview provider is
        /// configured, then SetColorScheme sends the scheme and renders the preview with those
        /// settings, and only then does base activation run.
        /// </summary>
        public override void OnActivate()
        {
            Helpers.CheckMasterPage(Result);

            Result.PreviewProvider.ObjectInContentPlaceHolder = Result.SelectedWebLayoutSet.NonGridSampleLayout.Get(Context.Model);
            Result.PreviewProvider.ColorVariant = Result.SelectedColorVariant;
            // Sample components are cleared before adding, so each activation leaves exactly the
            // "General" and "SubWW" samples rather than piling up entries from earlier visits.
            Result.PreviewProvider.ClearSampleComponents();
            Result.PreviewProvider.AddSampleComponent("General", Result.SelectedWebLayoutSet.NonGridSampleLayout?.FormComponentSample(Context.Model));
            Result.PreviewProvider.AddSampleComponent("SubWW", Result.SelectedWebLayoutSet.NonGridSampleLayout?.GridComponentSample(Context.Model));
            ((JavascriptMethods)JavascriptMethodsClass).SetColorScheme(Result.SelectedColorScheme);
            
            base.OnActivate();
        }

        /// <summary>
        /// Always reads the "K2BT_Accent" map under the Light variant, so a base color swatch shows
        /// the same color whatever variant is currently selected.
        /// </summary>
        public string GetBaseColorSampleColor(string baseColor)
        {
            return Result.GetColorMap("K2BT_Accent").GetColorState(DesignSystemOptions.Definitions.ColorVariantDefinition.Light, baseColor).SelectedHtmlColor;
        }

        class JavascriptMethods : WebPage.IJavascriptMethods
        {
            public string JsNamespace
            {
                get { return "colors"; }
            }

            /// <summary>
            /// Set through Parent; the setter's cast throws InvalidCastException if handed any
            /// WebPage that is not a ColorsPage.
            /// </summary>
            ColorsPage ColorsPage;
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
            /// Clicking the scheme already selected does nothing; otherwise the current variant and
            /// base color are kept and only the scheme changes, subject to the checks in
            /// SelectColorScheme.
            /// </summary>
            public void ColorSchemeClicked(string colorSchemeName)
            {
                if(ColorsPage.Result.SelectedColorScheme == colorSchemeName)
                    return;
                
                SelectColorScheme(colorSchemeName, ColorsPage.Result.SelectedColorVariant, ColorsPage.Result.SelectedBaseColor);
            }
            
            public void ColorVariantClicked(string colorVariant)
            {
                if(ColorsPage.Result.SelectedColorVariant == colorVariant)
                    return;
                
                SelectColorScheme(ColorsPage.Result.SelectedColorScheme, colorVariant, ColorsPage.Result.SelectedBaseColor);
            }
            
            /// <summary>
            /// When base color selection is disabled, the clicked base color also becomes the
            /// default, so the stored default tracks what the user last picked.
            /// </summary>
            public void BaseColorClicked(string baseColor)
            {
                if(ColorsPage.Result.SelectedBaseColor == baseColor)
                    return;

                if(ColorsPage.Result.EnableBaseColorSelection == false)
                    ColorsPage.Result.DefaultBaseColor = baseColor;

                SelectColorScheme(ColorsPage.Result.SelectedColorScheme, ColorsPage.Result.SelectedColorVariant, baseColor);
            }

            /// <summary>
            /// Only records the default; no preview refresh or browser event follows.
            /// </summary>
            public void DefaultBaseColorClicked(string baseColor)
            {
                if(ColorsPage.Result.DefaultBaseColor == baseColor)
                    return;

                ColorsPage.Result.DefaultBaseColor = baseColor;
            }
            
            /// <summary>
            /// Same as DefaultBaseColorClicked: the default variant is stored without re-rendering.
            /// </summary>
            public void DefaultColorVariantClicked(string colorVariant)
            {
                if(ColorsPage.Result.DefaultColorVariant == colorVariant)
                    return;
                
                ColorsPage.Result.DefaultColorVariant = colorVariant; 
            }
            
            /// <summary>
            /// The incoming value is converted to hex before comparing, so an RGB value equal to
            /// the current hex color counts as unchanged and triggers nothing. If SetColorMap
            /// reports false, the preview is still refreshed but no scheme event is sent; on
            /// success the whole color list is re-sent before refreshing.
            /// </summary>
            public void ColorItemChanged(string colorName, string value)
            {
                var item = ColorsPage.Result.GetColorMap(colorName);
                if(item==null)
                    return;

                value = LanviRa.Utils.ColorHandling.Helpers.RgbToHex(value);

                var colorItem = item.GetColorState(ColorsPage.Result.SelectedColorVariant, ColorsPage.Result.SelectedBaseColor);
                if(colorItem.SelectedHtmlColor == value) 
                    return;
                
                if(ColorsPage.Result.SetColorMap(item, ColorsPage.Result.SelectedColorVariant, ColorsPage.Result.SelectedBaseColor, value) == false)
                {
                    UpdatePreview();
                    return;
                }
                
                ChangeColorSchemeColors(ColorsPage.Result.SelectedColorScheme, ColorsPage.Result.SelectedColorVariant, ColorsPage.Result.SelectedBaseColor);
                UpdatePreview();
            }
            
            /// <summary>
            /// Returns without action for an unknown color or one already at its default. On a
            /// successful reset the full color list is re-sent; otherwise a "reset" event carrying
            /// the color name goes to the browser instead. The preview is refreshed in both cases.
            /// </summary>
            public void ResetColorItem(string colorName)
            {
                var item = ColorsPage.Result.GetColorMap(colorName);
                if(item==null)
                    return;
                
                var colorItem = item.GetColorState(ColorsPage.Result.SelectedColorVariant, ColorsPage.Result.SelectedBaseColor);
                if(item.GetColorState(ColorsPage.Result.SelectedColorVariant, ColorsPage.Result.SelectedBaseColor).IsDefaultColor)
                    return;

                if(ColorsPage.Result.SetColorMap(item, ColorsPage.Result.SelectedColorVariant, ColorsPage.Result.SelectedBaseColor, colorItem.DefaultHtmlColor))
                {
                    ChangeColorSchemeColors(ColorsPage.Result.SelectedColorScheme, ColorsPage.Result.SelectedColorVariant, ColorsPage.Result.SelectedBaseColor);
                }
                else
                {
                    ColorsPage.RaiseEvent("reset", new object[] { colorName });
                }
                
                UpdatePreview();
            }
            
            /// <summary>
            /// All three inputs are validated: the scheme must exist in ActualColorSchemes, and the
            /// variant and base color must be valid option values. Any failure returns before State
            /// changes or the preview re-renders. Color defaults are recomputed only when, after
            /// the change, the selection is not the current scheme.
            /// </summary>
            void SelectColorScheme(string colorSchemeName, string colorVariant, string baseColor)
            {
                if (ColorsPage.Result.DscTheme.ActualColorSchemes.Find(x => x.Name == colorSchemeName) != null)
                {
                    if (DesignSystemOptions.Definitions.ColorVariant.IsValidOptionValue(colorVariant))
                    {
                        if (DesignSystemOptions.Definitions.BaseColor.IsValidOptionValue(baseColor) == false)
                        {
                            return;
                        }

                        ChangeColorScheme(colorSchemeName, colorVariant, baseColor);

                        if (ColorsPage.Result.IsCurrentColorScheme==false)
                        {
                            ColorsPage.Result.UpdateColorDefaults();
                        }
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    return;
                }

                UpdatePreview();
            }
            
            /// <summary>
            /// Unlike SelectColorScheme, this skips all validation and keeps the current variant
            /// and base color; OnActivate uses it to resend the stored selection.
            /// </summary>
            public void SetColorScheme(string colorSchemeName)
            {
                ChangeColorScheme(colorSchemeName, ColorsPage.Result.SelectedColorVariant, ColorsPage.Result.SelectedBaseColor);
                UpdatePreview();
            }

            /// <summary>
            /// The variant and base color are copied into the preview provider before colors are
            /// rebuilt, so the next preview render uses the new selection.
            /// </summary>
            void ChangeColorScheme(string colorSchemeName, string colorVariant, string baseColor)
            {
                ColorsPage.Result.SelectedColorScheme = colorSchemeName;
                ColorsPage.Result.SelectedColorVariant = colorVariant;
                ColorsPage.Result.SelectedBaseColor = baseColor;

                ColorsPage.Result.PreviewProvider.ColorVariant = ColorsPage.Result.SelectedColorVariant;
                ColorsPage.Result.PreviewProvider.BaseColor = ColorsPage.Result.SelectedBaseColor;

                ChangeColorSchemeColors(colorSchemeName, colorVariant, baseColor);
            }
            
            /// <summary>
            /// Builds one entry per visible theme color, each starting with an empty value and
            /// disabled. An entry is filled only if State has a color map for it; when that map has
            /// no state for this variant and base color, the theme scheme's color version is used
            /// instead. Entries with neither stay disabled. For example, with three visible colors
            /// where one has no map, two enabled entries are sent.
            /// </summary>
            void ChangeColorSchemeColors(string colorSchemeName, string variantName, string baseColor)
            {
                var colorScheme=new ColorScheme()
                    {
                        Id=colorSchemeName,
                        Colors = new List<ColorValue>(ColorsPage.Result.DscTheme.ActualColors.Where(y => y.Visible).Select(x => new ColorValue(){ Id=x.Name, Value=string.Empty, Enabled = false}))
                    };
                
                var dscColorScheme = ColorsPage.Result.DscTheme.GetColorScheme(colorSchemeName);
                
                foreach(var colorValue in colorScheme.Colors)
                {
                    var item = ColorsPage.Result.GetColorMap(colorValue.Id);
                    if(item==null)
                        continue;
                    
                    var colorItem = item.GetColorState(variantName,baseColor);
                    if(colorItem==null)
                    {
                        var colorSchemeColor = dscColorScheme == null ? null : (SchemeColor.ColorVersion)dscColorScheme.GetSchemeColorVariant(item.Name, variantName,baseColor);
                        
                        if (colorSchemeColor == null)
                            continue;

                        colorItem = new HtmlColorMap.ColorState(colorSchemeColor, colorValue.Id);
                    }
                        
                    colorValue.Value=colorItem.SelectedHtmlColor;
                    colorValue.DefaultValue=colorItem.DefaultHtmlColor;
                    colorValue.Enabled=true;
                }
                
                // Serialized with Json.NET, so the JSON keys are the property names of ColorScheme
                // and ColorValue; renaming those properties changes what the browser receives.
                string serialized = Newtonsoft.Json.JsonConvert.SerializeObject(colorScheme);
                ColorsPage.RaiseEvent("colorSchemeChanged", serialized);
            }
            
            /// <summary>
            /// Guards against re-entry: a call made while a render is in progress returns
            /// immediately instead of starting a second render.
            /// </summary>
            SafeFlag updatingPreview = new SafeFlag(false);
            void UpdatePreview()
            {
                if(updatingPreview.Value==true)
                    return;

                updatingPreview.Value=true;

                // The wait markup is shown in the preview frame first, because generating the
                // preview HTML happens synchronously before the frame is replaced.
                ColorsPage.SetWaitHtml(ColorsPage.PreviewFrame);
                string html = LanviRa.KBUtilities.DesignSystemConfiguration.Helpers.GetPreviewHtml(ColorsPage.Result);
                ColorsPage.SetHtml(html, ColorsPage.PreviewFrame);

                updatingPreview.Value=false;
            }
            
            public JavascriptMethods()
            {
            }
            /// <summary>
            /// Payload for the "colorSchemeChanged" event: the scheme name plus its color entries.
            /// </summary>
            class ColorScheme
            {
                public string Id { get; set; }
                public List<ColorValue> Colors { get; set; }
            }
            /// <summary>
            /// One color entry: Enabled is false when no color could be resolved, in which case
            /// Value is empty and DefaultValue is unset.
            /// </summary>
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
