/*
 * Supplies a default description for an attribute or variable element of a pattern instance by
 * building a description expression against the transaction that owns the instance. Attribute
 * elements use their "attribute" property. Variable elements are handled only when "basedOn" holds
 * an Attribute. GetAttributeDescriptionExpression gets false as its third argument when the
 * element sits inside a grid and true otherwise.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Packages.Patterns.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Helpers;

namespace GarmeLin.ValriRex.Editor
{
	public class AttVarDescriptionResolver : IDefaultResolver
	{
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			PatternInstanceElementAttributes attributes = ((PropertyManager)properties).Owner as PatternInstanceElementAttributes;

			Artech.Genexus.Common.Objects.Transaction trn = attributes.Element.Instance.Parent as Artech.Genexus.Common.Objects.Transaction;

			value = null;

			if (attributes.Element.Type == "Attribute")
			{
				Attribute att = ((PropertyManager)properties).GetPropertyValue<Attribute>("attribute");

				if (TrnFormResolverHelper.IsInsideGrid(attributes))
				{
					value = Jalnora.SELDAZO.Common.Helpers.Helpers.GetAttributeDescriptionExpression(trn, att, false, false);
				}
				else
				{
					value = Jalnora.SELDAZO.Common.Helpers.Helpers.GetAttributeDescriptionExpression(trn, att, true, false);
				}
			}
			else if (attributes.Element.Type == "Variable")
			{
				// Any "basedOn" value that is not an Attribute leaves value null, so no default is
				// reported for that variable.
				object basedOn = ((PropertyManager)properties).GetPropertyValue<object>("basedOn");

				if (basedOn is Attribute)
				{
					if (TrnFormResolverHelper.IsInsideGrid(attributes))
					{
						value = Jalnora.SELDAZO.Common.Helpers.Helpers.GetAttributeDescriptionExpression(trn, basedOn as Attribute, false, false);
					}
					else
					{
						value = Jalnora.SELDAZO.Common.Helpers.Helpers.GetAttributeDescriptionExpression(trn, basedOn as Attribute, true, false);
					}
				}
			}

			// Element types other than "Attribute" and "Variable" also end here with null and get
			// no default.
			return value != null;
		}

		public string[] GetDependencies()
		{
			return null;
		}
	}
}
