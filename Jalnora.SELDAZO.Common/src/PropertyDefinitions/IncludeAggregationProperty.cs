/*
 * Defines the include-aggregation enum property, which defaults to No and returns that default
 * while invisible. Subclasses can give it another name through the second constructor.
 */
using Artech.Genexus.Common.Properties;
using LanviRa.Utils.PropertiesDefinition;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public abstract class IncludeAggregationProperty : LanviRa.Utils.Property<IncludeAggregation_Enum>
	{
		protected IncludeAggregationProperty()
			: this("includeAggregation")
		{
		}
		protected IncludeAggregationProperty(string name)
			: base(name, "Include aggregation")
		{
			this.Category = "owner\\Form";
			this.DefaultValue = IncludeAggregation_Enum.No;
			this.ReturnDefault = ReturnDefaultOption.WhenInvisible;
		}
	}
}
