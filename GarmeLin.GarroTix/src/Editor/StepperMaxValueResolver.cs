/*
 * Gives the stepper's maximum-value resolver the knowledge base object that the edited element is
 * bound to, picked by the type of the element's parent. The parent's attributes hold that object
 * under a property whose name depends on that type.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using GarmeLin.SELDAZO.Common;
using System;

namespace GarmeLin.GarroTix.Editor
{
    public class StepperMaxValueResolver : Jalnora.SELDAZO.Common.Resolvers.AbstractStepperMaxValueResolver
    {

        public override string[] GetDependencies()
        {
			// Returns null rather than an empty array of dependency names.
			return null;
        }
        
		
        protected override Artech.Architecture.Common.Objects.KBObject GetTypedObject(Artech.Common.Properties.IPropertyBag properties)
        {
            Artech.Packages.Patterns.Objects.PatternInstanceElement element = GarmeLin.SELDAZO.Common.Helpers.ResolversHelper.GetPatternElement(properties);

            // An "Attribute" parent keeps its object under "attribute"; "FilterAttribute",
            // "Variable" and "VariableInFormSection" parents keep it under "basedOn". Any other
            // parent type falls through to null.
            switch (element.Parent.Type)
            {
                case "Attribute":
                    return element.Parent.Attributes.GetPropertyValue<KBObject>("attribute");
                case "FilterAttribute":
                    return element.Parent.Attributes.GetPropertyValue<KBObject>("basedOn");
                case "Variable":
                    return element.Parent.Attributes.GetPropertyValue<KBObject>("basedOn");
                case "VariableInFormSection":
                    return element.Parent.Attributes.GetPropertyValue<KBObject>("basedOn");
            }
            return null;
        }
    }
}
