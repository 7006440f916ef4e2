/*
 * Defines the "Headers and footers" wizard page, a SpacingPage variant. Activation checks the
 * master page, puts the selected layout set's non-grid sample web panel into the preview, and
 * rebuilds the sample components before the base activation runs. Only item groups in the Global
 * category are listed.
 */
using Jalnora.Genexus.Common.Objects;
using LanviRa.Utils;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.UI.HtmlWizard;
using LanviRa.Utils.UI.HtmlWizard.Pages;
using System.Collections.Generic;
using System.Linq;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
    public class HeadersAndFootersPage : SpacingPage
    {
        public HeadersAndFootersPage(Result result) : base(result)
        {
        }

        public override string Description
        {
            get
            {
                return "Headers and footers";
            }
        }

        public override void OnActivate()
        {
            Helpers.CheckMasterPage(Result);

            WebPanel wp = Result.SelectedWebLayoutSet.NonGridSampleLayout.Get(Context.Model);
            Result.PreviewProvider.ObjectInContentPlaceHolder = wp;
            // Clearing first keeps components from an earlier page out of this preview.
            Result.PreviewProvider.ClearSampleComponents();
            WebLayout layout = Result.SelectedWebLayoutSet.NonGridSampleLayout;
            // If the layout is null, the null-conditional call adds a null sample under the
            // "General" name.
            Result.PreviewProvider.AddSampleComponent("General", layout?.FormComponentSample(Context.Model));
            Result.PreviewProvider.AddSampleComponent("SubWW", layout?.GridComponentSample(Context.Model));

            // Base activation runs last, once the preview content is in place.
            base.OnActivate();
        }


        public override IEnumerable<ItemsGroup> ItemsGroups
        {
            get
            {
                // Item groups from other categories are filtered out for this page.
                return Result.ItemsGroups.Where(x => x.Category == ItemCategory.Global);
            }
        }
    }

}
