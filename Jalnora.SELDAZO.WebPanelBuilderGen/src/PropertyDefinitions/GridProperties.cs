/*
 * Specializes several shared control-info, filter and CSV-import property definitions for the web
 * panel builder's form. Each subclass hides the base Instance with its own singleton and overrides
 * two hooks, so the property applies to the form but is not shown there. The CSV import property
 * also holds a visibility resolver that finds its base transaction through the grid node that owns
 * the property bag.
 */
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using System.Diagnostics.CodeAnalysis;
using static Jalnora.SELDAZO.WebPanelBuilderGen.Constants;
using static Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.GridProperties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
	public class ShowSelectionAsTagsProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ShowSelectionAsTagsProperty
	{
		/// <summary>
		/// The new modifier hides the inherited Instance, so code typed against this class gets
		/// this subclass's singleton while code typed against the base class still gets the base
		/// one.
		/// </summary>
		new public static ShowSelectionAsTagsProperty Instance { get; } = new ShowSelectionAsTagsProperty();
		protected override bool AppliesToForm() => true;

		/// <summary>
		/// Together with AppliesToForm returning true, the property counts as applying to the form
		/// but is not shown there; the classes below follow the same pattern.
		/// </summary>
		protected override bool VisibleInForm() => false;
	}

	public class HeaderMaxVisibleItemsProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.HeaderMaxVisibleItemsProperty
	{
		new public static HeaderMaxVisibleItemsProperty Instance { get; } = new HeaderMaxVisibleItemsProperty();
		protected override bool AppliesToForm() => true;

		protected override bool VisibleInForm() => false;
	}

	public class EnableClearSelectionActionProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.EnableClearSelectionActionProperty
	{
		new public static EnableClearSelectionActionProperty Instance { get; } = new EnableClearSelectionActionProperty();
		protected override bool AppliesToForm() => true;

		protected override bool VisibleInForm() => false;
	}

	public class ClearSelectionActionCaptionProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ClearSelectionActionCaptionProperty
	{
		new public static ClearSelectionActionCaptionProperty Instance { get; } = new ClearSelectionActionCaptionProperty();
		protected override bool AppliesToForm() => true;

		protected override bool VisibleInForm() => false;
	}

	internal class IncludeInFilterSummaryProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.FilterAttribute.IncludeInFilterSummaryProperty
	{
		new public static IncludeInFilterSummaryProperty Instance { get; } = new IncludeInFilterSummaryProperty();
		protected override bool AppliesToForm() => true;

		protected override bool VisibleInForm() => false;
	}

	internal class ImportFromCsvProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ImportFromCsvProperty
	{
		new public static ImportFromCsvProperty Instance { get; } = new ImportFromCsvProperty();

		protected override bool AppliesToForm() => true;

		protected override bool VisibleInForm() => false;

		protected class localVisibleResolver : AbstractVisibleResolver
		{
			protected override Transaction GetBaseTransaction(IPropertyBag properties)
			{
				var owner = CommonHelpers.GetOwnerNode<GridNode>(properties);
				// Returns null when no GridNode owns the bag, because the null-conditional call is
				// then skipped.
				return owner?.GetBaseTrn();
			}
		}
	}
}
