/*
 * Wizard page for grids that lists only the item groups in the Grids category. On activation it
 * checks the master page and shows the grid sample layout in the preview. It then keeps a single
 * "SubWW" grid sample as the only sample component before running the base activation.
 */
using LanviRa.KBUtilities.DesignSystemConfiguration;
using LanviRa.Utils;
using LanviRa.Utils.DesignSystemCfg;
using System.Collections.Generic;
using System.Linq;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public class GridsPage : SpacingPage
	{
		public GridsPage(State result) : base(result)
		{
		}

		public override string Description => "Grids";

		public override IEnumerable<ItemsGroup> ItemsGroups
		{
			get
			{
				return Result.ItemsGroups.Where(x => x.Category == ItemCategory.Grids);
			}
		}

		public override void OnActivate()
		{
			Helpers.CheckMasterPage(Result);
			Result.PreviewProvider.ObjectInContentPlaceHolder = Result.SelectedWebLayoutSet.GridSampleLayout?.Get(Context.Model);
			// Clearing first means the SubWW grid sample replaces whatever samples an earlier page
			// added.
			Result.PreviewProvider.ClearSampleComponents();
			Result.PreviewProvider.AddSampleComponent("SubWW", Result.SelectedWebLayoutSet.GridSampleLayout?.GridComponentSample(Context.Model));
			base.OnActivate();
		}
	}
}
