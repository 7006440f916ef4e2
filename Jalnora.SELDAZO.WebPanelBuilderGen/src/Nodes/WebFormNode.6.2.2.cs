/*
 * Adapts the activity log values to the values-resolver interfaces by delegating each member to
 * the static ActivityLog helper.
 */
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    public partial class WebFormNode : IVariablesDefinitionGenerator
    {
        public class ActivityLogDefaultItemsResolver : Jalnora.Common.Properties.IValuesResolver, Jalnora.Common.Properties.IResolver
        {
            public bool GetNonExclusiveValuesSupported()
            {
                return ActivityLog.GetNonExclusiveValuesSupported();
            }
            public string GetNameFromValue(object value)
            {
                // A non-string result from ActivityLog throws InvalidCastException; null passes
                // through.
                return (string)ActivityLog.GetNameFromValue(value);
            }
            public object GetValueFromName(string name)
            {
                return ActivityLog.GetValueFromName(name);
            }
            public IEnumerable<Jalnora.Common.Properties.ValuesItem> GetValues(Jalnora.Common.Properties.IPropertyBag properties)
            {
                // The property bag passed in is ignored; values are always requested for the
                // WebPanel owner, whatever the properties belong to.
                return ActivityLog.GetValues(LanviRa.Utils.PropertiesOwner.WebPanel);
            }
        }
    }
}
