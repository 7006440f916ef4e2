/*
 * Wizard page for master-page headers and footers. On activation it checks the master page and
 * fills the preview's content placeholder with the non-grid sample layout. It then registers the
 * form and grid samples and shows only master-page item groups.
 */
using System.Collections.Generic;
using System.Linq;
using LanviRa.Utils;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.Preview;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public class HeadersAndFootersPage : SpacingPage
	{
		public HeadersAndFootersPage(State result) : base(result)
		{
		}
		public override string Description
		{
			get { return "Headers and footers"; }
		}
		public override void OnActivate()
		{
			Helpers.CheckMasterPage(Result);
			((LanviRaPreviewProvider) Result.PreviewProvider).ObjectInContentPlaceHolder =
				Result.SelectedWebLayoutSet.NonGridSampleLayout.Get(Context.Model);
			((LanviRaPreviewProvider) Result.PreviewProvider).ClearSampleComponents();
			((LanviRaPreviewProvider) Result.PreviewProvider).AddSampleComponent("General",
				Result.SelectedWebLayoutSet.NonGridSampleLayout == null
					? null :
					Result.SelectedWebLayoutSet.NonGridSampleLayout.FormComponentSample(Context.Model));
			((LanviRaPreviewProvider) Result.PreviewProvider).AddSampleComponent("SubWW",
				Result.SelectedWebLayoutSet.NonGridSampleLayout == null
					? null :
					Result.SelectedWebLayoutSet.NonGridSampleLayout.GridComponentSample(Context.Model));


			// Base activation runs last, after the preview is set up.
			base.OnActivate();
		}
		public override IEnumerable<ItemsGroup> ItemsGroups
		{
			get {
				// Where is lazy, so each read filters the current Result.ItemsGroups again.
				return Result.ItemsGroups.Where(x => x.Category == ItemCategory.MasterPage);
			}
		}
	}
}
