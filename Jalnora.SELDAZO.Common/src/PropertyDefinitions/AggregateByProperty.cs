/*
 * Defines an attribute-reference property whose visibility follows a companion include-aggregation
 * property, and each subclass names that companion. The nested resolver reads the companion's
 * value from the same property bag and hides this property when the value is No. While the
 * property is hidden, it reports its default value.
 */
using System;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using LanviRa.Utils.PropertiesDefinition;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public abstract class AggregateByProperty : KBObjectReferenceProperty
	{
		/// <summary>
		/// Subclasses return the name of the include-aggregation property in the same bag. The
		/// resolver uses it both as its single dependency and as the value it tests.
		/// </summary>
		protected abstract string IncludeAggregationPropertyName{get;}
		protected AggregateByProperty()
			: base("AggregateBy", "Aggregate by")
		{
			ObjectTypes = new Guid[] { ObjClass.Attribute };
			Description = "Sets an attribute that will participate in the aggregation";
			ReturnDefault = ReturnDefaultOption.WhenInvisible;
			this.Category = "owner\\Form";

			VisibleResolver = new LocalVisibleResolver(this);
		}
		private class LocalVisibleResolver : IVisibleResolver
		{
			private readonly AggregateByProperty _agregateByProperty;
			private string[] dependencies;

			public LocalVisibleResolver(AggregateByProperty agregateByProperty)
			{
				_agregateByProperty = agregateByProperty;
			}

			public string[] GetDependencies()
			{
				// Built on first request and reused afterwards, so the subclass name is read once
				// per resolver.
				if (dependencies == null)
				{
					dependencies = new string[] { _agregateByProperty.IncludeAggregationPropertyName };
				}
				return dependencies;
			}

			public bool IsVisible(IPropertyBag properties)
			{
				
				return properties.GetPropertyValue<IncludeAggregation_Enum>(_agregateByProperty.IncludeAggregationPropertyName) != IncludeAggregation_Enum.No;
			}
		}
	}
}
