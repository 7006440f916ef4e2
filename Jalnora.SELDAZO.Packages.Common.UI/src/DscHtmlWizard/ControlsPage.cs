/*
 * Wizard page that shows only the item groups in the Controls category. On activation it points
 * the shared preview at the non-grid sample layout and registers one "General" sample before the
 * base page activates.
 */
using LanviRa.KBUtilities.DesignSystemConfiguration;
using LanviRa.Utils.DesignSystemCfg;
using System.Collections.Generic;
using System.Linq;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
    public class ControlsPage : SpacingPage
    {
        public ControlsPage(State result) : base(result)
        {
        }

        public override string Description => "Form controls";

        public override IEnumerable<ItemsGroup> ItemsGroups => this.Result.ItemsGroups.Where(x => x.Category == ItemCategory.Controls);

        public override void OnActivate()
        {
            Helpers.CheckMasterPage(Result);
            // The null-conditional leaves the placeholder null when the selected layout set has no
            // non-grid sample.
            Result.PreviewProvider.ObjectInContentPlaceHolder = Result.SelectedWebLayoutSet.NonGridSampleLayout?.Get(LanviRa.Utils.Context.Model);
            Result.PreviewProvider.ClearSampleComponents();
            Result.PreviewProvider.AddSampleComponent("General", Result.SelectedWebLayoutSet.NonGridSampleLayout?.FormComponentSample(LanviRa.Utils.Context.Model));

            base.OnActivate();
        }
    }
}
