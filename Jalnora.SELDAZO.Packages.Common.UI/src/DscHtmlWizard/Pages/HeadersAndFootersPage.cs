/*
 * Wizard page for header and footer settings, built on SpacingPage. On activation it checks the
 * master page, shows the selected layout set's non-grid sample in the preview, and swaps in that
 * sample's form and grid components before base.OnActivate runs. Only header-and-footer item
 * groups are listed.
 */
using System.Collections.Generic;
using System.Linq;
using LanviRa.KBUtilities.DesignSystemConfiguration;
using LanviRa.Utils;
using LanviRa.Utils.DesignSystemCfg;
using static LanviRa.KBUtilities.DesignSystemConfiguration.Helpers;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard.Pages
{
	public class HeadersAndFootersPage : SpacingPage
	{
		public HeadersAndFootersPage( State result) : base(result)
		{

		}

		public override string Description { get => "Headers and footers"; }

		public override void OnActivate()
		{
			CheckMasterPage(Result);
			// If the layout set has no non-grid sample, the ?. operators pass null for the content
			// and for both sample components.
			Result.PreviewProvider.ObjectInContentPlaceHolder = Result.SelectedWebLayoutSet.NonGridSampleLayout?.Get(Context.Model);
			Result.PreviewProvider.ClearSampleComponents();
			Result.PreviewProvider.AddSampleComponent("General", Result.SelectedWebLayoutSet.NonGridSampleLayout?.FormComponentSample(Context.Model));
			Result.PreviewProvider.AddSampleComponent("SubWW", Result.SelectedWebLayoutSet.NonGridSampleLayout?.GridComponentSample(Context.Model));
			base.OnActivate();
		}

		public override IEnumerable<ItemsGroup> ItemsGroups 
			=> Result.ItemsGroups.Where(x => x.Category == ItemCategory.HeaderAndFooter);
	}	
}
