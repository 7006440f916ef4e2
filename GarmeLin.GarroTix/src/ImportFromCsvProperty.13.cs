/*
 * Subclasses an import-from-CSV property definition, exposing one shared instance and a nested
 * resolver that shows the property only beneath a WorkWith element.
 */
using Artech.Common.Properties;

using Artech.Genexus.Common.Objects;

using Artech.Packages.Patterns.Objects;

using GarmeLin.K2B.Common.Helpers;
using GarmeLin.K2B.Common.Resolvers;

namespace GarmeLin.GarroTix
{
	public class ImportFromCsvProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ImportFromCsvProperty
	{
		protected class localVisibleResolver : ImportFromCsvProperty.AbstractVisibleResolver
		{
			/// <summary>
			/// The transaction the base resolver works against is found from the property bag
			/// through the related-transaction lookup.
			/// </summary>
			protected override Transaction GetBaseTransaction(IPropertyBag properties)
            {
                return ResolversBasicFunctions.FindRelatedTransaction(properties);
            }
            
            /// <summary>
            /// Both conditions must hold; a missing parent gives null, which never equals
            /// "WorkWith", so the property stays hidden.
            /// </summary>
            public override bool IsVisible(IPropertyBag properties)
            {
                if (base.IsVisible(properties))
                {
                    PatternInstanceElement parent = ResolversHelper.GetPatternElement(properties).Parent;
                    return (parent != null ? parent.Type : null) == "WorkWith";
                }
                return false;
            }
		}

	    /// <summary>
	    /// Built once at type initialization; Instance always returns this same object.
	    /// </summary>
	    private static readonly ImportFromCsvProperty s_Instance = new ImportFromCsvProperty();

	    public static ImportFromCsvProperty Instance
	    {
	        get { return s_Instance; }
	    }
	}
}
