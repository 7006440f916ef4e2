/*
 * Makes a property visible only while the bag's UseNewPagination property is true.
 */
using Artech.Common.Properties;

namespace Jalnora.SELDAZO.Common.Resolvers
{
	public class PaginationBarVisibleResolver : IVisibleResolver
	{
		public string[] GetDependencies()
		{
			return new[] { "UseNewPagination" };
		}

		public bool IsVisible(IPropertyBag properties)
		{
			return properties.GetPropertyValue<bool>("UseNewPagination");
		}
	}
}
