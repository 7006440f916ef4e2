/*
 * Wizard page where the user edits the sizes, units, option values, fonts and colors of
 * design-system items, with an HTML preview. Script in the page calls the public methods of the
 * nested JavascriptMethods class under the "tas" namespace, passing an item identifier and a new
 * value. Each handler finds the item in Result.ItemsSizes and returns quietly for unknown
 * identifiers or unchanged values. Otherwise it writes the value, pushes it into Result and
 * rebuilds the preview. Size input is validated per identifier, and the check sets or clears that
 * identifier's error mark.
 */
using System.Web;
using System.Linq;
using Artech.Genexus.Common.Types;
using LanviRa.Utils.UI.Controls;
using LanviRa.Utils.UI.HtmlWizard;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.UI;
using Jalnora.SELDAZO.Common.DependentTypes;
using Jalnora.SELDAZO.Common.ColorSystem;
using LanviRa.Utils.ColorHandling;
using Artech.Architecture.Common.ColorCfg;
using Artech.Genexus.Common.Parts.SD;
using Artech.Genexus.Common.Parts.UI.SDParts;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public abstract partial class SpacingPage : Page
	{
        public override string Html => (string)SpacingPageHtml.Html;
        /// <summary>
        /// The page counts as slow-loading until Result reports that item sizes have been
        /// initialized.
        /// </summary>
        public override bool SlowLoadingPage => !(bool)Result.ItemsSizesInitialized;
        public override bool Applies => ItemsGroups.Any();

        public override void OnActivate()
		{
            ((JavascriptMethods)JavascriptMethodsClass).UpdatePreview();
            base.OnActivate();
		}
		public bool GetSizableItem(string identifier, out SizableItem sizableItem)
		{
			return SizableItem.IsInList(Result.ItemsSizes, identifier, out sizableItem);
		}

		public bool GetSizeCfgProperty(string identifier, out SizableItem sizableItem, out SizeCfgProperty size)
		{
			// Returns true only if the item exists and its CfgProperty is a SizeCfgProperty. If
			// the item exists but holds another property type, sizableItem is still set while size
			// is null.
			return (size = GetSizableItem(identifier, out sizableItem) ? sizableItem.CfgProperty as SizeCfgProperty : null) != null;
		}

		public bool GetFontCfgProperty(string identifier, out SizableItem sizableItem, out FontCfgProperty font)
		{
			return (font = GetSizableItem(identifier, out sizableItem) ? sizableItem.CfgProperty as FontCfgProperty : null) != null;
		}

		private partial class JavascriptMethods : WebPage.IJavascriptMethods
		{
			public string JsNamespace => "tas";
			public WebPage Parent
			{
				get { return Page; }
				set { Page = (SpacingPage)value; }
			}

			internal void UpdatePreview()
			{
                // Every change handler ends here, and it regenerates the whole preview document
                // from Result rather than patching it.
                Page.SetHtml(Helpers.GetPreviewHtml(((Page)Page).Result), ((Page)Page).PreviewFrame);
			}

			private void UpdateChangedProperty(SizableItem sizableItem)
			{
				((Page)Page).Result.ApplyItemChanges(sizableItem);
				UpdatePreview();
			}

			public void SizePtyChanged(string identifier, string value)
			{
				SizableItem sizableItem;
				SizeCfgProperty size;

				// Unchanged values are skipped by exact string comparison, so "12" against "12.0"
				// still counts as a change and is validated.
				if (!Page.GetSizeCfgProperty(identifier, out sizableItem, out size) || size.Value == value)
					return;

				// An invalid value leaves the property untouched and marks the identifier as in
				// error, so neither Result nor the preview changes.
				if (UpdateFontSize(identifier, value, size))
					UpdateChangedProperty(sizableItem);
			}

			public void SizeUnitPtyChanged(string identifier, string value)
			{
				SizableItem sizableItem;
				SizeCfgProperty sizeProp;

				if (Page.GetSizeCfgProperty(identifier, out sizableItem, out sizeProp) == false)
					return;

                // A value failing IsValidUnit is ignored without marking an error, unlike invalid
                // size values.
                if (SizeCfgProperty.IsValidUnit(value) && sizeProp.Unit != value)
                {
                    sizeProp.Unit = value;
                    UpdateChangedProperty(sizableItem);
                }
            }

			public void ComboPtyChanged(string identifier, string value)
			{
				SizableItem sizableItem;
                // Option values are read and written for the active design-system options, so each
                // option set keeps its own value.
                if (SizableItem.IsInList(((Page)Page).Result.ItemsSizes, identifier, out sizableItem) && sizableItem.CfgProperty.GetOptionValue(((Page)Page).Result.ActiveDesignSystemOptionsValues).Value != value)
                {
                    sizableItem.CfgProperty.GetOptionValue(((Page)Page).Result.ActiveDesignSystemOptionsValues).Value = value;
                    UpdateChangedProperty(sizableItem);
                }
            }

			public void FontSizePtyChanged(string identifier, string value)
			{
				SizableItem sizableItem;
				FontCfgProperty font;
				if (!Page.GetFontCfgProperty(identifier, out sizableItem, out font))
					return;

				if (font.Size.Value == value)
					return;

				if (UpdateFontSize(identifier, value, font.Size))
					UpdateChangedProperty(sizableItem);
			}

		    public void FontPropertiesChanged(string identifier, string family, string size, string style, string weight, string textTransform)
		    {
                SizableItem sizableItem;
                FontCfgProperty font;
                // The cast assumes any listed item reached through this method holds a
                // FontCfgProperty.
                if (SizableItem.IsInList(((Page) Page).Result.ItemsSizes, identifier, out sizableItem))
                    font = (FontCfgProperty) sizableItem.CfgProperty;
                else return;

                font.Family.Value = family;
                // The result of the size check is not used: an invalid size keeps the old size and
                // shows the error, but family, style, weight and transform are still written and
                // applied.
                UpdateFontSize(identifier, size, font.Size);
                font.Style.Value = style;
                font.Weight.Value = weight;
                font.TextTransform.Value = textTransform;
                UpdateChangedProperty(sizableItem);
		    }

			public void ColorItemChanged(string identfier, string value)
			{
				SizableItem sizableItem;
                if (!SizableItem.IsInList(((Page)Page).Result.ItemsSizes, identfier, out sizableItem))
                    return;

                // Converting to hex before the comparison lets an RGB string from the browser
                // match a stored hex value.
                value = LanviRa.Utils.ColorHandling.Helpers.RgbToHex(value);
                if (sizableItem.CfgProperty.GetOptionValue(((Page)Page).Result.ActiveDesignSystemOptionsValues).Value == value)
                    return;

                sizableItem.CfgProperty.GetOptionValue(((Page)Page).Result.ActiveDesignSystemOptionsValues).Value = value;
                // For variable items, the color map is also updated under VariableId. This method
                // refreshes the preview without calling ApplyItemChanges.
                if (sizableItem.IsVariable)
                    ((Page)Page).Result.SetColorMap(sizableItem.VariableId, value);
                UpdatePreview();
			}

			public void ResetColorItem(string identifier)
			{
				SizableItem sizableItem;
                if (!SizableItem.IsInList(((Page)Page).Result.ItemsSizes, identifier, out sizableItem))
                    return;

                ColorCfgProperty colorProp = sizableItem.CfgProperty as ColorCfgProperty;
                if (colorProp == null)
                    return;
                var dscOption = colorProp.GetOptionValue(((Page)Page).Result.ActiveDesignSystemOptionsValues);

                // The case-insensitive comparison treats "#FFAA00" and "#ffaa00" as equal, so no
                // reset or event happens.
                if (LanviRa.Utils.Strings.EqualsIgnoreCase(dscOption.Value, dscOption.DefaultValue))
                    return;

                // The colorChanged event sends the default color to the page, then the stored
                // value is reset to the same default.
                Page.RaiseEvent("colorChanged", identifier, dscOption.DefaultValue);
                dscOption.Value = dscOption.DefaultValue;

                if (sizableItem.IsVariable)
                    ((Page)Page).Result.SetColorMap(sizableItem.VariableId, dscOption.DefaultValue);
                UpdatePreview();
            }

            /// <summary>
            /// Shared by plain sizes and font sizes. A valid value is stored, the error mark is
            /// cleared, and true is returned.
            /// </summary>
            private bool UpdateFontSize(string identifier, string value, SizeCfgProperty size)
			{
				if (size.ValidValue(value))
					size.Value = value;
				else
				{
					this.Page.SetError(identifier, true);
					return false;
				}
				this.Page.SetError(identifier, false);
				return true;
			}
		}
	}
}
