/*
 * Checks that a selected object reference points to a Data Provider whose output type is the one
 * structured type this property accepts, and records an error at the given position otherwise. The
 * static constructor fixes the property name.
 */
using System.Windows.Forms;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Objects;
using Artech.Common.Controls;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Genexus.Common.Objects;
using Artech.Common.Objects.Properties;
using Artech.Udm.Framework;
using Artech.Architecture.UI.Framework;
using Artech.Common.Properties;
using LanviRa.Resources;
using LanviRa.Utils.Refactor;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
    public abstract partial class DateRangeSetProviderProperty : LanviRa.Utils.Property<KBObjectReference>
    {
        public static bool IsValidPropertyValue(KBModel model, KBObjectReference objRef, OutputMessages messages, IPosition position)
        {
            DataProvider dp = (objRef != null) ? objRef.GetKBObject(model) as DataProvider : null;
            KBObjectReference dpReturnType = (dp != null) ? dp.GetPropertyValue<KBObjectReference>("OutputSDT") : null;
            // A null reference, an object that is not a DataProvider, and an unset OutputSDT all
            // collapse to a null dpReturnType. Each of these cases therefore takes the same error
            // path as an output type with the wrong name.
            if (dpReturnType == null || dpReturnType.GetKBObject(dp.Model).Name != "K2BT_ImageRegionsDefinition")
            {
                messages.Add(new OutputError(LanviRa.Resources.Messages.DateRangeSetProviderReturnTypeError, MessageLevel.Error, new IPosition[] { position }));
                return false;
            }
            return true;
        }
        static DateRangeSetProviderProperty()
        {
            PropertyName = "DateRangeSetProvider";
        }
    }
}
