/*
 * Wizard page that shows the theme's header and footer item groups, building on the editing
 * behaviour of SpacingPage. On activation, it fills the preview with the selected layout set's
 * non-grid sample: a form sample under "General" and a grid sample under "SubWW".
 */
using System.Collections.Generic;
using System.Linq;
using Artech.Common.Helpers;
using LanviRa.KBUtilities;
using LanviRa.Utils;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.UI.HtmlWizard;


namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public class HeadersAndFootersPage : SpacingPage
	{
		public override void OnActivate()
		{
			// The master page is checked before the preview is built. The sample components are
			// cleared first, so samples from an earlier page do not build up.
			Helpers.CheckMasterPage(Result);
			Result.PreviewProvider.ObjectInContentPlaceHolder = Result.SelectedWebLayoutSet.NonGridSampleLayout.Get(Context.Model);

			Result.PreviewProvider.ClearSampleComponents();

			Result.PreviewProvider.AddSampleComponent("General", Result.SelectedWebLayoutSet.NonGridSampleLayout?.FormComponentSample(Context.Model));
			Result.PreviewProvider.AddSampleComponent("SubWW", Result.SelectedWebLayoutSet.NonGridSampleLayout?.GridComponentSample(Context.Model));

			base.OnActivate();
		}

		public override string Description { get { return "Headers and footers"; } }

		public override IEnumerable<ItemsGroup> ItemsGroups
		{
			get
			{
				// With no theme selected, the page offers no groups and returns null, not an empty
				// sequence. Otherwise the Headers_Footers filter is evaluated lazily each time it
				// is enumerated.
				if (Result.Theme == null)
					return null;
				return Result.Theme.ActualItemsGroups.Where(x => x.Category == ItemCategory.Headers_Footers);

			}

		}
		public HeadersAndFootersPage(Result result) : base(result)
		{
		}

	}


}
