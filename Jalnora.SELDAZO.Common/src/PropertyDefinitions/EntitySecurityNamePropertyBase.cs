/*
 * Abstract string property base for an entity's security name, declared in parts: its
 * parameterless constructor fills in a fixed category path and property name, and its nested
 * resolver decides which values are acceptable.
 */
using Artech.Architecture.Common.Collections;
using Artech.Common.Framework;
using Artech.Common.Properties;
using Artech.Common.Properties.Resolvers;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns.Providers;
using Artech.Packages.Patterns.Properties.Resolvers;
using Artech.Genexus.Common.Objects.Commands;
using Jalnora.SELDAZO.Common.Clients;
using LanviRa.Utils;


namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
    public abstract partial class EntitySecurityNamePropertyBase : Property<string>
    {
        /// <summary>
        /// Chains to the two-argument constructor, passing the @"item\Security" path and
        /// "entityName" as the name.
        /// </summary>
        protected EntitySecurityNamePropertyBase()  : this(@"item\Security", "entityName")
        {
        }

        private class LocalValidResolver : ControlNameValidResolver
        {
            /// <summary>
            /// Accepts null and the empty string, rejects any value that is not a string, and
            /// checks every other string against the control-name rule.
            /// </summary>
            public override bool IsValid(IPropertyBag propertyBag, object value)
            {
                string valueString = value as string;

                // A non-null value that is not a string fails here, while null passes.
                if (valueString == null)
                    return value == null;

                // Null is already handled above, so this only lets the empty string through
                // unchecked.
                if (string.IsNullOrEmpty(valueString))
                    return true;

                // Calls the static overload on the base resolver rather than recursing into this
                // override.
                return ControlNameValidResolver.IsValid(valueString);
            }
        }
    }
}
