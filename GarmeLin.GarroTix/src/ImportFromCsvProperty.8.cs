/*
 * Exposes one shared import-from-CSV property definition and nests a resolver that decides when
 * the property is shown and which transaction it is based on.
 */
using System;


using Jalnora.SELDAZO.Common.PropertyDefinitions;

using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Common.Associations;
using Artech.Common.Localization;
using Artech.Common.Properties;
using Artech.Common.Referencing;
using Artech.Common.Services;
using Artech.Packages.Patterns.Objects;
using GarmeLin.K2B.Common.Helpers;
using GarmeLin.K2B.Common.Resolvers;
using Jalnora.SELDAZO.Common;

using Artech.Genexus.Common.Objects;

namespace  GarmeLin.GarroTix
{

	public class ImportFromCsvProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ImportFromCsvProperty
	{
		private static readonly ImportFromCsvProperty s_Instance;

		/// <summary>
		/// The static constructor creates the only instance when the type is first used, and
		/// Instance returns that same object on every call.
		/// </summary>
		static ImportFromCsvProperty()
		{
			s_Instance = new ImportFromCsvProperty();
		}

		public static ImportFromCsvProperty Instance
		{
			get
			{
				return s_Instance;
			}
		}
		/// <summary>
		/// Shows the property only when the base resolver allows it and the pattern element's
		/// parent has type WorkWith.
		/// </summary>
		protected class localVisibleResolver : ImportFromCsvProperty.AbstractVisibleResolver
		{
			public override bool IsVisible(IPropertyBag properties)
			{
				if (base.IsVisible(properties))
				{
					var element = ResolversHelper.GetPatternElement(properties);
					// A missing parent makes ?. yield null, which is not "WorkWith", so the
					// property stays hidden.
					return element.Parent?.Type == "WorkWith";
				}
				return false;
			}

			/// <summary>
			/// The base transaction is whatever FindRelatedTransaction finds from the same property
			/// bag.
			/// </summary>
			protected override Transaction GetBaseTransaction(IPropertyBag properties)
			{
				return ResolversBasicFunctions.FindRelatedTransaction(properties);
			}
		}
	}
}
