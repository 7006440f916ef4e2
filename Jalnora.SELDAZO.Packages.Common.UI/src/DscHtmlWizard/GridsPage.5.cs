/*
 * A wizard page for grids that shows only the grid item groups from the shared state. On
 * activation it points the preview provider at the selected layout set's grid sample and registers
 * it under the SubWW key, then runs the base activation.
 */
using System.Collections.Generic;
using System.Linq;
using LanviRa.KBUtilities.DesignSystemConfiguration;
using LanviRa.Utils;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.Preview;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public class GridsPage : SpacingPage
    {
        #region Constructor
        public GridsPage(State result) : base(result)
        { }
        #endregion
        public override string Description => "Grids";

        public override IEnumerable<ItemsGroup> ItemsGroups => Result.ItemsGroups.Where(x => x.Category == ItemCategory.Grid);

        #region Overrrides
        public override void OnActivate()
        {
            // The sample list is cleared before the one SubWW sample is added. A missing grid
            // sample layout makes both values null.
            Helpers.CheckMasterPage(Result);
            ((LanviRaPreviewProvider)Result.PreviewProvider).ObjectInContentPlaceHolder = Result.SelectedWebLayoutSet.GridSampleLayout?.Get(Context.Model);
            ((LanviRaPreviewProvider)Result.PreviewProvider).ClearSampleComponents();
            ((LanviRaPreviewProvider)Result.PreviewProvider).AddSampleComponent("SubWW", Result.SelectedWebLayoutSet.GridSampleLayout?.GridComponentSample(Context.Model));
            base.OnActivate();
        }
        #endregion
    }
}
