/*
 * Defaults the search result title to the first attribute in the referenced transaction's
 * structure flagged as a description.
 */
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Objects;

namespace GarmeLin.GarroTix.Editor
{
	internal class SearchResultTitleResolver : IDefaultResolver
	{
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			value = null;

			PatternInstanceElementAttributes owner = (properties as PropertyManager).Owner as PatternInstanceElementAttributes;

			// With no transactionReference the null-conditional gives null and the method returns
			// false.
			Transaction transaction = (Transaction)properties.GetPropertyValue<KBObjectReference>("transactionReference")?.GetKBObject(owner.Element.Instance.Model);

			if (transaction != null)
			{
				// Several description attributes resolve to the first in structure order; none
				// leaves the default unset.
				var descriptionAttribute = transaction.Structure.GetAttributes().Where(x => x.IsDescriptionAttribute);
				if (descriptionAttribute.Count() > 0)
				{
					value = new KBObjectReference(descriptionAttribute.First().Attribute.Key);
				}
			}

			return value != null;
		}

		public string[] GetDependencies()
		{
			return null;
		}
	}
}
