/*
 * Specializes the shared import-from-CSV property with its own visibility rule. The resolver
 * supplies the related transaction to the base visibility check, and it also requires the pattern
 * element to sit directly under a WorkWith element.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using GarmeLin.SELDAZO.Common.Helpers;
using GarmeLin.SELDAZO.Common.Resolvers;
using Jalnora.SELDAZO.Common.PropertyDefinitions;

namespace GarmeLin.GarroTix
{
   public class ImportFromCsvProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ImportFromCsvProperty
   {

      protected ImportFromCsvProperty()
         : base(new localVisibleResolver()) { }
      public static ImportFromCsvProperty Instance { get; } = new ImportFromCsvProperty();


      protected class localVisibleResolver : AbstractVisibleResolver
      {
         /// <summary>
         /// The base resolver uses this transaction for its own visibility test; the transaction is
         /// found from the property bag.
         /// </summary>
         protected override Transaction GetBaseTransaction(IPropertyBag properties)
         {
            return ResolversBasicFunctions.FindRelatedTransaction(properties);
         }

         [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "GarmeLin.SELDAZO.Common.Helpers.ResolversHelper.GetPatternElement(System.String)")]
         public override bool IsVisible(IPropertyBag properties)
         {
            // Both conditions must hold. An element with no parent yields null from the ?.
            // operator, which does not equal "WorkWith", so the property is hidden.
            if (base.IsVisible(properties))
            {
               var patternElement = ResolversHelper.GetPatternElement(properties);
               return patternElement.Parent?.Type == "WorkWith";
            }

            return false;
         }
      }
   }
}
