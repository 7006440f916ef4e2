/*
 * A wizard page that lists only the item groups in the HeadersAndFooters category. When the page
 * opens, it checks the master page first. It then fills the preview with the selected layout set's
 * non-grid sample layout and two sample components, and the base activation runs last.
 */
using System.Linq;
using System.Collections.Generic;
using LanviRa.Utils.DesignSystemCfg;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
    public class HeadersAndFootersPage : SpacingPage
    {
        public HeadersAndFootersPage(Result result)
            : base(result)
        {
        }

        public override string Description
        {
            get { return "Headers and footers"; }
        }

        public override void OnActivate()
        {
            // The master page check comes before any preview setup, and base.OnActivate runs only
            // after the preview holds the sample layout and components.
            Helpers.CheckMasterPage(this.Result);
            this.Result.PreviewProvider.ObjectInContentPlaceHolder = this.Result.SelectedWebLayoutSet.NonGridSampleLayout.Get(LanviRa.Utils.Context.Model);
            // The samples are cleared before adding, so the only entries added after the clear are
            // the form sample, under the key General, and the grid sample, under SubWW.
            this.Result.PreviewProvider.ClearSampleComponents();
            this.Result.PreviewProvider.AddSampleComponent("General", this.Result.SelectedWebLayoutSet.NonGridSampleLayout?.FormComponentSample(LanviRa.Utils.Context.Model));
            this.Result.PreviewProvider.AddSampleComponent("SubWW", this.Result.SelectedWebLayoutSet.NonGridSampleLayout?.GridComponentSample(LanviRa.Utils.Context.Model));
            base.OnActivate();
        }

        public override IEnumerable<ItemsGroup> ItemsGroups
        {
            get
            {
                // Where filters lazily, so Result.ItemsGroups is read again each time the returned
                // sequence is enumerated.
                return this.Result.ItemsGroups.Where(x => x.Category == ItemCategory.HeadersAndFooters);
            }
        }
    }
}
