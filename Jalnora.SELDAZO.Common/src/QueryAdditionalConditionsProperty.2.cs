/*
 * Defines two singleton properties, one holding Code for extra query conditions and one holding a
 * BusinessAnalysisQueryUpdatePolicy. Each has an Instance that its static constructor creates once
 * and a PropertyDefinition taken from that instance.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Resolvers;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common
{
    public partial class QueryAdditionalConditionsProperty : Property<Code>
    {
        public static QueryAdditionalConditionsProperty Instance
        {
            get
            {
                return _instance;
            }
        }
        public static PropDefinition PropertyDefinition
        {
            get
            {
                // This reads Definition from the shared instance, so every caller sees the same
                // definition.
                return Instance.Definition;
            }
        }
        static QueryAdditionalConditionsProperty()
        {
            // The static constructor runs before the first access to Instance or
            // PropertyDefinition.
            _instance = new QueryAdditionalConditionsProperty();
        }
    }

    public partial class BAVUpdatePolicyProperty : Property<BusinessAnalysisQueryUpdatePolicy>
    {
        public static BAVUpdatePolicyProperty Instance
        {
            get
            {
                return _instance;
            }
        }
        public static PropDefinition PropertyDefinition
        {
            get
            {
                // Same pattern as above: the definition belongs to the single shared
                // BAVUpdatePolicyProperty.
                return Instance.Definition;
            }
        }
        static BAVUpdatePolicyProperty()
        {
            // This is created once per application domain, before the first static member is used.
            _instance = new BAVUpdatePolicyProperty();
        }
    }
}
