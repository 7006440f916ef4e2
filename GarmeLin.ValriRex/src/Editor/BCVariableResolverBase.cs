/*
 * Finds the business component for a variable element by walking up to the nearest ancestor of
 * type "AttributesInFormSection" and reading its "BusinessComponent" property as a Transaction.
 * With no such ancestor, GetTransaction returns null.
 */
using Artech.Common.Properties;
using Artech.Packages.Patterns.Objects;

namespace GarmeLin.ValriRex.Editor
{
	public abstract class BCVariableResolverBase
	{
		PatternInstanceElement GetContainingAttributesNode(PatternInstanceElement element)
		{
			// The walk starts at the parent, so the element itself is never matched even if it has
			// that type.
			for (PatternInstanceElement e = element.Parent; e != null; e = e.Parent)
			{
				if (e.Type == "AttributesInFormSection")
				{
					return e;
				}
			}
			return null;
		}

		protected Artech.Genexus.Common.Objects.Transaction GetTransaction(IPropertyBag properties)
		{
			PatternInstanceElement element = ((properties as PropertyManager).Owner as PatternInstanceElementAttributes).Element;
			return GetContainingAttributesNode(element)
				?.Attributes.GetPropertyValue<Artech.Genexus.Common.Objects.Transaction>("BusinessComponent");
		}
	}
}
