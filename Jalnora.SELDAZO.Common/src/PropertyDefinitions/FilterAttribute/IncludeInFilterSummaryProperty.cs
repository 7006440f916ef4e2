/*
 * Provides an abstract IncludeInFilterSummary property and an abstract default resolver for it. A
 * subclass of the resolver names a boolean property. When that property is true the default
 * becomes Yes; otherwise it is WhenNotEmpty, matching the fixed DefaultValue.
 */
using Artech.Common.Properties;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.FilterAttribute
{
	public abstract class IncludeInFilterSummaryProperty : Property<IncludeInFilterSummary>
	{
		internal static readonly string PropertyName = "IncludeInFilterSummary";

		protected IncludeInFilterSummaryProperty(IncludeInFilterSummaryDefaultResolver resolver) : base(PropertyName, PropertyName)
		{
			DefaultValue = IncludeInFilterSummary.WhenNotEmpty;
			Category = @"item\Behaviour";
			DefaultResolver = resolver;
		}
	}

	public abstract class IncludeInFilterSummaryDefaultResolver : IDefaultResolver
	{
		protected abstract string GetIsVisiblePropertyName();

		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			value = properties.GetPropertyValue<bool>(GetIsVisiblePropertyName()) ? IncludeInFilterSummary.Yes : IncludeInFilterSummary.WhenNotEmpty;
			return true;
		}

		public string[] GetDependencies()
		{
			// The dependency is the same property read in GetDefaultValue, so the default can be
			// recomputed when that property changes.
			return new string[] { GetIsVisiblePropertyName() };
		}
	}
}
