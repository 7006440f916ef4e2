/*
 * Declares the attribute list used by the generic filter condition. For a filters node, the
 * default is the filter context's default condition attributes when the generic filter is
 * included. When it is not included, the default is an empty list.
 */
using Jalnora.SELDAZO.Common.ObjectReferenceAttributes;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Resolvers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.Udm.Framework.References;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
    public class GenericFilterConditionAttributesProperty : LanviRa.Utils.Property<AttributeReferenceList>
    {
        static GenericFilterConditionAttributesProperty()
        {
            GenericFilterConditionAttributesProperty.Instance = new GenericFilterConditionAttributesProperty
            {
            };
        }

        private class MyDefaultResolver : Jalnora.Common.Properties.IDefaultResolver
        {
            static MyDefaultResolver()
            {
                // IncludeGenericFilter is listed because GetDefaultValue reads
                // filterNode.IncludeGenericFilter to pick between the two defaults.
                dependencies = new string[] { IncludeGenericFilterProperty.Instance.Name };
            }

            public string[] GetDependencies()
            {
                return dependencies;
            }

            public bool GetDefaultValue(Jalnora.Common.Properties.IPropertyBag properties, out object value)
            {
                FiltersNode filterNode = ObjectDesignerResolverHelper.GetOwnerNode(properties) as FiltersNode;
       
                if(filterNode != null)
                {
                    // If IncludeGenericFilter is false, the result is AttributeReferenceList.Empty
                    // rather than null, so true is still returned.
                    value = filterNode.IncludeGenericFilter ? filterNode.FilterContext.GetConditionAttributesDefaultList() : AttributeReferenceList.Empty;
                }
                else
                {
                    // Owners that are not FiltersNode give null, so false is returned and no
                    // default is offered.
                    value = null;
                }
                return value != null;
            }
        }
    }
}
