/*
 * Shows the alternate-text property only when the "field" value names a BINARY attribute in the
 * business component found by the base class. When it is shown, its default is the element's
 * "description" value. "field" is the only declared dependency.
 */
using Artech.Common.Properties;

namespace GarmeLin.ValriRex.Editor
{
	public class BCVariableAlternateTextResolver : BCVariableResolverBase, IVisibleResolver, IDefaultResolver
	{
		public string[] GetDependencies()
		{
			return new string[] { "field" };
		}

		public bool IsVisible(IPropertyBag properties)
		{
			Artech.Genexus.Common.Objects.Transaction bc = GetTransaction(properties);
			if (bc != null)
			{
				Artech.Genexus.Common.Parts.TransactionAttribute att = bc.Structure.GetAttribute(((PropertyManager)properties).GetPropertyValue<string>("field"));
				if (att != null)
				{
					return att.Attribute.Type == Artech.Genexus.Common.eDBType.BINARY;
				}
			}
			return false;
		}

		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			value = null;

			if (IsVisible(properties))
			{
				value = properties.GetPropertyValue<string>("description");
			}

			return value != null;
		}
	}
}
