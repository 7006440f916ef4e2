/*
 * Defines the headers and footers page of the design system wizard. It reuses the spacing page but
 * keeps only the vertical item groups. When the page is activated, it checks the master page and
 * fills the preview with the layout set's non-grid sample layout and two sample components.
 */
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.Preview;
using System.Collections.Generic;
using System.Linq;
using Artech.Genexus.Common.Objects;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public class HeadersAndFootersPage : SpacingPage 
	{
		public HeadersAndFootersPage(State result) : base(result)
		{ 
		}

		public override string Description
		{
			get
			{
				return "Headers and footers";
			}
		}

		public override System.Collections.Generic.IEnumerable<LanviRa.Utils.DesignSystemCfg.ItemsGroup> ItemsGroups //Only vertical in spacings
		{
			get
			{
				// The filter is lazy, so it reflects the contents of Result.ItemsGroups each time
				// the sequence is enumerated.
				return Result.ItemsGroups.Where(x => x.Category == LanviRa.Utils.DesignSystemCfg.ItemCategory.Vertical);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void OnActivate()
		{
			Helpers.CheckMasterPage(Result);

			// If the layout set has no NonGridSampleLayout, the null-conditional calls return null
			// for the placeholder object and for both sample components.
			Result.PreviewProvider.ObjectInContentPlaceHolder = Result.SelectedWebLayoutSet.NonGridSampleLayout?.Get(LanviRa.Utils.Context.Model);
			// Clears the existing samples first, so that only the General and SubWW samples remain
			// before the base activation runs.
			Result.PreviewProvider.ClearSampleComponents();
			Result.PreviewProvider.AddSampleComponent("General", Result.SelectedWebLayoutSet.NonGridSampleLayout?.FormComponentSample(LanviRa.Utils.Context.Model));
			Result.PreviewProvider.AddSampleComponent("SubWW", Result.SelectedWebLayoutSet.NonGridSampleLayout?.GridComponentSample(LanviRa.Utils.Context.Model));


			base.OnActivate();
		}
	}
}
