/*
 * Wizard page for headers and footers that reuses SpacingPage behavior but shows only item groups
 * in the Layout category. When the page is activated, it checks the master page, then puts the
 * non-grid sample layout into the preview's content placeholder. It also replaces the preview's
 * sample components with a form sample and a grid sample before the base activation runs.
 */
namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
    using System.Collections.Generic;
    using LanviRa.Utils;
    using LanviRa.Utils.DesignSystemCfg;
    using LanviRa.Utils.UI.HtmlWizard;
    using System.Linq;
    using Jalnora.Genexus.Common.Objects;

    public class HeadersAndFootersPage : SpacingPage
    {
        public HeadersAndFootersPage(State result)
            : base(result)
        {
        }

        public override string Description => "Headers and footers";

        public override void OnActivate()
        {
            Helpers.CheckMasterPage(Result);

            Result.PreviewProvider.ObjectInContentPlaceHolder = (WebPanel)Result.SelectedWebLayoutSet.NonGridSampleLayout.Get(Context.Model);

            // General page components
            Result.PreviewProvider.ClearSampleComponents();
            // If NonGridSampleLayout is null, the null-conditional passes null as this component
            // instead of throwing.
            Result.PreviewProvider.AddSampleComponent("General",
                (WebPanel)Result.SelectedWebLayoutSet.NonGridSampleLayout?.FormComponentSample(Context.Model));
            Result.PreviewProvider.AddSampleComponent("SubWW",
                (WebPanel)Result.SelectedWebLayoutSet.NonGridSampleLayout?.GridComponentSample(Context.Model));

            // The base activation runs last, after the preview object and sample components have
            // been set.
            base.OnActivate();
        }

        /// <summary>
        /// Filters the shared item groups so this page lists only those whose Category is Layout.
        /// </summary>
        public override IEnumerable<ItemsGroup> ItemsGroups =>
            Result.ItemsGroups.Where(x => x.Category == ItemCategory.Layout);
    }
}
