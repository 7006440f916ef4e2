/*
 * Declares a property referencing a data provider and validates it: the referenced object must be
 * a data provider whose OutputSDT names K2BT_ImageRegionsDefinition.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using LanviRa.Resources;
using LanviRa.Utils;
using Artech.Common.Diagnostics;
using Artech.Architecture.Common.Location;
using Artech.Common.Location;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public abstract class DateRangeSetProviderProperty : LanviRa.Utils.Property<KBObjectReference>
	{

		/// <summary>
		/// Any other case adds one error at position to messages and returns false: a null
		/// reference, an object that is not a data provider, no OutputSDT, or another output type.
		/// </summary>
		public static bool IsValidPropertyValue(KBModel model, KBObjectReference objRef, OutputMessages messages, IPosition position)
		{
			bool valid = true;
			Jalnora.Genexus.Common.Objects.DataProvider dataProviderObj;
			if (objRef != null)
			{
				dataProviderObj = objRef.GetKBObject(model) as Jalnora.Genexus.Common.Objects.DataProvider;
			}
			else
			{
				dataProviderObj = null;
			}

			string objName = null;
			if (dataProviderObj != null)
			{
				Jalnora.Architecture.Common.Objects.KBObjectReference propertyValue;
				propertyValue = dataProviderObj.GetPropertyValue<KBObjectReference>("OutputSDT");
				if (propertyValue != null)
					objName = propertyValue.GetKBObject(dataProviderObj.Model).Name;
			}
			// A null objName also fails this test, so every earlier miss reaches the error.
			if (objName != "K2BT_ImageRegionsDefinition")
			{
				messages.Add(new OutputError(LanviRa.Resources.Messages.DateRangeSetProviderReturnTypeError, MessageLevel.Error, position));
				valid = false;
			}
			return valid;
		}

		static DateRangeSetProviderProperty()
		{
			PropertyName = "DateRangeSetProvider";

		}
	}

}
