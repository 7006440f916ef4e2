/*
 * Declares an abstract property referencing a knowledge base object and checks that the reference
 * points to a data provider whose OutputSDT has the name K2BT_ImageRegionsDefinition. A null
 * reference, an object that is not a data provider, or a missing OutputSDT leaves the name null
 * and fails the check. On failure an error is added to messages at the given position and false is
 * returned.
 */
using Artech.Architecture.Common.Objects;
using LanviRa.Utils;
using LanviRa.Helpers;
using Artech.Architecture.Common.Properties;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common.Objects;
using Artech.Udm.Framework;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public abstract class DateRangeSetProviderProperty : Property<KBObjectReference>
	{
		public static bool IsValidPropertyValue(KBModel model, KBObjectReference objRef, OutputMessages messages, Jalnora.Common.Location.IPosition position)
		{
			KBObject obj = objRef != null ? objRef.GetKBObject(model) : null;
			DataProvider dataProvider = obj as DataProvider;
			string sdtName = null;
			if (dataProvider != null)
			{
				KBObjectReference imgTapActionModelObjRef = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT");
				if (imgTapActionModelObjRef != null)
				{
					KBObject sdt = imgTapActionModelObjRef.GetKBObject(dataProvider.Model);
					sdtName = sdt.Name;
				}
			}

			if (sdtName != "K2BT_ImageRegionsDefinition")
			{
				messages.Add(new OutputError(LanviRa.Resources.Messages.DateRangeSetProviderReturnTypeError, MessageLevel.Error, position));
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
