/*
 * Builds the headers-and-footers step of the design wizard on top of the spacing step. On
 * activation it checks the master page, shows the selected layout set's non-grid sample layout in
 * the preview with one form sample and one grid sample, then runs the base activation. Its item
 * groups are the shared groups filtered to the headers-and-footers category.
 */
using System.Collections.Generic;
using System.Linq;
using LanviRa.Utils.DesignSystemCfg;
using Artech.Genexus.Common.Objects;
using LanviRa.Utils;
using System.Runtime.CompilerServices;




namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
    public class HeadersAndFootersPage : SpacingPage
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HeadersAndFootersPage(State result) : base(result) {}

        public override string Description
        {
            [MethodImpl(MethodImplOptions.NoInlining)]get { return "Headers and footers"; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnActivate()
        {
            Helpers.CheckMasterPage(Result);
            Result.PreviewProvider.ObjectInContentPlaceHolder = Result.SelectedWebLayoutSet.NonGridSampleLayout.Get(Context.Model);
            // Clearing first leaves only the two samples added below in the preview.
            Result.PreviewProvider.ClearSampleComponents();

            Result.PreviewProvider.AddSampleComponent("General", Result.SelectedWebLayoutSet.NonGridSampleLayout?.FormComponentSample(Context.Model));

            Result.PreviewProvider.AddSampleComponent("SubWW", Result.SelectedWebLayoutSet.NonGridSampleLayout?.GridComponentSample(Context.Model));

            // Base activation runs last, after the preview content is set.
            base.OnActivate();
        }

        public override IEnumerable<ItemsGroup> ItemsGroups
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => Result.ItemsGroups.Where(x => x.Category == ItemCategory.HeadersAndFooters);
        }
}
}
