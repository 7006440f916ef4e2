/*
 * Wizard step for grids that works like the form-controls step: it keeps only the result's item
 * groups in the Grids category and, on activation, previews the selected layout set's grid sample
 * layout.
 */
using System.Collections.Generic;
using System.Linq;
using Artech.Genexus.Common.Objects;
using LanviRa.Utils;
using LanviRa.Utils.DesignSystemCfg;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using LanviRa.Utils.UI.HtmlWizard;
using LanviRa.Utils.UI.Controls;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public class GridsPage : SpacingPage
	{
		public GridsPage(Result result) : base(result)
		{

		}

		public override string Description
		{
			get { return "Grids"; }
		}

		public override IEnumerable<ItemsGroup> ItemsGroups
		{
			get { return Result.ItemsGroups.Where(x => x.Category == ItemCategory.Grids); }
		}

		public override void OnActivate()
		{
			Helpers.CheckMasterPage(Result);

			Result.PreviewProvider.ObjectInContentPlaceHolder = Result.SelectedWebLayoutSet.GridSampleLayout?.Get(Context.Model);
			Result.PreviewProvider.ClearSampleComponents();
			// The grid sample is registered under "SubWW" after earlier samples are cleared, and
			// base activation runs last, once the preview holds this page's content.
			Result.PreviewProvider.AddSampleComponent("SubWW", Result.SelectedWebLayoutSet.GridSampleLayout?.GridComponentSample(Context.Model));

			base.OnActivate();
		}
	}
}
