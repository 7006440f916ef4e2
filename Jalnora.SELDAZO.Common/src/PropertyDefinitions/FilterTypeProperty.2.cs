/*
 * Defines the FilterTypeProperty singleton, which is bound to the property name "filterType".
 */
using System.Runtime.CompilerServices;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public class FilterTypeProperty : FilterTypePropertyBase
	{
		/// <summary>
		/// The constructor is protected, so the static constructor creates the Instance.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected FilterTypeProperty()
			: base("filterType")
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static FilterTypeProperty()
		{
			Instance = new FilterTypeProperty();
		}
	}
}
