/*
 * Shows the button settings of the wizard. On activation it checks the master page, loads the
 * selected layout set's non-grid sample into the preview, replaces the preview's samples with one
 * "General" form sample, then runs the base activation. Its item groups are the Buttons-category
 * groups of the shared result.
 */
using System.Collections.Generic;
using System.Linq;
using LanviRa.Utils;
using LanviRa.Resources;
using Jalnora.Common.Framework.Resources;
using Jalnora.Common.Framework;
using Jalnora.Common.Controls;
using System.Windows.Forms;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
    public class ButtonsPage : SpacingPage
    {
        public ButtonsPage(Result result)
            : base(result)
        {
        }

        public override string Description
        {
            get { return "Buttons"; }
        }

        public override void OnActivate()
        {
            Helpers.CheckMasterPage(Result);
            Result.PreviewProvider.ObjectInContentPlaceHolder = Result.SelectedWebLayoutSet.NonGridSampleLayout.Get(Context.Model);
            // Clearing comes before the add, so this page's sample is added into an emptied list.
            Result.PreviewProvider.ClearSampleComponents();
            Result.PreviewProvider.AddSampleComponent("General", Result.SelectedWebLayoutSet.NonGridSampleLayout?.FormComponentSample(Context.Model));
            base.OnActivate();
        }

        public override IEnumerable<LanviRa.Utils.DesignSystemCfg.ItemsGroup> ItemsGroups
        {
            get
            {
                // Where is deferred, so each enumeration filters Result.ItemsGroups as it stands
                // at that moment.
                return Result.ItemsGroups.Where(x => x.Category == LanviRa.Utils.DesignSystemCfg.ItemCategory.Buttons);
            }
        }
    }
}
