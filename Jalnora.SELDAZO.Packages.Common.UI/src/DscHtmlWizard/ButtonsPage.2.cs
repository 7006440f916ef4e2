/*
 * Builds the "Buttons" wizard page: on activation it checks the master page, previews the selected
 * layout set's non-grid sample panel with only its form component sample as "General", then runs
 * base activation; it lists only button-category item groups.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using LanviRa.KBUtilities.DesignSystemConfiguration;
using LanviRa.Resources;
using LanviRa.Utils;
using LanviRa.Utils.DesignSystemCfg;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
    public class ButtonsPage : SpacingPage
    {
        public ButtonsPage(State result) : base(result)
        {
        }

        public override string Description
        {
            get { return "Buttons"; }
        }

        public override void OnActivate()
        {
            Helpers.CheckMasterPage(Result);

            Result.PreviewProvider.ObjectInContentPlaceHolder =
                Result.SelectedWebLayoutSet.NonGridSampleLayout.Get(Context.Model) as WebPanel;
            // Clearing before adding leaves "General" as the sole sample component.
            Result.PreviewProvider.ClearSampleComponents();
            Result.PreviewProvider.AddSampleComponent("General",
                Result.SelectedWebLayoutSet.NonGridSampleLayout?
                    .FormComponentSample(Context.Model) as WebPanel);
            base.OnActivate();
        }

        public override IEnumerable<ItemsGroup> ItemsGroups
        {
            get
            {
                // The filter runs lazily over the shared Result and keeps its group order.
                return this.Result.ItemsGroups.Where(x => x.Category == ItemCategory.ButtonsComp);
            }
        }
    }
}
