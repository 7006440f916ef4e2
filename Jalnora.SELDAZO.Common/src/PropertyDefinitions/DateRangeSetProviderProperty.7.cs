/*
 * Checks that a KB object reference names a data provider whose OutputSDT property points to an
 * object named K2BT_ImageRegionsDefinition.
 */
using LanviRa.Utils;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Common.Diagnostics;
using Artech.Common.Location;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public abstract class DateRangeSetProviderProperty : Property<KBObjectReference>
	{
		public static bool IsValidPropertyValue(KBModel model, KBObjectReference objRef, OutputMessages messages, IPosition position)
		{
			bool result = true;

			DataProvider dataProvider = (objRef != null) ? objRef.GetKBObject(model) as DataProvider : null;

			object outputSDT = null;
			if (dataProvider != null)
			{
				KBObjectReference sdtref = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT");
				if (sdtref != null)
				{
					outputSDT = sdtref.GetKBObject(dataProvider.Model).Name;
				}
			}

			// A null reference, an object that is not a DataProvider, or a provider with no
			// OutputSDT leaves outputSDT null and lands here; this adds one error at the given
			// position and returns false.
			if (outputSDT == null || (string)outputSDT != "K2BT_ImageRegionsDefinition")
			{
				messages.Add(new OutputError(LanviRa.Resources.Messages.DateRangeSetProviderReturnTypeError, MessageLevel.Error, position));
				result = false;
			}

			return result;
		}

		static DateRangeSetProviderProperty()
		{
			PropertyName = "DateRangeSetProvider";
		}
	}
}
