/*
 * Holds a condition expression for CSV export. Clearing it also clears the export flag, and it is
 * shown only while that flag is on.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common.Expressions;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.ExtendProperties
{
    public abstract class ExportToCsvConditionProperty : Property<Code>
    {
        static ExportToCsvConditionProperty()
        {
            // Registers the nested concrete subclass as the shared Property<Code> instance.
            Property<Code>.Instance = new Instance();
        }

        public class Instance : ExportToCsvConditionProperty
        {
        }

        private ExportToCsvProperty ExportToCsvProperty = ExportToCsvProperty.Instance;

        /// <summary>
        /// The export flag is cleared before this property's own value, so clearing the condition
        /// also turns export off.
        /// </summary>
        public override void ClearValue(IPropertyBag properties)
        {
            ExportToCsvProperty.ClearValue(properties);

            base.ClearValue(properties);
        }

        /// <summary>
        /// Reuses the generated-name resolver, so visibility follows the same flag and dependency
        /// list.
        /// </summary>
        public override IVisibleResolver VisibleResolver
        {
            get
            {
                return new ExportToCsvGeneratedObjectNameProperty.VisibleResolverInstance(ExportToCsvProperty);
            }
        }
    }
}
