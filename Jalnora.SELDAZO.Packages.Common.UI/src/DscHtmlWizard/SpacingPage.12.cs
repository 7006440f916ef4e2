/*
 * Lets the user edit the size, font, option and color settings of sizable items held in
 * Result.ItemsSizes. Edits arrive from the page's HTML through the nested JavascriptMethods class,
 * exposed under the "tas" namespace. Items are found by identifier, and typed helpers cast an
 * item's CfgProperty to a size or font property, returning false when the item is missing or has
 * another type. Each handler returns early on a missing item, an unchanged value or a failed
 * validation; otherwise it writes the value, applies it to Result where needed and re-renders the
 * preview.
 */
using System.Drawing;
using System.Linq;
using LanviRa.Utils;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.UI;
using LanviRa.Utils.UI.Controls;
using LanviRa.Utils.UI.HtmlWizard;
using Newtonsoft.Json;
using ColorHelpers = LanviRa.Utils.ColorHandling.Helpers;
using CefSharp;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
    public abstract partial class SpacingPage : Page
    {
        #region Abstract properties

        public override string Html => SpacingPageHtml.Html;

        #endregion

        #region Public properties

        /// <summary>
        /// Reported as slow loading until Result has initialized its item sizes.
        /// </summary>
        public override bool SlowLoadingPage => !Result.ItemsSizesInitialized;
        /// <summary>
        /// The page is shown only when at least one items group exists.
        /// </summary>
        public override bool Applies => ItemsGroups.Any();

        #endregion

        #region Public methods

        public override void OnActivate()
        {
            // Rebuilds the preview from the current Result on every activation, before the base
            // activation runs.
            JavascriptMethodsClass.UpdatePreview();
            base.OnActivate();
        }

        public bool GetSizableItem(string identifier, out SizableItem sizableItem)
        {
            return SizableItem.IsInList(Result.ItemsSizes, identifier, out sizableItem);
        }

        public bool GetSizeCfgProperty(string identifier, out SizableItem sizableItem,
                                       out SizeCfgProperty size)
        {
            if (GetSizableItem(identifier, out sizableItem))
            {
                // The as-cast yields null for a non-size property, so the method returns false
                // both for an unknown identifier and for an item of another property type.
                size = sizableItem.CfgProperty as SizeCfgProperty;
            }

            else
            {
                size = null;
            }

            return size != null;
        }

        public bool GetFontCfgProperty(string identifier, out SizableItem sizableItem,
                                       out FontCfgProperty font)
        {
            if (GetSizableItem(identifier, out sizableItem))
                font = sizableItem.CfgProperty as FontCfgProperty;

            else
                font = null;

            return font != null;
        }

        #endregion

        #region Javascript methods

        private partial class JavascriptMethods : IJavascriptMethods
        {
            #region Public properties

            public string JsNamespace => "tas";
            /// <summary>
            /// The setter casts to SpacingPage, so assigning any other WebPage type throws
            /// InvalidCastException.
            /// </summary>
            public WebPage Parent { get => Page; set => Page = (SpacingPage)value; }

            #endregion

            #region Public methods

            internal void UpdatePreview()
            {
                // The preview HTML is built from the whole Result and rendered into PreviewFrame.
                Page.SetHtml(Helpers.GetPreviewHtml(Page.Result), Page.PreviewFrame);
            }

            private void UpdateChangedProperty(SizableItem sizableItem)
            {
                // Changes are applied to Result before the preview is rebuilt, so the preview
                // shows the new value.
                Page.Result.ApplyItemChanges(sizableItem);
                UpdatePreview();
            }

            // Size
            public void SizePtyChanged(string identifier, string value)
            {
                if (!Page.GetSizeCfgProperty(identifier, out SizableItem sizableItem,
                                                                   out SizeCfgProperty size))
                    return;

                // An unchanged value returns without validating, touching the error flag or
                // re-rendering.
                if (size.Value == value)
                {
                    return;
                }

                // Validates the value, sets or clears the field's error flag and writes it; an
                // invalid value leaves the stored size as it was.
                if (!UpdateFontSize(identifier, value, size))
                    return;

                UpdateChangedProperty(sizableItem);
            }

            public void SizeUnitPtyChanged(string identifier, string value)
            {
                if (!Page.GetSizeCfgProperty(identifier, out SizableItem sizableItem,
                                                                   out SizeCfgProperty size))
                    return;

                // Unknown units are dropped silently, without setting the error flag as size
                // values do.
                if (!SizeCfgProperty.IsValidUnit(value) || size.Unit == value)
                {
                    return;
                }

                size.Unit = value;
                UpdateChangedProperty(sizableItem);
            }

            // Combo
            public void ComboPtyChanged(string identifier, string value)
            {
                if (!SizableItem.IsInList(Page.Result.ItemsSizes, identifier, out SizableItem item))
                    return;

                // GetOptionValue picks the entry for the active design system options; the same
                // lookup is repeated for the write below.
                if (item.CfgProperty.GetOptionValue(Page.Result.ActiveDesignSystemOptionsValues).Value == value)
                    return;

                item.CfgProperty.GetOptionValue(Page.Result.ActiveDesignSystemOptionsValues).Value = value;
                UpdateChangedProperty(item);
            }

            // Font size
            public void FontSizePtyChanged(string identifier, string value)
            {
                if (!Page.GetFontCfgProperty(identifier, out SizableItem sizableItem,
                                                                   out FontCfgProperty font))
                    return;

                if (font.Size.Value == value)
                {
                    return;
                }

                if (!UpdateFontSize(identifier, value, font.Size))
                    return;

                UpdateChangedProperty(sizableItem);
            }

            public void FontPropertiesChanged(string identifier, string family, string size, string style,
                                              string weight, string textTransform)
            {
                if (!SizableItem.IsInList(Page.Result.ItemsSizes, identifier, out SizableItem sizableItem))
                    return;

                // A direct cast is used, so an item whose property is not a FontCfgProperty throws
                // InvalidCastException here.
                var font = (FontCfgProperty)sizableItem.CfgProperty;

                font.Family.Value = family;
                // The result is ignored: an invalid size sets the error flag and keeps the old
                // size, while the other font fields are still written and applied. No equality
                // check is made, so every call applies changes and re-renders.
                UpdateFontSize(identifier, size, font.Size);
                font.Style.Value = style;
                font.Weight.Value = weight;
                font.TextTransform.Value = textTransform;

                UpdateChangedProperty(sizableItem);
            }

            // Color
            /// <summary>
            /// Parameter value is in rgb() format.
            /// </summary>
            public void ColorItemChanged(string identfier, string value)
            {
                if (!SizableItem.IsInList(Page.Result.ItemsSizes, identfier, out SizableItem item))
                    return;

                // The incoming rgb() value is turned into hex before comparing, so stored color
                // values are compared and kept in hex form.
                value = ColorHelpers.RgbToHex(value);
                if (item.CfgProperty.GetOptionValue(Page.Result.ActiveDesignSystemOptionsValues).Value == value)
                    return;

                item.CfgProperty.GetOptionValue(Page.Result.ActiveDesignSystemOptionsValues).Value = value;
                // Variable colors also update the color map under their VariableId, keeping it in
                // line with the option value.
                if (item.IsVariable)
                {
                    Page.Result.SetColorMap(item.VariableId, value);
                }
                // After a color item is changed, call UpdatePreview() and not UpdateChangedProperty()
                UpdatePreview();
            }

            public void ResetColorItem(string identifier)
            {
                if (!SizableItem.IsInList(Page.Result.ItemsSizes, identifier, out SizableItem item))
                    return;

                if (!(item.CfgProperty is ColorCfgProperty colorCfgProp))
                    return;

                CfgProperty.DesignSystemOptionValue value = colorCfgProp.GetOptionValue(Page.Result.ActiveDesignSystemOptionsValues);
                // The comparison ignores case, so the same color in different letter case counts
                // as already reset.
                if (value.Value.EqualsIgnoreCase(value.DefaultValue))
                    return;

                // Sends the default color to the page through the "colorChanged" event before the
                // model is updated.
                Page.RaiseEvent("colorChanged", identifier, value.DefaultValue);
                item.CfgProperty.GetOptionValue(Page.Result.ActiveDesignSystemOptionsValues).Value = value.DefaultValue;

                if (item.IsVariable)
                {
                    Page.Result.SetColorMap(item.VariableId, value.DefaultValue);
                }

                // After a color item is changed, call UpdatePreview() and not UpdateChangedProperty()
                UpdatePreview();
            }

            #endregion

            // Internal methods

            private bool UpdateFontSize(string identifier, string value, SizeCfgProperty size)
            {
                // A valid value clears the error flag; an invalid one sets it and returns false
                // before size.Value is written.
                if (size.ValidValue(value))
                {
                    Page.SetError(identifier, false);
                }

                else
                {
                    Page.SetError(identifier, true);
                    return false;
                }

                size.Value = value;
                return true;
            }
        }

        #endregion
    }
}
