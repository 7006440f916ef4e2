/*
 * Wizard page for headers and footers: when activated it checks the master page, then fills the
 * preview with the selected layout set's non-grid sample and two named sample components. It lists
 * only the item groups whose category is Standard.
 */
using Artech.Genexus.Common.Objects;
using LanviRa.Utils;
using LanviRa.Utils.DesignSystemCfg;
using static Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard.Container;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
    public class HeadersAndFootersPage : SpacingPage
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HeadersAndFootersPage(Result result) : base(result) { }

        public override string Description
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return "Headers and footers";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnActivate()
        {
            // Runs before the preview is filled, so the preview uses whatever master page this
            // check leaves in Result.
            Helpers.CheckMasterPage(Result);

            Result.PreviewProvider.ObjectInContentPlaceHolder = Result.SelectedWebLayoutSet.NonGridSampleLayout.Get(Context.Model) as WebPanel;

            // Clearing first stops components from an earlier activation from piling up.
            Result.PreviewProvider.ClearSampleComponents();

            // A component is null when NonGridSampleLayout is null or when the sample is not a
            // WebPanel.
            Result.PreviewProvider.AddSampleComponent("General", Result.SelectedWebLayoutSet.NonGridSampleLayout?.FormComponentSample(Context.Model) as WebPanel);
            Result.PreviewProvider.AddSampleComponent("SubWW", Result.SelectedWebLayoutSet.NonGridSampleLayout?.GridComponentSample(Context.Model) as WebPanel);

            base.OnActivate();
        }

        public override IEnumerable<ItemsGroup> ItemsGroups
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // LINQ runs this filter again on each enumeration, so later changes to
                // Result.ItemsGroups show up.
                return from x in Result.ItemsGroups where x.Category == ItemCategory.Standard select x;
            }
        }
    }
}
