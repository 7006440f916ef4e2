/*
 * Helpers that resolvers use to find context for a property bag by walking up the pattern instance
 * tree. A bag maps to its element when it is a PropertyManager owned by a pattern element's
 * attributes. From that element, ancestors are searched for the work-with, sub-work-with, prompt,
 * general or transaction elements that hold a name, the related transaction or the modes.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Entities;
using Artech.Packages.Patterns.Objects;

namespace GarmeLin.SELDAZO.Common.Resolvers
{
    public static class ResolversBasicFunctions
    {
        static public bool IsTitle(PatternInstanceElement instanceElement) 
        {
            // A null element, reached by running past the root, counts as a title. So do elements
            // named entity manager, general, paralelTransaction or attributes section.
            if (instanceElement == null || 
                instanceElement.Name == PatternKeys.Element_EntityManager ||
                instanceElement.Name == PatternKeys.Element_general||
                instanceElement.Name == "paralelTransaction" ||
                instanceElement.Name == PatternKeys.Element_AttributesSection)
            {
                return true;
            }
            // Work-with, sub-work-with and prompt elements end the walk with false. Any other name
            // defers to the parent, so the nearest matching ancestor decides.
            if (instanceElement.Name == PatternKeys.Element_workWith ||
                instanceElement.Name == PatternKeys.Element_subWorkWith ||
                instanceElement.Name == PatternKeys.Element_prompt)
            {
                return false;
            }
            else
            {
                 return IsTitle(instanceElement.Parent);
            }  
        }
        static public PatternInstanceElement GetInstanceElement(IPropertyBag properties)
        {
            // Returns null instead of throwing when the bag is not a PropertyManager or its owner
            // is not element attributes.
            PropertyManager pm = properties as PropertyManager;
            if (pm == null)
                return null;

            PatternInstanceElementAttributes element = pm.Owner as PatternInstanceElementAttributes;
            if (element == null)
                return null;

            return element.Element;
        }

        static public string GetRelatedObjectName(IPropertyBag properties)
        {
            return GetRelatedObjectName(GetInstanceElement(properties));
        }

        static public string GetRelatedObjectName(PatternInstanceElement element)
        {
            // The nearest work-with or sub-work-with element, starting with the element itself,
            // supplies its name attribute. If there is none, the result is null.
            while (element != null)
            {
                switch (element.Name)
                {
                    case PatternKeys.Element_workWith:
                        return element.Attributes["name"].ToString();
                    case PatternKeys.Element_subWorkWith:
                        return element.Attributes["name"].ToString();
                    default:
                        break;
                }
                element = element.Parent;
            }
            return null;
        }

        static public Transaction FindRelatedTransaction(IPropertyBag properties)
        {
            return FindRelatedTransaction(GetInstanceElement(properties));
        }

        static public Transaction FindRelatedTransaction(PatternInstanceElement element)
        {
            while (element != null)
            {
                switch (element.Name)
                {
                    // Work-with, general, entity-manager and prompt elements use the transaction
                    // owning the pattern instance. Sub-work-with and paralelTransaction elements
                    // use their relatedTransaction attribute. Either way the result is null if the
                    // object is not a Transaction.
                    case PatternKeys.Element_workWith:
                    case PatternKeys.Element_general:
                    case PatternKeys.Element_EntityManager:
                        return element.Instance.Parent as Transaction;
                    case PatternKeys.Element_subWorkWith:
                    case "paralelTransaction":
                        {
                            return element.Attributes["relatedTransaction"] as Transaction;
                        }
                    case PatternKeys.Element_prompt:
                        return element.Instance.Parent as Transaction;
                    default:
                        break;
                }
                element = element.Parent;
            }
            return null;
        }

        static public Transaction FindMainTransactionElement(PatternInstanceElement instanceElement)
        {
            if (instanceElement == null)
                return null;

            // Returns the transaction attribute of the nearest element named transaction, or null
            // once the walk passes the root.
            if (instanceElement.Name == PatternKeys.Element_transaction)
                return instanceElement.Attributes["transaction"] as Transaction;

            return FindMainTransactionElement(instanceElement.Parent);
        }

        static public PatternInstanceElement FindRelatedModes(PatternInstanceElement instanceElement)
        {
            if (instanceElement == null)
                return null;

            // Only the given element is examined, not its ancestors. A modes child is looked up
            // only for work-with or sub-work-with elements.
            if (instanceElement.Name == PatternKeys.Element_workWith ||
                instanceElement.Name == PatternKeys.Element_subWorkWith)
                return instanceElement.SelectSingleElement(PatternKeys.Element_modes);

            return null;
        }

        static public SELDAZOGeneralSettings GetK2BGeneralSettingsFromPropertyBag(IPropertyBag properties)
        {
           // Unlike GetInstanceElement, this helper and the two below cast directly, so they
           // expect a PropertyManager owned by element attributes.
           return SELDAZOGeneralSettings.Get((((properties as PropertyManager).Owner as PatternInstanceElementAttributes).Element.Instance as PatternInstance).Model);           
        }


        static public PatternInstanceElement GetPatternInstanceElementFromProperties(IPropertyBag properties)
        {
            return ((properties as PropertyManager).Owner as PatternInstanceElementAttributes).Element;
        } 

        static public string GetInstanceWebFormDefaults(IPropertyBag properties, string propertyName)
        {
            // Reads the named property from the root element of the instance's pattern part, so
            // every element of one instance gets the same value.
            return (((properties as PropertyManager).Owner as PatternInstanceElementAttributes).Element.Instance.PatternPart.RootElement.Attributes.GetPropertyValue<string>(propertyName));
        }

    }
}
