/*
 * Grid counterpart of the controls page: it keeps only Grids-category item groups. On activation
 * it fills the shared preview from the grid sample layout, with one "SubWW" sample, before base
 * activation.
 */
using LanviRa.KBUtilities.DesignSystemConfiguration;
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

        public override IEnumerable<ItemsGroup> ItemsGroups => this.Result.ItemsGroups.Where(x => x.Category == ItemCategory.Grids);

        public override void OnActivate()
        {
            Helpers.CheckMasterPage(Result);
            Result.PreviewProvider.ObjectInContentPlaceHolder = Result.SelectedWebLayoutSet.GridSampleLayout?.Get(LanviRa.Utils.Context.Model);
            Result.PreviewProvider.ClearSampleComponents();
            // Clearing first leaves the grid sample as the only registered component; a missing
            // grid sample layout passes null here.
            Result.PreviewProvider.AddSampleComponent("SubWW", Result.SelectedWebLayoutSet.GridSampleLayout?.GridComponentSample(LanviRa.Utils.Context.Model));

            base.OnActivate();
        }
    }
}
