/*
 * Runs the wizard page where the user picks a color scheme and variant, edits single colors and
 * sees a live preview. ColorsPage builds its HTML through ColorsPageHtml. When the page is
 * activated, it loads sample layouts into the shared State's preview provider and then pushes the
 * current scheme to the script side. JavascriptMethods handles calls from the page under the
 * "colors" namespace and writes each change into the same State object, cast from Result. It
 * answers by raising "colorSchemeChanged" with a JSON payload of the visible colors and by
 * re-rendering the preview frame.
 */
using System.Collections.Generic;
using System.Linq;
using LanviRa.Utils;
using LanviRa.Utils.UI.Controls;
using LanviRa.Utils.UI.HtmlWizard;
using LanviRa.Utils.Threading;
using Newtonsoft.Json;
using LanviRa.Utils.Preview;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
    public class ColorsPage : Page
    {
        /// <summary>
        /// The handler object is created here and given to the base page; OptionsPageHtml gets this
        /// page so that Html can read from it.
        /// </summary>
        public ColorsPage(State result) : base(result, new JavascriptMethods())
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

            // The preview provider is set up before the samples are added: the content object
            // comes from the non-grid sample layout, and the variant is copied from State.
            Result.PreviewProvider.ObjectInContentPlaceHolder = Result.SelectedWebLayoutSet.NonGridSampleLayout.Get(Context.Model);
            Result.PreviewProvider.ColorVariant = Result.SelectedColorVariant;
            Result.PreviewProvider.ClearSampleComponents();

            // Samples are cleared and then added again on each activation, under the keys
            // "General" and "SubWW".
            Result.PreviewProvider.AddSampleComponent("General", Result.SelectedWebLayoutSet.NonGridSampleLayout?.FormComponentSample(Context.Model));
            Result.PreviewProvider.AddSampleComponent("SubWW", Result.SelectedWebLayoutSet.NonGridSampleLayout?.GridComponentSample(Context.Model));
            (JavascriptMethodsClass as JavascriptMethods).SetColorScheme(Result.SelectedColorScheme);

            // SetColorScheme above runs before base activation, so its scheme event and preview
            // render use the provider that was just set up.
            base.OnActivate();
        }

        private class JavascriptMethods : WebPage.IJavascriptMethods
        {
            private ColorsPage ColorsPage;
            /// <summary>
            /// Stops UpdatePreview from starting again while a render is already in progress.
            /// </summary>
            private SafeFlag updatingPreview;

            public JavascriptMethods() : base()
            {
                updatingPreview = new SafeFlag(false);
            }

            public string JsNamespace => "colors";
            /// <summary>
            /// The cast throws InvalidCastException for any other WebPage type, and every handler
            /// depends on this being set first.
            /// </summary>
            public WebPage Parent { set => this.ColorsPage = (ColorsPage)value; }

            /// <summary>
            /// A click on the scheme that is already selected does nothing; otherwise the current
            /// variant is kept.
            /// </summary>
            public void ColorSchemeClicked(string colorSchemeName)
            {
                if (((State)ColorsPage.Result).SelectedColorScheme == colorSchemeName)
                    return;
                SelectColorScheme(colorSchemeName, ((State)ColorsPage.Result).SelectedColorVariant);
            }

            public void ColorVariantClicked(string colorVariant)
            {
                if (((State)ColorsPage.Result).SelectedColorVariant == colorVariant)
                    return;
                SelectColorScheme(((State)ColorsPage.Result).SelectedColorScheme, colorVariant);
            }

            /// <summary>
            /// Unknown color names are ignored. The incoming value goes through RgbToHex before it
            /// is compared, so the check for no change uses the hex form. The scheme payload is
            /// sent again only when SetColorMap returns true, but the preview is refreshed whenever
            /// a real change was attempted.
            /// </summary>
            public void ColorItemChanged(string colorName, string value)
            {
                HtmlColorMap colorMap = ((State)ColorsPage.Result).GetColorMap(colorName);

                if (colorMap == null)
                    return;

                value = LanviRa.Utils.ColorHandling.Helpers.RgbToHex(value);

                if (colorMap.GetColorState(((State)ColorsPage.Result).SelectedColorVariant).SelectedHtmlColor == value)
                {
                    return;
                }
                else if (((State)ColorsPage.Result).SetColorMap(colorMap, ((State)ColorsPage.Result).SelectedColorVariant, value))
                {
                    ChangeColorSchemeColors(((State)ColorsPage.Result).SelectedColorScheme, ((State)ColorsPage.Result).SelectedColorVariant);
                }

                UpdatePreview();
            }

            /// <summary>
            /// Nothing happens for an unknown name or a color that already has its default. If
            /// SetColorMap refuses the default value, a "reset" event carrying just the color name
            /// is raised instead of the full scheme payload.
            /// </summary>
            public void ResetColorItem(string colorName)
            {
                HtmlColorMap colorMap = ((State)ColorsPage.Result).GetColorMap(colorName);

                if (colorMap == null)
                {
                    return;
                }
                else if (colorMap.GetColorState(((State)ColorsPage.Result).SelectedColorVariant).IsDefaultColor)
                {
                    return;
                }
                else if (((State)ColorsPage.Result).SetColorMap(colorMap, ((State)ColorsPage.Result).SelectedColorVariant, colorMap.GetColorState(((State)ColorsPage.Result).SelectedColorVariant).DefaultHtmlColor))
                {
                    ChangeColorSchemeColors(((State)ColorsPage.Result).SelectedColorScheme, ((State)ColorsPage.Result).SelectedColorVariant);
                }
                else
                {
                    ColorsPage.RaiseEvent("reset", new object[] { colorName });
                }

                UpdatePreview();
            }

            /// <summary>
            /// An unknown scheme name or an invalid variant is ignored without any message.
            /// Defaults are recomputed only when State reports that the selection is not the
            /// current scheme.
            /// </summary>
            private void SelectColorScheme(string colorSchemeName, string colorVariant)
            {
                if (((State)ColorsPage.Result).DscTheme.ActualColorSchemes.Find(x => x.Name == colorSchemeName) == null)
                    return;

                if (!DesignSystemOptions.Definitions.ColorVariant.IsValidColorVariant(colorVariant))
                    return;

                ChangeColorScheme(colorSchemeName, colorVariant);

                if (!((State)ColorsPage.Result).IsCurrentColorScheme)
                    ((State)ColorsPage.Result).UpdateColorDefaults();

                UpdatePreview();
            }

            /// <summary>
            /// Unlike SelectColorScheme, this does not check the name or variant and never calls
            /// UpdateColorDefaults.
            /// </summary>
            public void SetColorScheme(string colorSchemeName)
            {
                ChangeColorScheme(colorSchemeName, ((State)ColorsPage.Result).SelectedColorVariant);
                UpdatePreview();
            }

            /// <summary>
            /// State is written before ChangeColorSchemeColors runs, and the preview provider is
            /// kept on the same variant.
            /// </summary>
            private void ChangeColorScheme(string colorSchemeName, string colorVariant)
            {
                ((State)ColorsPage.Result).SelectedColorScheme = colorSchemeName;
                ((State)ColorsPage.Result).SelectedColorVariant = colorVariant;

                ((State)ColorsPage.Result).PreviewProvider.ColorVariant = ((State)ColorsPage.Result).SelectedColorVariant;

                ChangeColorSchemeColors(colorSchemeName, colorVariant);
            }

            private void ChangeColorSchemeColors(string colorSchemeName, string variantName)
            {
                // Every visible theme color starts out disabled with an empty value, and stays
                // that way unless a color map and color state are found below.
                ColorScheme scheme = new ColorScheme()
                {
                    Id = colorSchemeName,
                    Colors = new List<ColorValue>(((State)ColorsPage.Result).DscTheme.ActualColors.Where(y => y.Visible).Select(x =>
                        new ColorValue()
                        {
                            Id = x.Name,
                            Value = string.Empty,
                            Enabled = false
                        }))
                };

                LanviRa.Utils.ColorScheme colorScheme = ((State)ColorsPage.Result).DscTheme.GetColorScheme(colorSchemeName);

                foreach (ColorValue colorItem in scheme.Colors)
                {
                    HtmlColorMap colorMap = ((State)ColorsPage.Result).GetColorMap(colorItem.Id);
                    if (colorMap == null)
                        continue;

                    HtmlColorMap.ColorState colorState = colorMap.GetColorState(variantName);

                    // If the map has no state for this variant, the scheme definition's variant is
                    // used instead; if the scheme is unknown (null) or has no such variant, the
                    // entry stays disabled.
                    if (colorState == null)
                    {
                        SchemeColor.ColorVariant schemeColorVariant =
                            colorScheme?.GetSchemeColorVariant(colorMap.Name, variantName);

                        if (schemeColorVariant == null)
                            continue;

                        colorState = new HtmlColorMap.ColorState(schemeColorVariant, colorItem.Id);
                    }

                    colorItem.DefaultValue = colorState.DefaultHtmlColor;
                    colorItem.Value = colorState.SelectedHtmlColor;
                    colorItem.Enabled = true;
                }

                // Default Newtonsoft settings keep the declared property names. For example, a
                // skipped color becomes
                // {"Id":"...","Value":"","DefaultValue":null,"Enabled":false}.
                string html = JsonConvert.SerializeObject(scheme);
                ColorsPage.RaiseEvent("colorSchemeChanged", html);
            }

            /// <summary>
            /// A wait placeholder is shown in the preview frame first, and is then replaced by the
            /// HTML built from State.
            /// </summary>
            private void UpdatePreview()
            {
                if (updatingPreview.Value)
                    return;

                updatingPreview.Value = true;

                ColorsPage.SetWaitHtml(ColorsPage.PreviewFrame);
                string html = Helpers.GetPreviewHtml((State)ColorsPage.Result);
                ColorsPage.SetHtml(html, ColorsPage.PreviewFrame);

                updatingPreview.Value = false;
            }

            /// <summary>
            /// JSON shape of the "colorSchemeChanged" payload: the scheme name plus one entry for
            /// each visible color.
            /// </summary>
            private class ColorScheme
            {
                public ColorScheme() { }

                public string Id { get; set; }
                public List<ColorValue> Colors { get; set; }
            }

            /// <summary>
            /// Enabled is true only when a selected and default color could be found for the
            /// variant.
            /// </summary>
            private class ColorValue
            {
                public ColorValue() { }

                public string Id { get; set; }
                public string Value { get; set; }
                public string DefaultValue { get; set; }
                public bool Enabled { get; set; }
            }
        }
    }
}
