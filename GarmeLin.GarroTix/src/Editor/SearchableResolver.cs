/*
 * Makes the Searchable flag default to true only when the settings allow searching and the
 * instance's parent transaction is a business component. The flag is shown only for business
 * components.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common.Resolvers;

namespace GarmeLin.GarroTix.Editor
{
	internal class SearchableResolver : IDefaultResolver, IVisibleResolver
	{

		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			PatternInstanceElementAttributes owner = (properties as PropertyManager).Owner as PatternInstanceElementAttributes;
			PatternInstance instance = (owner.Element.Instance as PatternInstance);

			// Both operands must be true; the result is always a boxed bool, so the method returns
			// true.
			value = GarroTixSettings.Get(instance.Model).Transaction.Searchable &&
					(((instance.Parent as Transaction).IsBusinessComponent));
			return value != null;
		}

		public string[] GetDependencies()
		{
			return null;
		}

		public bool IsVisible(IPropertyBag properties)
		{
			PatternInstanceElementAttributes owner = (properties as PropertyManager).Owner as PatternInstanceElementAttributes;
			PatternInstance instance = (owner.Element.Instance as PatternInstance);
			// The instance's parent is expected to be a Transaction, since the "as" cast is
			// dereferenced directly.
			return (instance.Parent as Transaction).IsBusinessComponent;
		}
	}
}
