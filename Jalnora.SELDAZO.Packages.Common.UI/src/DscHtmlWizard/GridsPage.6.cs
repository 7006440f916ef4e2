/*
 * Grid counterpart of the form-controls page: it keeps only grid-category item groups and, on
 * activation, shows the grid sample layout in the preview with one SubWW sample component.
 */
using System.Collections.Generic;
using System.Linq;
using LanviRa.Utils.DesignSystemCfg;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public class GridsPage : SpacingPage
	{
		public GridsPage(State result) : base(result)
		{
		}

		public override string Description => "Grids";

		public override IEnumerable<ItemsGroup> ItemsGroups => Result.ItemsGroups.Where(x =>
			x.Category == ItemCategory.Grid);

		public override void OnActivate()
		{
			Helpers.CheckMasterPage(Result);

			Result.PreviewProvider.ObjectInContentPlaceHolder = Result.SelectedWebLayoutSet.GridSampleLayout
				.Get(LanviRa.Utils.Context.Model);

			// Sample components added by earlier pages are removed so only the SubWW sample
			// remains.
			Result.PreviewProvider.ClearSampleComponents();
			Result.PreviewProvider.AddSampleComponent("SubWW",
				Result.SelectedWebLayoutSet.GridSampleLayout?.GridComponentSample(LanviRa.Utils.Context.Model));

			base.OnActivate();
		}
	}
}
