/*
 * Abstract wizard page that lets derived pages list groups of sizable items and edit them from
 * script. Each script callback looks up the item in the state's ItemsSizes by identifier and does
 * nothing if it is missing or its value has not changed. Otherwise it writes the new value into
 * the item's configuration property and refreshes the preview frame from the shared state. The
 * nested JavascriptMethods reaches the page only through Parent, so Parent must be set before any
 * callback runs.
 */
using CefSharp;
using LanviRa.KBUtilities.DesignSystemConfiguration;
using LanviRa.Utils.ColorHandling;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.Helpers;
using LanviRa.Utils.UI.Controls;
using LanviRa.Utils.UI.HtmlWizard;
using Newtonsoft.Json;
using System.Linq;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public abstract partial class SpacingPage : Page
	{
		// The sizes pages (buttons, controls, grids, ...) hand their state to this base; it joins the page to its
		// script methods, as the other pages do.
		protected SpacingPage(State result) : base(result, new JavascriptMethods()) { }

		// The page's template, which Html reads.
		private SpacingPageHtml SpacingPageHtml => new SpacingPageHtml(this);

		public override string Html
		{
			get
			{
				return SpacingPageHtml.Html;
			}
		}

		public override bool SlowLoadingPage
		{
			get
			{
				// The page counts as slow to load until the state reports that its item sizes are
				// initialized.
				return !Result.ItemsSizesInitialized;
			}
		}

		// Abstract, as the spacing pages override it: the groups each page shows.
		public abstract System.Collections.Generic.IEnumerable<ItemsGroup> ItemsGroups
		{
			get;
		}

		public override bool Applies
		{
			get
			{
				// The page applies only when the derived page yields at least one group, and the
				// groups are enumerated again on each read.
				return (ItemsGroups.Any());
			}
		}

		public override void OnActivate()
		{
			((JavascriptMethods)JavascriptMethodsClass).UpdatePreview();
			// The preview is rebuilt before base activation runs.
			base.OnActivate();
		}

		public bool GetSizableItem(string identifier, out SizableItem sizableItem)
		{
			return SizableItem.IsInList(Result.ItemsSizes, identifier, out sizableItem);
		}

		public bool GetSizeCfgProperty(string identifier, out SizableItem sizableItem, out SizeCfgProperty size)
		{
			size = null;
			if (!GetSizableItem(identifier, out sizableItem))
			{
				return false;
			}
			// The as-cast means an item whose property is of another kind returns false even
			// though sizableItem is set.
			size = sizableItem.CfgProperty as SizeCfgProperty;
			return (size != null);
		}

		public bool GetFontCfgProperty(string identifier, out SizableItem sizableItem, out FontCfgProperty font)
		{
			font = null;
			if (!GetSizableItem(identifier, out sizableItem))
			{
				return false;
			}
			font = sizableItem.CfgProperty as FontCfgProperty;
			return (font != null);
		}
		
		private partial class JavascriptMethods : IJavascriptMethods
		{
			// The page the script methods serve (set through Parent).
			private SpacingPage Page;
			public string JsNamespace
			{
				get
				{
					return "tas";
				}
			}
			public WebPage Parent
			{
				get
				{
					return Page;
				}
				set
				{
					// Page stays null until this setter runs, and a parent that is not a
					// SpacingPage throws InvalidCastException here.
					Page = (SpacingPage)value;
				}
			}
	
			internal void UpdatePreview()
			{
				// Rebuilds the whole preview from the current state rather than patching it.
				Page.SetHtml(LanviRa.KBUtilities.DesignSystemConfiguration.Helpers.GetPreviewHtml(Page.Result), Page.PreviewFrame);
			}

			private void UpdateChangedProperty(SizableItem sizableItem)
			{
				// Changes are applied to the state first so that the rebuilt preview shows them.
				Page.Result.ApplyItemChanges(sizableItem);
				UpdatePreview();
			}
			
			public void SizePtyChanged(string identifier, string value){
				SizableItem sizableItem;
				SizeCfgProperty size;
				if (Page.GetSizeCfgProperty(identifier, out sizableItem, out size)){
					// Skipping equal values avoids an extra preview rebuild.
					if (size.Value != value)
					{
						// An invalid value only flags the field as in error and leaves the state
						// and preview untouched.
						if (UpdateFontSize(identifier, value, size))
						{
							UpdateChangedProperty(sizableItem);
						}
					}
				}
			}
			
			public void SizeUnitPtyChanged(string identifier, string value)
			{
				SizableItem sizableItem;
				SizeCfgProperty size;
				// Unlike a bad size, an invalid unit is dropped without setting an error flag.
				if (!SizeCfgProperty.IsValidUnit(value)){
					return;
				}
				if (!Page.GetSizeCfgProperty(identifier, out sizableItem, out size))
				{
					return;
				}
				if (size.Unit != value)
				{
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
				// The value is read from the variant chosen by the active design system options.
				if (sizableItem.CfgProperty.GetOptionValue(Page.Result.ActiveDesignSystemOptionsValues).Value != value)
				{
					sizableItem.CfgProperty.GetOptionValue(Page.Result.ActiveDesignSystemOptionsValues).Value = value;
					UpdateChangedProperty(sizableItem);				
				}
			}
			
			public void FontSizePtyChanged(string identifier, string value)
			{
				SizableItem sizableItem;
				FontCfgProperty font;
				if (!Page.GetFontCfgProperty(identifier, out sizableItem, out font))
				{
					return;
				}
				if (font.Size.Value != value)
				{
					if (UpdateFontSize(identifier, value, font.Size))
					{
						UpdateChangedProperty(sizableItem);
					}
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
				// A direct cast, so a non-font property throws here. The size is validated, but
				// the other fields are written and the change is applied even when the size is
				// rejected.
				font = (FontCfgProperty)sizableItem.CfgProperty;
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
				if (!SizableItem.IsInList(Page.Result.ItemsSizes, identfier, out sizableItem))
				{
					return;
				}

				// The incoming value is converted with RgbToHex before it is compared with and
				// stored into the variant.
				value = value.RgbToHex();
				if (sizableItem.CfgProperty.GetOptionValue(Page.Result.ActiveDesignSystemOptionsValues).Value == value)
				{
					return;
				}
				sizableItem.CfgProperty.GetOptionValue(Page.Result.ActiveDesignSystemOptionsValues).Value = value;
				if (sizableItem.IsVariable)
				{
					// Variable items also update the state's color map under their VariableId.
					Page.Result.SetColorMap(sizableItem.VariableId, value);
				}
				// Unlike the other callbacks, this one refreshes the preview without calling
				// ApplyItemChanges.
				UpdatePreview();
			}

			public void ResetColorItem(string identifier)
			{
				SizableItem sizableItem;
				if (!SizableItem.IsInList(Page.Result.ItemsSizes, identifier, out sizableItem)){
					return;
				}
				ColorCfgProperty color = sizableItem.CfgProperty as ColorCfgProperty;
				if (color == null)
				{
					return;
				}
				DesignSystemConfigurationPropertyValueVariant variant = color.GetOptionValue(Page.Result.ActiveDesignSystemOptionsValues);
				// The comparison ignores case, so a value that already matches the default apart
				// from case does nothing.
				if (variant.Value.EqualsIgnoreCase(variant.DefaultValue))
				{
					return;
				}
				// colorChanged tells the script side the default value before the state is
				// changed.
				Page.RaiseEvent("colorChanged", identifier, variant.DefaultValue);
				sizableItem.CfgProperty.GetOptionValue(Page.Result.ActiveDesignSystemOptionsValues).Value = variant.DefaultValue;
				if (sizableItem.IsVariable)
				{
					Page.Result.SetColorMap(sizableItem.VariableId, variant.DefaultValue);
				}
				UpdatePreview();
			}
			
			private bool UpdateFontSize(string identifier, string value, SizeCfgProperty size)
			{ 		
				// The error flag for the identifier is set or cleared on every call, and true
				// means the value was stored.
				if (!size.ValidValue(value))
				{
					Page.SetError(identifier, true);
					return false;
				}
				Page.SetError(identifier, false);
				size.Value = value;
				return true;
			}
			
			public JavascriptMethods()
			{
			}
		}
	}
}
