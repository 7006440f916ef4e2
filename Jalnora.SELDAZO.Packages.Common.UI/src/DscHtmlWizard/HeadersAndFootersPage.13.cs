/*
 * Wizard page that keeps SpacingPage behaviour but lists only Header groups, and on activation
 * fills the preview with the selected layout set's non-grid sample layout.
 */
using LanviRa.Utils;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.UI.HtmlWizard;
using System.Collections.Generic;
using System.Linq;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
    public class HeadersAndFootersPage : SpacingPage
    {
        public HeadersAndFootersPage(State result)
            : base(result)
        {
        }
        public override string Description
        {
            get { return "Headers and footers"; }
        }


        public override void OnActivate()
        {
            Helpers.CheckMasterPage(Result);
            // If NonGridSampleLayout is null, the ?. operator yields null, so the placeholder and
            // both sample components get null rather than throwing.
            Result.PreviewProvider.ObjectInContentPlaceHolder = Result.SelectedWebLayoutSet.NonGridSampleLayout?.Get(Context.Model);

            // Clearing first stops samples from an earlier page from staying next to General and
            // SubWW.
            Result.PreviewProvider.ClearSampleComponents();

            Result.PreviewProvider.AddSampleComponent("General", Result.SelectedWebLayoutSet.NonGridSampleLayout?.FormComponentSample(Context.Model));
            Result.PreviewProvider.AddSampleComponent("SubWW", Result.SelectedWebLayoutSet.NonGridSampleLayout?.GridComponentSample(Context.Model));

            // The base runs only after the preview is fully set up.
            base.OnActivate();
        }
        public override IEnumerable<ItemsGroup> ItemsGroups
        {
            get
            {
                // Where is lazy, so the filter runs again over Result.ItemsGroups on each
                // enumeration.
                return Result.ItemsGroups.Where(x => x.Category == ItemCategory.Header);
            }
        }
    }
}
