/*
 * Wizard page for the form-control items. It narrows the shared state's item groups to the
 * FormControls category. When activated, it checks the master page and puts the non-grid sample
 * layout into the preview's content placeholder. It then replaces the preview's sample components
 * with a single "General" form sample before the base activation runs.
 */
namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	using System.Collections.Generic;
	using System.Linq;
	using LanviRa.KBUtilities.DesignSystemConfiguration;
	using Jalnora.Architecture.UI.Framework.Services;
	using LanviRa.Utils;
	using Jalnora.Common.Controls;
	using System.Windows.Forms;
	using LanviRa.Resources;
	using LanviRa.Utils.DesignSystemCfg;
	using Jalnora.Architecture.Common.Services;
	using Jalnora.SELDAZO.Common;
	using CefSharp;

	public class ControlsPage : SpacingPage
	{
		public ControlsPage(LanviRa.KBUtilities.DesignSystemConfiguration.State result) : base(result) { }

		public override string Description
		{
			get
			{
				return "Form controls";
			}
		}

		public override IEnumerable<ItemsGroup> ItemsGroups
		{
			get { return Result.ItemsGroups.Where(x => x.Category == ItemCategory.FormControls); }
		}

		public override void OnActivate()
		{
			LanviRa.KBUtilities.DesignSystemConfiguration.Helpers.CheckMasterPage(Result);

			// If the selected layout set has no non-grid sample layout, the null-conditional sets
			// the placeholder object to null instead of throwing, and the sample added below is
			// null too.
			Result.PreviewProvider.ObjectInContentPlaceHolder = Result.SelectedWebLayoutSet.NonGridSampleLayout?.Get(Context.Model);
			// Clearing before adding leaves only this page's sample in the preview.
			Result.PreviewProvider.ClearSampleComponents();

			Result.PreviewProvider.AddSampleComponent("General", Result.SelectedWebLayoutSet.NonGridSampleLayout?.FormComponentSample(Context.Model));

			// The base activation runs last, once the preview provider has been set up.
			base.OnActivate();
		}
	}
}
