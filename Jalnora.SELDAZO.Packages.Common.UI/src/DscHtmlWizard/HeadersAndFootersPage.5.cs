/*
 * Wizard page for header and footer spacing that reuses SpacingPage and shows only item groups in
 * the Header category. When activated, it checks the master page and points the preview at the web
 * layout set's non-grid sample layout. It replaces the preview's sample components with a form
 * sample under "General" and a grid sample under "SubWW", then runs the base activation.
 */
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Services;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.UI.Forms.DynamicLayout;
using LanviRa.Utils.DesignSystemCfg;
using Artech.Genexus.Common.Objects;
using LanviRa.Utils.Preview;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	#region HeadersAndFootersPage

	public class HeadersAndFootersPage : SpacingPage
	{
		#region constructor
		public HeadersAndFootersPage(State result) : base(result)
		{

		}
		#endregion

		#region Properties
		public override string Description
		{
			get { return "Headers and footers"; }
		}

		public override IEnumerable<ItemsGroup> ItemsGroups
		{
			get { return Result.ItemsGroups.Where(x => x.Category == ItemCategory.Header); }
		}

		#endregion



		#region Methods
		public override void OnActivate()
		{
			Helpers.CheckMasterPage(Result);

			// The object loaded from the model fills the preview's content placeholder.
			Result.PreviewProvider.ObjectInContentPlaceHolder=Result.SelectedWebLayoutSet.NonGridSampleLayout.Get(LanviRa.Utils.Context.Model);
			// Clears the sample components first, so only the two samples added next remain.
			Result.PreviewProvider.ClearSampleComponents();
			// The null-conditional passes null as the sample when the set has no non-grid sample
			// layout.
			Result.PreviewProvider.AddSampleComponent("General", Result.SelectedWebLayoutSet.NonGridSampleLayout?.FormComponentSample(LanviRa.Utils.Context.Model));
			Result.PreviewProvider.AddSampleComponent("SubWW", Result.SelectedWebLayoutSet.NonGridSampleLayout?.GridComponentSample(LanviRa.Utils.Context.Model));

			base.OnActivate();
		}
        #endregion
    }

    #endregion
}
