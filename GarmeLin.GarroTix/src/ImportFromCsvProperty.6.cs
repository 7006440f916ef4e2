/*
 * Supplies the CSV-import property definition for this package by subclassing the shared
 * definition of the same name. A static constructor builds one instance, which is exposed through
 * Instance. The nested resolver takes the base transaction from the related transaction of the
 * property bag. It shows the property only when the inherited visibility check passes and the
 * pattern element's parent has type "WorkWith".
 */
using System;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Artech.Common.Properties;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common.Objects;
using GarmeLin.K2B.Common.Resolvers;
using Artech.Packages.Patterns.Objects;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Events;
using Artech.Architecture.UI.Framework.Selection;
using Artech.Packages.Patterns;

namespace GarmeLin.GarroTix
{
	public class ImportFromCsvProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ImportFromCsvProperty
	{

		#region Construction and related code

		private static ImportFromCsvProperty m_oInstance;

		/// <summary>
		/// Hides the base Instance, so callers that go through this type get this subclass's object
		/// rather than the base one.
		/// </summary>
		public static new ImportFromCsvProperty Instance { get { return m_oInstance; } }

		static ImportFromCsvProperty()
		{
			// Runs once, before the first use of the type, so Instance is set whenever it is read.
			m_oInstance = new ImportFromCsvProperty();
		}

		#endregion

		#region non static methods

		/// <summary>
		/// Narrows the inherited visibility rule to elements placed directly under a WorkWith
		/// element.
		/// </summary>
		protected class localVisibleResolver : ImportFromCsvProperty.AbstractVisibleResolver
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			protected override Transaction GetBaseTransaction(IPropertyBag properties)
			{
				// The related transaction is cast to Transaction, so any other kind of related
				// object throws here instead of returning null.
				return (Transaction)GarmeLin.K2B.Common.Resolvers.ResolversBasicFunctions.FindRelatedTransaction(properties);
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public override bool IsVisible(IPropertyBag properties)
			{
				// The parent check runs only after the base rule passes; if the base rule rejects,
				// the property stays hidden.
				if (base.IsVisible(properties))
				{
					PatternInstanceElement parentElement = GarmeLin.K2B.Common.Helpers.ResolversHelper.GetPatternElement(properties).Parent;
					// A missing parent gives null, which never equals "WorkWith", so such elements
					// stay hidden; the string comparison is case-sensitive.
					return (parentElement != null ? parentElement.Type : null) == "WorkWith";
				}

				return false;
			}
		}

		#endregion
	}
}
