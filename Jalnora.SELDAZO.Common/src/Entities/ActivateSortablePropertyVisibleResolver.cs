/*
 * Hides a property while the boolean GenerateCollapsibleAdvancedFilters-style flag
 * GenerateColumnHeaderSortingInServer is true and shows it while false, naming that flag as its
 * only dependency.
 */
using Artech.Architecture.BL.Framework;
using Artech.Common.Properties;

namespace Jalnora.SELDAZO.Common.Entities
{
	public class ActivateSortablePropertyVisibleResolver : IVisibleResolver
	{
		public string[] GetDependencies()
		{
			return new string[] { "GenerateColumnHeaderSortingInServer" };
		}

		public bool IsVisible(IPropertyBag properties)
		{
			return !properties.GetPropertyValue<bool>("GenerateColumnHeaderSortingInServer");
		}
	}
}
