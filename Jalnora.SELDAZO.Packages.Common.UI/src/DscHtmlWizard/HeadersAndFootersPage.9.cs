/*
 * A wizard page for header and footer spacing that reuses SpacingPage and narrows it to a subset
 * of item groups. When the page is activated, it checks the master page and then points the
 * preview at the selected layout set's non-grid sample before the base activation runs.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Packages.GeneXusUI.BulkStyling;
using Artech.Packages.GeneXusUI.BulkStyling.Wizards.ColorScheme.ColorSchemeConfiguration;
using LanviRa.Utils;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.Preview;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public class HeadersAndFootersPage : SpacingPage
	{
		public override string Description
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "Headers and footers";
			}
		}

		public override IEnumerable<ItemsGroup> ItemsGroups
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// A group is kept only if its Category equals default(ItemCategory), which is the
				// enum's zero value. Groups in any other category are left for other pages.
				return base.Result.ItemsGroups.Where(x => x.Category == default(ItemCategory));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public HeadersAndFootersPage(State result) : base(result)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void OnActivate()
		{
			// The master page is checked before the preview is set up.
			Helpers.CheckMasterPage(base.Result);
			base.Result.PreviewProvider.ObjectInContentPlaceHolder = base.Result.SelectedWebLayoutSet.NonGridSampleLayout.Get(Context.Model);
			// The preview's sample components are cleared before the "General" form sample and the
			// "SubWW" grid sample are added from the same non-grid layout.
			base.Result.PreviewProvider.ClearSampleComponents();
			base.Result.PreviewProvider.AddSampleComponent("General", base.Result.SelectedWebLayoutSet.NonGridSampleLayout?.FormComponentSample(Context.Model));
			base.Result.PreviewProvider.AddSampleComponent("SubWW", base.Result.SelectedWebLayoutSet.NonGridSampleLayout?.GridComponentSample(Context.Model));
			// The base activation runs last, after the preview provider has been configured.
			base.OnActivate();
		}
	}
}
