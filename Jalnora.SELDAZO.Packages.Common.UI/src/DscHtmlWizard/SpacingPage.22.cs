/*
 * Serves a wizard page for editing sizes and fonts of design-system items. JavaScript callbacks in
 * the "tas" namespace receive edits from the page's HTML and look up the matching item in
 * Result.ItemsSizes. They validate and store the new value, then write the item's configuration
 * into the CSS text and refresh the preview. The page applies only when there are item groups, and
 * it counts as slow-loading until item sizes are initialized.
 */
using System.Linq;
using Artech.Packages.Common.Helpers;
using LanviRa.Utils.DesignSystemCfg;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
    public abstract partial class SpacingPage : LanviRa.Utils.UI.HtmlWizard.Page
    {
        public override string Html => SpacingPageHtml.Html;

        public override bool SlowLoadingPage => !Result.ItemsSizesInitialized;

        public override bool Applies => ItemsGroups.Any();

        public override void OnActivate()
        {
            // The preview is refreshed before base activation runs.
            JavascriptMethodsClass.UpdatePreview();
            base.OnActivate();
        }

        /// <summary>
        /// Resolves an identifier against Result.ItemsSizes; both typed lookups below build on
        /// this.
        /// </summary>
        public bool GetSizableItem(string identifier, out SizableItem sizableItem)
        {
            return SizableItem.IsInList(Result.ItemsSizes, identifier, out sizableItem);
        }

        /// <summary>
        /// Returns true only when the item exists and its config is a SizeCfgProperty; an item with
        /// another config type still fills sizableItem but returns false with size null.
        /// </summary>
        public bool GetSizeCfgProperty(string identifier, out SizableItem sizableItem, out SizeCfgProperty size)
        {
            bool found = GetSizableItem(identifier, out sizableItem);
            size = found ? sizableItem.CfgProperty as SizeCfgProperty : null;
            return size != null;
        }

        public bool GetFontCfgProperty(string identifier, out SizableItem sizableItem, out FontCfgProperty font)
        {
            // Cleared first so that a failed lookup leaves font null rather than unassigned.
            font = null;
            if (!GetSizableItem(identifier, out sizableItem)) return false;

            font = sizableItem.CfgProperty as FontCfgProperty;
            return font != null;
        }

        private partial class JavascriptMethods : LanviRa.Utils.UI.Controls.WebPage.IJavascriptMethods
        {
            #region Fixed
            public string JsNamespace => "tas";

            /// <summary>
            /// The setter casts the WebPage to SpacingPage, so every callback below reaches the
            /// page through Page.
            /// </summary>
            public LanviRa.Utils.UI.Controls.WebPage Parent { set { Page = (SpacingPage)value; } }
            #endregion

            public JavascriptMethods()
            {
            }

            internal void UpdatePreview()
            {
                Page.SetHtml(Helpers.GetPreviewHtmlNoHighlight(Page.Result), Page.PreviewFrame);
            }

            /// <summary>
            /// Each config property is written to the item's own selector and then to each synched
            /// selector, so they stay in step; the full CSS is then copied into the preview
            /// provider before re-rendering.
            /// </summary>
            private void UpdateChangedProperty(LanviRa.Utils.DesignSystemCfg.SizableItem sizableItem)
            {
                foreach (var cfg in sizableItem.CfgProperty.PropertiesToSet)
                {
                    Page.Result.CssText.SetClassProperty(sizableItem.SelectorType, sizableItem.SelectorId, cfg);
                    foreach (var item in sizableItem.SynchedSelectors)
                    {
                        Page.Result.CssText.SetClassProperty(item.SelectorType, item.SelectorId, cfg);
                    }
                }
                Page.Result.PreviewProvider.ThemeContent = Page.Result.CssText.Content;
                UpdatePreview();
            }

            public void SizePtyChanged(string identifier, string value)
            {
                if (!Page.GetSizeCfgProperty(identifier, out SizableItem sizableItem, out SizeCfgProperty size))
                    return;
                // An unchanged value skips validation, the error flag and the CSS rewrite.
                if (size.Value == value)
                    return;
                // When the value is invalid, UpdateFontSize flags the field and the stored value
                // and CSS stay as they were.
                if (UpdateFontSize(identifier, value, size))
                    UpdateChangedProperty(sizableItem);
            }

            public void SizeUnitPtyChanged(string identifier, string value)
            {
                SizableItem sizableItem;
                SizeCfgProperty size;

                if (Page.GetSizeCfgProperty(identifier, out sizableItem, out size))
                {
                    // An unknown unit is ignored without setting the error flag, unlike an invalid
                    // size value.
                    if (!SizeCfgProperty.IsValidUnit(value)) return;
                    if (size.Unit != value)
                    {
                        size.Unit = value;
                        UpdateChangedProperty(sizableItem);
                    }
                }
            }

            public void ComboPtyChanged(string identifier, string value)
            {
                SizableItem sizableItem;
                if (SizableItem.IsInList(Page.Result.ItemsSizes, identifier, out sizableItem))
                {
                    // A combo choice is stored on the item itself rather than on its config
                    // property.
                    if (sizableItem.Value == value) return;
                    sizableItem.Value = value;
                    UpdateChangedProperty(sizableItem);
                }
            }

            public void FontSizePtyChanged(string identifier, string value)
            {
                SizableItem sizableItem;
                FontCfgProperty font;

                if (Page.GetFontCfgProperty(identifier, out sizableItem, out font))
                {
                    if (font.Size.Value == value)
                        return;

                    if (UpdateFontSize(identifier, value, font.Size))
                        UpdateChangedProperty(sizableItem);
                }
            }

            public void FontPropertiesChanged(string identifier, string family, string size, string style, string weight, string textTransform)
            {
                SizableItem sizableItem;
                FontCfgProperty font;
                if (SizableItem.IsInList(Page.Result.ItemsSizes, identifier, out sizableItem))
                {
                    // Family, style, weight and text transform are assigned without checks, and
                    // the CSS is rewritten even when UpdateFontSize rejects the size; in that case
                    // the old size remains.
                    font = (FontCfgProperty)sizableItem.CfgProperty;
                    font.Family.Value = family;
                    UpdateFontSize(identifier, size, font.Size);
                    font.Style.Value = style;
                    font.Weight.Value = weight;
                    font.TextTransform.Value = textTransform;
                    UpdateChangedProperty(sizableItem);
                }
            }

            /// <summary>
            /// On failure the error flag is set for this identifier and false is returned; on
            /// success the flag is cleared, so a field flagged earlier clears once a valid value
            /// arrives.
            /// </summary>
            private bool UpdateFontSize(string identifier, string value, SizeCfgProperty size)
            {
                if (!size.ValidValue(value))
                {
                    Page.SetError(identifier, true);
                    return false;
                }

                Page.SetError(identifier, false);
                size.Value = value;
                return true;
            }
        }
    }
}
