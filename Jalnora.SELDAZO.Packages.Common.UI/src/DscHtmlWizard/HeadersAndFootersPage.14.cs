/*
 * A wizard page for headers and footers that inherits the spacing page behaviour but lists only
 * header-category item groups. On activation it checks the master page and loads the non-grid
 * sample layout into the preview, along with a form sample and a grid sample.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Jalnora.Genexus.Common.Objects;
using LanviRa.Utils;
using LanviRa.Utils.DesignSystemCfg;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public class HeadersAndFootersPage : SpacingPage
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public HeadersAndFootersPage(State result)
			: base(result)
		{
		}

		public override string Description
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "Headers and footers";
			}
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void OnActivate()
		{
			Helpers.CheckMasterPage(Result);
			Result.PreviewProvider.ObjectInContentPlaceHolder = Result.SelectedWebLayoutSet.NonGridSampleLayout.Get(Context.Model);
			// Old samples are cleared first, so activating the page again does not stack
			// duplicates.
			Result.PreviewProvider.ClearSampleComponents();
			Result.PreviewProvider.AddSampleComponent("General", Result.SelectedWebLayoutSet.NonGridSampleLayout?.FormComponentSample(Context.Model));
			// The form sample is added under "General" and the grid sample under "SubWW".
			Result.PreviewProvider.AddSampleComponent("SubWW", Result.SelectedWebLayoutSet.NonGridSampleLayout?.GridComponentSample(Context.Model));
			// The base activation runs after the preview is configured.
			base.OnActivate();
		}

		public override IEnumerable<ItemsGroup> ItemsGroups => Result.ItemsGroups.Where(x => x.Category == ItemCategory.Header);
	}
}
