using LanviRa.Utils.Preview;
using LanviRa.Utils;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.KBUtilities.DesignSystemConfiguration;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
    public class ButtonsPage : SpacingPage
    {
        public ButtonsPage(State result) : base(result)
        {

        }
        public override string Description
        {
            get
            {
                return "Buttons";
            }
        }

        /// <summary>
        /// Checks the master page before the preview provider is reconfigured. The provider must be
        /// a LanviRaPreviewProvider, or the casts throw. Sample components are cleared before
        /// the single "General" sample is added, so earlier pages' samples do not remain.
        /// </summary>
        public override void OnActivate()
        {
            Helpers.CheckMasterPage(Result);
            Result.PreviewProvider.ObjectInContentPlaceHolder = Result.SelectedWebLayoutSet.NonGridSampleLayout?.Get(Context.Model);
            Result.PreviewProvider.ClearSampleComponents();
            Result.PreviewProvider.AddSampleComponent("General", Result.SelectedWebLayoutSet.NonGridSampleLayout?.FormComponentSample(Context.Model));
            base.OnActivate();
        }

        /// <summary>
        /// Only the button items are listed on this page.
        /// </summary>
        public override IEnumerable<ItemsGroup> ItemsGroups
        {
            get
            {
                return Result.ItemsGroups.Where(x => x.Category == ItemCategory.Buttons);
            }
        }
    }
}
