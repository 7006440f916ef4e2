/*
 * Abstract boolean that adds one search field covering several fields, filed under the same path
 * as Categories.GenericFilter.
 */
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public abstract class IncludeGenericFilterPropertyBase : Property<bool>
	{
		protected IncludeGenericFilterPropertyBase(string name)
			: base(name, "Include generic filter")
		{
			Category = "item\\Generic filter";
			Description = "Adds a single field to search multiple fields.";
		}
	}
}
