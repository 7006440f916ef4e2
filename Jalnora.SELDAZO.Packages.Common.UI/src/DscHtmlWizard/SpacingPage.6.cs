/*
 * Lets the user edit the sizes, units, option values, fonts and colors of design-system items, and
 * refreshes a preview after each edit. Calls from the browser go to the nested JavascriptMethods
 * class. It finds the item by identifier in Result.ItemsSizes and stops if the item is missing or
 * the value is unchanged. Otherwise it writes the value into the item's configuration property.
 * Most edits then go through Result.ApplyItemChanges before the preview is rebuilt; color edits
 * instead update the color map and only rebuild the preview.
 */
using System.Linq;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Properties;
using Jalnora.Common.Helpers.Xml;
using LanviRa.Utils;
using LanviRa.KBUtilities.DesignSystemConfiguration;
using LanviRa.Utils.UI;
using LanviRa.Utils.UI.Controls;
using LanviRa.Resources.Helpers;
using LanviRa.KBUtilities;
using DesignSystemCfg = LanviRa.Utils.DesignSystemCfg;
using ColorHandling = LanviRa.Utils.ColorHandling;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
    public abstract partial class SpacingPage : Page
    {
        public override string Html
        {
            get { return this.SpacingPageHtml.Html; }
        }

        public override bool SlowLoadingPage
        {
            // The page counts as slow-loading until Result reports its item sizes as initialized.
            get { return !this.Result.ItemsSizesInitialized; }
        }

        public override bool Applies
        {
            get
            {
                // Applies is false when ItemsGroups is empty.
                return this.ItemsGroups.Any();
            }
        }

        public override void OnActivate()
        {
            ((JavascriptMethods)JavascriptMethodsClass).UpdatePreview();
            // The preview is rebuilt before base activation runs, so the frame reflects the
            // current Result.
            base.OnActivate();
        }

        public bool GetSizableItem(string identifier, out DesignSystemCfg.SizableItem sizableItem)
        {
            // Searches Result.ItemsSizes by identifier; the return value says whether a match was
            // found.
            return DesignSystemCfg.SizableItem.IsInList(this.Result.ItemsSizes, identifier, out sizableItem);
        }

        public bool GetSizeCfgProperty(string identifier, out DesignSystemCfg.SizableItem sizableItem, out DesignSystemCfg.SizeCfgProperty size)
        {
            size = null;
            // The item can be found but still yield false when its property is not a
            // SizeCfgProperty; sizableItem stays set in that case.
            if (GetSizableItem(identifier, out sizableItem))
                size = sizableItem.CfgProperty as DesignSystemCfg.SizeCfgProperty;
            return size != null;
        }

        public bool GetFontCfgProperty(string identifier, out DesignSystemCfg.SizableItem sizableItem, out DesignSystemCfg.FontCfgProperty font)
        {
            font = null;
            // This works the same way as GetSizeCfgProperty, but it accepts only a
            // FontCfgProperty.
            if (GetSizableItem(identifier, out sizableItem))
                font = sizableItem.CfgProperty as DesignSystemCfg.FontCfgProperty;
            return font != null;
        }

        private partial class JavascriptMethods : WebPage.IJavascriptMethods
        {
            public string JsNamespace
            {
                get
                {
                    return "tas";
                }
            }

            public WebPage Parent
            {
                get { return (WebPage)this.Page; }
                // The setter casts to SpacingPage, so assigning any other WebPage type throws
                // InvalidCastException.
                set { this.Page = (SpacingPage)value; }
            }

            #region Non browser accesible methods

            internal void UpdatePreview()
            {
                ((Page)this.Page).SetHtml(this.Page.Result.GetPreviewHtml(), this.Page.PreviewFrame);
            }

            private void UpdateChangedProperty(DesignSystemCfg.SizableItem sizableItem)
            {
                // Changes are applied to Result before the preview is rebuilt, so the new HTML
                // includes this edit.
                this.Page.Result.ApplyItemChanges(sizableItem);
                UpdatePreview();
            }
            #endregion

            #region Browser-accesible methods

            public void SizePtyChanged(string identifier, string value)
            {
                DesignSystemCfg.SizableItem sizableItem;
                DesignSystemCfg.SizeCfgProperty size;

                if (!((SpacingPage)this.Page).GetSizeCfgProperty(identifier, out sizableItem, out size))
                    return;

                // An unchanged value returns early, which skips validation, the error-flag update
                // and the preview rebuild.
                if (size.Value == value)
                    return;

                // An invalid value leaves the size untouched and flags the field as in error. A
                // valid value clears that flag.
                if (!UpdateFontSize(identifier, value, size))
                    return;

                UpdateChangedProperty(sizableItem);
            }

            public void SizeUnitPtyChanged(string identifier, string value)
            {
                DesignSystemCfg.SizableItem sizableItem;
                DesignSystemCfg.SizeCfgProperty size;

                if (!((SpacingPage)this.Page).GetSizeCfgProperty(identifier, out sizableItem, out size))
                    return;

                if (size.Unit == value)
                    return;

                // An invalid unit is dropped silently, with no error flag, unlike an invalid size
                // value.
                if (!DesignSystemCfg.SizeCfgProperty.IsValidUnit(value))
                    return;

                size.Unit = value;
                UpdateChangedProperty(sizableItem);
            }

            public void ComboPtyChanged(string identifier, string value)
            {
                DesignSystemCfg.SizableItem sizableItem;
                if (!DesignSystemCfg.SizableItem.IsInList(this.Page.Result.ItemsSizes, identifier, out sizableItem))
                    return;

                // The comparison uses the option value for the currently active design-system
                // options. The cast assumes every item's property derives from CfgProperty.
                if (((DesignSystemCfg.CfgProperty)sizableItem.CfgProperty).GetOptionValue(this.Page.Result.ActiveDesignSystemOptionsValues).Value == value)
                    return;

                ((DesignSystemCfg.CfgProperty)sizableItem.CfgProperty).GetOptionValue(this.Page.Result.ActiveDesignSystemOptionsValues).Value = value;
                UpdateChangedProperty(sizableItem);
            }

            public void FontSizePtyChanged(string identifier, string value)
            {
                DesignSystemCfg.SizableItem sizableItem;
                DesignSystemCfg.FontCfgProperty size;

                if (!((SpacingPage)this.Page).GetFontCfgProperty(identifier, out sizableItem, out size))
                    return;

                // For font items, only the nested Size property is compared and updated.
                if (size.Size.Value == value)
                    return;

                if (!UpdateFontSize(identifier, value, size.Size))
                    return;

                UpdateChangedProperty(sizableItem);
            }

            public void FontPropertiesChanged(string identifier, string family, string size, string style, string weight, string textTransform)
            {
                DesignSystemCfg.SizableItem sizableItem;
                DesignSystemCfg.FontCfgProperty font;

                if (!DesignSystemCfg.SizableItem.IsInList(this.Page.Result.ItemsSizes, identifier, out sizableItem))
                    return;

                // This is a direct cast with no type check, so the identifier must name an item
                // whose property is a FontCfgProperty.
                font = ((DesignSystemCfg.FontCfgProperty)sizableItem.CfgProperty);

                font.Family.Value = family;

                // The result is ignored here. An invalid size keeps the old size and sets the
                // error flag, but family, style, weight and transform are still written and the
                // preview still refreshes.
                UpdateFontSize(identifier, size, font.Size);

                font.Style.Value = style;
                font.Weight.Value = weight;
                font.TextTransform.Value = textTransform;

                // There is no equality check in this method, so every call applies changes and
                // rebuilds the preview.
                UpdateChangedProperty(sizableItem);
            }

            public void ColorItemChanged(string identfier, string value)
            {
                DesignSystemCfg.SizableItem sizableItem;

                if(!DesignSystemCfg.SizableItem.IsInList(this.Page.Result.ItemsSizes, identfier, out sizableItem))
                    return;

                // The browser value is converted to hex first, so the equality check and the
                // stored value both use the hex form.
                value = ColorHandling.Helpers.RgbToHex(value);

                if (((DesignSystemCfg.CfgProperty)sizableItem.CfgProperty).GetOptionValue(this.Page.Result.ActiveDesignSystemOptionsValues).Value == value)
                    return;

                ((DesignSystemCfg.CfgProperty)sizableItem.CfgProperty).GetOptionValue(this.Page.Result.ActiveDesignSystemOptionsValues).Value = value;

                // For variable items, the color map entry keyed by VariableId is also updated,
                // which keeps it in step with the item's value.
                if (sizableItem.IsVariable)
                    this.Page.Result.SetColorMap(sizableItem.VariableId, value);

                // Color edits skip ApplyItemChanges; only the preview is regenerated.
                UpdatePreview();
            }

            public void ResetColorItem(string identifier)
            {
                DesignSystemCfg.SizableItem sizableItem;

                if (!DesignSystemCfg.SizableItem.IsInList(this.Page.Result.ItemsSizes, identifier, out sizableItem))
                    return;

                DesignSystemCfg.ColorCfgProperty cfgProperty;
                if ((cfgProperty = sizableItem.CfgProperty as DesignSystemCfg.ColorCfgProperty) == null)
                    return;

                var itemValue = cfgProperty.GetOptionValue(this.Page.Result.ActiveDesignSystemOptionsValues);
                // Values are compared case-insensitively, so a value that differs from the default
                // only in letter case counts as already reset and does nothing.
                if (itemValue.Value.EqualsIgnoreCase(itemValue.DefaultValue))
                    return;

                // A colorChanged event is raised with the default value, then the model is reset.
                this.Page.RaiseEvent("colorChanged", identifier, itemValue.DefaultValue);
                itemValue.Value = itemValue.DefaultValue;

                if (sizableItem.IsVariable)
                    this.Page.Result.SetColorMap(sizableItem.VariableId, itemValue.DefaultValue);

                UpdatePreview();
            }

            #endregion

            #region Helper Methods
            /// <summary>
            /// This helper is shared by the size and font-size handlers. It sets or clears the
            /// error flag for the identifier, stores the value only if it validates, and returns
            /// whether it was stored.
            /// </summary>
            private bool UpdateFontSize(string identifier, string value, DesignSystemCfg.SizeCfgProperty size)
            {
                if (!size.ValidValue(value))
                {
                    this.Page.SetError(identifier, true);
                    return false;
                }
                this.Page.SetError(identifier, false);
                size.Value = value;
                return true;
            }
            #endregion
        }
    }
}
