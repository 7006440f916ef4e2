/*
 * Wizard page for the grid items, working like the form-controls page. It filters the shared
 * state's item groups to the Grids category. When activated, it checks the master page and shows
 * the grid sample layout in the preview's content placeholder. It then swaps the preview samples
 * for one "SubWW" grid sample before calling the base activation.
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
	using CefSharp;

	public class GridsPage : SpacingPage
	{
		public GridsPage(LanviRa.KBUtilities.DesignSystemConfiguration.State result) : base(result) { }

		public override string Description
		{
			get
			{
				return "Grids";
			}
		}

		public override IEnumerable<ItemsGroup> ItemsGroups
		{
			get { return Result.ItemsGroups.Where(x => x.Category == ItemCategory.Grids); }
		}

		public override void OnActivate()
		{
			LanviRa.KBUtilities.DesignSystemConfiguration.Helpers.CheckMasterPage(Result);

			Result.PreviewProvider.ObjectInContentPlaceHolder = Result.SelectedWebLayoutSet.GridSampleLayout.Get(Context.Model);
			Result.PreviewProvider.ClearSampleComponents();

			// The null-conditional passes a null sample here when the layout set has no grid
			// sample layout.
			Result.PreviewProvider.AddSampleComponent("SubWW", Result.SelectedWebLayoutSet.GridSampleLayout?.GridComponentSample(Context.Model));

			base.OnActivate();
		}
	}
}
