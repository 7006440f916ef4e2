/*
 * Backs a wizard page where the user edits the sizes, fonts, combo options and colors of
 * design-system items in an HTML page, and keeps an HTML preview in step with those edits.
 * JavaScript calls under the "tas" namespace reach JavascriptMethods. It finds the item by
 * identifier in Result.ItemsSizes, compares the incoming value with the stored one, and writes it
 * into the item's config property only when the value differs. Size, unit, combo and font edits
 * then pass through Result.ApplyItemChanges before the preview is rebuilt. Color edits skip that
 * step and update the color map when the item is a variable.
 */
using System.Linq;
using LanviRa.Utils;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.UI.Controls;
using LanviRa.Utils.ColorHandling;
using LanviRa.Utils.UI.HtmlWizard;
using CefSharp;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
    public abstract partial class SpacingPage : Page
    {
        public override string Html { get => SpacingPageHtml.Html; }

        /// <summary>
        /// The page counts as slow to load until Result has its item sizes initialized.
        /// </summary>
        public override bool SlowLoadingPage { get => !Result.ItemsSizesInitialized; }
        /// <summary>
        /// The page applies only when at least one items group exists.
        /// </summary>
        public override bool Applies { get => ItemsGroups.Any(); }

        public override void OnActivate()
        {
            // The preview is rebuilt from the current Result on every activation, before the base
            // activation runs.
            JavascriptMethodsClass.UpdatePreview();
            base.OnActivate();
        }

        public bool GetSizableItem(string identifier, out SizableItem sizableItem)
        {
            return SizableItem.IsInList(Result.ItemsSizes, identifier, out sizableItem);
        }

        /// <summary>
        /// Returns true only when the item exists and its property is a SizeCfgProperty. An item
        /// with another property type still comes back in sizableItem, but the method returns
        /// false.
        /// </summary>
        public bool GetSizeCfgProperty(string identifier, out SizableItem sizableItem, out SizeCfgProperty size)
        {
            size = null;

            if (GetSizableItem(identifier, out sizableItem))
                size = sizableItem.CfgProperty as SizeCfgProperty;

            return size != null;
        }

        public bool GetFontCfgProperty(string identifier, out SizableItem sizableItem, out FontCfgProperty font)
        {
            font = null;

            if (GetSizableItem(identifier, out sizableItem))
                font = sizableItem.CfgProperty as FontCfgProperty;

            return font != null;
        }

        private partial class JavascriptMethods : WebPage.IJavascriptMethods
        {
            public string JsNamespace { get => "tas"; }

            /// <summary>
            /// The setter casts, so a parent that is not a SpacingPage throws InvalidCastException.
            /// </summary>
            public WebPage Parent { set => Page = (SpacingPage)value; }

            internal void UpdatePreview()
            {
                Page.SetHtml(Helpers.GetPreviewHtml(Page.Result), Page.PreviewFrame);
            }

            private void UpdateChangedProperty(SizableItem sizableItem)
            {
                Page.Result.ApplyItemChanges(sizableItem);
                UpdatePreview();
            }

            public void SizePtyChanged(string identifier, string value)
            {
                // Because of short-circuiting, UpdateFontSize runs only for a changed value. If
                // "12" arrives and "12" is stored, no error flag is touched and nothing is
                // reapplied.
                if (Page.GetSizeCfgProperty(identifier, out SizableItem sizableItem, out SizeCfgProperty size)
                    && size.Value != value && UpdateFontSize(identifier, value, size))
                    UpdateChangedProperty(sizableItem);
            }

            public void SizeUnitPtyChanged(string identifier, string value)
            {
                // The unit is checked before the lookup, so an invalid unit is silently ignored
                // and no error is flagged.
                if (SizeCfgProperty.IsValidUnit(value)
                    && Page.GetSizeCfgProperty(identifier, out SizableItem sizableItem, out SizeCfgProperty size)
                    && size.Unit != value)
                {
                    size.Unit = value;
                    UpdateChangedProperty(sizableItem);
                }
            }

            public void ComboPtyChanged(string identifier, string value)
            {
                // This works for any property type, through the option value selected by the
                // active design-system options.
                if (SizableItem.IsInList(Page.Result.ItemsSizes, identifier, out SizableItem sizableItem)
                    && sizableItem.CfgProperty.GetOptionValue(Page.Result.ActiveDesignSystemOptionsValues).Value != value)
                {
                    sizableItem.CfgProperty.GetOptionValue(Page.Result.ActiveDesignSystemOptionsValues).Value = value;
                    UpdateChangedProperty(sizableItem);
                }
            }

            public void FontSizePtyChanged(string identifier, string value)
            {
                if (Page.GetFontCfgProperty(identifier, out SizableItem sizableItem, out FontCfgProperty font)
                    && font.Size.Value != value && UpdateFontSize(identifier, value, font.Size))
                    UpdateChangedProperty(sizableItem);
            }

            public void FontPropertiesChanged(string identifier, string family, string size, string style, string weight, string textTransform)
            {
                if (SizableItem.IsInList(Page.Result.ItemsSizes, identifier, out SizableItem sizableItem))
                {
                    // The cast throws if the item's property is not a font. If the size is
                    // invalid, the other font fields are still written and applied while the size
                    // keeps its old value.
                    FontCfgProperty font = (FontCfgProperty)sizableItem.CfgProperty;
                    font.Family.Value = family;
                    UpdateFontSize(identifier, size, font.Size);
                    font.Style.Value = style;
                    font.Weight.Value = weight;
                    font.TextTransform.Value = textTransform;
                    UpdateChangedProperty(sizableItem);
                }
            }

            public void ColorItemChanged(string identfier, string value)
            {
                if (SizableItem.IsInList(Page.Result.ItemsSizes, identfier, out SizableItem sizableItem))
                {
                    // The color is converted to hex before the comparison, so an RGB input
                    // matching the stored hex counts as unchanged.
                    value = value.RgbToHex();
                    if (sizableItem.CfgProperty.GetOptionValue(Page.Result.ActiveDesignSystemOptionsValues).Value != value)
                    {
                        sizableItem.CfgProperty.GetOptionValue(Page.Result.ActiveDesignSystemOptionsValues).Value = value;
                        if (sizableItem.IsVariable)
                            Page.Result.SetColorMap(sizableItem.VariableId, value);

                        UpdatePreview();
                    }
                }
            }

            public void ResetColorItem(string identifier)
            {
                if (SizableItem.IsInList(Page.Result.ItemsSizes, identifier, out SizableItem sizableItem)
                    && sizableItem.CfgProperty is ColorCfgProperty cfgPty)
                {
                    CfgProperty.DesignSystemOptionValue colorOption =
                        cfgPty.GetOptionValue(Page.Result.ActiveDesignSystemOptionsValues);

                    // The comparison ignores case, so "#FFAA00" against "#ffaa00" causes no reset.
                    if (!Strings.EqualsIgnoreCase(colorOption.Value, colorOption.DefaultValue))
                    {
                        // The page is told to show the default color before the stored value is
                        // reset.
                        Page.RaiseEvent("colorChanged", new object[] { identifier, colorOption.DefaultValue });
                        sizableItem.CfgProperty.GetOptionValue(Page.Result.ActiveDesignSystemOptionsValues).Value =
                            colorOption.DefaultValue;
                        if (sizableItem.IsVariable)
                            Page.Result.SetColorMap(sizableItem.VariableId, colorOption.DefaultValue);
                        UpdatePreview();
                    }
                }
            }

            /// <summary>
            /// A valid value clears the field's error flag, is stored, and returns true. An invalid
            /// value sets the error flag and leaves the stored value unchanged.
            /// </summary>
            private bool UpdateFontSize(string identifier, string value, SizeCfgProperty size)
            {
                if (size.ValidValue(value))
                {
                    Page.SetError(identifier, false);
                    size.Value = value;
                    return true;
                }
                Page.SetError(identifier, true);
                return false;
            }
        }

    }
}
