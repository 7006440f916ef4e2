/*
 * Wizard page that lists only the form-control item groups and, each time it is activated, loads
 * the selected layout set's non-grid sample layout into the preview before the inherited
 * activation runs.
 */
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects; 
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.Preview;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public class ControlsPage : SpacingPage
	{
		public ControlsPage(State result) : base(result)
		{
		}

		public override string Description => "Form controls";

		public override IEnumerable<ItemsGroup> ItemsGroups => Result.ItemsGroups.Where(
			x => x.Category == ItemCategory.FormControl);

		public override void OnActivate()
		{
			Helpers.CheckMasterPage(Result);

			Result.PreviewProvider.ObjectInContentPlaceHolder = Result.SelectedWebLayoutSet.NonGridSampleLayout?.Get(LanviRa.Utils.Context.Model);
			// Clearing first means the single General sample replaces whatever components an
			// earlier page added to the shared preview.
			Result.PreviewProvider.ClearSampleComponents();
			Result.PreviewProvider.AddSampleComponent("General",
				Result.SelectedWebLayoutSet.NonGridSampleLayout?.FormComponentSample(LanviRa.Utils.Context.Model));

			base.OnActivate();
		}
	}
}
