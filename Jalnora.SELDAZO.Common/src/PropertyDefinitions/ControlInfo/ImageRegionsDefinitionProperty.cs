/*
 * Defines two property types for image region definitions: one holds a KBObjectReference to a
 * DataProvider, the other an ObjectParametersType value. Each type's static constructor assigns
 * its PropertyName string. The reference type's static validator resolves the reference, reads the
 * DataProvider's OutputSDT and accepts it only when that SDT's name equals one fixed string.
 * Otherwise it adds an error message at the given position.
 */
using Artech.Architecture.Common.Properties;
using Artech.Architecture.UI.Framework.Designer;
using Jalnora.SELDAZO.Common.Properties;
using Artech.Architecture.Common.References;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Common.Diagnostics;
using LanviRa.Resources;
using Artech.Common.Location;
using Artech.Genexus.Common.Objects;
using Artech.Common.Helpers.Patterns;
using Artech.Udm.Framework.References;
using Artech.Common.Helpers.Structure;
using Artech.Architecture.UI.Framework.Builder;
using LanviRa.Utils;
using Artech.Genexus.Common.CustomTypes;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public abstract class ImageRegionsDefinitionDataproviderProperty : LanviRa.Utils.Property<KBObjectReference>
    {
        static ImageRegionsDefinitionDataproviderProperty()
        {
            ImageRegionsDefinitionDataproviderProperty.PropertyName = "ImageRegionsDefinitionDataprovider";
        }

        /// <summary>
        /// Returns true only when objRef resolves in the model to a DataProvider whose OutputSDT
        /// resolves to an object with the expected name. A null objRef, a non-DataProvider object
        /// or a null OutputSDT all leave the name null, so the check fails, one error is added and
        /// false is returned.
        /// </summary>
        public static bool IsValidPropertyValue(KBModel model, KBObjectReference objRef, OutputMessages messages, IPosition position)
        {
            // Only the name check below sets this to false, so each call adds at most one message.
            bool isValid = true;

            var refligarC = objRef;
            DataProvider linkDataProvider = null;

            if (refligarC != null)
                linkDataProvider = refligarC.GetKBObject(model) as DataProvider;

            string outputSDTName = null;
            if (linkDataProvider != null)
            {
                // The SDT reference is resolved in the DataProvider's own Model, not in the model
                // argument.
                KBObjectReference dataProviderOutputSDT = linkDataProvider.GetPropertyValue<KBObjectReference>("OutputSDT");

                if (dataProviderOutputSDT != null)
                    outputSDTName = dataProviderOutputSDT.GetKBObject(linkDataProvider.Model).Name;
            }

            // This is an exact, case-sensitive match. For example, an SDT named
            // "k2bt_imageregionsdefinition" fails.
            if (outputSDTName != "K2BT_ImageRegionsDefinition")
            {
                isValid = false;
                messages.Add(new OutputError(Messages.ImageRegionsDefinitionDataProviderReturnTypeError, MessageLevel.Error, position));
            }

            return isValid;
        }
    }

    public class ImageRegionsDefinitionDataproviderParametersProperty : LanviRa.Utils.Property<ObjectParametersType>
    {
        static ImageRegionsDefinitionDataproviderParametersProperty()
        {
            ImageRegionsDefinitionDataproviderParametersProperty.PropertyName = "ImageRegionsDefinitionDataproviderParameters";
        }
    }
}
