/*
 * Checks a data provider reference used as this property's value. It is valid only when the
 * referenced object is a DataProvider whose OutputSDT property points to an object named
 * "K2BT_ImageRegionsDefinition". In every other case, including a null reference, the method adds
 * an error at the given position and returns false.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using LanviRa.Resources;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public abstract class DateRangeSetProviderProperty : Property<KBObjectReference>
	{
		public static new bool IsValidPropertyValue(KBModel model, KBObjectReference objRef, OutputMessages messages, IPosition position)
		{
			bool isValid = true;
			Jalnora.Genexus.Common.Objects.DataProvider dataProv = ((objRef != null)
				? objRef.GetKBObject(model) as Jalnora.Genexus.Common.Objects.DataProvider
				: null);
			string outputSDTName = null;
			if (dataProv != null)
			{
				KBObjectReference outputSDT = dataProv.GetPropertyValue<KBObjectReference>("OutputSDT");
				outputSDTName = (outputSDT != null) ? outputSDT.GetKBObject(dataProv.Model).Name : null;
			}
			// A null name, from a null reference, a non-DataProvider object or an unset OutputSDT,
			// never equals the expected name, so it also raises the error.
			if (outputSDTName != "K2BT_ImageRegionsDefinition")
			{
				messages.Add(new OutputError(LanviRa.Resources.Messages.DateRangeSetProviderReturnTypeError, MessageLevel.Error, new[] { position }));
				isValid = false;
			}

			return isValid;
		}

		static DateRangeSetProviderProperty()
		{
			PropertyName = "DateRangeSetProvider";
		}
	}
}
