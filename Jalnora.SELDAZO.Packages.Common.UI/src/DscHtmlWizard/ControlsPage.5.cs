/*
 * A wizard page for form controls that shows only the form-control item groups from the shared
 * state. On activation it points the preview provider at the selected layout set's non-grid sample
 * before the base activation runs.
 */
using System.Collections.Generic;
using System.Linq;
using LanviRa.KBUtilities.DesignSystemConfiguration;
using LanviRa.Utils;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.Preview;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
    public class ControlsPage : SpacingPage
    {
        #region Constructor
        public ControlsPage(State result) : base(result)
        { }
        #endregion
        public override string Description => "Form controls";

        public override IEnumerable<ItemsGroup> ItemsGroups => Result.ItemsGroups.Where(x => x.Category == ItemCategory.FormControl);
        #region Overrides
        public override void OnActivate()
        {
            // If the selected layout set has no non-grid sample layout, the null-conditional calls
            // give null, so null goes into the content placeholder and is passed as the General
            // sample.
            Helpers.CheckMasterPage(Result);
            ((LanviRaPreviewProvider)Result.PreviewProvider).ObjectInContentPlaceHolder = Result.SelectedWebLayoutSet.NonGridSampleLayout?.Get(Context.Model);
            ((LanviRaPreviewProvider)Result.PreviewProvider).ClearSampleComponents();
            ((LanviRaPreviewProvider)Result.PreviewProvider).AddSampleComponent("General", Result.SelectedWebLayoutSet.NonGridSampleLayout?.FormComponentSample(Context.Model));
            base.OnActivate();
        }
        #endregion
    }
}
