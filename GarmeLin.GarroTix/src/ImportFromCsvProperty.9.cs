/*
 * Subclasses the base ImportFromCsvProperty and exposes its own singleton. A nested resolver shows
 * the property only when the base visibility check passes and the pattern element's parent is a
 * WorkWith element.
 */
using System;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common.Helpers;
using GarmeLin.SELDAZO.Common.Resolvers;

namespace GarmeLin.GarroTix
{
	public class ImportFromCsvProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ImportFromCsvProperty
	{
		/// <summary>
		/// Built once when the type is first used; `new` on Instance hides the base member, so code
		/// referring to this type gets this subclass's object.
		/// </summary>
		private static ImportFromCsvProperty _instance = new ImportFromCsvProperty();
		public static new ImportFromCsvProperty Instance => _instance;
		#region Nested Classes

		protected class localVisibleResolver : AbstractVisibleResolver
		{
			protected override Transaction GetBaseTransaction(IPropertyBag properties) => ResolversBasicFunctions.FindRelatedTransaction(properties);
			public override bool IsVisible(IPropertyBag properties)
			{
				if (base.IsVisible(properties))
				{
					// A missing parent makes the comparison null against "WorkWith", which is
					// false, so the property stays hidden.
					return ResolversHelper.GetPatternElement(properties).Parent?.Type == "WorkWith";
				}
				return false;
			}
		}

		#endregion
	}
}
