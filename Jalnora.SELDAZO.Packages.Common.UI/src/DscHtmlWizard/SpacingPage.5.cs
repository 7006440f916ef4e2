/*
 * Lets the user edit sizes, units, fonts, option values and colors of design-system items from the
 * page's HTML, and keeps a preview in step with each edit. The page applies only when item groups
 * exist, and it counts as slow-loading until the result's item sizes are initialized. The nested
 * JavascriptMethods class exposes its handlers to script under the "tas" namespace. Each handler
 * finds the item by identifier in Result.ItemsSizes and returns early when the item is missing or
 * the value is unchanged; otherwise it writes the value and refreshes the preview. Size values
 * pass through UpdateFontSize, which validates them and sets or clears the field's error flag.
 */
using System.Linq;

using LanviRa.Utils;
using LanviRa.Utils.ColorHandling;
using LanviRa.Utils.UI.HtmlWizard;
using LanviRa.Utils.UI.Controls;
using LanviRa.KBUtilities.DesignSystemConfiguration;
using LanviRa.Utils.DesignSystemCfg;
using Artech.Common.Helpers.Sdt;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public abstract partial class SpacingPage : Page
	{
		public override string Html { get { return SpacingPageHtml.Html; } }

		public override bool SlowLoadingPage
		{
			get { return !Result.ItemsSizesInitialized; }
		}

		public override bool Applies
		{
			get { return ItemsGroups.Any(); }
		}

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
		/// Returns true only when the item exists and its property is a SizeCfgProperty. When the
		/// item exists with another property type, sizableItem is still set but size is null.
		/// </summary>
		public bool GetSizeCfgProperty(string identifier, out SizableItem sizableItem, out SizeCfgProperty size)
		{
			if (GetSizableItem(identifier, out sizableItem))
			{
				size = sizableItem.CfgProperty as SizeCfgProperty;
				return size != null;
			}
			size = null;
			return false;
		}

		/// <summary>
		/// Same contract as GetSizeCfgProperty, but for FontCfgProperty.
		/// </summary>
		public bool GetFontCfgProperty(string identifier, out SizableItem sizableItem, out FontCfgProperty font)
		{
			if (GetSizableItem(identifier, out sizableItem))
			{
				font = sizableItem.CfgProperty as FontCfgProperty;
			}
			else
			{
				font = null;
			}
			
			return font != null;
		}

		private partial class JavascriptMethods : IJavascriptMethods
		{
			public string JsNamespace { get { return "tas"; } }
			/// <summary>
			/// Setting Parent casts to SpacingPage, so assigning any other WebPage throws
			/// InvalidCastException.
			/// </summary>
			public WebPage Parent { get { return Page; } set { Page = (SpacingPage)value; } }
						
			internal void UpdatePreview()
			{
				Page.SetHtml(LanviRa.KBUtilities.DesignSystemConfiguration.Helpers.GetPreviewHtml(this.Page.Result), Page.PreviewFrame);
			}

			/// <summary>
			/// Shared commit step: it applies the item to Result first, so the preview that follows
			/// is built from the updated data.
			/// </summary>
			private void UpdateChangedProperty(SizableItem sizableItem)
			{
				this.Page.Result.ApplyItemChanges(sizableItem);
				this.UpdatePreview();
			}

			public void SizePtyChanged(string identifier, string value)
			{
				SizableItem sizableItem;
				SizeCfgProperty oldProperty;

				if (!Page.GetSizeCfgProperty(identifier, out sizableItem, out oldProperty))
				{
					return;
				}
				// An identical string skips both validation and refresh, so repeated events
				// carrying the same value do nothing.
				if(oldProperty.Value == value)
				{
					return;
				}
				// Only valid values are committed. An invalid value flags the field in error and
				// keeps the old value.
				if (UpdateFontSize(identifier, value, oldProperty))
				{
					UpdateChangedProperty(sizableItem);
				}
			}

			public void SizeUnitPtyChanged(string identifier, string value)
			{
				SizableItem sizableItem;
				SizeCfgProperty oldProperty;

				// The unit is checked before the lookup, and an invalid unit is ignored without
				// setting any error flag.
				if (!SizeCfgProperty.IsValidUnit(value))
				{
					return;
				}

				if (!Page.GetSizeCfgProperty(identifier, out sizableItem, out oldProperty))
				{
					return;
				}

				if(oldProperty.Unit != value)
				{
					oldProperty.Unit = value;
					this.UpdateChangedProperty(sizableItem);
				}
			}

			public void ComboPtyChanged(string identifier, string value)
			{
				SizableItem sizableItem;

				if (!SizableItem.IsInList(Page.Result.ItemsSizes, identifier, out sizableItem))
				{
					return;
				}
				// Reads and writes the value for the active design system options, so the edit
				// goes to the variant currently selected.
				if (sizableItem.CfgProperty.GetOptionValue(this.Page.Result.ActiveDesignSystemOptionsValues).Value == value)
				{
					return;
				}
				sizableItem.CfgProperty.GetOptionValue(this.Page.Result.ActiveDesignSystemOptionsValues).Value = value;
				this.UpdateChangedProperty(sizableItem);

			}

			public void FontSizePtyChanged(string identifier, string value)
			{
				SizableItem sizableItem;
				FontCfgProperty font;

				if (!Page.GetFontCfgProperty(identifier, out sizableItem, out font))
				{
					return;
				}
				if (font.Size.Value == value)
				{
					return;
				}
				if (this.UpdateFontSize(identifier, value, font.Size))
				{
					UpdateChangedProperty(sizableItem);
				}
			}

			public void FontPropertiesChanged(string identifier, string family, string size, string style, string weight, string textTransform)
			{
				SizableItem sizableItem;
				FontCfgProperty font;

				if (!SizableItem.IsInList(Page.Result.ItemsSizes, identifier, out sizableItem))
				{
					return;
				}
				// Assumes the item's property is a FontCfgProperty.
				font = (FontCfgProperty)sizableItem.CfgProperty;

				font.Family.Value = family;
				// An invalid size only flags the error and keeps the old size. The other font
				// parts are still written, and the change is applied either way.
				UpdateFontSize(identifier, size, font.Size);
				font.Style.Value = style;
				font.Weight.Value = weight;
				font.TextTransform.Value = textTransform;

				UpdateChangedProperty(sizableItem);
			}

			public void ColorItemChanged(string identfier, string value)
			{
				SizableItem item;
				if (!SizableItem.IsInList(Page.Result.ItemsSizes, identfier, out item))
				{
					return;
				}
				// The incoming value is converted from RGB to hex before the comparison, so it is
				// compared and stored in hex form.
				value = value.RgbToHex();
				if (item.CfgProperty.GetOptionValue(this.Page.Result.ActiveDesignSystemOptionsValues).Value == value)
				{
					return;
				}
				item.CfgProperty.GetOptionValue(this.Page.Result.ActiveDesignSystemOptionsValues).Value = value;
				// Variable colors also update the result's color map under their variable id.
				// Color edits refresh the preview without calling ApplyItemChanges.
				if (item.IsVariable)
				{
					Page.Result.SetColorMap(item.VariableId, value);
				}
				this.UpdatePreview();
			}
			public void ResetColorItem(string identifier)
			{
				SizableItem item;
				DesignSystemConfigurationPropertyValueVariant colorValue;

				if (!SizableItem.IsInList(Page.Result.ItemsSizes, identifier, out item))
				{
					return;
				}
				ColorCfgProperty colorProperty;

				if ((colorProperty = item.CfgProperty as ColorCfgProperty) == null)
				{
					return;
				}
				
				colorValue = colorProperty.GetOptionValue(this.Page.Result.ActiveDesignSystemOptionsValues);

				// The comparison ignores case, so a value that differs from the default only in
				// letter case counts as already reset.
				if (colorValue.Value.EqualsIgnoreCase(colorValue.DefaultValue) )
				{
					return;
				}
				// The script is told the default color before the stored value is changed.
				Page.RaiseEvent("colorChanged", identifier, colorValue.DefaultValue);
				item.CfgProperty.GetOptionValue(this.Page.Result.ActiveDesignSystemOptionsValues).Value = colorValue.DefaultValue;
				if (item.IsVariable)
				{
					Page.Result.SetColorMap(item.VariableId, colorValue.DefaultValue);
				}
				this.UpdatePreview();
			}

			private bool UpdateFontSize(string identifier, string value, SizeCfgProperty size)

			{
				// A rejected value sets the error on the identifier and returns false. An accepted
				// value clears the error, then is written.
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
