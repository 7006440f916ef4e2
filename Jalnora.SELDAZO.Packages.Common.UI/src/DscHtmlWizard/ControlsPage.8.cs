/*
 * Wizard step for form controls: it shows only the result's item groups in the Controls category
 * and, on activation, points the shared preview at the selected layout set's non-grid sample
 * layout.
 */
using System.Collections.Generic;
using System.Linq;
using Artech.Genexus.Common.Objects;
using LanviRa.Utils;
using LanviRa.Utils.DesignSystemCfg;
using Artech.Architecture.Common.Objects;
using LanviRa.Utils.UI.Controls;
using LanviRa.Utils.UI.HtmlWizard;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public class ControlsPage : SpacingPage
	{
		public ControlsPage(Result result) : base(result)
		{

		}

		public override string Description
		{
			get { return "Form controls"; }
		}

		public override IEnumerable<ItemsGroup> ItemsGroups
		{
			get { return Result.ItemsGroups.Where(x => x.Category == ItemCategory.Controls); }
		}

		public override void OnActivate()
		{
			Helpers.CheckMasterPage(Result);

			// If there is no non-grid sample layout, the null-conditional yields null instead of
			// throwing. Old sample components are cleared before "General" is added, so repeated
			// activations don't pile them up.
			Result.PreviewProvider.ObjectInContentPlaceHolder = Result.SelectedWebLayoutSet.NonGridSampleLayout?.Get(Context.Model);
			Result.PreviewProvider.ClearSampleComponents();
			Result.PreviewProvider.AddSampleComponent("General", Result.SelectedWebLayoutSet.NonGridSampleLayout?.FormComponentSample(Context.Model));
			
			base.OnActivate();
		}
	}
}
