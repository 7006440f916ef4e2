/*
 * Wizard page for headers and footers. On activation it runs Helpers.CheckMasterPage, points the
 * preview at the layout set's non-grid sample web panel with a form sample and a grid sample, and
 * lists only layout-category item groups.
 */
using System.Collections.Generic;
using System.Linq;
using Artech.Genexus.Common.Objects;
using LanviRa.Utils;
using LanviRa.Utils.DesignSystemCfg;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
    public class HeadersAndFootersPage : SpacingPage
    {
        public HeadersAndFootersPage(Result result) : base(result)
        {
        }

        public override string Description => "Headers and footers";

        public override void OnActivate()
        {
            Helpers.CheckMasterPage(Result);

            Result.PreviewProvider.ObjectInContentPlaceHolder =
                (WebPanel)Result.SelectedWebLayoutSet.NonGridSampleLayout.Get(Context.Model);

            // Clearing first leaves the preview holding only the two samples added below.
            Result.PreviewProvider.ClearSampleComponents();

            Result.PreviewProvider.AddSampleComponent("General", Result.SelectedWebLayoutSet.NonGridSampleLayout?.FormComponentSample(Context.Model));
            Result.PreviewProvider.AddSampleComponent("SubWW", Result.SelectedWebLayoutSet.NonGridSampleLayout?.GridComponentSample(Context.Model));

            base.OnActivate();
        }

        /// <summary>
        /// Keeps only the groups whose Category is Layout; Where is deferred, so the filter runs
        /// again each time the sequence is enumerated.
        /// </summary>
        public override IEnumerable<ItemsGroup> ItemsGroups =>
            Result.ItemsGroups.Where(x => x.Category == ItemCategory.Layout);
    }
}
