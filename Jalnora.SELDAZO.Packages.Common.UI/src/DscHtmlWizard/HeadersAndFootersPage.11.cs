/*
 * Wizard page for headers and footers that checks the master page, then fills the preview with the
 * web layout set's non-grid sample layout and two sample components, "General" and "SubWW". It
 * lists only Page-category item groups.
 */
using System.Collections.Generic;
using System.Linq;
using LanviRa.Utils;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.UI.HtmlWizard;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public class HeadersAndFootersPage : SpacingPage
	{
		public HeadersAndFootersPage(State result) : base(result)
		{
		}

		public override string Description
		{
			get { return "Headers and footers"; }
		}

		public override void OnActivate()
		{
			Helpers.CheckMasterPage(Result);
			// If NonGridSampleLayout is null, the placeholder object and both sample components
			// below are set to null instead of throwing.
			Result.PreviewProvider.ObjectInContentPlaceHolder = Result.SelectedWebLayoutSet.NonGridSampleLayout?.Get(Context.Model);
			Result.PreviewProvider.ClearSampleComponents();
			Result.PreviewProvider.AddSampleComponent("General", Result.SelectedWebLayoutSet.NonGridSampleLayout?.FormComponentSample(Context.Model));
			Result.PreviewProvider.AddSampleComponent("SubWW", Result.SelectedWebLayoutSet.NonGridSampleLayout?.GridComponentSample(Context.Model));
			base.OnActivate();
		}

		/// <summary>
		/// The filter is applied each time the property is read, not once at construction.
		/// </summary>
		public override IEnumerable<ItemsGroup> ItemsGroups =>
			Result.ItemsGroups.Where(x => x.Category == ItemCategory.Page);
	}
}
