/*
 * Wizard page, built on SpacingPage and titled "Headers and footers". When activated, it checks
 * the master page and fills the preview with the selected web layout set's non-grid sample layout
 * and two sample components, General and SubWW. Its item groups are limited to those in the Header
 * category.
 */
namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
    using LanviRa.Utils;
    using LanviRa.Utils.DesignSystemCfg;
    using LanviRa.Utils.UI.HtmlWizard;
    using System.Collections.Generic;
    using System.Linq;
    public class HeadersAndFootersPage : SpacingPage
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public HeadersAndFootersPage(State result) : base(result) { }

        public override string Description { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        get { return "Headers and footers"; } }
        /// <summary>
        /// Checks the master page first, then sets the preview's placeholder object, clears the
        /// sample components and adds the two samples, all before base.OnActivate runs.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

        public override void OnActivate()
        {
            Helpers.CheckMasterPage(Result);
            Result.PreviewProvider.ObjectInContentPlaceHolder = Result.SelectedWebLayoutSet.NonGridSampleLayout.Get(Context.Model);
            Result.PreviewProvider.ClearSampleComponents();
            // With ?., a null NonGridSampleLayout passes null as the sample instead of calling
            // FormComponentSample, and the SubWW line below handles GridComponentSample the same
            // way.
            Result.PreviewProvider.AddSampleComponent("General", Result.SelectedWebLayoutSet.NonGridSampleLayout?.FormComponentSample(Context.Model));
            Result.PreviewProvider.AddSampleComponent("SubWW", Result.SelectedWebLayoutSet.NonGridSampleLayout?.GridComponentSample(Context.Model));
            base.OnActivate();
        }
        public override IEnumerable<ItemsGroup> ItemsGroups
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // Where is deferred, so the Header filter runs again over Result.ItemsGroups each
                // time the sequence is enumerated.
                return Result.ItemsGroups.Where(x => x.Category == ItemCategory.Header);
            }
        }
    }
}
