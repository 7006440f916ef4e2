/*
 * Defaults a business-component variable's description to the description expression of the
 * attribute named by "field" in the component's structure, passing true as the third argument. No
 * default is reported when the component or that attribute is not found.
 */
using Artech.Common.Properties;
using Artech.Packages.Patterns.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Helpers;

namespace GarmeLin.ValriRex.Editor
{
	public class BCVariableDescriptionResolver : BCVariableResolverBase, IDefaultResolver
	{
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			value = null;
			Artech.Genexus.Common.Objects.Transaction bc = GetTransaction(properties);
			if (bc != null)
			{
				Artech.Genexus.Common.Parts.TransactionAttribute att = bc.Structure.GetAttribute(((PropertyManager)properties).GetPropertyValue<string>("field"));
				if (att != null)
				{
					value = Jalnora.SELDAZO.Common.Helpers.Helpers.GetAttributeDescriptionExpression(bc, att.Attribute, true, false);
				}
			}
			return value != null;
		}

		public string[] GetDependencies()
		{
			return new string[] { "field" };
		}
	}
}
