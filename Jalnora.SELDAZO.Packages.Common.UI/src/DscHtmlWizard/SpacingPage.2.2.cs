/*
 * Holds the script bridge, exposed under the "tas" namespace, that takes edits from the page's
 * HTML. Each handler finds the item by identifier and acts only when the new value differs from
 * the stored one. Size, unit, combo and font edits are passed to Result.ApplyItemChanges before
 * the preview is rebuilt. Color edits skip that call: they update the active option value and, for
 * variable items, the result's color map. Parent must be assigned before any handler runs, since
 * every handler reads Page.
 */
using System.Windows.Forms;

using Artech.Common.Helpers.Types;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Properties.UI;

using LanviRa.Utils.UI.HtmlWizard;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.WebDriverComponents;
using Artech.Genexus.Common.DesignSystemCfg;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using CefSharp;
using static Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard.SpacingPageHtml;
using LanviRa.Utils;
using LanviRa.Utils.UI.Controls;
using Jalnora.SELDAZO.Common.UI.Controls;
using LanviRa.Utils.ColorHandling;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public abstract partial class SpacingPage : Page
	{
		private partial class JavascriptMethods : IJavascriptMethods
		{
			private SpacingPage Page;

			public string JsNamespace => "tas";
			/// <summary>
			/// The cast throws InvalidCastException if the parent is not a SpacingPage.
			/// </summary>
			public WebPage Parent { set { Page = (SpacingPage)value; } }

			internal void UpdatePreview()
			{
				Page.SetHtml(Helpers.GetPreviewHtml(Page.Result), Page.PreviewFrame);
			}
			/// <summary>
			/// The change is applied to the result first, so the rebuilt preview shows it.
			/// </summary>
			void UpdateChangedProperty(SizableItem sizableItem)
			{
				Page.Result.ApplyItemChanges(sizableItem);
				UpdatePreview();
			}
			public void SizePtyChanged(string identifier, string value)
			{
				SizableItem sizableItem;
				SizeCfgProperty size;
				// Thanks to short-circuiting, UpdateFontSize runs only for a changed value. An
				// invalid value leaves the size as it was and marks the field as in error.
				if (Page.GetSizeCfgProperty(identifier, out sizableItem, out size) &&
					value != size.Value && UpdateFontSize(identifier, value, size))
				{
					UpdateChangedProperty(sizableItem);
				}
			}
			public void SizeUnitPtyChanged(string identifier, string value)
			{
				SizableItem sizableItem;
				SizeCfgProperty size;
				if (Page.GetSizeCfgProperty(identifier, out sizableItem, out size) &&
					(size.Unit != value) && SizeCfgProperty.IsValidUnit(value))
				{
					size.Unit = value;
					UpdateChangedProperty(sizableItem);
				}
			}
			public void ComboPtyChanged(string identifier, string value)
			{
				SizableItem sizableItem;
				if (SizableItem.IsInList(Page.Result.ItemsSizes, identifier, out sizableItem))
				{
					// The value read and written is the option for the active design-system option
					// values.
					if (sizableItem.CfgProperty.GetOptionValue(Page.Result.ActiveDesignSystemOptionsValues).Value != value)
					{
						sizableItem.CfgProperty.GetOptionValue(Page.Result.ActiveDesignSystemOptionsValues).Value = value;
						UpdateChangedProperty(sizableItem);
					}
				}
			}
			public void FontSizePtyChanged(string identifier, string value)
			{
				SizableItem sizableItem;
				FontCfgProperty font;

				if (Page.GetFontCfgProperty(identifier, out sizableItem, out font))
				{
					if (font.Size.Value != value)
					{
						if (UpdateFontSize(identifier, value, font.Size))
						{
							UpdateChangedProperty(sizableItem);
							return;
						}

					}
				}
			}

			/// <summary>
			/// The property is cast directly, so an item that is not a font throws. An invalid size
			/// keeps the old size and flags an error, while family, style, weight and transform are
			/// still applied.
			/// </summary>
			public void FontPropertiesChanged(string identifier, string family, string size, string style, string weight, string textTransform)
			{
				SizableItem sizableItem;
				FontCfgProperty font;

				if (SizableItem.IsInList(Page.Result.ItemsSizes, identifier, out sizableItem))
				{
					font = (FontCfgProperty)sizableItem.CfgProperty;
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
				SizableItem sizableItem;


				if (SizableItem.IsInList(Page.Result.ItemsSizes, identfier, out sizableItem))
				{
					// The incoming RGB text is turned into hex before the compare, so equal colors
					// given in either form do not count as a change.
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
				SizableItem sizableItem;
				CfgProperty.DesignSystemOptionValue option;


				// Only color items can be reset; for any other kind the method returns with no
				// effect.
				if (SizableItem.IsInList(Page.Result.ItemsSizes, identifier, out sizableItem))
				{
					ColorCfgProperty colorCfgProp;
					if ((colorCfgProp = sizableItem.CfgProperty as ColorCfgProperty) != null)
						option = colorCfgProp.GetOptionValue(Page.Result.ActiveDesignSystemOptionsValues);
					else
					{
						return;
					}
					// The compare ignores case, so hex values that differ only in letter case are
					// not reset.
					if (!option.Value.EqualsIgnoreCase(option.DefaultValue))
					{
						// The page is told the default color before the stored value changes.
						Page.RaiseEvent("colorChanged", identifier, option.DefaultValue);
						option.Value = option.DefaultValue;
						if (sizableItem.IsVariable)
							Page.Result.SetColorMap(sizableItem.VariableId, option.DefaultValue);
						UpdatePreview();
					}
				}
			}

			/// <summary>
			/// A valid value is stored and its error flag is cleared, returning true; an invalid
			/// value sets the flag and returns false.
			/// </summary>
			bool UpdateFontSize(string identifier, string value, SizeCfgProperty size)
			{
				if (size.ValidValue(value))
				{
					size.Value = value;
					Page.SetError(identifier, false);
					return true;
				}
				Page.SetError(identifier, true);
				return false;
			}
		}
	}
}
