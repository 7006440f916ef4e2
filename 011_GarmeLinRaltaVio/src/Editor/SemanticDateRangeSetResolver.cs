using Jalnora.Common.Properties;
using Jalnora.Packages.Patterns.Objects;
using Jalnora.Genexus.Common;
using Jalnora.Udm.Framework;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.Resolvers;
using GarmeLin.SELDAZO.Common.Helpers;

namespace GarmeLin.RaltaVio.Editor
{
	/// <summary>
	/// The semantic range set applies only to date range filters of the Semantic kind.
	/// </summary>
	internal class SemanticDateRangeSetResolver : IVisibleResolver
	{
		public string[] GetDependencies()
		{
			// basedOn is listed even though IsVisible does not read it.
			return new string[]
			{
				 "filterType",
				 "basedOn",
				 "dateRangeType"
			};
		}

		public bool IsVisible(IPropertyBag properties)
		{
			return (properties.GetPropertyValue<string>("filterType") == "DateRange" &&
				properties.GetPropertyValue<string>("dateRangeType") == "Semantic");
		}
	}
}
