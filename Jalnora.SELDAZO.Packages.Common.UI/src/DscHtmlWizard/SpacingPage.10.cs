/*
 * Runs the spacing step of an HTML wizard. The page looks up sizable items in the wizard result by
 * identifier, and a nested handler receives edits sent from the page's JavaScript under the "tas"
 * namespace. Each handler writes a new value only when it differs from the stored one, then
 * rebuilds the preview frame from the whole result. Size values are validated first, and the
 * page's error mark for that identifier is set or cleared to match. Colors are stored as hex and,
 * for variable items, also written to the result's color map.
 */
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common.Objects;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.UI.HtmlWizard;
using CefSharp;
using LanviRa.Utils.UI;
using LanviRa.Utils.UI.Controls;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public abstract partial class SpacingPage: Page
	{
		public override string Html => SpacingPageHtml.Html;
		/// <summary>
		/// The page reports slow loading until the result's item sizes have been initialized.
		/// </summary>
		public override bool SlowLoadingPage => !Result.ItemsSizesInitialized;
		
		/// <summary>
		/// The page applies only when there is at least one item group.
		/// </summary>
		public override bool Applies => ItemsGroups.Any();

		public override void OnActivate()
		{	
			// Rebuilds the preview from the current result on every activation, before the base
			// activation runs.
			JavascriptMethodsClass.UpdatePreview();
			base.OnActivate();
		}

		public bool GetSizableItem(string identifier, out SizableItem sizableItem)
		{
			return SizableItem.IsInList(Result.ItemsSizes, identifier, out sizableItem);
		}
		
		public bool GetSizeCfgProperty(string identifier, out SizableItem sizableItem, out SizeCfgProperty size)
		{		
			// Returns false both when the identifier is not found and when the item's property is
			// not a size property; in the latter case sizableItem is still set.
			size = null;
			if (GetSizableItem(identifier, out sizableItem))
			{
				size = sizableItem.CfgProperty as SizeCfgProperty;
			}
			return size != null;
		}
		
		public bool GetFontCfgProperty(string identifier, out SizableItem sizableItem, out FontCfgProperty font)
		{
			font = null;
			if (GetSizableItem(identifier, out sizableItem))
			{
				font = sizableItem.CfgProperty as FontCfgProperty;
			}
			return font != null;
		}
		
		
		private partial class JavascriptMethods : WebPage.IJavascriptMethods
		{
			public string JsNamespace => "tas";
			
			public WebPage Parent
			{
				get { return Page; }
				// The cast throws if a WebPage that is not a SpacingPage is assigned.
				set { Page = (SpacingPage)value; }
			}

			internal void UpdatePreview()
			{
				Page.SetHtml( Helpers.GetPreviewHtml(Page.Result), Page.PreviewFrame);
			}
			
			private void UpdateChangedProperty(SizableItem sizableItem)
			{
				// Applies the item's changes to the result before rebuilding the preview, so the
				// preview shows them.
				Page.Result.ApplyItemChanges(sizableItem);
				UpdatePreview();
			}
					
			
			public void SizePtyChanged(string identifier, string value)
			{
				// An unchanged value does nothing; an invalid one leaves the size untouched and
				// only sets the error mark.
				if (Page.GetSizeCfgProperty(identifier, out var sizableItem, out var size) && size.Value != value)
				{
					if(UpdateFontSize(identifier, value, size))
						UpdateChangedProperty(sizableItem);
				}
			}
			
			public void SizeUnitPtyChanged(string identifier, string value)
			{
				// The unit is checked before the lookup, so an invalid unit is dropped without
				// setting any error mark.
				if (SizeCfgProperty.IsValidUnit(value))
				{
					if (Page.GetSizeCfgProperty(identifier, out var sizableItem, out var size) && 
						value != size.Unit)
					{
						size.Unit = value;
						UpdateChangedProperty(sizableItem);
					}
				} 
			}
			
			public void ComboPtyChanged(string identifier, string value)
			{
				if (SizableItem.IsInList(Page.Result.ItemsSizes, identifier, out var sizableItem) &&
					sizableItem.CfgProperty.GetOptionValue(Page.Result.ActiveDesignSystemOptionsValues).Value != value)
				{
					sizableItem.CfgProperty.GetOptionValue(Page.Result.ActiveDesignSystemOptionsValues).Value = value;
					UpdateChangedProperty(sizableItem);
				}

			}
			
			public void FontSizePtyChanged(string identifier, string value)
			{	
				if (Page.GetFontCfgProperty(identifier, out var sizableItem, out var font) &&
					font.Size.Value != value &&
					UpdateFontSize(identifier, value, font.Size))
				{
					UpdateChangedProperty(sizableItem);
				}

			}
			
			public void FontPropertiesChanged(string identifier, string family, string size, string style, string weight, string textTransform)
			{
				if (SizableItem.IsInList(Page.Result.ItemsSizes, identifier, out var sizableItem))
				{
					// This is a direct cast, so an item whose property is not a font property
					// throws.
					var font = (FontCfgProperty) sizableItem.CfgProperty;
					font.Family.Value = family;
					// The result is ignored: an invalid size keeps the old size while the other
					// font fields are still written and applied.
					UpdateFontSize(identifier, size, font.Size);
					font.Style.Value = style;
					font.Weight.Value = weight;
					font.TextTransform.Value = textTransform;
					UpdateChangedProperty(sizableItem);
				}
			}

			public void ColorItemChanged(string identfier, string value)
			{
				if (SizableItem.IsInList(Page.Result.ItemsSizes, identfier, out var sizableItem))
				{
					// The page sends RGB, so it is converted to hex before the comparison and
					// before storing. Color edits rebuild the preview directly and do not go
					// through ApplyItemChanges.
					value = LanviRa.Utils.ColorHandling.Helpers.RgbToHex(value);
					if (sizableItem.CfgProperty.GetOptionValue(Page.Result.ActiveDesignSystemOptionsValues).Value != value)
					{
						sizableItem.CfgProperty.GetOptionValue(Page.Result.ActiveDesignSystemOptionsValues).Value = value;
						if (sizableItem.IsVariable)
						{
							Page.Result.SetColorMap(sizableItem.VariableId, value);
						}
						UpdatePreview();
					}
				} 
			}
			

			public void ResetColorItem(string identifier)
			{
				if (SizableItem.IsInList(Page.Result.ItemsSizes, identifier, out var sizableItem))
				{
					if (sizableItem.CfgProperty is ColorCfgProperty color)
					{
						var colorHex = color.GetOptionValue(Page.Result.ActiveDesignSystemOptionsValues);
						// The comparison ignores case, so a color already at its default raises no
						// event and causes no redraw.
						if (LanviRa.Utils.Strings.EqualsIgnoreCase(colorHex.Value, colorHex.DefaultValue))
							return;
						// Tells the page the default value before the stored value is reset.
						Page.RaiseEvent("colorChanged", identifier, colorHex.DefaultValue);
						sizableItem.CfgProperty.GetOptionValue(Page.Result.ActiveDesignSystemOptionsValues).Value = colorHex.DefaultValue;
						if (sizableItem.IsVariable)
						{
							Page.Result.SetColorMap(sizableItem.VariableId, colorHex.DefaultValue);
						}
						UpdatePreview();
					}
				} 				
			}

			private bool UpdateFontSize(string identifier, string value, SizeCfgProperty size)
			{
				// Returns true only when the value passes validation and has been stored.
				if (size.ValidValue(value))
				{
					Page.SetError(identifier, false);
					size.Value = value;
					return true;
				}
				else
				{
					Page.SetError(identifier, true);
				}
				
				return false;
			}
		}
	}
}
