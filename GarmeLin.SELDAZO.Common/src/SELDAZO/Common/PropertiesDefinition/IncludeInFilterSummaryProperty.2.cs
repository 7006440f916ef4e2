/*
 * Exposes one shared IncludeInFilterSummaryProperty that subclasses the library property of the
 * same name and overrides nothing. The runtime runs the static constructor once, before Instance
 * is first read.
 */
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;

namespace GarmeLin.SELDAZO.Common.PropertiesDefinition
{
    public class IncludeInFilterSummaryProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.FilterAttribute.IncludeInFilterSummaryProperty
    {
        private static IncludeInFilterSummaryProperty instance;

        static IncludeInFilterSummaryProperty()
        {
            instance = new IncludeInFilterSummaryProperty();
        }

        public static IncludeInFilterSummaryProperty Instance { get { return instance; } }
    }
}
