/*
 * Sets the property name for the date range set provider reference. It also checks that a
 * referenced data provider outputs the K2BT_ImageRegionsDefinition structured type, adding an
 * error to the caller's messages when it does not.
 */
using Jalnora.Common.Properties;
using Jalnora.Common.Collections;
using LanviRa.Utils;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Location;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Entities;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
    public abstract partial class DateRangeSetProviderProperty : Property<KBObjectReference>
    {
        static DateRangeSetProviderProperty()
        {
            PropertyName = "DateRangeSetProvider";
        }

        public static bool IsValidPropertyValue(KBModel model, KBObjectReference objRef, OutputMessages messages, IPosition position)
        {
            bool value = true;
            // A null reference, an object that can't be resolved, or an object that isn't a
            // DataProvider all leave provider null.
            DataProvider provider = (objRef == null) ? null : (objRef.GetKBObject(model) as DataProvider);
            string sdtName = null;
            if (provider != null)
            {
                KBObjectReference structure = provider.GetPropertyValue<KBObjectReference>("OutputSDT");
                KBObject sdtObject = (structure == null) ? null : structure.GetKBObject(provider.Model);
                sdtName = (sdtObject == null) ? null : sdtObject.Name;
            }

            // Every failure on the path (no provider, no OutputSDT, unresolved structure) leaves
            // sdtName null and fails here. One error message covers them all. The comparison is
            // exact and case-sensitive.
            if (sdtName != "K2BT_ImageRegionsDefinition")
            {
                messages.Add(new OutputError(LanviRa.Resources.Messages.DateRangeSetProviderReturnTypeError, MessageLevel.Normal, position));
                value = false;
            }
            return value;
        }
    }
}
