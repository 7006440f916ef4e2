/*
 * Provides the default activity-log choices to the property grid through a resolver class nested
 * in the action. Each lookup is forwarded unchanged to the ActivityLog helper.
 */
using LanviRa.Utils;
using System.Collections.Generic;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
   partial class BaseStandaloneAction
   {
      public class ActivityLogDefaultItemsResolver : Artech.Common.Properties.IValuesResolver, Artech.Common.Properties.IResolver
      {
         public bool GetNonExclusiveValuesSupported()
         {
            return LanviRa.Utils.ActivityLog.GetNonExclusiveValuesSupported();
         }

         public string GetNameFromValue(object value)
         {
            return LanviRa.Utils.ActivityLog.GetNameFromValue(value);
         }

         public object GetValueFromName(string name)
         {
            return LanviRa.Utils.ActivityLog.GetValueFromName(name);
         }

         /// <summary>
         /// The incoming property bag is ignored. The values are always fetched for the panel
         /// properties owner.
         /// </summary>
         public IEnumerable<Artech.Common.Properties.ValuesItem> GetValues(Artech.Common.Properties.IPropertyBag properties)
         {
            return LanviRa.Utils.ActivityLog.GetValues(LanviRa.Utils.PropertiesOwner.PROPERTIESOWNER_PANEL);
         }
      }
   }
}
