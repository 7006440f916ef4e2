/*
 * Defaults the pop-over flag to true for every element. The one exception is an "attribute"
 * element whose attribute is the description attribute of the owning transaction's root level,
 * which defaults to false.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Packages.Patterns.Objects;
using Artech.Genexus.Common.Objects;

namespace GarmeLin.ValriRex.Editor
{
	public class AutomaticSummaryPopOverResolver : IDefaultResolver
	{
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			PatternInstanceElementAttributes attributes = ((PropertyManager)properties).Owner as PatternInstanceElementAttributes;

			Artech.Genexus.Common.Objects.Transaction trn = attributes.Element.Instance.Parent as Artech.Genexus.Common.Objects.Transaction;

			value = true;

			if (attributes.Element.Name == "attribute")
			{
				Attribute att = properties.GetPropertyValue<Attribute>("attribute");

				if (trn.Structure.Root.DescriptionAttribute != null && (Attribute)trn.Structure.Root.DescriptionAttribute == att)
				{
					value = false;
				}
			}

			// The resolver always reports that a default exists, whichever value was chosen.
			return true;
		}

		public string[] GetDependencies()
		{
			return null;
		}
	}
}
