/*
 * Checks that a KB object reference chosen as the date range set provider points to a data
 * provider whose OutputSDT type has one specific name, and adds an error message otherwise.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Genexus.Common.Objects;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;
using LanviRa.Resources;
using Messages = LanviRa.Resources.Messages;
using OutputError = Artech.Common.Diagnostics.OutputError;

namespace Jalnora.SELDAZO.Common.ExtendProperties
{
	public abstract class DateRangeSetProviderProperty : Property<KBObjectReference>
	{
		static DateRangeSetProviderProperty()
		{
			PropertyName = "DateRangeSetProvider";
		}

		public static bool IsValidPropertyValue(KBModel model, KBObjectReference objRef, OutputMessages messages, IPosition position)
		{
			bool result = true;
			DataProvider dataProvider = null;
			if (objRef != null)
			{
				dataProvider = objRef.GetKBObject(model) as DataProvider;
			}

			string internalName = null;
			if (dataProvider != null)
			{
				KBObjectReference outputSdtType = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT");
				internalName = (outputSdtType != null) ? outputSdtType.GetKBObject(dataProvider.Model).Name : null;
			}

			// A null reference, an object that is not a DataProvider, or a missing OutputSDT all
			// leave internalName null, so each of these cases fails and adds the return-type error
			// at the given position.
			if (internalName != "K2BT_ImageRegionsDefinition")
			{
				messages.Add(new OutputError(Messages.DateRangeSetProviderReturnTypeError, MessageLevel.Error, position));
				result = false;
			}
			return result;
		}
	}
}
