/*
 * Extends the base CSV import property definition with one shared instance and a nested visibility
 * resolver. The resolver looks up the base transaction through the related-transaction helper. It
 * reports the property visible only when the base visibility check passes and the parent of the
 * current pattern element has type "WorkWith".
 */
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using System;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Packages.Patterns.Objects;
using GarmeLin.K2B.Common.Resolvers;
using GarmeLin.K2B.Common.Helpers;

namespace GarmeLin.GarroTix
{
    public class ImportFromCsvProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ImportFromCsvProperty
    {
        #region Fields
        /// <summary>
        /// Created once when the type is first used and handed out through Instance, so every
        /// caller gets the same object.
        /// </summary>
        private static ImportFromCsvProperty s_Instance = new ImportFromCsvProperty();

        public static ImportFromCsvProperty Instance
        {
            get { return s_Instance; }
        }


        #endregion

        #region Inner Classes

        protected class localVisibleResolver : AbstractVisibleResolver
            {




            /// <summary>
            /// The base transaction is found by searching the property bag for its related
            /// transaction, not read from a fixed setting.
            /// </summary>
            protected override Transaction GetBaseTransaction(IPropertyBag properties)
            {
                return ResolversBasicFunctions.FindRelatedTransaction(properties);
            }

            #region Public Methods

            /// <summary>
            /// IsVisible code.
            /// </summary>
            public override bool IsVisible(IPropertyBag properties)
            {
                // The base check runs first, so the parent lookup happens only when the base rules
                // already allow visibility.
                if (base.IsVisible(properties))
                {
                    PatternInstanceElement parent = ResolversHelper.GetPatternElement(properties).Parent;
                    // A root element has a null Parent, so the null-conditional gives null and the
                    // comparison yields false, which hides the property.
                    return parent?.Type == "WorkWith";
                }

                return false;
            }


        #endregion

            }




        #endregion

        }
}
