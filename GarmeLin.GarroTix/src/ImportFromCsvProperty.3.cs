/*
 * Exposes one shared instance of the CSV-import property definition, created by the static
 * constructor, along with a nested visibility resolver. The resolver first runs the base
 * visibility check against the related transaction, then shows the property only when the pattern
 * element's parent is of type "WorkWith".
 */
using System;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using GarmeLin.K2B.Common.Resolvers;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Elements;
using GarmeLin.K2B.Common.Helpers;
using Artech.Common.Properties.Attributes.Resolvers;
	

namespace GarmeLin.GarroTix
{
	public partial class ImportFromCsvProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ImportFromCsvProperty
	{
		/// <summary>
		/// Returns the instance built in the static constructor, so every caller gets the same
		/// object.
		/// </summary>
		public static ImportFromCsvProperty Instance { get => sy; }

		static ImportFromCsvProperty()
		{
			sy = new ImportFromCsvProperty();
		}

		protected class localVisibleResolver : AbstractVisibleResolver
		{
			protected override Transaction GetBaseTransaction(IPropertyBag properties)
			{
				return ResolversBasicFunctions.FindRelatedTransaction(properties);
			}

			public override bool IsVisible(IPropertyBag properties)
			{
				if (base.IsVisible(properties))
				{
					// If the element has no parent, the null-conditional gives null and the
					// comparison is false, so the property stays hidden.
					return ResolversHelper.GetPatternElement(properties).Parent?.Type == "WorkWith";
				}

				return false;
			}

			public localVisibleResolver()
			{
			}
		}
	}
}
