// K2BESCustomProperties hands a GenericFilterConditionAttributesResolver to the filter's
// "genericFilterConditionAttributes" property (as visibility and default resolver) and K2BESInstanceGenerator asks its
// AddAttributeToGenericFilter whether an attribute takes part in the generic filter. Like its sibling
// ConditionAttributesResolver (a string search's condition attributes): shown when the filter
// includes the generic filter, its default the visible work with columns that AddAttributeToGenericFilter accepts.
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common.Types;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace GarmeLin.GarroTix.Editor
{
	internal class GenericFilterConditionAttributesResolver : IDefaultResolver, IResolver, IVisibleResolver
	{
		private static readonly string[] dependencies = new string[] { "includeGenericFilter" };

		/// <summary>
		/// Formulas are left out; character, varchar, longvarchar and date attributes take part.
		/// </summary>
		public static bool AddAttributeToGenericFilter(Attribute attribute)
		{
			return !attribute.GetPropertyValue<bool>("idATTISFORMULA") &&
				(attribute.Type == eDBType.CHARACTER || attribute.Type == eDBType.LONGVARCHAR || attribute.Type == eDBType.VARCHAR || attribute.Type == eDBType.DATE);
		}

		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			AttributeReferenceList attributeReferenceList = new AttributeReferenceList();
			foreach (PatternInstanceElement attributeElement in ((properties as PropertyManager).Owner as PatternInstanceElementAttributes).Element.SelectElements("preceding-sibling::attributes/attribute[@UseInWorkWith='True']"))
			{
				Attribute colAtt = attributeElement.Attributes.GetPropertyValue<KBObject>("attribute") as Attribute;
				if (colAtt != null && (bool)attributeElement.Attributes["visible"] && AddAttributeToGenericFilter(colAtt) &&
					attributeReferenceList.ReferencedAttributes.All((KBObjectReference refAtt) => refAtt.EntityKey != colAtt.Key))
				{
					attributeReferenceList.ReferencedAttributes.Add(new KBObjectReference(colAtt.Key));
				}
			}
			value = attributeReferenceList;
			return true;
		}

		public bool IsVisible(IPropertyBag properties)
		{
			return properties.GetPropertyValue<bool>("includeGenericFilter");
		}

		public string[] GetDependencies()
		{
			return dependencies;
		}
	}
}
