/*
 * Declares the property that names the image-regions data provider and validates a candidate
 * value. The reference is resolved to a data provider, and its OutputSDT reference is resolved to
 * a type. The value is accepted only when that type's name equals the expected one; otherwise one
 * error at the given position is added to the caller's messages.
 */
using Artech.Architecture.Common.Attributes;
using Artech.Architecture.Common.Enums;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Types;
using LanviRa.Utils;
using Artech.Architecture.Common.Properties;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Properties;

using Jalnora.SELDAZO.Common.PropertyDefinitions;
using LanviRa;
using Artech.Common.Properties;
namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public abstract class ImageRegionsDefinitionDataproviderProperty : Property<Jalnora.Architecture.Common.Objects.KBObjectReference>
    {
        static ImageRegionsDefinitionDataproviderProperty()
        {
            PropertyName = "ImageRegionsDefinitionDataprovider";
        }

        public static bool IsValidPropertyValue(KBModel model, KBObjectReference objRef, OutputMessages messages, IPosition position)
        {
            bool isValid = true;

            // A null reference, or one that resolves to something other than a DataProvider,
            // leaves dataProviderObj null, so sdtName stays null and the check below fails.
            DataProvider dataProviderObj = objRef?.GetKBObject(model) as DataProvider;
            string sdtName = null;
            if (dataProviderObj != null)
            {
                KBObjectReference sdtRef = dataProviderObj.GetPropertyValue<KBObjectReference>("OutputSDT");
                sdtName = sdtRef?.GetKBObject(dataProviderObj.Model).Name;
            }

            // Ordinal, case-sensitive comparison: an output type with any other name, or none,
            // adds exactly one error and returns false.
            if (sdtName != "K2BT_ImageRegionsDefinition")
            {
                messages.Add(new OutputError(LanviRa.Resources.Messages.ImageRegionsDefinitionDataProviderReturnTypeError, Jalnora.Common.Diagnostics.MessageLevel.Error, new IPosition[] { position }));
                isValid = false;
            }

            return isValid;
        }
    }
}
