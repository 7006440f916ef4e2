/*
 * Backs a wizard page where the user edits sizes, fonts, option values and colors of sizable items
 * held in Result.ItemsSizes, and keeps an HTML preview in sync. Script on the page calls the
 * nested JavascriptMethods handlers with an item identifier and the new value. Each handler finds
 * the item and returns early when the value is unchanged. Otherwise it writes the value into the
 * item's CfgProperty and re-renders the preview. Size and font handlers also pass the item to
 * Result.ApplyItemChanges, while color handlers instead update the color map for variable items.
 */
using Artech.Architecture.Common.Objects;
using LanviRa.Utils;
using LanviRa.Utils.ColorHandling;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.UI.Controls;
using LanviRa.Utils.UI.Controls.WebPage;
using LanviRa.Utils.UI.HtmlWizard;
using System.Linq;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public abstract partial class SpacingPage : Page
	{		
		public override string Html => SpacingPageHtml.Html;
		/// <summary>
		/// Treated as slow to load until Result has computed the item sizes.
		/// </summary>
		public override bool SlowLoadingPage => !Result.ItemsSizesInitialized;
		/// <summary>
		/// The page is shown only when at least one item group exists.
		/// </summary>
		public override bool Applies => ItemsGroups.Any();

		public override void OnActivate()
		{
			// Re-renders the preview before base activation so it reflects edits made on other
			// pages.
			JavascriptMethodsClass.UpdatePreview();
			base.OnActivate();
		}

		public bool GetSizableItem(string identifier, out SizableItem sizableItem)
		{
			// False when no item in Result.ItemsSizes matches the identifier.
			return SizableItem.IsInList(Result.ItemsSizes, identifier, out sizableItem);
		}
		public bool GetSizeCfgProperty(string identifier, out SizableItem sizableItem, out SizeCfgProperty size)
		{
			size = null;
			if (!GetSizableItem(identifier, out sizableItem))
				return false;

			// A matching item whose property is not a SizeCfgProperty still yields false, but
			// sizableItem stays set.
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
			public string JsNamespace => "tas";
			/// <summary>
			/// Only a SpacingPage can be assigned; any other WebPage makes the cast throw.
			/// </summary>
			public WebPage Parent { set => Page = (SpacingPage)value; }

			internal void UpdatePreview()
			{
				// Rebuilds the whole preview from Result and writes it into the preview frame.
				Page.SetHtml(Helpers.GetPreviewHtml(Page.Result), Page.PreviewFrame);
			}
			private void UpdateChangedProperty(SizableItem sizableItem)
			{
				Page.Result.ApplyItemChanges(sizableItem);
				UpdatePreview();
			}

			public void SizePtyChanged(string identifier, string value)
			{
				if (Page.GetSizeCfgProperty(identifier, out SizableItem sizableItem, out SizeCfgProperty size))
				{
					// This is a plain string comparison, so "12" and "12.0" count as different and
					// trigger an update.
					if (value == size.Value)
						return;
					else if (!UpdateFontSize(identifier, value, size))
						return;

					UpdateChangedProperty(sizableItem);
				}
			}
			public void SizeUnitPtyChanged(string identifier, string value)
			{
				// The unit is checked before the lookup, so an invalid unit is dropped without
				// marking an error.
				if (SizeCfgProperty.IsValidUnit(value)
					&& Page.GetSizeCfgProperty(identifier, out SizableItem sizableItem, out SizeCfgProperty size))
				{
					if (value == size.Unit)
						return;

					size.Unit = value;
					UpdateChangedProperty(sizableItem);
				}
			}
			public void ComboPtyChanged(string identifier, string value)
			{
				if (Page.Result.ItemsSizes.IsInList(identifier, out SizableItem sizableItem))
				{
					// The value is stored per active design-system option, so only the currently
					// selected option's value changes.
					if (sizableItem.CfgProperty.GetOptionValue(Page.Result.ActiveDesignSystemOptionsValues).Value == value)
						return;

					sizableItem.CfgProperty.GetOptionValue(Page.Result.ActiveDesignSystemOptionsValues).Value = value;
					UpdateChangedProperty(sizableItem);
				}
			}
			public void FontSizePtyChanged(string identifier, string value)
			{
				if (Page.GetFontCfgProperty(identifier, out SizableItem sizableItem, out FontCfgProperty font))
				{
					if (value == font.Size.Value)
						return;
					else if (!UpdateFontSize(identifier, value, font.Size))
						return;

					UpdateChangedProperty(sizableItem);
				}
			}
			public void FontPropertiesChanged(string identifier, string family, string size, string style, string weight, string textTransform)
			{
				if (Page.Result.ItemsSizes.IsInList(identifier, out SizableItem sizableItem))
				{
					FontCfgProperty font = (FontCfgProperty)sizableItem.CfgProperty;
					font.Family.Value = family;

					// The result is ignored: an invalid size keeps its old value and shows an
					// error, yet family, style, weight and transform below are still applied.
					UpdateFontSize(identifier, size, font.Size);

					font.Style.Value = style;
					font.Weight.Value = weight;
					font.TextTransform.Value = textTransform;

					UpdateChangedProperty(sizableItem);
				}
			}

			public void ColorItemChanged(string identfier, string value)
			{
				if (Page.Result.ItemsSizes.IsInList(identfier, out SizableItem sizableItem))
				{
					// The script reports colors in RGB form, and they are stored as hex so
					// equality checks compare like with like.
					value = ColorHandling.Helpers.RgbToHex(value);
					if (sizableItem.CfgProperty.GetOptionValue(Page.Result.ActiveDesignSystemOptionsValues).Value == value)
						return;

					sizableItem.CfgProperty.GetOptionValue(Page.Result.ActiveDesignSystemOptionsValues).Value = value;
					if (sizableItem.IsVariable)
						Page.Result.SetColorMap(sizableItem.VariableId, value);

					UpdatePreview();
				}
			}
			public void ResetColorItem(string identifier)
			{
				if (Page.Result.ItemsSizes.IsInList(identifier, out SizableItem sizableItem)
					&& sizableItem.CfgProperty is ColorCfgProperty color)
				{
					CfgProperty.DesignSystemOptionValue opValue = color.GetOptionValue(Page.Result.ActiveDesignSystemOptionsValues);
					// Case is ignored, so "#FFF" and "#fff" count as already reset.
					if (opValue.Value.EqualsIgnoreCase(opValue.DefaultValue))
						return;

					// Tells the page script to show the default color, since here the change
					// starts on the server rather than in the control.
					Page.RaiseEvent("colorChanged", new object[] { identifier, opValue.DefaultValue });

					sizableItem.CfgProperty.GetOptionValue(Page.Result.ActiveDesignSystemOptionsValues).Value = opValue.DefaultValue;

					if (sizableItem.IsVariable)
						Page.Result.SetColorMap(sizableItem.VariableId, opValue.DefaultValue);

					UpdatePreview();
				}
			}

			private bool UpdateFontSize(string identifier, string value, SizeCfgProperty size)
			{
				// On success the identifier's error mark is cleared; on failure the size keeps its
				// previous value and the caller stops.
				if (size.ValidValue(value))
				{
					Page.SetError(identifier, false);
					size.Value = value;
					return true;
				}
				else//Not update size because of they are invalid.
				{
					Page.SetError(identifier, true);
					return false;
				}
			}
		}
	}
}
