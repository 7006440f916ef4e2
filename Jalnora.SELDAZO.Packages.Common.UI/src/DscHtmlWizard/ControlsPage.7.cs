/*
 * A wizard page for form controls: it lists only the item groups in the FormControls category and,
 * on activation, sets up the shared preview before the base activation runs. OnActivate checks the
 * master page of the State held in base.Result. It then puts the web panel from the selected
 * layout set's non-grid sample layout into the content placeholder, clears the preview's sample
 * components and adds one named "General" built from that layout's form component sample. Each
 * static helper casts its object arguments to their real types and makes one call or property
 * read.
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
	/// The State given to the constructor goes to SpacingPage and is read back as base.Result by
	/// ItemsGroups and OnActivate.
	/// </summary>
	public class ControlsPage : SpacingPage
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ControlsPage(State result) : base(result)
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
		internal static object GetNonGridSampleLayout(object webLayoutSet)
		{
			return ((WebLayoutSet)webLayoutSet).NonGridSampleLayout;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetModel()
		{
			return Context.Model;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetLayoutObject(object webLayout, object model)
		{
			// The result is later cast to WebPanel in SetObjectInContentPlaceHolder, so Get must
			// yield a WebPanel or null for that cast to succeed.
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
		internal static object GetFormComponentSample(object webLayout, object model)
		{
			return ((WebLayout)webLayout).FormComponentSample((Jalnora.Architecture.Common.Objects.KBModel)model);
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
				return "Form controls";
			}
		}

		public override IEnumerable<ItemsGroup> ItemsGroups
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// The filter is lazy and is re-run on each enumeration, so it reflects the groups
				// in Result at that moment; with no FormControls groups it yields an empty
				// sequence.
				return Enumerable.Where<ItemsGroup>(base.Result.ItemsGroups, (ItemsGroup x) => x.Category == ItemCategory.FormControls);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void OnActivate()
		{
			CheckMasterPageOf(base.Result);
			object layout = GetNonGridSampleLayout(GetSelectedWebLayoutSet(base.Result));
			// A missing non-grid sample layout does not stop activation: the placeholder is set to
			// null instead.
			SetObjectInContentPlaceHolder(GetPreviewProvider(base.Result), (layout != null) ? GetLayoutObject(layout, GetModel()) : null);
			// The components are cleared before the add, so samples from an earlier activation on
			// the same provider are not kept alongside General.
			ClearSampleComponents(GetPreviewProvider(base.Result));
			// The layout is read from the State again rather than reusing the earlier value; it is
			// the same unless the selected set changed in between.
			object sampleLayout = GetNonGridSampleLayout(GetSelectedWebLayoutSet(base.Result));
			// A null sample layout still adds a "General" entry, with a null web panel.
			AddSampleComponent(GetPreviewProvider(base.Result), "General", (sampleLayout != null) ? GetFormComponentSample(sampleLayout, GetModel()) : null);
			// The base activation comes last, so it runs with the placeholder and samples already
			// in place.
			base.OnActivate();
		}
	}
}
