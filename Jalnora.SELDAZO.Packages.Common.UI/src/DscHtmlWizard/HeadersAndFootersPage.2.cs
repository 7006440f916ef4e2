/*
 * Header and footer page of the wizard: it keeps SpacingPage's behavior but shows only
 * HeaderFooter item groups, and on activation it loads the preview with samples from the selected
 * layout set.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using LanviRa.Utils;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.KBUtilities.DesignSystemConfiguration;
using LanviRa.Utils.Preview;
using DesignSystemConfiguration_Helpers = LanviRa.KBUtilities.DesignSystemConfiguration.Helpers;
using DesignSystemConfiguration_State = LanviRa.KBUtilities.DesignSystemConfiguration.State;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public class HeadersAndFootersPage : SpacingPage
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public HeadersAndFootersPage(DesignSystemConfiguration_State result) : base(result) { }
		public override string Description
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return "Headers and footers"; }
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void OnActivate()
		{
			DesignSystemConfiguration_Helpers.CheckMasterPage(Result);
			LanviRaPreviewProvider previewProvider = Result.PreviewProvider;
			// The non-grid sample layout fills the content placeholder, and the sample list is
			// cleared so that each activation rebuilds it.
			previewProvider.ObjectInContentPlaceHolder = Result.SelectedWebLayoutSet.NonGridSampleLayout.Get(Context.Model);
			previewProvider.ClearSampleComponents();
			var headerFromGrid = Result.SelectedWebLayoutSet.NonGridSampleLayout?.FormComponentSample(Context.Model);
			// The form sample is added under "General" and the grid sample under "SubWW", and
			// base.OnActivate runs only after this.
			previewProvider.AddSampleComponent("General", headerFromGrid);
			var footerFromGrid = Result.SelectedWebLayoutSet.NonGridSampleLayout?.GridComponentSample(Context.Model);
			previewProvider.AddSampleComponent("SubWW", footerFromGrid);
			base.OnActivate();
		}
		public override IEnumerable<ItemsGroup> ItemsGroups
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Where is lazy, so the filter runs again on each enumeration.
				return Result.ItemsGroups.Where(x => x.Category == ItemCategory.HeaderFooter);
			}
		}
	}
}
