/*
 * Lets the user edit the sizes, units, options, fonts and colors of the items in
 * Result.ItemsSizes, with the HTML page calling into the nested JavascriptMethods class under the
 * "tas" namespace. Most handlers look up the item by identifier, return quietly if it is missing
 * or the value is unchanged, and write the new value. Sizes, units, options and fonts then go
 * through Result.ApplyItemChanges before the preview is rebuilt, while colors update the color map
 * for variable items and only rebuild the preview.
 */
using System.Linq;
using LanviRa.Utils;
using LanviRa.Utils.Contracts;
using LanviRa.Utils.UI.Controls;
using LanviRa.Utils.DesignSystemCfg;

using CefSharp;
using LanviRa.Utils.UI.HtmlWizard;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public abstract partial class SpacingPage : Page
	{
		public override string Html { get { return SpacingPageHtml.Html; } }

		/// <summary>
		/// Loading counts as slow until Result has initialized the item sizes.
		/// </summary>
		public override bool	SlowLoadingPage { get { return !Result.ItemsSizesInitialized; } }
		public override bool	Applies			{ get { return ItemsGroups.Any(); } }

		public override void OnActivate()
		{
			// Rebuilds the preview frame from Result on every activation so it matches the current
			// settings.
			JavascriptMethodsClass.UpdatePreview();
			base.OnActivate();
		}

		public bool GetSizableItem(string identifier, out SizableItem sizableItem)
		{
			return SizableItem.IsInList(Result.ItemsSizes, identifier, out sizableItem);
		}

		/// <summary>
		/// Returns true only if the item exists and its CfgProperty is a SizeCfgProperty; when the
		/// item exists with another property type, sizableItem is still set but size is null.
		/// </summary>
		public bool GetSizeCfgProperty(string identifier, out SizableItem sizableItem, out SizeCfgProperty size)
		{
			size = null;

			if (!GetSizableItem(identifier, out sizableItem))
				return false;

			size = sizableItem.CfgProperty as SizeCfgProperty;

			return (size != null);
		}

		public bool GetFontCfgProperty(string identifier, out SizableItem sizableItem, out FontCfgProperty font)
		{
			font = null;

			if (!GetSizableItem(identifier, out sizableItem))
				return false;

			font = sizableItem.CfgProperty as FontCfgProperty;

			return (font != null);
		}

		partial class JavascriptMethods : IJavascriptMethods
		{
			public string JsNamespace { get { return "tas"; } }

			public WebPage Parent 
			{
				get {return Page;}
				// The cast means assigning a WebPage that is not a SpacingPage throws
				// InvalidCastException.
				set {Page = (SpacingPage)value;} 
			}
			
			internal void UpdatePreview()
			{
				Page.SetHtml(Page.Result.GetPreviewHtml(), Page.PreviewFrame);
			}

			private void UpdateChangedProperty(SizableItem sizableItem)
			{
				// The item is applied to Result first so that the preview HTML built next includes
				// the change.
				Page.Result.ApplyItemChanges(sizableItem);
				UpdatePreview();
			}

			public void SizePtyChanged(string identifier, string value)
			{
				SizableItem			sizableItem;
				SizeCfgProperty		size;

				if (!Page.GetSizeCfgProperty(identifier, out sizableItem, out size))
					return;

				// An unchanged value returns at once, skipping validation, error clearing and the
				// preview rebuild.
				if (size.Value != value)
				{
					if (!UpdateFontSize(identifier, value, size))
						return;
				}
				else
					return;

				UpdateChangedProperty(sizableItem);
			}

			public void SizeUnitPtyChanged(string identifier, string value)
			{
				SizableItem			sizableItem;
				SizeCfgProperty		size;

				// The unit is checked before the lookup; an invalid unit is ignored without
				// setting the error flag.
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
				SizableItem			sizableItem;

				if (SizableItem.IsInList(Page.Result.ItemsSizes, identifier, out sizableItem))
				{
					// GetOptionValue picks the value for the active design-system options, and the
					// same call is repeated for the write.
					if (sizableItem.CfgProperty.GetOptionValue(Page.Result.ActiveDesignSystemOptionsValues).Value != value)
					{
						sizableItem.CfgProperty.GetOptionValue(Page.Result.ActiveDesignSystemOptionsValues).Value = value;
						UpdateChangedProperty(sizableItem);
					}
				}
			}

			public void FontSizePtyChanged(string identifier, string value)
			{
				SizableItem			sizableItem;
				FontCfgProperty		font;

				if (Page.GetFontCfgProperty(identifier, out sizableItem, out font))
				{
					if (font.Size.Value != value)
					{
						if (!UpdateFontSize(identifier, value, font.Size))
							return;
					}
					else
						return;

					UpdateChangedProperty(sizableItem);
				}
			}
			
			public void FontPropertiesChanged(string identifier, string family, string size, string style, string weight, string textTransform)
			{
				SizableItem			sizableItem;
				FontCfgProperty		font;

				if (!SizableItem.IsInList(Page.Result.ItemsSizes, identifier, out sizableItem))
					return;

				// A direct cast, so an item whose property is not a FontCfgProperty throws
				// InvalidCastException here.
				font = (FontCfgProperty)sizableItem.CfgProperty;

				font.Family.Value		= family;
				// The result is ignored: an invalid size flags the error but the other font fields
				// are still written and the change applied.
				UpdateFontSize(identifier, size, font.Size);
				font.Style.Value		= style;
				font.Weight.Value		= weight;
				font.TextTransform.Value = textTransform;

				UpdateChangedProperty(sizableItem);
			}

			public void ColorItemChanged(string identfier, string value)
			{
				SizableItem	sizableItem;

				if (!SizableItem.IsInList(Page.Result.ItemsSizes, identfier, out sizableItem))
					return;

				// The color is converted from RGB to hex before the comparison, so stored values
				// are compared in hex form.
				value = LanviRa.Utils.ColorHandling.Helpers.RgbToHex(value);

				if (sizableItem.CfgProperty.GetOptionValue(Page.Result.ActiveDesignSystemOptionsValues).Value == value)
					return;

				sizableItem.CfgProperty.GetOptionValue(Page.Result.ActiveDesignSystemOptionsValues).Value = value;

				// Variable items also update the color map under their VariableId.
				if (sizableItem.IsVariable)
				{
					Page.Result.SetColorMap(sizableItem.VariableId, value);
				}
				UpdatePreview();
			}

			public void ResetColorItem(string identifier)
			{
				SizableItem				sizableItem;
				ColorCfgProperty		color;

				if (!SizableItem.IsInList(Page.Result.ItemsSizes, identifier, out sizableItem))
					return;

				if ((color = sizableItem.CfgProperty as ColorCfgProperty) != null)
				{
					var optionValue = color.GetOptionValue(Page.Result.ActiveDesignSystemOptionsValues);
					// The case-insensitive comparison treats "#ABCDEF" and "#abcdef" as equal, so
					// that color already counts as the default.
					if (optionValue.Value.EqualsIgnoreCase(optionValue.DefaultValue))
						return;

					// The page is told of the default color before the stored value is reset.
					Page.RaiseEvent("colorChanged", identifier, optionValue.DefaultValue);

					sizableItem.CfgProperty.GetOptionValue(Page.Result.ActiveDesignSystemOptionsValues).Value = optionValue.DefaultValue;

					if (sizableItem.IsVariable)
					{
						Page.Result.SetColorMap(sizableItem.VariableId, optionValue.DefaultValue);
					}
					UpdatePreview();
				}
			}

			/// <summary>
			/// Sets the error flag for the identifier to true and stores nothing if the value is
			/// invalid; otherwise it clears the flag, stores the value and returns true.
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
		}
		
	}
}
