/*
 * Serves the sizing wizard page and looks up its sizable items in Result.ItemsSizes by identifier.
 * The typed lookups narrow an item's configuration property to a size or a font, so the JavaScript
 * handlers can edit it. Activating the page rebuilds the preview first.
 */
using System.Linq;
using Jalnora.SELDAZO.Common.UI.Helpers;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.UI;
using LanviRa.Utils.UI.HtmlWizard;
using Newtonsoft.Json;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public abstract partial class SpacingPage : Page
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
			get
			{
				// If ItemsGroups is empty, the page does not apply and is skipped.
				return ItemsGroups.Any();
			}
		}

		public override void OnActivate()
		{
			JavascriptMethodsClass.UpdatePreview();
			base.OnActivate();
		}

		public bool GetSizableItem(string identifier, out SizableItem sizableItem)
		{

			return SizableItem.IsInList(Result.ItemsSizes, identifier, out sizableItem);
		}

		public bool GetSizeCfgProperty(string identifier, out SizableItem sizableItem, out SizeCfgProperty size)
		{
			if (!GetSizableItem(identifier, out sizableItem))
			{
				size = null;
				return false;
			}

			// This returns false when the item exists but its property is not a SizeCfgProperty,
			// for example a font item. In that case sizableItem is still set.
			size = sizableItem.CfgProperty as SizeCfgProperty;
            return size != null;
		}

		public bool GetFontCfgProperty(string identifier, out SizableItem sizableItem, out FontCfgProperty font)
		{
			if (!GetSizableItem(identifier, out sizableItem))
			{
				font = null;
				return false;
			}

			font = sizableItem.CfgProperty as FontCfgProperty;
            return font != null;

        }
    }
}
