/*
 * Lets the user edit the sizes, units, fonts, combo options and colors of design-system items, and
 * refreshes a preview after each accepted edit. Items are looked up by identifier in
 * Result.ItemsSizes. The nested JavascriptMethods handlers, exposed under the "tas" namespace,
 * write the new value into the item's config property. Non-color edits then go through
 * Result.ApplyItemChanges before the preview refreshes, while color edits update the color map
 * instead. Rejected size values set an error flag on the identifier and are not stored.
 */
using LanviRa.KBUtilities.DesignSystemConfiguration;
using LanviRa.Utils;
using LanviRa.Utils.UI.Controls.WebPage;
using LanviRa.Utils.UI.HtmlWizard;
using System.Linq;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public abstract partial class SpacingPage : Page
	{
		#region Overrides

		public override string Html => SpacingPageHtml.Html;

		/// <summary>
		/// The page reports slow loading until Result has initialized its item sizes.
		/// </summary>
		public override bool SlowLoadingPage => !Result.ItemsSizesInitialized;

		/// <summary>
		/// The page applies only when ItemsGroups has at least one entry.
		/// </summary>
		public override bool Applies => ItemsGroups.Any();

		#endregion

		#region Overriden Methods

		public override void OnActivate()
		{
			// The preview is rebuilt from the current Result each time the page is activated,
			// before the base activation runs.
			JavascriptMethodsClass.UpdatePreview();
			base.OnActivate();
		}

		#endregion

		#region Public Methods

		public bool GetSizableItem (string identifier, out DesignSystemCfg.SizableItem sizableItem)
		{
			return DesignSystemCfg.SizableItem.IsInList (Result.ItemsSizes, identifier, out sizableItem);
		}

		/// <summary>
		/// Returns true only when the item exists and its property is a SizeCfgProperty. An item
		/// with another property type still fills sizableItem but returns false and sets size to
		/// null.
		/// </summary>
		public bool GetSizeCfgProperty (string identifier, out DesignSystemCfg.SizableItem sizableItem, out DesignSystemCfg.SizeCfgProperty size)
		{
			if (GetSizableItem(identifier, out sizableItem))
				size = sizableItem.CfgProperty as DesignSystemCfg.SizeCfgProperty;
			else
				size = null;
			return size != null;
		}

		/// <summary>
		/// Works like GetSizeCfgProperty, but for FontCfgProperty.
		/// </summary>
		public bool GetFontCfgProperty(string identifier, out DesignSystemCfg.SizableItem sizableItem, out DesignSystemCfg.FontCfgProperty font)
		{
			if (GetSizableItem(identifier, out sizableItem))
				font = sizableItem.CfgProperty as DesignSystemCfg.FontCfgProperty;
			else
				font = null;
			return font != null;
		}

		#endregion

		private partial class JavascriptMethods : IJavascriptMethods
		{
			#region IJavascriptMethods Interface

			public string JsNamespace => "tas";

			public LanviRa.Utils.UI.Controls.WebPage.WebPage Parent
			{
				get
				{
					return Page;
				}
				set
				{
					// Assigning a parent that is not a SpacingPage throws InvalidCastException.
					Page = (SpacingPage)value;
				}
			}

			#endregion

			#region Public Methods

			internal void UpdatePreview()
			{
				Page.SetHtml (LanviRa.KBUtilities.DesignSystemConfiguration.Helpers.GetPreviewHtml(Page.Result), Page.PreviewFrame);
			}

			/// <summary>
			/// Pushes the item's edits into Result before the preview is regenerated, so the
			/// preview shows them.
			/// </summary>
			private void UpdateChangedProperty(DesignSystemCfg.SizableItem sizableItem)
			{
				Page.Result.ApplyItemChanges (sizableItem);
				UpdatePreview ();
			}

			public void SizePtyChanged (string identifier, string value)
			{
				DesignSystemCfg.SizableItem sizableItem;
				DesignSystemCfg.SizeCfgProperty size;
				if (Page.GetSizeCfgProperty (identifier, out sizableItem, out size))
				{
					// An unchanged value does nothing, not even clear an error. An invalid value
					// is flagged by UpdateFontSize and the old value is kept without a preview
					// refresh.
					if (size.Value != value && UpdateFontSize (identifier, value, size))
						UpdateChangedProperty (sizableItem);
				}
			}

			public void SizeUnitPtyChanged (string identifier, string value)
			{
				DesignSystemCfg.SizableItem sizableItem;
				DesignSystemCfg.SizeCfgProperty size;
				if (Page.GetSizeCfgProperty (identifier, out sizableItem, out size))
				{
					// A unit is stored only if it differs and IsValidUnit accepts it. An invalid
					// unit is ignored silently, with no error flag.
					if (size.Unit != value && DesignSystemCfg.SizeCfgProperty.IsValidUnit(value))
					{
						size.Unit = value;
						UpdateChangedProperty (sizableItem);
					}
				}
			}

			public void ComboPtyChanged (string identifier, string value)
			{
				DesignSystemCfg.SizableItem sizableItem;
				if (DesignSystemCfg.SizableItem.IsInList(Page.Result.ItemsSizes, identifier, out sizableItem))
				{
					// The value is read from and written to the option value that matches the
					// active design-system options.
					if ((sizableItem.CfgProperty.GetOptionValue(Page.Result.ActiveDesignSystemOptionsValues).Value) != value)
					{
						sizableItem.CfgProperty.GetOptionValue(Page.Result.ActiveDesignSystemOptionsValues).Value = value;
						UpdateChangedProperty (sizableItem);
					}
				}
			}

			public void FontSizePtyChanged (string identifier, string value)
			{
				DesignSystemCfg.SizableItem sizableItem;
				DesignSystemCfg.FontCfgProperty font;
				if (Page.GetFontCfgProperty(identifier, out sizableItem, out font))
				{
					if (font.Size.Value != value && UpdateFontSize(identifier, value, font.Size))
						UpdateChangedProperty (sizableItem);
				}
			}

			public void FontPropertiesChanged (string identifier, string family, string size, string style, string weight, string textTransform)
			{
				DesignSystemCfg.SizableItem sizableItem;
				if (DesignSystemCfg.SizableItem.IsInList(Page.Result.ItemsSizes, identifier, out sizableItem))
				{
					// A direct cast, so a non-font item throws InvalidCastException. If the size
					// is rejected, the other font fields are still stored and applied, and the old
					// size stays with its error flag set.
					DesignSystemCfg.FontCfgProperty font = (DesignSystemCfg.FontCfgProperty)sizableItem.CfgProperty;
					font.Family.Value = family;
					UpdateFontSize (identifier, size, font.Size);
					font.Style.Value = style;
					font.Weight.Value = weight;
					font.TextTransform.Value = textTransform;
					UpdateChangedProperty (sizableItem);
				}
			}

			public void ColorItemChanged (string identfier, string value)
			{
				DesignSystemCfg.SizableItem sizableItem;
				if (DesignSystemCfg.SizableItem.IsInList (Page.Result.ItemsSizes, identfier, out sizableItem))
				{
					// The incoming RGB value is converted to hex first, so both the comparison and
					// the stored value use hex form.
					value = LanviRa.Utils.ColorHandling.Helpers.RgbToHex (value);
					if ((sizableItem.CfgProperty.GetOptionValue(Page.Result.ActiveDesignSystemOptionsValues).Value) != value)
					{
						sizableItem.CfgProperty.GetOptionValue (Page.Result.ActiveDesignSystemOptionsValues).Value = value;
						// Colors skip ApplyItemChanges. Variable items also update the color map
						// under their VariableId.
						if (sizableItem.IsVariable)
							Page.Result.SetColorMap(sizableItem.VariableId, value);
						UpdatePreview ();
					}
				}
			}

			public void ResetColorItem (string identifier)
			{
				DesignSystemCfg.SizableItem sizableItem;
				DesignSystemCfg.DesignSystemConfigurationPropertyValueVariant value;
				if (DesignSystemCfg.SizableItem.IsInList(Page.Result.ItemsSizes, identifier, out sizableItem))
				{
					DesignSystemCfg.ColorCfgProperty colorCfg = sizableItem.CfgProperty as DesignSystemCfg.ColorCfgProperty;
					if (colorCfg == null)
						return;
					value = colorCfg.GetOptionValue (Page.Result.ActiveDesignSystemOptionsValues);
					// The values are compared ignoring case. The "colorChanged" event is raised
					// with the default value before that value is stored.
					if (!Strings.EqualsIgnoreCase(value.Value, value.DefaultValue))
					{
						Page.RaiseEvent ("colorChanged", identifier, value.DefaultValue);
						value.Value = value.DefaultValue;
						if (sizableItem.IsVariable)
							Page.Result.SetColorMap (sizableItem.VariableId, value.DefaultValue);
						UpdatePreview ();
					}
				}
			}

			#endregion

			#region Private Methods

			/// <summary>
			/// Validates any SizeCfgProperty, not only font sizes, and sets or clears the
			/// identifier's error flag to match the result.
			/// </summary>
			private bool UpdateFontSize(string identifier, string value, DesignSystemCfg.SizeCfgProperty size)
			{
				if (size.ValidValue(value))
				{
					Page.SetError(identifier, false);
					size.Value = value;
					return true;
				}
				Page.SetError(identifier, true);
				return false;
			}

			#endregion

			#region Constructors

			public JavascriptMethods()
			{
			}

			#endregion
		}
	}
}
