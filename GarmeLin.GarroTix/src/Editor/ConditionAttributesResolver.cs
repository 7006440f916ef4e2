/*
 * Supplies the default list of attributes searched by a filter, and shows that property only for
 * the StringSearch filter type. Any other filter type defaults to an empty list. For string
 * search, the list starts with the based-on attribute when it is string-typed. It then adds each
 * visible, non-formula attribute of type character, long varchar, varchar or date from the
 * preceding attributes list, skipping any attribute already listed.
 */
namespace GarmeLin.GarroTix.Editor
{
	using Artech.Architecture.Common.Objects;
	using Artech.Common.Properties;
	using Jalnora.SELDAZO.Common.Types;
	using Artech.Packages.Patterns.Objects;
	using Jalnora.SELDAZO.Common.Helpers;
	using Artech.Genexus.Common.Objects;
	using System.Linq;
	using Artech.Genexus.Common;

	internal class ConditionAttributesResolver : IDefaultResolver, IResolver, IVisibleResolver
	{
		/// <summary>
		/// Filter type and based-on are both read by the default, so they are the declared
		/// dependencies.
		/// </summary>
		private static readonly string[] dependencies = new string[]
		{
			PropertiesNames.FILTER_TYPE,
			PropertiesNames.BASED_ON
		};
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			if (properties.GetPropertyValue<string>(PropertiesNames.FILTER_TYPE) != "StringSearch")
			{
				value = new AttributeReferenceList();
			}
			else
			{
				AttributeReferenceList attributeReferenceList = new AttributeReferenceList();
				KBObject basedOn = properties.GetPropertyValue<KBObject>(PropertiesNames.BASED_ON);
				// A based-on object that is not an attribute adds nothing here.
				if (basedOn is Attribute)
				{
					Attribute attribute = basedOn as Attribute;
					if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringITypedObject(attribute))
					{
						attributeReferenceList.ReferencedAttributes.Add(new KBObjectReference(attribute.Key));
					}
				}
				// The path climbs to the parent filter, then to an earlier sibling attributes
				// node, and keeps attribute entries marked UseInWorkWith='True'. The where clause
				// then keeps only those whose visible attribute is true.
				foreach (PatternInstanceElement attributeElement in from el in ((properties as PropertyManager).Owner as PatternInstanceElementAttributes).Element.SelectElements("parent::filter/preceding-sibling::attributes/attribute[@UseInWorkWith='True']")
				where (bool)el.Attributes["visible"]
				select el)
				{
					Attribute colAtt = attributeElement.Attributes.GetPropertyValue<KBObject>("attribute") as Attribute;
					// Formula attributes are never added.
					if (!colAtt.GetPropertyValue<bool>("idATTISFORMULA"))
					{
						if (colAtt.Type == eDBType.CHARACTER || colAtt.Type == eDBType.LONGVARCHAR || colAtt.Type == eDBType.VARCHAR || colAtt.Type == eDBType.DATE)
						{
							// Skips duplicates. For example, when the based-on attribute also
							// appears as a column, it is listed once.
							if (attributeReferenceList.ReferencedAttributes.All((KBObjectReference refAtt) => refAtt.EntityKey != colAtt.Key))
							{
								attributeReferenceList.ReferencedAttributes.Add(new KBObjectReference(colAtt.Key));
							}
						}
					}
				}
				value = attributeReferenceList;
			}
			return true;
		}
		public bool IsVisible(IPropertyBag properties)
		{
			return properties.GetPropertyValue<string>(PropertiesNames.FILTER_TYPE) == "StringSearch";
		}
		public string[] GetDependencies()
		{
			return ConditionAttributesResolver.dependencies;
		}
	}
}
