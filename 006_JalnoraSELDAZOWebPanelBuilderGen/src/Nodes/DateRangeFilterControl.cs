#region References

using System;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Common.Util;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Genexus.Common.Objects.Properties;
using Jalnora.SELDAZO.Common.Model;
using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.Genexus.Common.Types;
using Jalnora.Genexus.Common.Properties;
using Jalnora.Genexus.Common.Types.Extensions;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Udm.Framework;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.Genexus.Common.Nodes;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Genexus.Common.Objects.Enums;
using Jalnora.Architecture.Common.Entities;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Enums;
using Jalnora.Genexus.Common.Interfaces;
using Jalnora.SELDAZO.ObjectDesigner;

#endregion

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Kinds of filter a web panel can define.
	/// </summary>
	public enum FilterTypeEnum
	{
		Standard,
		StringSearch,
		Multiple,
		DateRange,
		NumericRange,
	}

	/// <summary>
	/// Ways a filter with several values can be shown.
	/// </summary>
	public enum MultipleFilterTypeEnum
	{
		MultipleCombo,
		TagsCollection
	}

	/// <summary>
	/// How a date range filter's bounds are chosen.
	/// </summary>
	public enum DateRangeType_Enum
	{
		Manual,
		Semantic
	}

	/// <summary>
	/// Whether a date filter compares dates only or date and time.
	/// </summary>
	public enum DateTimeFilterGranularity_Enum
	{
		Date,
		DateTime
	}
}
