/*
 * Handles edits sent by the spacing page script. Each handler finds the item by identifier in
 * Result.ItemsSizes and silently ignores unknown identifiers. Most handlers also ignore unchanged
 * values. A handler writes the new value, normally calls Result.ApplyItemChanges, and then
 * regenerates the preview HTML into PreviewFrame. Size text goes through UpdateFontSize, which
 * flags the field as an error and leaves the old value when the text fails validation. Color edits
 * only change the item's value and redraw the preview, without ApplyItemChanges.
 */
using LanviRa.Utils.ColorHandling;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.UI;
using LanviRa.Utils.UI.Controls;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public partial class SpacingPage
	{
		private partial class JavascriptMethods : WebPage.IJavascriptMethods
		{
			public string JsNamespace { get; } = "tas";

			public WebPage Parent
			{
				set
				{
					Page = (SpacingPage)value;
				}
			}

			internal void UpdatePreview()
			{
				Page.SetHtml(Helpers.GetPreviewHtml(Page.Result), Page.PreviewFrame);
			}

			/// <summary>
			/// The change is applied to Result before UpdatePreview, because GetPreviewHtml builds
			/// its markup from Result.
			/// </summary>
			private void UpdateChangedProperty(SizableItem sizableItem)
			{
				Page.Result.ApplyItemChanges(sizableItem);
				UpdatePreview();
			}

			public void SizePtyChanged(string identifier, string value)
			{
				SizableItem sizableItem;
				SizeCfgProperty size;
				if (Page.GetSizeCfgProperty(identifier, out sizableItem, out size))
				{
					// Text equal to the current value skips validation and the preview rebuild, so
					// re-sending the same value does nothing.
					if(size.Value == value)
					{
						return;
					}

					// UpdateFontSize has already marked the field as an error, so nothing is
					// applied.
					if(!UpdateFontSize(identifier, value, size))
					{						
						return;
					}

					UpdateChangedProperty(sizableItem);
				}
			}

			public void SizeUnitPtyChanged(string identifier, string value)
			{
				SizableItem sizableItem;
				SizeCfgProperty size;
				if (Page.GetSizeCfgProperty(identifier, out sizableItem, out size))
				{
                    // An unknown unit is dropped without an error mark, unlike an invalid size
                    // value.
                    if (!SizeCfgProperty.IsValidUnit(value))
                    {
                        return;
                    }
                    
                    if (size.Unit == value)
					{
						return;
					}

					size.Unit = value;
					UpdateChangedProperty(sizableItem);
				}
			}
			
			public void ComboPtyChanged(string identifier, string value)
			{
				SizableItem sizableItem;
				if (!SizableItem.IsInList(Page.Result.ItemsSizes, identifier, out sizableItem))
				{
					return;
				}

				if (sizableItem.Value == value)
				{
					return;
				}

				sizableItem.Value = value;
				UpdateChangedProperty(sizableItem);
			}

			public void FontSizePtyChanged(string identifier, string value)
			{
				SizableItem sizableItem;
				FontCfgProperty font;
				if (Page.GetFontCfgProperty(identifier, out sizableItem, out font))
				{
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
			}

			public void FontPropertiesChanged(string identifier, string family, string size, string style, string weight, string textTransform)
			{
				SizableItem sizableItem;
				if (SizableItem.IsInList(Page.Result.ItemsSizes, identifier, out sizableItem))
				{
						// This direct cast throws if the item's property is not a FontCfgProperty.
						// The size result is ignored, so family, style, weight and transform are
						// still written and applied when the size is invalid. In that case the old
						// size stays.
						FontCfgProperty font = (FontCfgProperty)sizableItem.CfgProperty;
						UpdateFontSize(identifier, size, font.Size);
						font.Family.Value = family;
						font.Style.Value = style;
						font.Weight.Value = weight;
						font.TextTransform.Value = textTransform;
						UpdateChangedProperty(sizableItem);
				}
			}
					
			public void ColorItemChanged(string identfier, string value)
			{			
				SizableItem sizableItem;
				if (!SizableItem.IsInList(Page.Result.ItemsSizes, identfier, out sizableItem))
				{
					return;
				}

				// The incoming value is converted with RgbToHex before the comparison, so both the
				// stored value and the check use the hex form.
				value = value.RgbToHex();

				if (sizableItem.Value == value)
				{
					return;
				}				

				sizableItem.Value = value;
				// Color items skip ApplyItemChanges and only refresh the preview.
				UpdatePreview();
			}

			public void ResetColorItem(string identifier)
			{
				SizableItem sizableItem;
				if (!SizableItem.IsInList(Page.Result.ItemsSizes, identifier, out sizableItem))
				{
					return;
				}

				ColorCfgProperty colorCfgProperty = sizableItem.CfgProperty as ColorCfgProperty;
				if (colorCfgProperty == null)
				{
					return;
				}

				string defaultValue = colorCfgProperty.DefaultValue;
				if(defaultValue == null)
				{
					return;
				}
				
				// The comparison ignores case, so hex strings that differ only in letter case
				// count as already at the default.
				if (string.Equals(sizableItem.Value, defaultValue, System.StringComparison.InvariantCultureIgnoreCase))
				{
					return;
				}

				// The script is sent the default value through colorChanged, because here the new
				// value comes from the server rather than from the script's input.
				Page.RaiseEvent("colorChanged", identifier, defaultValue);

				sizableItem.Value = defaultValue;
				UpdatePreview();
			}

			/// <summary>
			/// Returns true only after a valid value has been written and the field's error mark
			/// cleared. On failure it sets the error mark and leaves size.Value unchanged.
			/// </summary>
			private bool UpdateFontSize(string identifier, string value, SizeCfgProperty size)
			{
				if (!size.ValidValue(value))
				{
					Page.SetError(identifier, true);
				}
				else
				{
					Page.SetError(identifier, false);
					size.Value = value;
					return true;
				}

				return false;
			}
		}
	}
}
