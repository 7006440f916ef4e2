/*
 * Backs a wizard page where the user edits item sizes, fonts and colours and sees a live preview.
 * The nested JavascriptMethods class receives each edit as an identifier and a string value. It
 * finds the matching item in Result.ItemsSizes, checks and stores the value, and redraws the
 * preview. Its Page field is set only through the Parent setter, so Parent must be assigned before
 * any callback runs.
 */
using LanviRa.Utils;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.UI.Controls;
using LanviRa.Utils.UI.HtmlWizard;
using System.Linq;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public abstract partial class SpacingPage : Page
	{
		public override string Html
		{
			get
			{
				return this.SpacingPageHtml.Html;
			}
		}

		/// <summary>
		/// Reports the page as slow to load until the item sizes in Result have been initialized.
		/// </summary>
		public override bool SlowLoadingPage
		{
			get
			{
				return !Result.ItemsSizesInitialized;
			}
		}

		/// <summary>
		/// The page is shown only when at least one items group exists.
		/// </summary>
		public override bool Applies 
		{ 
			get
			{
				return ItemsGroups.Any();
			}
		}

		/// <summary>
		/// Draws the preview from the current Result before the base activation runs.
		/// </summary>
		public override void OnActivate()
		{
			((JavascriptMethods)JavascriptMethodsClass).UpdatePreview();
			base.OnActivate();
		}

		public bool GetSizableItem(string identifier, out SizableItem sizableItem)
		{
			return SizableItem.IsInList(Result.ItemsSizes, identifier, out sizableItem);
		}

		/// <summary>
		/// Returns true only when the item exists and its property is a SizeCfgProperty;
		/// sizableItem can still be set when this returns false.
		/// </summary>
		public bool GetSizeCfgProperty(string identifier, out SizableItem sizableItem, out SizeCfgProperty size)
		{
			size = null;
			if (GetSizableItem(identifier, out sizableItem))
			{
				size = sizableItem.CfgProperty as SizeCfgProperty;
				return size != null;
			}
			return false;
		}

		public bool GetFontCfgProperty(string identifier, out SizableItem sizableItem, out FontCfgProperty font)
		{
			font = null;
			if (GetSizableItem(identifier, out sizableItem))
			{
				font = sizableItem.CfgProperty as FontCfgProperty;
				return font != null;
			}
			return false;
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
				set
				{
					// The cast throws if the parent is not a SpacingPage; every callback below
					// reads Page.
					this.Page = (SpacingPage)value;
				}
			}

			internal void UpdatePreview()
			{
				this.Page.SetHtml(Helpers.GetPreviewHtml(((Page)this.Page).Result), this.Page.PreviewFrame);
			}

			/// <summary>
			/// Stores the edited item in Result first, so the redrawn preview includes the change.
			/// </summary>
			private void UpdateChangedProperty(SizableItem sizableItem)
			{
				((Page)this.Page).Result.ApplyItemChanges(sizableItem);
				UpdatePreview();
			}

			public void SizePtyChanged(string identifier, string value)
			{
				SizableItem sizableItem;
				SizeCfgProperty size;
				if (((SpacingPage)this.Page).GetSizeCfgProperty(identifier, out sizableItem, out size))
				{
					// Because of the short-circuit, a value equal to the stored one is never
					// validated, and any error flag set earlier for that identifier stays as it
					// is.
					if (size.Value != value && UpdateFontSize(identifier, value, size))
					{
						UpdateChangedProperty(sizableItem);
					}
				}
			}

			public void SizeUnitPtyChanged(string identifier, string value)
			{
				SizableItem sizableItem;
				SizeCfgProperty size;
				// An invalid unit is ignored without raising an error flag.
				if (!SizeCfgProperty.IsValidUnit(value))
					return;
				if (((SpacingPage)this.Page).GetSizeCfgProperty(identifier, out sizableItem, out size) && size.Unit != value)
				{
					size.Unit = value;
					UpdateChangedProperty(sizableItem);
				}
			}

			public void ComboPtyChanged(string identifier, string value)
			{
				SizableItem sizableItem;
				if (SizableItem.IsInList(((Page)this.Page).Result.ItemsSizes, identifier, out sizableItem))
				{
					// Reads and writes the option value for the active design system options, not
					// a single global value.
					if (((CfgProperty)sizableItem.CfgProperty).GetOptionValue(((Page)this.Page).Result.ActiveDesignSystemOptionsValues).Value != value)
					{
						((CfgProperty)sizableItem.CfgProperty).GetOptionValue(((Page)this.Page).Result.ActiveDesignSystemOptionsValues).Value = value;
						UpdateChangedProperty(sizableItem);
					}
				}
			}

			public void FontSizePtyChanged(string identifier, string value)
			{
				SizableItem sizableItem;
				FontCfgProperty font;
				if (((SpacingPage)this.Page).GetFontCfgProperty(identifier, out sizableItem, out font))
				{
					if (font.Size.Value != value && UpdateFontSize(identifier, value, font.Size))
					{
						UpdateChangedProperty(sizableItem);
					}
				}
			}

			/// <summary>
			/// The direct cast throws if the item is not a font. An invalid size only sets the
			/// error flag and leaves the old size in place, while the other font fields are still
			/// stored and applied.
			/// </summary>
			public void FontPropertiesChanged(string identifier, string family, string size, string style, string weight, string textTransform)
			{
				SizableItem sizableItem;
				if (!SizableItem.IsInList(((Page)this.Page).Result.ItemsSizes, identifier, out sizableItem))
					return;
				FontCfgProperty font = (FontCfgProperty)sizableItem.CfgProperty;
				font.Family.Value = family;
				UpdateFontSize(identifier, size, font.Size);
				font.Style.Value = style;
				font.Weight.Value = weight;
				font.TextTransform.Value = textTransform;
				UpdateChangedProperty(sizableItem);
			}

			public void ColorItemChanged(string identfier, string value)
			{
				SizableItem sizableItem;
				if (!SizableItem.IsInList(((Page)this.Page).Result.ItemsSizes, identfier, out sizableItem))
					return;
				// The incoming colour is converted from RGB to hex before comparing, so the
				// equality check works on the hex form.
				value = LanviRa.Utils.ColorHandling.Helpers.RgbToHex(value);
				if (((CfgProperty)sizableItem.CfgProperty).GetOptionValue(((Page)this.Page).Result.ActiveDesignSystemOptionsValues).Value == value)
					return;
				((CfgProperty)sizableItem.CfgProperty).GetOptionValue(((Page)this.Page).Result.ActiveDesignSystemOptionsValues).Value = value;
				// Variable colours also update the colour map under their VariableId; colour edits
				// skip ApplyItemChanges and only redraw the preview.
				if (sizableItem.IsVariable)
				{
					((Page)this.Page).Result.SetColorMap(sizableItem.VariableId, value);
				}
				UpdatePreview();
			}

			public void ResetColorItem(string identifier)
			{
				SizableItem sizableItem;
				if (!SizableItem.IsInList(((Page)this.Page).Result.ItemsSizes, identifier, out sizableItem))
					return;
				ColorCfgProperty color = sizableItem.CfgProperty as ColorCfgProperty;
				if (color == null)
					return;
				CfgProperty.DesignSystemOptionValue optionValue = ((CfgProperty)color).GetOptionValue(((Page)this.Page).Result.ActiveDesignSystemOptionsValues);
				// The comparison ignores case, so a stored value that differs from the default
				// only in case counts as already reset.
				if (Strings.EqualsIgnoreCase(optionValue.Value, optionValue.DefaultValue))
					return;
				// Sends the default colour to the client control so it shows the reset value, then
				// stores that value on the server side.
				this.Page.RaiseEvent("colorChanged", new object[] { identifier, optionValue.DefaultValue });
				((CfgProperty)sizableItem.CfgProperty).GetOptionValue(((Page)this.Page).Result.ActiveDesignSystemOptionsValues).Value = optionValue.DefaultValue;
				if (sizableItem.IsVariable)
				{
					((Page)this.Page).Result.SetColorMap(sizableItem.VariableId, optionValue.DefaultValue);
				}
				UpdatePreview();
			}

			/// <summary>
			/// Shared by plain size and font-size edits: it sets or clears the error flag for the
			/// identifier and returns whether the value was stored.
			/// </summary>
			private bool UpdateFontSize(string identifier, string value, SizeCfgProperty size)
			{
				if (size.ValidValue(value))
				{
					this.Page.SetError(identifier, false);
					size.Value = value;
					return true;
				}
				this.Page.SetError(identifier, true);
				return false;
			}
		}
	}
}
