/*
 * Supplies a property definition whose nested resolver uses the transaction related to the
 * property bag as its base. It shows the property only when the inherited visibility check passes
 * and the pattern element's parent has type "WorkWith". A single shared instance is built by the
 * static constructor.
 */
using System;

using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using GarmeLin.K2B.Common.Helpers;
using GarmeLin.K2B.Common.Resolvers;

namespace GarmeLin.GarroTix
{
	//Clase de las propiedades
	public class ImportFromCsvProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ImportFromCsvProperty
	{
		protected class localVisibleResolver : AbstractVisibleResolver
		{
			protected override Transaction GetBaseTransaction(IPropertyBag properties)
			{
				return ResolversBasicFunctions.FindRelatedTransaction(properties);
			}

			public override bool IsVisible(IPropertyBag properties)
			{
				if (!(base.IsVisible(properties)))
					return false;

				// A missing parent gives null, which never equals "WorkWith", so the property
				// stays hidden.
				return ResolversHelper.GetPatternElement(properties).Parent?.Type == "WorkWith";
			}
		}

		public static ImportFromCsvProperty Instance { get; private set; }
		static ImportFromCsvProperty() { Instance = new ImportFromCsvProperty(); }
	}
}
