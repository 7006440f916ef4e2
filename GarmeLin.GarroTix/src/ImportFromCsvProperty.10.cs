/*
 * Exposes one shared instance of this CSV import property definition, plus a visibility resolver
 * that shows the property only when the base check passes and the pattern element's parent is of
 * type "WorkWith".
 */
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using GarmeLin.K2B.Common.Helpers;
using GarmeLin.K2B.Common.Resolvers;
using Artech.Packages.Patterns.Objects;

namespace GarmeLin.GarroTix
{
    public partial class ImportFromCsvProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ImportFromCsvProperty
    {
        public static ImportFromCsvProperty Instance => wo;

        /// <summary>
        /// The static constructor fills the backing field once, so every read of Instance returns
        /// the same object.
        /// </summary>
        static ImportFromCsvProperty()
        {
            wo = new ImportFromCsvProperty();
        }

        protected class localVisibleResolver : AbstractVisibleResolver
        {
            protected override Transaction GetBaseTransaction(IPropertyBag properties)
            {
                return ResolversBasicFunctions.FindRelatedTransaction(properties);
            }

            public override bool IsVisible(IPropertyBag properties)
            {
                if (base.IsVisible(properties)) {
                    var element = ResolversHelper.GetPatternElement(properties);
                    // A missing parent gives null here, which never equals "WorkWith", so the
                    // property stays hidden.
                    return element.Parent?.Type == "WorkWith";
                }
                return false;
            }
        }
    }
}
