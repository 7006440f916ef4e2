/*
 * Declares the generic filter condition property, with a default that depends on the condition
 * attributes property. For a filters node with the generic filter included, it builds the default
 * string-search condition from the model, the generic filter variable name and the condition
 * attributes.
 */
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Resolvers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
    public class GenericFilterConditionProperty : LanviRa.Utils.Property<ConditionType>
    {
        static GenericFilterConditionProperty()
        {
            GenericFilterConditionProperty.Instance = new GenericFilterConditionProperty();
            // The dependency list holds the condition attributes property's name, because the
            // default reads GenericFilterConditionAttributes.
            GenericFilterConditionProperty.dependencies = new string[] { GenericFilterConditionAttributesProperty.Instance.Name };
        }

        private class MyDefaultResolver : IDefaultResolver
        {
            public string[] GetDependencies()
            {
                return GenericFilterConditionProperty.dependencies;
            }

            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                FiltersNode filterNode = ObjectDesignerResolverHelper.GetOwnerNode(properties) as FiltersNode;

                if (filterNode != null)
                {
                    // With the generic filter off, the default is an empty string rather than
                    // null, so true is still returned.
                    value = filterNode.IncludeGenericFilter ? ConditionsHelper.GetDefaultConditionForStringSearch(properties.Model(),filterNode.GenericFilterVariableName,filterNode.GenericFilterConditionAttributes) : string.Empty;
                }
                else
                {
                    // Owners that are not FiltersNode leave the value null, so false is returned.
                    value = null;
                }
                return value != null;
            }
        }
    }
}
