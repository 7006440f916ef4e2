/*
 * Lets the user edit the size, unit, option, font and color settings of design-system items, and
 * re-renders a preview after each change. The page looks up an identifier in Result.ItemsSizes and
 * casts the item's CfgProperty to the kind expected. The nested JavascriptMethods class takes
 * change calls exposed under the script namespace "tas". Each call validates the incoming value,
 * compares it with the stored one, writes it and refreshes the preview in PreviewFrame. Non-color
 * edits also go through Result.ApplyItemChanges, while color edits update the color map for
 * variable items instead.
 */
using Artech.Architecture.UI.Framework.Controls.HtmlEditor;
using LanviRa.KBUtilities.DesignSystemConfiguration;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.UI.Controls;
using LanviRa.Utils.UI.HtmlWizard;
using LanviRa.Utils.UI.HtmlWizard.Rendering;
using System.Linq;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public abstract partial class SpacingPage : Page
	{
		public override string Html { get =>SpacingPageHtml.Html; }
		/// <summary>
		/// The page counts as slow-loading until Result has initialized its item sizes.
		/// </summary>
		public override bool SlowLoadingPage => !Result.ItemsSizesInitialized;
		/// <summary>
		/// The page is offered only when at least one items group exists.
		/// </summary>
		public override bool Applies => ItemsGroups.Any();

		public override void OnActivate()
		{
			// The preview is rebuilt before base activation so that it shows the current Result.
			JavascriptMethodsClass.UpdatePreview();
			base.OnActivate();
		}

		public bool GetSizableItem(string identifier, out SizableItem sizableItem)
		{
			return SizableItem.IsInList(Result.ItemsSizes, identifier, out sizableItem);
		}
		/// <summary>
		/// Returns true only when the item exists and holds a SizeCfgProperty, so sizableItem can
		/// be set even when false comes back, for example for a font item.
		/// </summary>
		public bool GetSizeCfgProperty(string identifier, out SizableItem sizableItem, out SizeCfgProperty size)
		{
			size = null;
			if (GetSizableItem(identifier, out sizableItem))
				size = sizableItem.CfgProperty as SizeCfgProperty;
			return size != null;
		}

		public bool GetFontCfgProperty(string identifier, out SizableItem sizableItem, out FontCfgProperty font)
		{
			if (GetSizableItem(identifier, out sizableItem))
				font = sizableItem.CfgProperty as FontCfgProperty;
			else 
				font = null;
			return font != null;
		}

		private partial class JavascriptMethods : WebPage.IJavascriptMethods
		{
			public string JsNamespace { get => "tas"; }

			public WebPage Parent { get => Page; set => Page = (SpacingPage)value; }

			internal void UpdatePreview()
			{
				// The whole preview HTML is regenerated from Result on every call.
				this.Page.SetHtml(LanviRa.KBUtilities.DesignSystemConfiguration.Helpers.GetPreviewHtml(this.Page.Result), this.Page.PreviewFrame);
			}

			private void UpdateChangedProperty(SizableItem sizableItem)
			{
				// The change is applied to Result first, so the preview rendered next already
				// includes it.
				this.Page.Result.ApplyItemChanges(sizableItem);
				this.UpdatePreview();
			}

			public void SizePtyChanged(string identifier, string value)
			{
				SizableItem sizableItem;
				SizeCfgProperty size;
				if (!this.Page.GetSizeCfgProperty(identifier, out sizableItem, out size))
					return;
				// An unchanged value returns early and avoids a redundant apply and re-render.
				if (size.Value == value)
					return;
				// An invalid value flags the field in error and stops here, so nothing is applied.
				if (!UpdateFontSize(identifier, value, size))
					return;
				UpdateChangedProperty(sizableItem);
			}
			public void SizeUnitPtyChanged(string identifier, string value)
			{
				SizableItem sizableItem;
				SizeCfgProperty size;
				if (!this.Page.GetSizeCfgProperty(identifier, out sizableItem, out size))
					return;
				// An unknown unit is ignored without flagging an error.
				if (!SizeCfgProperty.IsValidUnit(value))
					return;
				if (size.Unit == value)
					return;
				size.Unit = value;
				UpdateChangedProperty(sizableItem);
			}
			public void ComboPtyChanged(string identifier, string value)
			{
				SizableItem sizableItem;
				if(!SizableItem.IsInList(this.Page.Result.ItemsSizes, identifier, out sizableItem))
					return;
				// The value is read and written in the variant for the active design-system
				// options.
				if (sizableItem.CfgProperty.GetOptionValue(this.Page.Result.ActiveDesignSystemOptionsValues).Value == value)
					return;
				sizableItem.CfgProperty.GetOptionValue(this.Page.Result.ActiveDesignSystemOptionsValues).Value = value;
				UpdateChangedProperty(sizableItem);
			}
			public void FontSizePtyChanged(string identifier, string value)
			{
				SizableItem sizableItem;
				FontCfgProperty font;
				if (!this.Page.GetFontCfgProperty(identifier, out sizableItem, out font))
					return;
				if (font.Size.Value == value)
					return;
				if (!UpdateFontSize(identifier, value, font.Size))
					return;
				UpdateChangedProperty(sizableItem);
			}
			public void FontPropertiesChanged(string identifier, string family, string size, string style, string weight, string textTransform)
			{
				SizableItem sizableItem;
				if (!SizableItem.IsInList(this.Page.Result.ItemsSizes, identifier, out sizableItem)) 
					return;
				// This is a direct cast, so an identifier whose property is not a font throws here
				// instead of returning.
				FontCfgProperty font = (FontCfgProperty)sizableItem.CfgProperty;
				font.Family.Value = family;
				// The result is ignored: an invalid size keeps the old size and sets the error
				// flag, but the other font fields are still stored and applied.
				UpdateFontSize(identifier,size,font.Size);
				font.Style.Value = style;
				font.Weight.Value = weight;
				font.TextTransform.Value = textTransform;
				UpdateChangedProperty(sizableItem);				
			}

			public void ColorItemChanged(string identfier, string value)
			{
				SizableItem sizableItem;
				if (!SizableItem.IsInList(this.Page.Result.ItemsSizes, identfier, out sizableItem)) 
					return;
				// The incoming color is converted to hex before the comparison, so both the check
				// and the stored value use hex.
				value = LanviRa.Utils.ColorHandling.Helpers.RgbToHex(value);
				if (sizableItem.CfgProperty.GetOptionValue(this.Page.Result.ActiveDesignSystemOptionsValues).Value == value)
					return;
				sizableItem.CfgProperty.GetOptionValue(this.Page.Result.ActiveDesignSystemOptionsValues).Value = value;
				// For a variable item, the color map keyed by VariableId gets the new value, and
				// ApplyItemChanges is not called.
				if (sizableItem.IsVariable)
				{
					this.Page.Result.SetColorMap(sizableItem.VariableId, value);
				}
				UpdatePreview();
			}

			public void ResetColorItem(string identifier)
			{
				SizableItem sizableItem;
				if(!SizableItem.IsInList(this.Page.Result.ItemsSizes, identifier, out sizableItem))
					return;
				if(!(sizableItem.CfgProperty is ColorCfgProperty cfg))
					return;
				DesignSystemConfigurationPropertyValueVariant value = cfg.GetOptionValue(this.Page.Result.ActiveDesignSystemOptionsValues);
				// The comparison ignores case, so a hex value that differs from the default only
				// in letter case counts as already reset.
				if (LanviRa.Utils.Strings.EqualsIgnoreCase(value.Value, value.DefaultValue))
					return;
				// The identifier and the default color go to the page's colorChanged event before
				// the stored value is reset.
				this.Page.RaiseEvent("colorChanged",new object[] { identifier, value.DefaultValue } );
				sizableItem.CfgProperty.GetOptionValue(this.Page.Result.ActiveDesignSystemOptionsValues).Value = value.DefaultValue;
				if (sizableItem.IsVariable)
				{
					this.Page.Result.SetColorMap(sizableItem.VariableId, value.DefaultValue);
				}
				UpdatePreview();
			}

			private bool UpdateFontSize(string identifier, string value, SizeCfgProperty size)
			{
				// A valid value clears the field's error flag and is stored, while an invalid one
				// sets the flag and is not stored.
				if(!size.ValidValue(value))
				{
					this.Page.SetError(identifier, true);
					return false;
				}
				this.Page.SetError(identifier, false);
				size.Value = value;
				return true;
			}
		}
	}
}
