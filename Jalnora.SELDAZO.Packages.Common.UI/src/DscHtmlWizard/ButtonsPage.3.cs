/*
 * Sets up the wizard's button-styling step: activation checks the master page, points the preview
 * at the selected layout set's non-grid sample, swaps the sample components for one form-component
 * sample, then runs the spacing page's activation.
 */
using System.Collections.Generic;
using System.Linq;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Wizards;
using Jalnora.Genexus.Common.Objects;
using LanviRa.KBUtilities.DesignSystemConfiguration;
using LanviRa.Utils;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.UI.ModernUI;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
    public class ButtonsPage : SpacingPage
    {
        public ButtonsPage(State result) : base(result) { }

        public override string Description { get { return "Buttons"; } }

        public override void OnActivate()
        {
            Helpers.CheckMasterPage(Result);

            Result.PreviewProvider.ObjectInContentPlaceHolder = (WebPanel)Result.SelectedWebLayoutSet.NonGridSampleLayout.Get(Context.Model);

            Result.PreviewProvider.ClearSampleComponents();

            Result.PreviewProvider.AddSampleComponent("General", (WebPanel)Result.SelectedWebLayoutSet.NonGridSampleLayout?.FormComponentSample(Context.Model));

            base.OnActivate();
        }

        /// <summary>
        /// Where is lazy, so each enumeration filters Result.ItemsGroups afresh, keeping only
        /// button-category groups.
        /// </summary>
        public override IEnumerable<ItemsGroup> ItemsGroups { get { return Result.ItemsGroups.Where(x => x.Category == ItemCategory.Button); } }
    }
}
