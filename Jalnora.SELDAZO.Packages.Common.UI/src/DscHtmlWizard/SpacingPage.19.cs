/*
 * Gives a wizard page for editing design-system sizes, fonts and colors. It shows the spacing HTML
 * and counts as slow-loading until the result's item sizes are initialized. The page is offered
 * only when there are item groups. On activation it redraws the preview before the base activation
 * runs. It also finds items by identifier in Result.ItemsSizes and narrows their config property
 * to size or font.
 */
using System.Linq;

using Artech.Common.Helpers.Types;
using Artech.Architecture.Common.Objects;
using LanviRa.Utils.UI.HtmlWizard;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.WebDriverComponents;
using CefSharp;
using LanviRa.Utils.UI.Controls;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public abstract partial class SpacingPage : Page
	{
		public override string Html => SpacingPageHtml.Html;

		/// <summary>
		/// Stays slow-loading while the result's item sizes are not yet initialized.
		/// </summary>
		public override bool SlowLoadingPage => !Result.ItemsSizesInitialized;

		/// <summary>
		/// With no item groups the page is not offered.
		/// </summary>
		public override bool Applies => ItemsGroups.Any();

		public override void OnActivate()
		{
			JavascriptMethodsClass.UpdatePreview();
			base.OnActivate();
		}

		public bool GetSizableItem(string identifier, out SizableItem sizableItem)
		{
			return SizableItem.IsInList(Result.ItemsSizes, identifier, out sizableItem);
		}

		/// <summary>
		/// Returns false when the identifier is missing or the item's property is not a
		/// SizeCfgProperty; sizableItem can still be set in the latter case.
		/// </summary>
		public bool GetSizeCfgProperty(string identifier, out SizableItem sizableItem, out SizeCfgProperty size)
		{
			if (GetSizableItem(identifier, out sizableItem))
				size = sizableItem.CfgProperty as SizeCfgProperty;
			else
				size = null;

			return size != null;
		}

		/// <summary>
		/// Same lookup as GetSizeCfgProperty, but the property must be a FontCfgProperty.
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
	}
}
