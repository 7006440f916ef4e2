/*
 * Defines a single shared instance of the CSV-import property definition, created in the static
 * constructor and exposed through Instance. Its nested visibility resolver first applies the base
 * visibility check. It then shows the property only when the current pattern element's parent has
 * type "WorkWith". The resolver's base transaction is the related transaction found from the
 * property bag.
 */
using System;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.Common.Framework.Commands;
using Jalnora.SELDAZO.Common.Providers.Properties;
using Jalnora.Common.Framework;
using Jalnora.Common.Context;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Error;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Exporters;
using System.Windows.Forms;
using Jalnora.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common.Resolvers;
using GarmeLin.SELDAZO.Common.Helpers;

namespace GarmeLin.GarroTix
{
    public class ImportFromCsvProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ImportFromCsvProperty
    {
        private static ImportFromCsvProperty m_instance;

        /// <summary>
        /// Runs once before the type is first used, so Instance returns the same object on every
        /// call.
        /// </summary>
        static ImportFromCsvProperty()
        {
            m_instance = new ImportFromCsvProperty();
        }

        public static ImportFromCsvProperty Instance
        {
            get
            {
                return m_instance;
            }
        }

        protected class localVisibleResolver : AbstractVisibleResolver
        {
            protected override Jalnora.Genexus.Common.Objects.Transaction GetBaseTransaction(IPropertyBag properties)
            {
                // The cast throws InvalidCastException if the related object found is not a
                // Transaction.
                return (Jalnora.Genexus.Common.Objects.Transaction)ResolversBasicFunctions.FindRelatedTransaction(properties);
            }

            public override bool IsVisible(IPropertyBag properties)
            {
                if (base.IsVisible(properties))
                {
                    PatternInstanceElement element = ResolversHelper.GetPatternElement(properties);
                    PatternInstanceElement nodeToCheck = element.Parent;
                    // A top-level element with no parent, or a parent of another type such as
                    // "Transaction", hides the property even when the base check passed.
                    if (nodeToCheck != null && nodeToCheck.Type == "WorkWith")
                    {
                        return true;
                    }
                }
                return false;
            }
        }
    }
}
