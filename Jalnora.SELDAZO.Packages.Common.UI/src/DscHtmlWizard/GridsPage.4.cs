/*
 * Sets up the grid step of the same wizard. It keeps only Grid-category item groups. On activation
 * it points the preview at the selected layout set's grid sample and registers its grid component
 * as SubWW before base activation.
 */
using System.Linq;
using System.Runtime.CompilerServices;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public class GridsPage : SpacingPage
	{

		[MethodImpl(MethodImplOptions.NoInlining)] public GridsPage(LanviRa.KBUtilities.DesignSystemConfiguration.State result) : base(result) { }

		public override string Description
		{
			[MethodImpl(MethodImplOptions.NoInlining)] get { return "Grids"; }
		}

		public override System.Collections.Generic.IEnumerable<LanviRa.Utils.DesignSystemCfg.ItemsGroup> ItemsGroups
		{
			[MethodImpl(MethodImplOptions.NoInlining)] get { return Result.ItemsGroups.Where(x => x.Category == LanviRa.Utils.DesignSystemCfg.ItemCategory.Grid); }
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void OnActivate()
		{
			LanviRa.KBUtilities.DesignSystemConfiguration.Helpers.CheckMasterPage(Result);
			Result.PreviewProvider.ObjectInContentPlaceHolder = Result.SelectedWebLayoutSet.GridSampleLayout?.Get(LanviRa.Utils.Context.Model);
			// Clearing before adding leaves SubWW as the single sample component. A missing grid
			// sample layout yields null for both values.
			Result.PreviewProvider.ClearSampleComponents();
			Result.PreviewProvider.AddSampleComponent("SubWW", Result.SelectedWebLayoutSet.GridSampleLayout?.GridComponentSample(LanviRa.Utils.Context.Model));
			base.OnActivate();
		}
	}
}
