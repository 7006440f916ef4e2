/*
 * Edits the sizes, fonts and colors of items held in the wizard's Result and rebuilds an HTML
 * preview after each accepted change. SpacingPage finds a SizableItem by identifier in
 * Result.ItemsSizes and narrows its CfgProperty to a size or font property. The nested
 * JavascriptMethods class handles change callbacks from the page's HTML: it validates the incoming
 * value, writes it into the item, commits the item through State.ApplyItemChanges, and then writes
 * fresh preview HTML into PreviewFrame. Color changes take a different path: they skip
 * ApplyItemChanges and update the State color map for variable items.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.UI.HtmlWizard;
using LanviRa.KBUtilities.DesignSystemConfiguration;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
    public abstract partial class SpacingPage : Page
    {
        public override string Html
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
             get => SpacingPageHtml.Html;
        }

        /// <summary>
        /// The page counts as slow-loading until Result.ItemsSizes has been initialized, and stops
        /// counting as slow once sizes are ready.
        /// </summary>
        public override bool SlowLoadingPage
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
             get => !Result.ItemsSizesInitialized;
        }

        protected abstract List<ItemsGroup> ItemsGroups
        {
            get;
        }

        protected abstract List<string> VariableStyleFilter
        {
            get;
        }
        /// <summary>
        /// The page applies only when the subclass supplies at least one items group, so an empty
        /// list means the page does not apply.
        /// </summary>
        public override bool Applies
         => ItemsGroups.Any();
        public override void OnActivate()
        {
            // The preview is rebuilt from the current Result on every activation, before the base
            // activation runs.
            JavascriptMethodsClass.UpdatePreview();
            base.OnActivate();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]

        public bool GetSizableItem(string identifier, out SizableItem sizableItem)
        {
            // The out item is whatever IsInList sets, and the return value tells whether the
            // identifier was found.
            return (SizableItem.IsInList(this.Result.ItemsSizes, identifier, out sizableItem));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]

        public bool GetSizeCfgProperty(string identifier, out SizableItem sizableItem, out SizeCfgProperty size)
        {
            // Setting size to null first assigns the out parameter on every path. The method
            // returns true only when the item exists and holds a SizeCfgProperty, so an item with
            // a font property returns false but still fills sizableItem.
            size = null;
            if (this.GetSizableItem(identifier, out sizableItem))
            {
                size = sizableItem.CfgProperty as SizeCfgProperty;
                // Casting to object makes this a plain reference check against null, ignoring any
                // == operator the property type might overload.
                return (object)size != null;
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]

        public bool GetFontCfgProperty(string identifier, out SizableItem sizableItem, out FontCfgProperty font)
        {
            // This mirrors GetSizeCfgProperty for font properties, so an item found with a
            // non-font property returns false.
            font = null;
            if (this.GetSizableItem(identifier, out sizableItem))
            {
                font = sizableItem.CfgProperty as FontCfgProperty;
                return (object)font != null;
            }
            return false;
        }
        private partial class JavascriptMethods : LanviRa.Utils.UI.Controls.WebPage.IJavascriptMethods
        {
            public string JsNamespace { [MethodImpl(MethodImplOptions.NoInlining)] get => "tas"; }

            /// <summary>
            /// The setter casts to SpacingPage, so assigning any other WebPage throws
            /// InvalidCastException.
            /// </summary>
            public LanviRa.Utils.UI.Controls.WebPage Parent { [MethodImpl(MethodImplOptions.NoInlining)] get => Page; [MethodImpl(MethodImplOptions.NoInlining)] set => Page = (SpacingPage)value; }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void UpdatePreview()
            {
                // The preview HTML is generated from the whole Result, not just the changed item,
                // and replaces the content of PreviewFrame.
                Page.SetHtml(LanviRa.KBUtilities.DesignSystemConfiguration.Helpers.GetPreviewHtml(((LanviRa.Utils.UI.HtmlWizard.Page) Page).Result), Page.PreviewFrame);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            private void UpdateChangedProperty(SizableItem sizableItem)
            {
                ((LanviRa.KBUtilities.DesignSystemConfiguration.State) ((LanviRa.Utils.UI.HtmlWizard.Page) Page).Result).ApplyItemChanges(sizableItem);
                // The item is committed to State first, so the preview built next reflects the
                // change.
                this.UpdatePreview();
            }

            [MethodImpl(MethodImplOptions.NoInlining)]

            public void SizePtyChanged(string identifier, string value)
            {
                SizableItem sizableItem;
                SizeCfgProperty size;
                if (!((SpacingPage) this.Page).GetSizeCfgProperty(identifier, out sizableItem, out size))
                    return;

                // An unchanged value returns early, so no error flag is touched and no preview is
                // rebuilt.
                if (size.Value == value)
                    return;

                // An invalid value leaves the size unchanged and flags an error on the identifier,
                // and only a valid value is committed.
                if (UpdateFontSize(identifier, value, size))
                {
                    UpdateChangedProperty(sizableItem);
                }
            }

            [MethodImpl(MethodImplOptions.NoInlining)]

            public void SizeUnitPtyChanged(string identifier, string value)
            {
                SizableItem sizableItem;
                SizeCfgProperty size;
                if (!((SpacingPage) this.Page).GetSizeCfgProperty(identifier, out sizableItem, out size))
                    return;

                if (size.Unit == value)
                    return;

                // An invalid unit is ignored silently, without the error flag that invalid size
                // values get.
                if (!SizeCfgProperty.IsValidUnit(value))
                    return;

                size.Unit = value;
                UpdateChangedProperty(sizableItem);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]

            public void ComboPtyChanged(string identifier, string value)
            {
                SizableItem sizableItem;

                // This works for any property kind by editing the option value chosen by the
                // active design system options.
                if (!SizableItem.IsInList(((Page) Page).Result.ItemsSizes, identifier, out sizableItem))
                    return;

                if (sizableItem.CfgProperty.GetOptionValue(((Page) Page).Result.ActiveDesignSystemOptionsValues).Value == value)
                    return;

                // The option value is looked up again here rather than reused from the comparison
                // above.
                sizableItem.CfgProperty.GetOptionValue(((Page) Page).Result.ActiveDesignSystemOptionsValues).Value= value;
                UpdateChangedProperty(sizableItem);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]

            public void FontSizePtyChanged(string identifier, string value)
            {
                SizableItem sizableItem;
                FontCfgProperty font;
                if (!((SpacingPage) this.Page).GetFontCfgProperty(identifier, out sizableItem, out font))
                    return;

                if (font.Size.Value == value)
                    return;

                if (UpdateFontSize(identifier, value, font.Size))
                {
                    UpdateChangedProperty(sizableItem);
                }
            }
            [MethodImpl(MethodImplOptions.NoInlining)]

            public void FontPropertiesChanged(string identifier, string family, string size, string style, string weight, string textTransform)
            {
                SizableItem sizableItem;
                FontCfgProperty font;
                if (!SizableItem.IsInList(((Page) Page).Result.ItemsSizes, identifier, out sizableItem))
                    return;

                // The direct cast throws InvalidCastException when the item's property is not a
                // FontCfgProperty.
                font = (FontCfgProperty) sizableItem.CfgProperty;
                font.Family.Value= family;
                // The result is ignored, so an invalid size keeps the old size and shows the error
                // flag while family, style, weight and transform are still written and committed.
                UpdateFontSize(identifier, size, font.Size);
                font.Style.Value= style;
                font.Weight.Value= weight;
                font.TextTransform.Value= textTransform;
                UpdateChangedProperty(sizableItem);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]

            public void ColorItemChanged(string identfier, string value)
            {

                SizableItem sizableItem;
                if (!SizableItem.IsInList(((Page) Page).Result.ItemsSizes, identfier, out sizableItem))
                    return;

                // The incoming color is converted to hex before being compared with and stored as
                // the option value.
                value = LanviRa.Utils.ColorHandling.Helpers.RgbToHex(value);
                if (sizableItem.CfgProperty.GetOptionValue(((Page) Page).Result.ActiveDesignSystemOptionsValues).Value == value)
                    return;

                sizableItem.CfgProperty.GetOptionValue(((Page) Page).Result.ActiveDesignSystemOptionsValues).Value = value;
                // Variable items also update the State color map under their VariableId. Only
                // UpdatePreview follows, so color edits never go through ApplyItemChanges.
                if (sizableItem.IsVariable)
                {
                    ((LanviRa.KBUtilities.DesignSystemConfiguration.State) ((Page) Page).Result).SetColorMap(sizableItem.VariableId, value);
                }
                UpdatePreview();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]

            public void ResetColorItem(string identifier)
            {
                SizableItem sizableItem;
                DesignSystemConfigurationPropertyValueVariant value;

                if (!SizableItem.IsInList(((Page) Page).Result.ItemsSizes, identifier, out sizableItem))
                    return;

                ColorCfgProperty color;

                // Only color properties can be reset, and items of any other kind return here.
                if ((object) (color = sizableItem.CfgProperty as ColorCfgProperty) != null)
                {
                    value = color.GetOptionValue(((Page) Page).Result.ActiveDesignSystemOptionsValues);
                }
                else
                    return;

                // The comparison ignores case, so "#ff0000" against a default of "#FF0000" counts
                // as already reset and nothing happens.
                if (LanviRa.Utils.Strings.EqualsIgnoreCase(value.Value, value.DefaultValue))
                    return;

                // The colorChanged event carries the identifier and the default value, and it is
                // raised before the stored value is written back.
                Page.RaiseEvent("colorChanged", new object[] { identifier, value.DefaultValue });
                sizableItem.CfgProperty.GetOptionValue(((Page) Page).Result.ActiveDesignSystemOptionsValues).Value = value.DefaultValue;
                if (sizableItem.IsVariable)
                {
                    ((LanviRa.KBUtilities.DesignSystemConfiguration.State) ((Page) Page).Result).SetColorMap(sizableItem.VariableId, value.DefaultValue);
                }
                UpdatePreview();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]

            private bool UpdateFontSize(string identifier, string value, SizeCfgProperty size)
            {
                // This is shared by plain sizes and font sizes. Each call sets or clears the
                // identifier's error flag, so a later valid entry clears an earlier error.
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
