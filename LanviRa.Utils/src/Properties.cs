/*
 * Holds flag names that Property also uses as literals. It registers a UI validator on a
 * PropDefinition by storing the validator's assembly-qualified type name under the UIValidResolver
 * flag.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Genexus.Common.Resolvers;

namespace LanviRa.Utils
{
    public class Properties
    {
        internal const string UIValidatorFlag = "UIValidResolver";
        internal const string CommittableFlag = "Export";

        public static void SetValidatorWithUI(Artech.Common.Properties.PropDefinition propertyDefinition, Artech.Common.Properties.IUIValidator validator)
        {
            propertyDefinition.AddFlag(UIValidatorFlag, validator.GetType().AssemblyQualifiedName);
        }
    }
}
