/*
 * Works out the data type for data provider item values from the parent of the pattern element
 * behind the property bag. An attribute parent yields the attribute's type, a variable parent
 * yields the type of what it is based on, and any other parent yields no type.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common.Helpers;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
	/// <summary>
	/// Overrides only GetDataType; everything else comes from the base resolver.
	/// </summary>
	public class DataProviderItemValuesResolver : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.DataProviderItemValuesResolver
	{
		/// <summary>
		/// Gets the parent element's type.
		/// </summary>
		/// <param name="properties">Collection of properties from which to obtain the element.</param>
		protected override eDBType? GetDataType(IPropertyBag properties)
		{
			// Resolves the pattern instance element that owns this property bag.
			PatternInstanceElement patternInstanceElement = ResolversHelper.GetPatternElement(properties);
			PatternInstanceElement parentElement = patternInstanceElement.Parent;

			// The == comparisons are ordinal and case-sensitive, so only these exact type
			// spellings match.
			if (parentElement.Type == "Attribute")
			{
				// Reads the KB attribute stored under the parent's "attribute" property.
				var attribute = parentElement.Attributes.GetPropertyValue<Attribute>("attribute");
				return attribute.Type;
			}
			else if (parentElement.Type == "Variable" || parentElement.Type == "VariableInFormSection")
			{
				// Both variable element kinds share this branch and read the typed object in
				// "basedOn".
				var variable = parentElement.Attributes.GetPropertyValue<ITypedObject>("basedOn");
				return variable.Type;
			}
			else
			{
				// Any other parent type gets no data type.
				return null;
			}
		}
	}
}
