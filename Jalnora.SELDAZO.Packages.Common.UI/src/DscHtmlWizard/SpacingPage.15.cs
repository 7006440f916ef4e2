/*
 * Lets a user edit the sizes, fonts, units, options and colors of the design-system items held in
 * Result.ItemsSizes, with the hosted HTML calling the nested JavascriptMethods handlers by item
 * identifier. Each handler finds the item through the page's Get helpers, compares the incoming
 * value with the stored one and does nothing when they match. Size values pass through
 * UpdateFontSize, which validates them and sets or clears the page error for that identifier.
 * Accepted size, font and option edits go through Result.ApplyItemChanges before the preview is
 * rebuilt. Color edits write the option value, and the color map for variable items, then rebuild
 * the preview without ApplyItemChanges.
 */
using System.Linq;
using Artech.Architecture.Common.UserControls;
using LanviRa.Utils;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.UI.Controls;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
    public abstract partial class SpacingPage : Page
    {
        public override string Html => SpacingPageHtml.Html;
        /// <summary>
        /// Counts as slow to load until Result has initialized its item sizes.
        /// </summary>
        public override bool SlowLoadingPage => !Result.ItemsSizesInitialized;
        /// <summary>
        /// The page takes part only when at least one items group exists.
        /// </summary>
        public override bool Applies => ItemsGroups.Any();

        public override void OnActivate()
        {
            // Rebuilds the preview from the current Result each time the page is activated, before
            // the base activation runs.
            JavascriptMethodsClass.UpdatePreview();
            base.OnActivate();
        }

        public bool GetSizableItem(string identifier, out SizableItem sizableItem)
        {
            return SizableItem.IsInList(Result.ItemsSizes, identifier, out sizableItem);
        }

        /// <summary>
        /// Returns true only when the item exists and its CfgProperty is a SizeCfgProperty;
        /// sizableItem can still be set when this returns false, for example for a font item.
        /// </summary>
        public bool GetSizeCfgProperty(string identifier, out SizableItem sizableItem, out SizeCfgProperty size)
        {
            if (GetSizableItem(identifier, out sizableItem))
                size = sizableItem.CfgProperty as SizeCfgProperty;
            else
                size = null;
            return size != null;
        }

        /// <summary>
        /// Same lookup as GetSizeCfgProperty, but succeeds only for FontCfgProperty items.
        /// </summary>
        public bool GetFontCfgProperty(string identifier, out SizableItem sizableItem, out FontCfgProperty font)
        {
            if (GetSizableItem(identifier, out sizableItem))
                font = sizableItem.CfgProperty as FontCfgProperty;
            else
                font = null;
            return font != null;
        }

        #region JS INTERACTION
        private partial class JavascriptMethods : WebPage.IJavascriptMethods
        {
            public string JsNamespace => "tas";
            /// <summary>
            /// The cast throws InvalidCastException if the parent is not a SpacingPage.
            /// </summary>
            public WebPage Parent { set => Page = (SpacingPage)value; }

            internal void UpdatePreview()
            {
                Page.SetHtml(Helpers.GetPreviewHtml(Page.Result), Page.PreviewFrame);
            }
            private void UpdateChangedProperty(SizableItem sizableItem)
            {
                // Changes are applied to Result first so that the rebuilt preview includes them.
                Page.Result.ApplyItemChanges(sizableItem);
                UpdatePreview();
            }

            public void SizePtyChanged(string identifier, string value)
            {
                SizableItem sizableItem;
                SizeCfgProperty size;
                // An unchanged value is ignored; an invalid one flags an error and is not stored,
                // so the preview is left as it was.
                if (Page.GetSizeCfgProperty(identifier, out sizableItem, out size) &&
                    size.Value != value)
                {
                    if (UpdateFontSize(identifier, value, size))
                    {
                        UpdateChangedProperty(sizableItem);
                    }
                }
            }

            public void SizeUnitPtyChanged(string identifier, string value)
            {
                SizableItem sizableItem;
                SizeCfgProperty size;
                // Units rejected by IsValidUnit are ignored without flagging any error.
                if (Page.GetSizeCfgProperty(identifier, out sizableItem, out size) &&
                    SizeCfgProperty.IsValidUnit(value) &&
                    size.Unit != value)
                {
                    size.Unit = value;
                    UpdateChangedProperty(sizableItem);
                }
            }

            public void ComboPtyChanged(string identifier, string value)
            {
                // Works on any CfgProperty kind, reading and writing the option value chosen by
                // the active design-system options.
                if (Page.GetSizableItem(identifier, out SizableItem sizableItem) &&
                    sizableItem.CfgProperty.GetOptionValue(Page.Result.ActiveDesignSystemOptionsValues).Value != value)
                {
                    sizableItem.CfgProperty.GetOptionValue(Page.Result.ActiveDesignSystemOptionsValues).Value = value;
                    UpdateChangedProperty(sizableItem);
                }
            }

            public void FontSizePtyChanged(string identifier, string value)
            {
                SizableItem sizableItem;
                FontCfgProperty font;
                if (Page.GetFontCfgProperty(identifier, out sizableItem, out font) &&
                    font.Size.Value != value)
                {
                    if (UpdateFontSize(identifier, value, font.Size))
                    {
                        UpdateChangedProperty(sizableItem);
                    }
                }
            }

            public void FontPropertiesChanged(string identifier, string family, string size, string style, string weight, string textTransform)
            {
                SizableItem sizableItem;
                if (Page.GetSizableItem(identifier, out sizableItem))
                {
                    // The cast throws if the item is not a font. Every field is assigned even when
                    // the size is rejected, so the other font changes are still applied.
                    FontCfgProperty fontCfgProperty = (FontCfgProperty)sizableItem.CfgProperty;
                    fontCfgProperty.Family.Value = family;
                    UpdateFontSize(identifier, size, fontCfgProperty.Size);
                    fontCfgProperty.Style.Value = style;
                    fontCfgProperty.Weight.Value = weight;
                    fontCfgProperty.TextTransform.Value = textTransform;
                    UpdateChangedProperty(sizableItem);
                }
            }
            
            public void ColorItemChanged(string identfier, string value)
            {
                SizableItem sizableItem;
                if (!Page.GetSizableItem(identfier, out sizableItem))
                    return;

                // The incoming RGB text is turned into hex before comparing, so the comparison and
                // the stored value both use hex form.
                value = LanviRa.Utils.ColorHandling.Helpers.RgbToHex(value);
                if (sizableItem.CfgProperty.GetOptionValue(Page.Result.ActiveDesignSystemOptionsValues).Value == value)
                    return;

                sizableItem.CfgProperty.GetOptionValue(Page.Result.ActiveDesignSystemOptionsValues).Value = value;
                if (sizableItem.IsVariable)
                    Page.Result.SetColorMap(sizableItem.VariableId, value);
                UpdatePreview();
            }

            public void ResetColorItem(string identifier)
            {
                SizableItem sizableItem;
                if (!Page.GetSizableItem(identifier, out sizableItem))
                    return;

                // Items that are not colors are ignored.
                if (!(sizableItem.CfgProperty is ColorCfgProperty cfg)) return;
                var value = cfg.GetOptionValue(Page.Result.ActiveDesignSystemOptionsValues);
                // Compares without regard to case, so a value that differs from the default only
                // in letter case counts as already reset.
                if (Strings.EqualsIgnoreCase(value.Value, value.DefaultValue))
                    return;
                // The colorChanged event carries the default value and is raised before the stored
                // value is reset.
                Page.RaiseEvent("colorChanged", identifier, value.DefaultValue);
                value.Value = value.DefaultValue;
                if (sizableItem.IsVariable)
                    Page.Result.SetColorMap(sizableItem.VariableId, value.DefaultValue);
                UpdatePreview();
            }

            private bool UpdateFontSize(string identifier, string value, SizeCfgProperty size)
            {
                // Returns true only when the value was valid and stored; the error flag for the
                // identifier is cleared or set to match.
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
        #endregion
    }
}
