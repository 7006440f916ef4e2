/*
 * Exposes the include-in-filter-summary property for filter attributes as one instance, created at
 * static initialization. The subclass adds only the Instance accessor; all property behavior is
 * inherited from its base definition.
 */
using Artech.Common.Properties;

using LanviRa.Utils;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Packages.Patterns.Objects;

namespace GarmeLin.K2B.Common.PropertiesDefinition
{
    public class IncludeInFilterSummaryProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.FilterAttribute.IncludeInFilterSummaryProperty
    {
		#region Singleton

		private static IncludeInFilterSummaryProperty instance = new IncludeInFilterSummaryProperty();

		public static IncludeInFilterSummaryProperty Instance
		{
			get
			{
				return instance;
			}
		}

		#endregion
    }
}
