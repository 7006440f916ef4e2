/*
 * Sets up the wizard's button settings page: on activation it checks the master page, points the
 * preview at the selected layout set's non-grid sample, makes "General" the only sample component,
 * then runs the spacing page's activation. It lists only item groups in the Buttons category.
 */
using System.Collections.Generic;
using System.Linq;
using LanviRa.Utils.DesignSystemCfg;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard;
using LanviRa.Utils;
using LanviRa.Utils.Preview;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
    public class ButtonsPage : SpacingPage
    {
        public ButtonsPage(Result result) : base(result) { }

        public override string Description
        {
            get
            {
                return "Buttons";
            }
        }

        public override void OnActivate()
        {
            Helpers.CheckMasterPage(this.Result);
            this.Result.PreviewProvider.ObjectInContentPlaceHolder = (WebPanel)this.Result.SelectedWebLayoutSet.NonGridSampleLayout.Get(Context.Model);
            // Clearing before adding leaves "General" as the only sample component, whatever was
            // added before.
            this.Result.PreviewProvider.ClearSampleComponents();
            this.Result.PreviewProvider.AddSampleComponent("General", (WebPanel)this.Result.SelectedWebLayoutSet.NonGridSampleLayout?.FormComponentSample(Context.Model));
            base.OnActivate();
        }

        public override IEnumerable<ItemsGroup> ItemsGroups
        {
            get
            {
                // Where is deferred, so each enumeration re-reads Result.ItemsGroups.
                return this.Result.ItemsGroups.Where(x => x.Category == ItemCategory.Buttons);
            }
        }
    }
}
