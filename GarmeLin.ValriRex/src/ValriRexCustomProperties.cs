// ValriRexPattern.GetCustomProperties creates it. It adds to each
// element type the property definitions that this part's elements read from their attributes and that the
// pattern's own element definitions do not hold (as the siblings' RaltaVioCustomProperties and
// K2BESCustomProperties do): the grid columns' size (this part's AutoResize, Width and Height), the form
// items' position relative to the previous item, the collection flag of a form variable and the pills.
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Specification;
using GarmeLin.SELDAZO.Common.PropertyDefinitions.Pills;
using ElementRelativePositionProperty = GarmeLin.SELDAZO.Common.PropertyDefinitions.ElementRelativePositionProperty;
using VariableIsCollectionProperty = GarmeLin.SELDAZO.Common.PropertyDefinitions.VariableIsCollectionProperty;

namespace GarmeLin.ValriRex
{
	internal class ValriRexCustomProperties : IPatternCustomProperties
	{
		public void GetElementProperties(PatternBaseData patternObject, SpecificationType type, PatternElementCustomProperties properties)
		{
			switch (type.Name)
			{
				case "Attribute":
				case "Variable":
					properties.Properties.Add(PropertiesDefinition.AutoResizeProperty.Instance.Definition);
					properties.Properties.Add(PropertiesDefinition.WidthProperty.Instance.Definition);
					properties.Properties.Add(PropertiesDefinition.HeightProperty.Instance.Definition);
					ElementRelativePositionProperty.AddElementRelativePositionCustomProperty(properties);
					break;
				case "VariableInFormSection":
					ElementRelativePositionProperty.AddElementRelativePositionCustomProperty(properties);
					properties.Properties.Add(VariableIsCollectionProperty.Instance.Definition);
					AddPillsProperties(properties);
					break;
				case "BCVariable":
					ElementRelativePositionProperty.AddElementRelativePositionCustomProperty(properties);
					AddPillsProperties(properties);
					break;
				case "TrnFormAction":
				case "LevelGrid":
					ElementRelativePositionProperty.AddElementRelativePositionCustomProperty(properties);
					break;
			}
		}

		public void AddCustomResolvers(PatternBaseData patternObject, SpecificationType type, PropDefinitionCollection props)
		{
		}

		private static void AddPillsProperties(PatternElementCustomProperties properties)
		{
			properties.Properties.Add(PillProviderProperty.Instance.Definition);
			properties.Properties.Add(PillProviderParametersProperty.Instance.Definition);
			properties.Properties.Add(ShowPillsOnlyProperty.Instance.Definition);
		}
	}
}
