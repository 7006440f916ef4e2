/*
 * A wizard page for editing the sizes, fonts, option values and colors of design-system items,
 * with a nested bridge that the browser page calls into. The page shows the markup from
 * SpacingPageHtml, counts as slow loading until Result reports item sizes initialized, and applies
 * only when ItemsGroups has entries. Browser calls reach JavascriptMethods under the "tas"
 * namespace. Each handler finds the SizableItem by identifier in Result.ItemsSizes and returns
 * quietly if it is absent or the value is unchanged. Otherwise it writes the new value, applies it
 * to Result where needed, and re-renders the preview frame.
 */
using System.Linq;
using LanviRa.Utils.UI.Controls.WebPage;
using LanviRa.Utils.UI.HtmlWizard;
using CefSharp;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.UI;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public abstract partial class SpacingPage : LanviRa.Utils.UI.HtmlWizard.Page
	{
		public override string Html
		{
			get { return SpacingPageHtml.Html; }
		}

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
			// The preview is rebuilt before base activation, so the frame shows the current Result
			// each time the page is entered.
			JavascriptMethodsClass.UpdatePreview();
			base.OnActivate();
		}

		public bool GetSizableItem(string identifier, out SizableItem sizableItem)
		{
			return Result.ItemsSizes.IsInList(identifier, out sizableItem);
		}

		public bool GetSizeCfgProperty(string identifier, out SizableItem sizableItem, out SizeCfgProperty size)
		{
			// The out value is cleared first so it is set on every path. A found item whose
			// property is not a SizeCfgProperty still fills sizableItem but returns false.
			size = null;
			if (!GetSizableItem(identifier, out sizableItem))
				return false;

			size = sizableItem.CfgProperty as SizeCfgProperty;
			return size != null;
		}

		public bool GetFontCfgProperty(string identifier, out SizableItem sizableItem, out FontCfgProperty font)
		{
			font = null;
			if (!GetSizableItem(identifier, out sizableItem))
				return false;

			font = sizableItem.CfgProperty as FontCfgProperty;
			return font != null;
		}

		private partial class JavascriptMethods : IJavascriptMethods
		{
			public string JsNamespace
			{
				get { return "tas"; }
			}

			public LanviRa.Utils.UI.Controls.WebPage.WebPage Parent
			{
				get { return Page; }
				// Handlers use Page, so Parent must be set first; a WebPage that is not a
				// SpacingPage makes this cast throw.
				set { Page = (SpacingPage)value; }
			}

			internal void UpdatePreview()
			{
				Page.SetHtml(Helpers.GetPreviewHtml(Page.Result), Page.PreviewFrame);
			}

			private void UpdateChangedProperty(SizableItem sizableItem)
			{
				// Changes are applied to Result before the preview is rendered, so the new HTML
				// reflects the edit.
				Page.Result.ApplyItemChanges(sizableItem);
				UpdatePreview();
			}

			public void SizePtyChanged(string identifier, string value)
			{
				SizableItem sizableItem;
				SizeCfgProperty size;
				if (Page.GetSizeCfgProperty(identifier, out sizableItem, out size))
				{
					// An equal value skips validation and re-rendering. An invalid value flags the
					// field through UpdateFontSize and leaves the size as it was.
					if (size.Value != value)
					{
						if (UpdateFontSize(identifier, value, size))
							UpdateChangedProperty(sizableItem);
					}
				}
			}

			public void SizeUnitPtyChanged(string identifier, string value)
			{
				SizableItem sizableItem;
				SizeCfgProperty size;
				// Invalid units are dropped without setting the error flag, unlike invalid size
				// values.
				if (!SizeCfgProperty.IsValidUnit(value))
					return;

				if (!Page.GetSizeCfgProperty(identifier, out sizableItem, out size))
					return;

				if (size.Unit == value)
					return;

				size.Unit = value;

				UpdateChangedProperty(sizableItem);
			}

			public void ComboPtyChanged(string identifier, string value)
			{
				SizableItem sizableItem;
				if (!(Page.Result.ItemsSizes.IsInList(identifier, out sizableItem)))
					return;

				// Reads and writes the option value chosen by the active design-system options,
				// not one shared value.
				if (sizableItem.CfgProperty.GetOptionValue(Page.Result.ActiveDesignSystemOptionsValues).Value != value)
				{
					sizableItem.CfgProperty.GetOptionValue(Page.Result.ActiveDesignSystemOptionsValues).Value = value;
					UpdateChangedProperty(sizableItem);
				}
			}

			public void FontSizePtyChanged(string identifier, string value)
			{
				FontCfgProperty font;
				SizableItem sizableItem;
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
				if (!Page.Result.ItemsSizes.IsInList(identifier, out sizableItem))
					return;

				// The direct cast requires the item's property to be a FontCfgProperty; any other
				// type throws here.
				FontCfgProperty font = (FontCfgProperty)sizableItem.CfgProperty;

				font.Family.Value = family;
				// A rejected size only flags the field; the other font fields are still written
				// and the change is applied.
				UpdateFontSize(identifier, size, font.Size);
				font.Style.Value = style;
				font.Weight.Value = weight;
				font.TextTransform.Value = textTransform;

				UpdateChangedProperty(sizableItem);
			}

			public void ColorItemChanged(string identfier, string value)
			{
				SizableItem sizableItem;
				if (!Page.Result.ItemsSizes.IsInList(identfier, out sizableItem))
					return;

				// Converted to hex before comparing, so an RGB string equal to the stored hex
				// counts as unchanged.
				value = LanviRa.Utils.ColorHandling.Helpers.RgbToHex(value);

				if (sizableItem.CfgProperty.GetOptionValue(Page.Result.ActiveDesignSystemOptionsValues).Value == value)
					return;

				sizableItem.CfgProperty.GetOptionValue(Page.Result.ActiveDesignSystemOptionsValues).Value = value;

				// Color edits skip ApplyItemChanges. Variable items instead update the color map
				// under their VariableId.
				if (sizableItem.IsVariable)
					Page.Result.SetColorMap(sizableItem.VariableId, value);

				UpdatePreview();
			}

			public void ResetColorItem(string identifier)
			{
				SizableItem sizableItem;
				if (!Page.Result.ItemsSizes.IsInList(identifier, out sizableItem))
					return;

				ColorCfgProperty colorCfg = sizableItem.CfgProperty as ColorCfgProperty;
				if (colorCfg == null)
					return;

				CfgProperty.DesignSystemOptionValue dsoVal = colorCfg.GetOptionValue(Page.Result.ActiveDesignSystemOptionsValues);

				// Compared without regard to case, so a value differing only in letter case
				// already counts as the default.
				if (Strings.EqualsIgnoreCase(dsoVal.Value, dsoVal.DefaultValue))
					return;

				// The browser is told the default color before it is stored, so its control shows
				// the reset value.
				Page.RaiseEvent("colorChanged", identifier, dsoVal.DefaultValue);

				sizableItem.CfgProperty.GetOptionValue(Page.Result.ActiveDesignSystemOptionsValues).Value = dsoVal.DefaultValue;

				if (sizableItem.IsVariable)
					Page.Result.SetColorMap(sizableItem.VariableId, dsoVal.DefaultValue);

				UpdatePreview();
			}

			private bool UpdateFontSize(string identifier, string value, SizeCfgProperty size)
			{
				// Valid input clears any earlier error flag for this identifier; invalid input
				// sets it and leaves the value unchanged.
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
