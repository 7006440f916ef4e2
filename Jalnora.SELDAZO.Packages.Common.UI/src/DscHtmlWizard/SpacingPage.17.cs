/*
 * A wizard page for editing the sizes, units, fonts, option values and colors of design-system
 * items, with a live preview. Callbacks in the nested JavascriptMethods class receive an item
 * identifier and a new value. Each one finds the item in Result.ItemsSizes, checks the value and
 * writes it into the item's config property. It then has Result apply the change and re-renders
 * the preview into PreviewFrame. The callbacks reach the page through Page, which the Parent
 * setter assigns. Color edits do not call ApplyItemChanges; for variable items they update the
 * color map instead, then refresh the preview.
 */
namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
    using System;
    using System.Linq;
    using LanviRa.Utils;
    using LanviRa.Utils.DesignSystemCfg;
    using LanviRa.Utils.UI.Controls;
    using LanviRa.Utils.UI.HtmlWizard;


    public abstract partial class SpacingPage : LanviRa.Utils.UI.HtmlWizard.Page
    {
        public override string Html { get => SpacingPageHtml.Html; }

        /// <summary>
        /// Reports a slow load until Result has initialized its item sizes.
        /// </summary>
        public override bool SlowLoadingPage { get => !Result.ItemsSizesInitialized; }

        /// <summary>
        /// The page applies only when ItemsGroups has at least one entry.
        /// </summary>
        public override bool Applies => ItemsGroups.Any();


        public override void OnActivate()
        {
            // Re-renders the preview from the current Result before the base activation logic
            // runs.
            JavascriptMethodsClass.UpdatePreview();
            base.OnActivate();
        }

        /// <summary>
        /// Returns false when no item in ItemsSizes matches the identifier.
        /// </summary>
        public bool GetSizableItem(String identifier, out SizableItem sizableItem)
        {
            return SizableItem.IsInList(Result.ItemsSizes, identifier, out sizableItem);
        }

        /// <summary>
        /// Returns false in two cases: no item matches, with size left null, or the item is found
        /// but its property is not a SizeCfgProperty, with sizableItem still set.
        /// </summary>
        public bool GetSizeCfgProperty(String identifier, out SizableItem sizableItem, out SizeCfgProperty size)
        {
            size = null;
            if (!GetSizableItem(identifier, out sizableItem))
            {
                return false;
            }
            size = sizableItem.CfgProperty as SizeCfgProperty;
            return size != null;
        }

        /// <summary>
        /// Works like GetSizeCfgProperty, but for items whose property is a FontCfgProperty.
        /// </summary>
        public bool GetFontCfgProperty(String identifier, out SizableItem sizableItem, out FontCfgProperty font)
        {
            font = null;
            if (!GetSizableItem(identifier, out sizableItem))
            {
                return false;
            }
            font = sizableItem.CfgProperty as FontCfgProperty;
            return font != null;
        }

        #region JavascriptMethods
        private partial class JavascriptMethods : IJavascriptMethods
        {
            public String JsNamespace => "tas";

            /// <summary>
            /// The cast throws InvalidCastException if the assigned page is not a SpacingPage.
            /// </summary>
            public WebPage Parent { set => Page = (SpacingPage)value; }


            internal void UpdatePreview()
            {
                Page.SetHtml(Helpers.GetPreviewHtml(Page.Result), Page.PreviewFrame);
            }

            /// <summary>
            /// Shared commit step for the size, unit, combo and font callbacks: Result applies the
            /// item's change, then the preview is redrawn.
            /// </summary>
            private void UpdateChangedProperty(SizableItem sizableItem)
            {
                Page.Result.ApplyItemChanges(sizableItem);
                UpdatePreview();
            }

            public  void SizePtyChanged(String identifier, String value)
            {
                if (!Page.GetSizeCfgProperty(identifier, out SizableItem sizableItem, out SizeCfgProperty size))
                {
                    return;
                }
                // An unchanged value returns before validation, so the field's error flag is
                // neither set nor cleared.
                if (size.Value == value)
                {
                    return;
                }
                // An invalid value flags the field as in error and leaves size.Value untouched.
                if (!UpdateFontSize(identifier, value, size))
                {
                    return;
                }
                UpdateChangedProperty(sizableItem);
            }

            public void SizeUnitPtyChanged(String identifier, String value)
            {
                // An invalid unit is dropped before the lookup and sets no error flag, unlike an
                // invalid size value.
                if (!SizeCfgProperty.IsValidUnit(value))
                {
                    return;
                }
                if (Page.GetSizeCfgProperty(identifier, out SizableItem sizableItem, out SizeCfgProperty size))
                {
                    if (size.Unit != value)
                    {
                        size.Unit = value;
                        UpdateChangedProperty(sizableItem);
                    }
                }
            }

            public void ComboPtyChanged(String identifier, String value)
            {
                if (!LanviRa.Utils.DesignSystemCfg.SizableItem.IsInList(Page.Result.ItemsSizes, identifier, out SizableItem sizableItem))
                {
                    return;
                }
                // Both the comparison and the write use the option value selected by the active
                // design-system option values.
                if (sizableItem.CfgProperty.GetOptionValue(Page.Result.ActiveDesignSystemOptionsValues).Value == value)
                {
                    return;
                }
                sizableItem.CfgProperty.GetOptionValue(Page.Result.ActiveDesignSystemOptionsValues).Value = value;
                UpdateChangedProperty(sizableItem);
            }

            public void FontSizePtyChanged(String identifier, String value)
            {
                if (!Page.GetFontCfgProperty(identifier, out SizableItem sizableItem, out FontCfgProperty font))
                {
                    return;
                }
                if (font.Size.Value == value)
                {
                    return;
                }
                if (!UpdateFontSize(identifier, value, font.Size))
                {
                    return;
                }
                UpdateChangedProperty(sizableItem);
            }

            public void FontPropertiesChanged(String identifier, String family, String size, String style, String weight, String textTransform)
            {
                if (!LanviRa.Utils.DesignSystemCfg.SizableItem.IsInList(Page.Result.ItemsSizes, identifier, out SizableItem sizableItem))
                {
                    return;
                }
                // A direct cast, so an item whose property is not a FontCfgProperty throws
                // InvalidCastException here.
                FontCfgProperty font = (FontCfgProperty)sizableItem.CfgProperty;

                font.Family.Value = family;
                // The result of the size check is ignored. An invalid size flags the field and
                // keeps the old size, yet family, style, weight and text transform are still
                // written and the change is applied.
                UpdateFontSize(identifier, size, font.Size);
                font.Style.Value = style;
                font.Weight.Value = weight;
                font.TextTransform.Value = textTransform;
                UpdateChangedProperty(sizableItem);
            }

            public void ColorItemChanged(String identfier, String value)
            {
                if (!LanviRa.Utils.DesignSystemCfg.SizableItem.IsInList(Page.Result.ItemsSizes, identfier, out SizableItem sizableItem))
                {
                    return;
                }
                // The value is converted to hex before the comparison, so it is compared in the
                // same form as the value that gets stored.
                value = LanviRa.Utils.ColorHandling.Helpers.RgbToHex(value);
                if (sizableItem.CfgProperty.GetOptionValue(Page.Result.ActiveDesignSystemOptionsValues).Value == value)
                {
                    return;
                }
                sizableItem.CfgProperty.GetOptionValue(Page.Result.ActiveDesignSystemOptionsValues).Value = value;
                // Variable colors also update the color map under their VariableId, so the preview
                // reflects the new color.
                if (sizableItem.IsVariable)
                {
                    Page.Result.SetColorMap(sizableItem.VariableId, value);
                }
                UpdatePreview();
            }

            public void ResetColorItem(String identifier)
            {
                if (!LanviRa.Utils.DesignSystemCfg.SizableItem.IsInList(Page.Result.ItemsSizes, identifier, out SizableItem sizableItem))
                {
                    return;
                }
                ColorCfgProperty cfgProperty;
                if ((cfgProperty = sizableItem.CfgProperty as ColorCfgProperty) == null)
                {
                    return;
                }
                CfgProperty.DesignSystemOptionValue value = cfgProperty.GetOptionValue(Page.Result.ActiveDesignSystemOptionsValues);
                // The comparison ignores case, so a value that differs from the default only in
                // letter case counts as already reset.
                if (LanviRa.Utils.Strings.EqualsIgnoreCase(value.Value, value.DefaultValue))
                {
                    return;
                }
                // Raises colorChanged to the page with the default color before the stored value
                // is reset.
                Page.RaiseEvent("colorChanged", new object[] { identifier, value.DefaultValue });
                sizableItem.CfgProperty.GetOptionValue(Page.Result.ActiveDesignSystemOptionsValues).Value = value.DefaultValue;
                if (sizableItem.IsVariable)
                {
                    Page.Result.SetColorMap(sizableItem.VariableId, value.DefaultValue);
                }
                UpdatePreview();
            }
            #endregion

            /// <summary>
            /// Validates against the size property; a failure only sets the field's error flag,
            /// while success clears the flag and stores the value.
            /// </summary>
            private bool UpdateFontSize(String identifier, String value, SizeCfgProperty size)
            {
                if (!size.ValidValue(value))
                {
                    Page.SetError(identifier, true);
                    return false;
                }
                else
                {
                    Page.SetError(identifier, false);
                    size.Value = value;
                    return true;
                }
            }

            public JavascriptMethods()
            {
            }
        }
    }
}
