/*
 * Runs a wizard page whose HTML lets the user edit the size, unit, choice, font and color settings
 * of the items in Result.ItemsSizes, with a live preview. Script calls arrive on the nested
 * JavascriptMethods class under the "tas" namespace. Each handler finds the item by identifier and
 * returns early when the item is missing, holds the wrong property type, or already has the value.
 * Size values go through UpdateFontSize, which flags the field as an error and leaves the stored
 * value unchanged when the value is invalid. Most handlers then call Result.ApplyItemChanges
 * before regenerating the preview, while color edits only regenerate the preview.
 */
using System;
using System.Linq;

using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Common.Controls;
using Jalnora.Architecture.UI.Framework.Editors;
using Jalnora.Architecture.UI.Framework.Forms;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.Models;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Common.Operations;

using LanviRa.Utils.UI.HtmlWizard;
using LanviRa.Utils;
using LanviRa.Utils.ColorHandling;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.UI.Helpers;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
    public abstract partial class SpacingPage : Page
    {
        public override string Html { get { return SpacingPageHtml.Html; } }

        /// <summary>
        /// The page counts as slow-loading until Result reports that its item sizes are
        /// initialized.
        /// </summary>
        public override bool SlowLoadingPage { get { return !Result.ItemsSizesInitialized; } }

        /// <summary>
        /// The page applies only when at least one items group exists.
        /// </summary>
        public override bool Applies { get { return this.ItemsGroups.Any(); } }

        public override void OnActivate()
        {
            // The preview HTML is rebuilt from Result every time the page is activated.
            this.JavascriptMethodsClass.UpdatePreview();

            base.OnActivate();
        }

        private partial class JavascriptMethods : LanviRa.Utils.UI.Controls.WebPage.IJavascriptMethods
        {
            public string JsNamespace { get { return "tas"; } }

            /// <summary>
            /// The setter casts to SpacingPage, so assigning any other page type throws
            /// InvalidCastException.
            /// </summary>
            public LanviRa.Utils.UI.Controls.WebPage Parent { set { Page = (SpacingPage)value; } }

            internal void UpdatePreview()
            {
                Page.SetHtml(Helpers.GetPreviewHtml(Page.Result), Page.PreviewFrame);
            }

            private void UpdateChangedProperty(SizableItem sizableItem)
            {
                // Changes are applied to Result before the preview is built, so the preview shows
                // the applied state.
                Page.Result.ApplyItemChanges(sizableItem);
                UpdatePreview();
            }

            public void SizePtyChanged(string identifier, string value)
            {
                SizableItem sizableItem;
                SizeCfgProperty sizeCfgProperty;

                // Returns when the identifier is unknown or the item's property is not a
                // SizeCfgProperty.
                if (!Page.GetSizeCfgProperty(identifier, out sizableItem, out sizeCfgProperty))
                    return;

                if (sizeCfgProperty.Value == value)
                    return;

                // An invalid value marks the field as an error, and nothing is applied or
                // previewed.
                if (UpdateFontSize(identifier, value, sizeCfgProperty))
                    UpdateChangedProperty(sizableItem);
            }

            public void SizeUnitPtyChanged(string identifier, string value)
            {
                SizableItem sizableItem;
                SizeCfgProperty sizeCfgProperty;

                // An invalid unit is dropped before lookup, without marking the field as an error.
                if (!SizeCfgProperty.IsValidUnit(value))
                    return;

                if (!Page.GetSizeCfgProperty(identifier, out sizableItem, out sizeCfgProperty))
                    return;

                if (sizeCfgProperty.Unit == value)
                    return;

                sizeCfgProperty.Unit = value;
                UpdateChangedProperty(sizableItem);
            }

            public void ComboPtyChanged(string identifier, string value)
            {
                SizableItem sizableItem;

                if (!SizableItem.IsInList(Page.Result.ItemsSizes, identifier, out sizableItem))
                    return;
                
                if (sizableItem.Value == value)
                    return;

                sizableItem.Value = value;
                UpdateChangedProperty(sizableItem);
            }

            public void FontSizePtyChanged(string identifier, string value)
            {
                SizableItem sizableItem;
                FontCfgProperty fontCfgProperty;

                if (!Page.GetFontCfgProperty(identifier, out sizableItem, out fontCfgProperty))
                    return;

                if (fontCfgProperty.Size.Value == value)
                    return;

                if (UpdateFontSize(identifier, value, fontCfgProperty.Size))
                    UpdateChangedProperty(sizableItem);
            }

            public void FontPropertiesChanged(string identifier, string family, string size, string style, string weight, string textTransform)
            {
                SizableItem sizableItem;

                if (!SizableItem.IsInList(Page.Result.ItemsSizes, identifier, out sizableItem))
                    return;

                // This is a direct cast, so an item whose property is not a FontCfgProperty throws
                // here rather than returning as FontSizePtyChanged does.
                FontCfgProperty fontCfgProperty = (FontCfgProperty)sizableItem.CfgProperty;

                fontCfgProperty.Family.Value = family;
                // The result of UpdateFontSize is ignored. An invalid size keeps its old value and
                // marks an error, but the other font fields are still assigned and the change is
                // applied. No equality check is made, so every call applies the change.
                UpdateFontSize(identifier, size, fontCfgProperty.Size);
                fontCfgProperty.Style.Value = style;
                fontCfgProperty.Weight.Value = weight;
                fontCfgProperty.TextTransform.Value = textTransform;

                UpdateChangedProperty(sizableItem);
            }

            public void ColorItemChanged(string identfier, string value)
            {
                SizableItem sizableItem;

                if (!SizableItem.IsInList(Page.Result.ItemsSizes, identfier, out sizableItem))
                    return;

                // The incoming color is converted from RGB to hex before comparison, so the stored
                // value is always the converted form.
                value = LanviRa.Utils.ColorHandling.Helpers.RgbToHex(value);

                if (sizableItem.Value == value)
                    return;

                sizableItem.Value = value;
                // Only the preview is refreshed. ApplyItemChanges is not called for color edits.
                UpdatePreview();
            }

            public void ResetColorItem(string identifier)
            {
                SizableItem sizableItem;
                string defaultValue;

                if (!SizableItem.IsInList(Page.Result.ItemsSizes, identifier, out sizableItem))
                    return;

                // Only color properties can be reset. Other property kinds, and a null default,
                // leave the item untouched.
                if (sizableItem.CfgProperty is ColorCfgProperty colorCfgProperty)
                    defaultValue = colorCfgProperty.DefaultValue;
                else
                    return;

                if (defaultValue == null)
                    return;

                // The comparison ignores case, so a stored "#ffffff" matches a default of
                // "#FFFFFF" and nothing is raised.
                if (string.Equals(sizableItem.Value, defaultValue, System.StringComparison.InvariantCultureIgnoreCase))
                    return;

                // The page is told about the new color before the value is stored, so its color
                // control shows the default.
                Page.RaiseEvent("colorChanged", identifier, defaultValue);
                sizableItem.Value = defaultValue;
                UpdatePreview();
            }

            /// <summary>
            /// Returns true only when the value was accepted. On success it clears the field's
            /// error flag and stores the value.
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

        public bool GetSizableItem(string identifier, out SizableItem sizableItem)
        {
            return SizableItem.IsInList(this.Result.ItemsSizes, identifier, out sizableItem);
        }

        /// <summary>
        /// The size is null whenever false is returned. sizableItem is still set when the item
        /// exists but holds a different property type.
        /// </summary>
        public bool GetSizeCfgProperty(string identifier, out SizableItem sizableItem, out SizeCfgProperty size)
        {
            size = null;

            if (!GetSizableItem(identifier, out sizableItem))
                return false;

            size = sizableItem.CfgProperty as SizeCfgProperty;

            return size != null;
        }

        /// <summary>
        /// Like GetSizeCfgProperty, except that it matches FontCfgProperty. sizableItem can be set
        /// even when false is returned.
        /// </summary>
        public bool GetFontCfgProperty(string identifier, out SizableItem sizableItem, out FontCfgProperty font)
        {
            font = null;

            if (!GetSizableItem(identifier, out sizableItem))
                return false;

            font = sizableItem.CfgProperty as FontCfgProperty;

            return font != null;
        }
    }
}
