/*
 * Adapts the shared aggregate-by property to this generator and exposes one shared instance.
 */
using Jalnora.SELDAZO.Common.PropertyDefinitions;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
   public class AggregateByProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.AggregateByProperty
    {
        public static AggregateByProperty Instance { get; } = new AggregateByProperty();
        /// <summary>
        /// The base class reads the aggregation flag under this name, so a renamed
        /// IncludeAggregation property must be renamed here too.
        /// </summary>
        protected override string IncludeAggregationPropertyName
        {
            get 
            {
                return "IncludeAggregation";
            }
        }

        public AggregateByProperty()
        {}
    }
}
