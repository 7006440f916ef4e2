/*
 * Abstract KB object reference property named ImageRegionsDefinitionDataprovider, with a static
 * check that the reference points to a data provider. That data provider's OutputSDT must resolve
 * to an object named K2BT_ImageRegionsDefinition. On any other outcome the check adds one error at
 * the given position.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Genexus.Common.Objects;

using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class ImageRegionsDefinitionDataproviderProperty : Property<KBObjectReference>
	{
		static ImageRegionsDefinitionDataproviderProperty()
		{
			PropertyName = "ImageRegionsDefinitionDataprovider";
		}

		public static bool IsValidPropertyValue(KBModel model, KBObjectReference objRef, OutputMessages messages, IPosition position)
		{
			bool isValidValue = true;
			DataProvider dataProvider = null;
			string outputSDTName = null;

			// Each lookup is guarded, so a null reference, a non-DataProvider object or a missing
			// OutputSDT leaves outputSDTName null instead of throwing.
			if (objRef != null)
				dataProvider = objRef.GetKBObject(model) as DataProvider;

			if (dataProvider != null)
			{
				KBObjectReference sdt = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT");
				// The SDT is resolved in the data provider's own model, not the model passed in.
				KBObject sdtObject = (sdt != null) ? sdt.GetKBObject(dataProvider.Model) : null;
				outputSDTName = (sdtObject != null) ? sdtObject.Name : null;
			}

			// A null name also differs from the expected text, so every failed lookup ends here
			// and returns false.
			if (outputSDTName != "K2BT_ImageRegionsDefinition")
			{
				messages.Add(new OutputError(LanviRa.Resources.Messages.ImageRegionsDefinitionDataProviderReturnTypeError, MessageLevel.Error, position));
				isValidValue = false;
			}

			return isValidValue;
		}
	}
}
