/*
 * A wizard page for grids: it lists only the item groups in the Grids category and prepares the
 * shared preview when activated. OnActivate checks the master page of the State in base.Result. It
 * then puts the web panel from the selected layout set's grid sample layout into the content
 * placeholder, replaces the preview's sample components with one named "SubWW" built from that
 * layout's grid component sample, and finally calls the base activation. Each static helper only
 * casts its object arguments and makes one call or property read.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using LanviRa.Utils;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.Preview;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	/// <summary>
	/// Shares its State with the base through the constructor; OnActivate and ItemsGroups read it
	/// back as base.Result.
	/// </summary>
	public class GridsPage : SpacingPage
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public GridsPage(State result) : base(result)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void CheckMasterPageOf(object state)
		{
			Helpers.CheckMasterPage((State)state);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetPreviewProvider(object state)
		{
			return ((State)state).PreviewProvider;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetSelectedWebLayoutSet(object state)
		{
			return ((State)state).SelectedWebLayoutSet;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetGridSampleLayout(object webLayoutSet)
		{
			return ((WebLayoutSet)webLayoutSet).GridSampleLayout;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetModel()
		{
			return Context.Model;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetLayoutObject(object webLayout, object model)
		{
			// Get is called directly on the cast layout, so the layout passed in must not be null.
			return ((WebLayout)webLayout).Get((Jalnora.Architecture.Common.Objects.KBModel)model);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetObjectInContentPlaceHolder(object previewProvider, object webPanel)
		{
			((LanviRaPreviewProvider)previewProvider).ObjectInContentPlaceHolder = (Jalnora.Genexus.Common.Objects.WebPanel)webPanel;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void ClearSampleComponents(object previewProvider)
		{
			((LanviRaPreviewProvider)previewProvider).ClearSampleComponents();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetGridComponentSample(object webLayout, object model)
		{
			return ((WebLayout)webLayout).GridComponentSample((Jalnora.Architecture.Common.Objects.KBModel)model);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void AddSampleComponent(object previewProvider, object name, object webPanel)
		{
			((LanviRaPreviewProvider)previewProvider).AddSampleComponent((string)name, (Jalnora.Genexus.Common.Objects.WebPanel)webPanel);
		}

		public override string Description
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "Grids";
			}
		}

		public override IEnumerable<ItemsGroup> ItemsGroups
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// The filter is lazy and re-evaluated on each enumeration; with no Grids groups it
				// yields an empty sequence.
				return Enumerable.Where<ItemsGroup>(base.Result.ItemsGroups, (ItemsGroup x) => x.Category == ItemCategory.Grids);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void OnActivate()
		{
			CheckMasterPageOf(base.Result);
			// The grid sample layout goes straight into GetLayoutObject, so this step expects the
			// selected layout set to have one.
			SetObjectInContentPlaceHolder(GetPreviewProvider(base.Result), GetLayoutObject(GetGridSampleLayout(GetSelectedWebLayoutSet(base.Result)), GetModel()));
			// The components are cleared first, so only the entry added next is new on this
			// provider.
			ClearSampleComponents(GetPreviewProvider(base.Result));
			object gridSampleLayout = GetGridSampleLayout(GetSelectedWebLayoutSet(base.Result));
			// The layout is fetched again; if it is null, "SubWW" is still added, with a null web
			// panel.
			AddSampleComponent(GetPreviewProvider(base.Result), "SubWW", (gridSampleLayout != null) ? GetGridComponentSample(gridSampleLayout, GetModel()) : null);
			// The base activation runs only after the preview has been set up.
			base.OnActivate();
		}
	}
}
