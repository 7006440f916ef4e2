/*
 * Provides the single instance of this CSV import property and a visibility rule for it. The
 * static constructor creates the instance that Instance returns. The nested resolver takes its
 * base transaction from the related transaction of the property bag. It shows the property only
 * when the base resolver allows it and the pattern element's parent is a WorkWith node.
 */
using Artech.Architecture.UI.Framework;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Properties;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Artech.Packages.Patterns.Objects;
using GarmeLin.K2B.Common.Helpers;
using GarmeLin.K2B.Common.Resolvers;
using LanviRa.Resources;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;
using System;
using System.Runtime.CompilerServices;

namespace GarmeLin.GarroTix
{
    public partial class ImportFromCsvProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ImportFromCsvProperty
    {
        public static ImportFromCsvProperty Instance { [MethodImpl(MethodImplOptions.NoInlining)] get => sz; }

        /// <summary>
        /// A static constructor runs once, before the type is first used, so every read of Instance
        /// sees the object created here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static ImportFromCsvProperty() => sz = new ImportFromCsvProperty();

        protected class localVisibleResolver : AbstractVisibleResolver
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            protected override Transaction GetBaseTransaction(IPropertyBag properties) => ResolversBasicFunctions.FindRelatedTransaction(properties);
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override bool IsVisible(IPropertyBag properties)
            {

                // The base check runs first, so when it hides the property the pattern element is
                // never read.
                if (base.IsVisible(properties))
                {
                    PatternInstanceElement patternElement = properties.GetPatternElement();

                    // If the element has no parent, the null-conditional gives null, which does
                    // not equal "WorkWith", so the property is hidden.
                    return patternElement.Parent?.Type == "WorkWith";
                }

                return false;
            }
        }
    }
}
