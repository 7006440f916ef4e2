/*
 * Resolves the KBObject that types a stepper's maximum value by reading a property of the parent
 * of the pattern element taken from the property bag, with the parent's Type choosing which
 * property is read.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Resolvers;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common.Helpers;

namespace GarmeLin.RaltaVio.Editor
{
	public class StepperMaxValueResolver : AbstractStepperMaxValueResolver
	{
		public override string[] GetDependencies()
		{
			return null;
		}

		protected override KBObject GetTypedObject(IPropertyBag properties)
		{
			PatternInstanceElement localVariableElement = ResolversHelper.GetPatternElement(properties);
			// The resolved element must have a parent; only the Attribute type reads "attribute",
			// while the other three matched types read "basedOn".
			string type = localVariableElement.Parent.Type;
			if (type == "Variable")
			{
				return localVariableElement.Parent.Attributes.GetPropertyValue<KBObject>("basedOn");
			}
			if (type == "Attribute")
			{
				return localVariableElement.Parent.Attributes.GetPropertyValue<KBObject>("attribute");
			}
			if (type == "FilterAttribute")
			{
				return localVariableElement.Parent.Attributes.GetPropertyValue<KBObject>("basedOn");
			}
			if (type == "VariableInFormSection")
			{
				return localVariableElement.Parent.Attributes.GetPropertyValue<KBObject>("basedOn");
			}
			// Any other parent type returns null.
			return null;
		}
	}
}
