/*
 * Shows the property only for a "DateRange" filter whose "dateRangeType" is "Semantic". The
 * dependency list also includes "basedOn", which IsVisible itself does not read.
 */
using Artech.Common.Properties;
using Artech.Packages.Patterns.Objects;
using Artech.Genexus.Common;
using Artech.Udm.Framework;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common.Entities;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.Resolvers;
using GarmeLin.SELDAZO.Common.Helpers;

namespace GarmeLin.RaltaVio.Editor
{
	internal class SemanticDateRangeSetResolver : IVisibleResolver
	{
		public string[] GetDependencies()
		{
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
