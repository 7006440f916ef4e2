/*
 * A wizard page that lists only the items groups whose category is HeaderAndFooter. On activation
 * it checks the master page, shows the non-grid sample layout in the preview, and replaces the
 * preview's sample components with a form sample and a grid sample before running the base
 * activation.
 */
using System.Collections.Generic;
using System.Linq;
using LanviRa.Utils.DesignSystemCfg;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public class HeadersAndFootersPage : SpacingPage
	{
		public HeadersAndFootersPage(State result) : base(result)
		{
		}

		public override string Description => "Headers and footers";

		public override void OnActivate()
		{
			Helpers.CheckMasterPage(Result);
			Result.PreviewProvider.ObjectInContentPlaceHolder = Result.SelectedWebLayoutSet.NonGridSampleLayout.Get(LanviRa.Utils.Context.Model);
			// Clearing first means repeated activations replace the samples instead of adding to
			// them.
			Result.PreviewProvider.ClearSampleComponents();
			Result.PreviewProvider.AddSampleComponent("General", Result.SelectedWebLayoutSet.NonGridSampleLayout?.FormComponentSample(LanviRa.Utils.Context.Model));
			Result.PreviewProvider.AddSampleComponent("SubWW", Result.SelectedWebLayoutSet.NonGridSampleLayout?.GridComponentSample(LanviRa.Utils.Context.Model));
			base.OnActivate();
		}

		/// <summary>
		/// Evaluated lazily, so each enumeration reflects the current Result.ItemsGroups.
		/// </summary>
		public override IEnumerable<ItemsGroup> ItemsGroups => Result.ItemsGroups.Where(x => x.Category == ItemCategory.HeaderAndFooter);
	}
}
