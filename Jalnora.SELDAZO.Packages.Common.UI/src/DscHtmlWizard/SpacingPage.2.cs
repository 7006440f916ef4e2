/*
 * Wizard page for editing the sizes, fonts, option values and colors of design-system items, with
 * a nested class of handlers that the page's JavaScript calls. Most handlers find the item by
 * identifier in Result.ItemsSizes and return quietly if it is missing, of another kind, or
 * unchanged. Otherwise they write the new value, apply it to Result through UpdateChangedProperty
 * and regenerate the preview HTML. Size input goes through UpdateFontSize, which validates it and
 * sets or clears the error flag for that identifier. Color handlers skip ApplyItemChanges and only
 * update the color map and the preview.
 */
using System.Linq;
using LanviRa.Utils.UI.Controls;
using LanviRa.Utils.UI.HtmlWizard;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.KBUtilities.DesignSystemConfiguration;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public abstract partial class SpacingPage : Page
	{
	    public override string Html => SpacingPageHtml.Html;
	    /// <summary>
	    /// The page counts as slow-loading until Result has its item sizes initialized.
	    /// </summary>
	    public override bool SlowLoadingPage => !Result.ItemsSizesInitialized;
	    /// <summary>
	    /// The page is shown only when there is at least one item group.
	    /// </summary>
	    public override bool Applies => ItemsGroups.Any();
		public override void OnActivate()
		{
			// The preview is rebuilt before base activation, so it reflects the current Result.
			JavascriptMethodsClass.UpdatePreview();
			base.OnActivate();
		}

		public bool GetSizableItem(string identifier, out SizableItem sizableItem)
		{
			return SizableItem.IsInList(Result.ItemsSizes, identifier, out sizableItem);
		}
		/// <summary>
		/// Returns false both for an unknown identifier and for an item whose property is not a
		/// size. In the second case sizableItem is still set.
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
			public string JsNamespace => "tas";

			public WebPage Parent
			{
				get => Page;
				// The cast throws if the assigned page is not a SpacingPage.
				set => Page = (SpacingPage)value;
			}

			#region Internal methods
			internal void UpdatePreview()
			{
				Page.SetHtml(
								LanviRa.KBUtilities.DesignSystemConfiguration.Helpers.GetPreviewHtml(Page.Result),
								Page.PreviewFrame
							);
			}
			//Update after individual property change
			private void UpdateChangedProperty(SizableItem sizableItem)
			{
                // The changes are applied to Result first, because the preview HTML is generated
                // from Result.
                Page.Result.ApplyItemChanges(sizableItem);
				UpdatePreview();
			}
			#endregion

			#region Sizes
			public void SizePtyChanged(string identifier, string value)
			{
				if (!Page.GetSizeCfgProperty(identifier, out var itemProperty, out var cfgProperty))
				{
					return;
				}
				if (cfgProperty.Value == value)
				{
					return;
				}
				// An invalid value leaves the property as it was, flags the identifier as an error
				// and skips the preview refresh.
				if (UpdateFontSize(identifier, value, cfgProperty))
				{
					UpdateChangedProperty(itemProperty);
				}
			}

			public void SizeUnitPtyChanged(string identifier, string value)
			{
				// The unit is checked before the lookup, so an invalid unit never reaches the
				// item.
				if (!SizeCfgProperty.IsValidUnit(value))
				{
					return;
				}
				if (!Page.GetSizeCfgProperty(identifier, out var itemProperty, out var cfg))
				{
					return;
				}
				if (cfg.Unit == value)
				{
					return;
				}
				cfg.Unit = value;
				UpdateChangedProperty(itemProperty);
			}

			public void ComboPtyChanged(string identifier, string value)
			{
				if (!SizableItem.IsInList(Page.Result.ItemsSizes, identifier, out var sizableItem))
				{
					return;
				}
				// GetOptionValue picks the value variant for the active design-system options, and
				// both the comparison and the write use that variant.
				if (sizableItem.CfgProperty.GetOptionValue(Page.Result.ActiveDesignSystemOptionsValues).Value == value)
				{
					return;
				}
				sizableItem.CfgProperty.GetOptionValue(Page.Result.ActiveDesignSystemOptionsValues).Value = value;
				UpdateChangedProperty(sizableItem);
			}
			public void FontSizePtyChanged(string identifier, string value)
			{
				if (!Page.GetFontCfgProperty(identifier, out var itemProperty, out var font))
				{
					return;
				}
				if (font.Size.Value == value)
				{
					return;
				}
				if (UpdateFontSize(identifier, value, font.Size))
				{
					UpdateChangedProperty(itemProperty);
				}
			}
			public void FontPropertiesChanged(string identifier, string family, string size, string style, string weight, string textTransform)
			{
				if (!SizableItem.IsInList(Page.Result.ItemsSizes, identifier, out var sizableItem))
				{
					return;
				}
				FontCfgProperty font = (FontCfgProperty)sizableItem.CfgProperty;
				font.Family.Value = family;
				// The result of UpdateFontSize is ignored here, so the family, style, weight and
				// transform are still written and the preview refreshed even when the size is
				// rejected.
				UpdateFontSize(identifier, size, font.Size);
				font.Style.Value = style;
				font.Weight.Value = weight;
				font.TextTransform.Value = textTransform;
				UpdateChangedProperty(sizableItem);
			}

			public void ColorItemChanged(string identfier, string value)
			{
				if (!SizableItem.IsInList(Page.Result.ItemsSizes, identfier, out var item))
				{
					return;
				}
				// The value is converted to hex before comparing, so an RGB string for the stored
				// color counts as no change.
				value = LanviRa.Utils.ColorHandling.Helpers.RgbToHex(value);
				if (item.CfgProperty.GetOptionValue(Page.Result.ActiveDesignSystemOptionsValues).Value == value)
				{
					return;
				}
				item.CfgProperty.GetOptionValue(Page.Result.ActiveDesignSystemOptionsValues).Value = value;
				// Variable items also update the color map under their VariableId.
				if (item.IsVariable)
				{
					Page.Result.SetColorMap(item.VariableId, value);
				}
				UpdatePreview();
			}
			public void ResetColorItem(string identifier)
			{
				if (!SizableItem.IsInList(Page.Result.ItemsSizes, identifier, out var sizableItem))
				{
					return;
				}
				if (!(sizableItem.CfgProperty is ColorCfgProperty colorCfgProperty))
				{
					return;
				}
				DesignSystemConfigurationPropertyValueVariant defaultPropertyValue = colorCfgProperty.GetOptionValue(Page.Result.ActiveDesignSystemOptionsValues);
				// The comparison ignores case, so "#FFAA00" and "#ffaa00" count as already reset.
				if (LanviRa.Utils.Helpers.Strings.EqualsIgnoreCase(defaultPropertyValue.Value, defaultPropertyValue.DefaultValue))
				{
					return;
				}
				// The default value is sent to the page in a colorChanged event before the stored
				// value is reset.
				Page.RaiseEvent("colorChanged", new object[] { identifier, defaultPropertyValue.DefaultValue });
				defaultPropertyValue.Value = defaultPropertyValue.DefaultValue;
				if (sizableItem.IsVariable)
				{
					Page.Result.SetColorMap(sizableItem.VariableId, defaultPropertyValue.DefaultValue);
				}
				UpdatePreview();
			}
			#endregion

			#region Helpers
			/// <summary>
			/// Returns true only when the value is accepted. It then clears the identifier's error
			/// flag and stores the value.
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
			#endregion
		}
	}
}
