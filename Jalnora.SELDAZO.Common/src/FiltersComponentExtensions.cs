using Jalnora.SELDAZO.Common.Helpers;
using System.Collections.Generic;
using System.Linq;

namespace Jalnora.SELDAZO.Common
{
	public static class FiltersComponentExtensions
	{
		/// <summary>
		/// Gets the configured filter attributes and declared advanced filter attributes as a unified IEnumerable.
		/// </summary>
		/// <returns>The all filters.</returns>
		/// <param name="filters">Filters.</param>
		public static IEnumerable<IFilterAttribute> GetAllFilters(this IFiltersComponent filters)
		{
			// A null component or null collections yield an empty sequence instead of throwing.
			var componentFilters = filters?.FilterAttributes ?? Enumerable.Empty<IFilterAttribute>();
			var advancedFilters = filters?.AdvancedFilterAttributes ?? Enumerable.Empty<IFilterAttribute>();

			// Union drops duplicates, so an attribute in both lists is returned once.
			return componentFilters.Union(advancedFilters);
		}

		/// <summary>
		/// Gets the filter conditions. This filter also includes advanced filter attributes.
		/// </summary>
		/// <returns>The filter conditions.</returns>
		/// <param name="filters">Filters.</param>
		public static IEnumerable<string> GetFilterConditions(this IFiltersComponent filters)
		{
			foreach (var filterAttribute in filters.GetAllFilters())
			{
				foreach (var condition in ConditionsHelper.GetConditionList(filterAttribute.Condition))
				{
					yield return condition;
				}
			}

			if (filters.IncludeGenericFilter)
			{
				foreach (var condition in ConditionsHelper.GetConditionList(filters.GenericFilterCondition))
				{
					yield return condition;
				}
			}
		}
	}
}
