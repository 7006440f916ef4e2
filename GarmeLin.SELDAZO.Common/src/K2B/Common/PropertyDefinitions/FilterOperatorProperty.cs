/*
 * Exposes the filter operator control property as a singleton created during static
 * initialization. Instance returns the same object each time, and the operator definition itself
 * is inherited from the base.
 */
using Artech.Common.Properties;
using LanviRa.Utils;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;

namespace GarmeLin.K2B.Common.PropertyDefinitions
{
    public class FilterOperatorProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.FilterOperatorProperty
    {
		#region Singleton

		private static FilterOperatorProperty instance = new FilterOperatorProperty();

		public static FilterOperatorProperty Instance
		{
			get
			{
				return instance;
			}
		}

		#endregion
    }
}
