/*
 * Sets where a form element is placed relative to the element before it. The default is no
 * relative position for transaction form actions and for the first child of a container directly
 * under fixed data, and next-to-previous otherwise. Visibility comes from the static IsVisible,
 * which looks at the element's place among its siblings, whether the previous sibling carries this
 * property, and, for filter attributes, DisplayIn. AddElementRelativePositionCustomProperty
 * attaches the definition to a set of custom properties.
 */
using Artech.Common.Collections;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Artech.Packages.Patterns.Objects;
using System;
using System.Linq;
using GarmeLin.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Artech.Packages.Patterns.Custom;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
    public class ElementRelativePositionProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ElementRelativePositionProperty
    {
        public static PropDefinition PropertyDefinition { get { return Instance.Definition; } }
        
        static public ElementRelativePositionProperty Instance { get; } = new ElementRelativePositionProperty();
        
        #region LocalResolvers
        public class LocalVisibleResolver : IVisibleResolver
        {
            public string[] GetDependencies()
            {
                // DisplayIn is listed because filter attributes decide their visibility from it.
                return new string[]{PropertyKeys.DisplayIn};
            }

            public bool IsVisible(IPropertyBag properties)
            {
                return ElementRelativePositionProperty.IsVisible(ResolversHelper.GetPatternElement(properties));
            }
        }

        public class LocalDefaultResolver : IDefaultResolver
        {
            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                PatternInstanceElement patternInstanceElement = ResolversHelper.GetPatternElement(properties);
                // IsInsideFixedData checks the grandparent, so this case covers the first child of
                // a container sitting directly inside fixed data.
                if (patternInstanceElement.Type == ElementKeys.TrnFormAction 
                    || (IsInsideFixedData(patternInstanceElement) && IsFirstChild(patternInstanceElement)))
                {
                    value = ElementRelativePositionEnum.DontHaveRelativePosition;
                }
                else
                {
                    value = ElementRelativePositionEnum.NextToPrevious;
                }
                return true;
            }

            public string[] GetDependencies()
            {
                return new string[]{};
            }
        }
        #endregion
        
        public ElementRelativePositionProperty() : base()
        {
            VisibleResolver = new LocalVisibleResolver();
            DefaultResolver = new LocalDefaultResolver();
        }

        private static bool IsInsideFixedData(PatternInstanceElement currentElement)
        {
            // A missing parent or grandparent gives false rather than walking off the tree.
            return currentElement.Parent != null && currentElement.Parent.Parent != null && currentElement.Parent.Parent.Type == ElementKeys.FixedData;
        }

        private static bool IsFirstChild(PatternInstanceElement currentElement)
        {
            // An element with no parent is never a first child.
            return (currentElement.Parent != null && currentElement.Parent.Children[0] == currentElement);
        }

        
        public static void AddElementRelativePositionCustomProperty(PatternElementCustomProperties properties)
        {
            // Adds the shared definition to the given custom property set, so elements of that
            // kind carry this property.
            properties.Properties.Add(PropertyDefinition);
        }

        public static bool IsVisible(PatternInstanceElement CurrentElement)
        {
            // In C#, && binds tighter than ||. The element is hidden when it is a first child
            // outside fixed data, when it follows a sibling lacking this property, or when its
            // parent is an attributes or advanced-filters list. For example, a third child whose
            // second sibling lacks the property is hidden.
            if (((IsFirstChild(CurrentElement) && !IsInsideFixedData(CurrentElement)) || 
                !IsFirstChild(CurrentElement) && !PreviosNodeHasRelativePosition(CurrentElement.Parent, CurrentElement)) ||
               (CurrentElement.Parent.Type == ElementKeys.Attributes || CurrentElement.Parent.Type == ElementKeys.AdvancedFilters))
            {
                return false;
            }
            else if (CurrentElement.Type == ElementKeys.FilterAttribute)
            {
                // Filter attributes shown in the grid keep the property. Other display choices
                // keep it only when the filter has no attributes list beside it.
                if(CurrentElement.Attributes.GetPropertyValue<FilterDisplayIn_Enum>(PropertyKeys.DisplayIn) == FilterDisplayIn_Enum.Grid)
                {
                    return true;
                }
                else
                {
                    PatternInstanceElement current = CurrentElement.Parent;
                    while (current.Type != ElementKeys.Filter)
                    {
                        current = current.Parent;
                    }
                    return current.Parent.Children.All(c => c.Type != ElementKeys.Attributes);
                }
            }
            // Any other element type that passes the checks above is visible.
            return true; 
        }

        private static bool PreviosNodeHasRelativePosition(PatternInstanceElement parent, PatternInstanceElement currentElement)
        {
            if (parent != null)
            {
                // IndexOf gives -1 when the element is not among the children, and that, like
                // index 0, leads to false.
                int indexOfcurrentElement = parent.Children.IndexOf(currentElement);
                if (indexOfcurrentElement >= 1)
                {
                    return PreviosNodeHasRelativePosition(parent.Children[indexOfcurrentElement - 1]);
                }
            }
            return false;
        }
                            
        private static bool PreviosNodeHasRelativePosition(PatternInstanceElement patternInstanceElement)
        {
            // Tests whether the sibling's attributes have this property's definition registered,
            // not what value it holds.
            return patternInstanceElement.Attributes.GetPropertyDefinition(Instance.Name) != null;
        }
    }
}
