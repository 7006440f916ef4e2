/*
 * Holds one shared instance of the inherited filter operator property, created by the static
 * constructor on first use of the type.
 */
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
using GarmeLin.SELDAZO.Common.Helpers;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
	public class FilterOperatorProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.FilterOperatorProperty
	{
		private static FilterOperatorProperty instance;

		static FilterOperatorProperty()
		{
			FilterOperatorProperty.instance = new FilterOperatorProperty();
		}

		/// <summary>
		/// Returns that same object.
		/// </summary>
		public static FilterOperatorProperty Instance
		{
			get
			{
				return FilterOperatorProperty.instance;
			}
		}
	}
}
