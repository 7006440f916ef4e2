/*
 * Wizard page for form controls that lists only the item groups in the FormControls category. On
 * activation it checks the master page and points the preview at the non-grid sample layout. It
 * then replaces the sample components with one "General" form sample before running the base
 * activation.
 */
using LanviRa.KBUtilities.DesignSystemConfiguration;
using LanviRa.Utils;
using LanviRa.Utils.DesignSystemCfg;
using System.Collections.Generic;
using System.Linq;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public class ControlsPage : SpacingPage
	{
		public ControlsPage(State result) : base(result)
		{
		}

		public override string Description => "Form controls";

		public override IEnumerable<ItemsGroup> ItemsGroups
		{
			get
			{
				return Result.ItemsGroups.Where(x => x.Category == ItemCategory.FormControls);
			}
		}

		public override void OnActivate()
		{
			Helpers.CheckMasterPage(Result);
			// If NonGridSampleLayout is null, the preview content becomes null instead of the call
			// throwing.
			Result.PreviewProvider.ObjectInContentPlaceHolder = Result.SelectedWebLayoutSet.NonGridSampleLayout?.Get(Context.Model);
			Result.PreviewProvider.ClearSampleComponents();
			Result.PreviewProvider.AddSampleComponent("General", Result.SelectedWebLayoutSet.NonGridSampleLayout?.FormComponentSample(Context.Model));
			base.OnActivate();
		}
	}
}
