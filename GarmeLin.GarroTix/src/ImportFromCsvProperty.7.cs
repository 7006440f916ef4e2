/*
 * Exposes a single shared instance of a subclass of the common import-from-CSV property
 * definition. Its nested visible resolver finds the base transaction through the
 * related-transaction lookup. It shows the property only when the base visibility check passes and
 * the pattern element's parent is of type "WorkWith".
 */
namespace GarmeLin.GarroTix
{
    using System;
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.Common.PropertyDefinitions;
    using GarmeLin.K2B.Common.Resolvers;
    using Artech.Common.Properties;
    using Artech.Packages.Patterns.Resolvers;
    using Artech.Genexus.Common.Objects;
    using Artech.Packages.Patterns.Objects;
    using Artech.Genexus.Common.Resolvers;
    using Artech.Common.Helpers;
    using GarmeLin.K2B.Common.Helpers;

    public class ImportFromCsvProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ImportFromCsvProperty
    {
        private static readonly ImportFromCsvProperty instance = new ImportFromCsvProperty();

        /// <summary>
        /// Declared with new, this hides the base Instance, so access through this type returns the
        /// subclass object.
        /// </summary>
        public new static ImportFromCsvProperty Instance
        {
            get { return instance; }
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
                    // A parent-less element compares null to "WorkWith", which is false, so the
                    // property stays hidden.
                    return ResolversHelper.GetPatternElement(properties).Parent?.Type == "WorkWith";
                }


                return false;
            }
        }
    }
}
