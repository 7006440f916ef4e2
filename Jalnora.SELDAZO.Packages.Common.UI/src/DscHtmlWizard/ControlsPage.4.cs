/*
 * Sets up the form-controls step of the design system wizard. It exposes only the item groups in
 * the Control category. On activation it rebuilds the preview around the selected layout set's
 * non-grid sample, then lets the base page activate.
 */
using System.Linq;
using System.Runtime.CompilerServices;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public class ControlsPage : SpacingPage
	{

		[MethodImpl(MethodImplOptions.NoInlining)] public ControlsPage(LanviRa.KBUtilities.DesignSystemConfiguration.State result) : base(result) { }

		public override string Description
		{
			[MethodImpl(MethodImplOptions.NoInlining)] get { return "Form controls"; }
		}

		public override System.Collections.Generic.IEnumerable<LanviRa.Utils.DesignSystemCfg.ItemsGroup> ItemsGroups
		{
			[MethodImpl(MethodImplOptions.NoInlining)] get { return Result.ItemsGroups.Where(x => x.Category == LanviRa.Utils.DesignSystemCfg.ItemCategory.Control); }
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void OnActivate()
		{
			LanviRa.KBUtilities.DesignSystemConfiguration.Helpers.CheckMasterPage(Result);
			Result.PreviewProvider.ObjectInContentPlaceHolder = Result.SelectedWebLayoutSet.NonGridSampleLayout?.Get(LanviRa.Utils.Context.Model);
			// Clearing first leaves General as the only sample component. Without a non-grid
			// sample layout, both the placeholder object and the component are null.
			Result.PreviewProvider.ClearSampleComponents();
			Result.PreviewProvider.AddSampleComponent("General", Result.SelectedWebLayoutSet.NonGridSampleLayout?.FormComponentSample(LanviRa.Utils.Context.Model));
			base.OnActivate();
		}
	}
}
