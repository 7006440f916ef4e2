/*
 * Abstract base for a property that references a data provider for date range sets. The static
 * validator resolves the reference and requires a data provider whose OutputSDT property points to
 * an object named K2BT_ImageRegionsDefinition. If any check fails, it adds an error at the given
 * position to the caller's message list.
 */
namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	using Artech.Architecture.Common.Diagnostics;
	using Artech.Architecture.Common.Objects;
	using Artech.Common.Diagnostics;
	using Artech.Common.Location;
	using Artech.Genexus.Common.Objects;
	using Artech.Udm.Framework;
	using LanviRa.Utils;
	using LanviRa.Resources;

	public abstract partial class DateRangeSetProviderProperty : Property<KBObjectReference>
	{
		static DateRangeSetProviderProperty()
		{
			PropertyName = "DateRangeSetProvider";
		}

		public static  bool IsValidPropertyValue(KBModel model, KBObjectReference objRef, OutputMessages messages, IPosition position)
		{
			bool isValid = false;
			// A null reference, or one that resolves to something other than a DataProvider,
			// leaves isValid false.
			DataProvider dataProvider = ((objRef == (object)null) ? null :objRef.GetKBObject(model) as DataProvider);
			if (dataProvider != null)
			{
				KBObjectReference  oSdtName = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT");
				if (oSdtName != null)
				{
					object outputSdt = oSdtName.GetKBObject(dataProvider.Model);
					if ((object)outputSdt != null)
					{
						string sdtName = (outputSdt as Entity).Name;
						if (sdtName == "K2BT_ImageRegionsDefinition")
						{
							isValid = true;
						}
					}
				}
			}
			// Every failed check, from a missing reference to a wrong output type, ends in this
			// same single error.
			if (!isValid)
			{
				messages.Add(new OutputError(Messages.DateRangeSetProviderReturnTypeError, MessageLevel.Error, new IPosition[]
				{
					position
				}));
			}
			return isValid;
		}
	}
}
