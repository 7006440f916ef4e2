/*
 * Specializes the shared export-to-CSV property so that its default comes from global settings:
 * the model is found from the property bag, its export-CSV standard action is looked up, and that
 * action's DefaultMode becomes the default value.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common.Entities;
using LanviRa.Utils;

namespace GarmeLin.GarroTix
{
   public class ExportToCsvProperty : Jalnora.SELDAZO.Common.ExtendProperties.ExportToCsvProperty
   {
      protected ExportToCsvProperty()
         : base()
      {
         this.DefaultResolver = new LocalDefaultResolver();
      }

      public static ExportToCsvProperty Instance { get; } = new ExportToCsvProperty();

      private class LocalDefaultResolver : IDefaultResolver
      {
         #region IDefaultResolver Members

         public string[] GetDependencies()
         {
            return Property<bool>.EmptyStringArray;
         }

         /// <summary>
         /// Always reports that a default exists, even when DefaultMode is null; the empty
         /// dependency list names no other property as an input.
         /// </summary>
         public bool GetDefaultValue(IPropertyBag properties, out object value)
         {
            IStandardAction exportAction = GlobalSettings.GetExportCsvStandardAction(ResolverHelper.GetModel(properties));
            value = exportAction.DefaultMode;
            return true;
         }

         #endregion
      }
   }
}
