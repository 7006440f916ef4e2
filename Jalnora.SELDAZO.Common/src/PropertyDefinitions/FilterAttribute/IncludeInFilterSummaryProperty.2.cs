/*
 * Describes the settable IncludeInFilterSummary setting for filter attributes. The static
 * constructor assigns PropertyName before the type is first used, and the default is
 * IncludeWithoutText.
 */
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.Types;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.FilterAttribute
{
	public abstract class IncludeInFilterSummaryProperty : Property<IncludeInFilterSummary>
	{
		static IncludeInFilterSummaryProperty()
		{
			PropertyName = "IncludeInFilterSummary";
		}

		#region Overridden Properties/Methods

		public override IncludeInFilterSummary DefaultValue
		{
			get
			{
				return IncludeInFilterSummary.IncludeWithoutText;
			}
		}

		public override bool CanSetValue
		{
			get
			{
				return true;
			}
		}

		#endregion
	}
}
