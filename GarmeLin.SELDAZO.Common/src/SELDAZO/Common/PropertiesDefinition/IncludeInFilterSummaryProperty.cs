/*
 * Exposes one shared instance of the summary-inclusion property. It is built through the private
 * constructor with a default resolver subclass that names "visible" as the property to check. The
 * inherited classes do the resolving; this file supplies only the instance and that name.
 */
using Jalnora.SELDAZO.Common.PropertyDefinitions.FilterAttribute;

namespace GarmeLin.SELDAZO.Common.PropertiesDefinition
{
	public class IncludeInFilterSummaryProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.FilterAttribute.IncludeInFilterSummaryProperty
	{
		private static IncludeInFilterSummaryProperty instance;

		static IncludeInFilterSummaryProperty()
		{
			IncludeInFilterSummaryProperty.instance = new IncludeInFilterSummaryProperty();
		}

		private IncludeInFilterSummaryProperty() : base(new IncludeInFilterSummaryDefaultResolver())
		{
		}

		public static IncludeInFilterSummaryProperty Instance
		{
			get
			{
				return IncludeInFilterSummaryProperty.instance;
			}
		}
	}

	/// <summary>
	/// Reads visibility from this pattern's "visible" property.
	/// </summary>
	public class IncludeInFilterSummaryDefaultResolver : Jalnora.SELDAZO.Common.PropertyDefinitions.FilterAttribute.IncludeInFilterSummaryDefaultResolver
	{
		/// <summary>
		/// Only the name is overridden; the rest of the resolving comes from the base.
		/// </summary>
		protected override string GetIsVisiblePropertyName()
		{
			return "visible";
		}
	}
}
