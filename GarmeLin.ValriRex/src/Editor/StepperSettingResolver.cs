/*
 * Two resolvers pick the knowledge base object behind a stepper's minimum or maximum setting by
 * looking at the parent of the selected pattern element. An "Attribute" parent yields its
 * "attribute" property, while a "Variable" or "VariableInFormSection" parent yields its "basedOn"
 * property. Any other parent type yields null.
 */
using System;
using Jalnora.SELDAZO.Common.Resolvers;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using GarmeLin.SELDAZO.Common.Helpers;
using Artech.Packages.Patterns.Objects;
using GarmeLin.ValriRex;

namespace GarmeLin.ValriRex.Editor
{
    public class StepperMinValueResolver : AbstractStepperMinValueResolver
    {
        public override string[] GetDependencies() 
        {
            return null;
        }

       
        protected override KBObject GetTypedObject(IPropertyBag properties)
        {
            PatternInstanceElement selectedElement = ResolversHelper.GetPatternElement(properties);
            // The element and its Parent are used with no null check, so the helper must return an
            // element that has a parent.
            string elementType = selectedElement.Parent.Type;

            if (elementType == "Attribute")
                {
                    return selectedElement.Parent.Attributes.GetPropertyValue<KBObject>("attribute");
                }
            if (elementType == "Variable" || elementType == "VariableInFormSection")
                {
                    return selectedElement.Parent.Attributes.GetPropertyValue<KBObject>("basedOn");
                }

            // Parent types other than the three checked above end here with null.
            return null;


        }
    }

    public class StepperMaxValueResolver : AbstractStepperMaxValueResolver
    {
        public override string[] GetDependencies()
        {
            return null;
        }

        protected override KBObject GetTypedObject(IPropertyBag properties)
        {
            PatternInstanceElement selectedElement = ResolversHelper.GetPatternElement(properties);
            string elementType = selectedElement.Parent.Type;

            if (elementType == "Attribute")
            {
                return selectedElement.Parent.Attributes.GetPropertyValue<KBObject>("attribute");
            }
            else if (elementType == "VariableInFormSection")
            {
                return selectedElement.Parent.Attributes.GetPropertyValue<KBObject>("basedOn");
            }
            else if (elementType == "Variable")
            {
                return selectedElement.Parent.Attributes.GetPropertyValue<KBObject>("basedOn");
            }


            return null;


        }
    }
    
}
