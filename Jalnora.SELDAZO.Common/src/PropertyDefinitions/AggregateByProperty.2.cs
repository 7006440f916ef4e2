/*
 * Decides whether the aggregate-by property is shown. It is visible only when the
 * include-aggregation value in the same property bag is not No, and it names that property as its
 * only dependency.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.Attributes;
using LanviRa.Utils;

using System.ComponentModel.Design;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Types;


namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public abstract partial class AggregateByProperty : LanviRa.Utils.PropertiesDefinition.KBObjectReferenceProperty
	{
		private class LocalVisibleResolver : IVisibleResolver
		{
			public LocalVisibleResolver(AggregateByProperty agregateByProperty)
			{
				_agregateByProperty = agregateByProperty;
			}

			private AggregateByProperty _agregateByProperty;
			/// <summary>
			/// Built on the first GetDependencies call and reused on later calls, so the name is
			/// read from the owning property only once.
			/// </summary>
			private string[] dependencies;

			public string[] GetDependencies()
			{
				if (dependencies == null)
					dependencies = new string[] { _agregateByProperty.IncludeAggregationPropertyName };
				return dependencies;
			}

			public bool IsVisible(IPropertyBag properties)
			{
				IncludeAggregation_Enum includeAggregation = properties.GetPropertyValue<IncludeAggregation_Enum>(_agregateByProperty.IncludeAggregationPropertyName);
				// Every enum value except No makes the property visible, including a bag whose
				// value is not No only by default.
				return (includeAggregation != IncludeAggregation_Enum.No);
			}
		}

	}
}
