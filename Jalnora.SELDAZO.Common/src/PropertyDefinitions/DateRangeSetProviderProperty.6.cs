/*
 * Checks that a date range set provider property points at a data provider whose output SDT is the
 * image regions definition, and sets the property name.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Common;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Enumerators;
using Artech.Common.Helpers.Service;
using Artech.Common.Location;
using Artech.Genexus.Common.Objects;
using LanviRa.Resources;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public abstract partial class DateRangeSetProviderProperty : Property<KBObjectReference>
	{
		public static bool IsValidPropertyValue(KBModel model, KBObjectReference objRef, OutputMessages messages, IPosition position)
		{
			bool result = true;
			DataProvider dataProvider = ((objRef != null) ? (objRef.GetKBObject(model) as DataProvider) : null);
			// A null reference, an object that is not a DataProvider, or a provider with no output
			// SDT gives a null name and so fails the check.
			string name = dataProvider?.GetPropertyValue<KBObjectReference>("OutputSDT")?.GetKBObject(dataProvider.Model).Name;
			if (name == null || name != "K2BT_ImageRegionsDefinition")
			{
				result = false;
				// The failure is reported at Warning level, but the method still returns false.
				messages.Add(new OutputError(Messages.DateRangeSetProviderReturnTypeError, MessageLevel.Warning, position));
			}
			return result;
		}

		static DateRangeSetProviderProperty()
		{
			PropertyName = "DateRangeSetProvider";
		}
	}
}
