/*
 * Defines a CSV-import property whose only instance is built once in the static constructor and
 * exposed through Instance. Its nested resolver narrows the base visibility rule: the property
 * shows only when the base check passes and the current pattern element sits directly under a
 * WorkWith element.
 */
using Artech.Common.Framework;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Artech.Packages.Patterns.Objects;
using GarmeLin.K2B.Common.Helpers;
using GarmeLin.K2B.Common.Resolvers;
using System.Runtime.CompilerServices;

namespace GarmeLin.GarroTix
{
  public class ImportFromCsvProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ImportFromCsvProperty
  {
    /// <summary>
    /// Set exactly once by the static constructor, so every caller of Instance shares this object.
    /// </summary>
    private static readonly ImportFromCsvProperty instance;

    public static ImportFromCsvProperty Instance
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get
      {
        return ImportFromCsvProperty.instance;
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    static ImportFromCsvProperty()
    {
      ImportFromCsvProperty.instance = new ImportFromCsvProperty();
    }

    protected class localVisibleResolver : AbstractVisibleResolver
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      protected override Jalnora.Genexus.Common.Objects.Transaction GetBaseTransaction(
        IPropertyBag properties)
      {
        // Resolves the base transaction from the property bag via the shared resolver helper.
        return ResolversBasicFunctions.FindRelatedTransaction(properties);
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      public override bool IsVisible(IPropertyBag properties)
      {
        // When the element has no parent, the null-conditional yields null, the comparison is
        // false, and the property stays hidden.
        return base.IsVisible(properties) && ResolversHelper.GetPatternElement(properties).Parent?.Type == "WorkWith";
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      public localVisibleResolver()
      {
      }
    }
  }
}
