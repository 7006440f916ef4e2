/*
 * Declares the enumerations for filter kinds, multiple-value filter presentation, date range entry
 * mode and date filter granularity.
 */
#region References

using System;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Descriptors;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using Artech.Udm.Framework;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;

#endregion

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// No member has an explicit value, so they are numbered from zero in declaration order. For
	/// example, DateRange is 3 and NumericRange is 4, and reordering members changes these
	/// integers.
	/// </summary>
	public enum FilterTypeEnum
	{
		Standard,
		StringSearch,
		Multiple,
		DateRange,
		NumericRange,
	}

	public enum MultipleFilterTypeEnum
	{
		MultipleCombo,
		TagsCollection
	}

	public enum DateRangeType_Enum
	{
		Manual,
		Semantic
	}

	public enum DateTimeFilterGranularity_Enum
	{
		Date,
		DateTime
	}
}
