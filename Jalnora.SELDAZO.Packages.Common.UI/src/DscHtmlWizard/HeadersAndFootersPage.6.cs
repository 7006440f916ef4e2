/*
 * Wizard page for header and footer settings that reuses the spacing page's behaviour but limits
 * it to header and footer item groups. On activation it checks the master page, points the shared
 * preview provider at the selected layout set's non-grid sample layout, and replaces the sample
 * components. The base activation runs last, after the preview is set up.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common.Objects;
using LanviRa.Utils;
using LanviRa.Utils.UI.HtmlWizard;
using System.Linq;
using System.Windows.Forms;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using LanviRa.Utils.DesignSystemCfg;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
    public class HeadersAndFootersPage : SpacingPage
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public HeadersAndFootersPage(State result) : base(result)
        {
        }

        public override string Description
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return "Headers and footers";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void OnActivate()
        {
            // The master page check comes before any preview setup.
            Helpers.CheckMasterPage(this.Result);
            this.Result.PreviewProvider.ObjectInContentPlaceHolder = this.Result.SelectedWebLayoutSet.NonGridSampleLayout.Get(Context.Model);
            // Clears the samples left by other pages first, so only the two added below are shown.
            this.Result.PreviewProvider.ClearSampleComponents();
            // Adds two samples built from the same non-grid sample layout, a form sample under
            // "General" and a grid sample under "SubWW".
            this.Result.PreviewProvider.AddSampleComponent("General", this.Result.SelectedWebLayoutSet.NonGridSampleLayout?.FormComponentSample(Context.Model));
            this.Result.PreviewProvider.AddSampleComponent("SubWW", this.Result.SelectedWebLayoutSet.NonGridSampleLayout?.GridComponentSample(Context.Model));
            base.OnActivate();
        }

        public override IEnumerable<ItemsGroup> ItemsGroups
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // The filter is lazy, so each enumeration reads Result.ItemsGroups as it is at
                // that moment and keeps only the HeaderFooter category.
                return Result.ItemsGroups.Where(x => x.Category == ItemCategory.HeaderFooter);
            }
        }
    }
}
