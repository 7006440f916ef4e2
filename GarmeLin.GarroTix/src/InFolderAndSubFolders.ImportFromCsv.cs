/*
 * Extends a base import-from-CSV property definition with one shared instance, built by the static
 * constructor and exposed through Instance. A nested visibility resolver adds a rule: the property
 * shows only when the base rule allows it and the element sits under a WorkWith parent.
 */
using System;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.UI.Framework.Types;
using Artech.Architecture.UI.Framework.PropertyDescriptors;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Resolvers;
using GarmeLin.K2B.Common.Constants;
using GarmeLin.K2B.Common.Helpers;
using Artech.Common.Properties;
using PR = Artech.Packages.Patterns.Resources;
using TR = GarmeLin.WorkWithDevices.Resources;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Parts.SDPanel;
using Artech.Genexus.Common.Parts.Procedure;
using Artech.Genexus.Common.Parts;
using GarmeLin.GarroTix;
using Artech.Packages.Patterns.UI;
using GarmeLin.K2B.Common.Resolvers;

namespace GarmeLin.GarroTix
{
	public class ImportFromCsvProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ImportFromCsvProperty
	{
		private static readonly ImportFromCsvProperty instance;

		/// <summary>
		/// The `new` modifier hides the base class's Instance, so code reaching Instance through
		/// this type gets the subclass object.
		/// </summary>
		public static new ImportFromCsvProperty Instance
		{
			get { return ImportFromCsvProperty.instance; }
		}

		static ImportFromCsvProperty()
		{
			instance = new ImportFromCsvProperty();
		}

		protected class localVisibleResolver : Jalnora.SELDAZO.Common.PropertyDefinitions.ImportFromCsvProperty.AbstractVisibleResolver
		{
			/// <summary>
			/// The base resolver works from the transaction that FindRelatedTransaction resolves
			/// from these properties.
			/// </summary>
			protected override Transaction GetBaseTransaction(IPropertyBag properties)
			{
				return ResolversBasicFunctions.FindRelatedTransaction(properties);
			}

			public override bool IsVisible(IPropertyBag properties)
			{
				// Both conditions must hold. If the element has no parent, the `?.` yields null,
				// the comparison with "WorkWith" is false, and the property is hidden.
				if (base.IsVisible(properties) != false)
				{
					var element = properties.GetPatternElement();
					string elementType = element.Parent?.Type;

					return elementType == "WorkWith";
				}	
				return false;
			}
		}
	}	
}
