/*
 * Defines two property types for a color option picker: one holds a KBObjectReference to a
 * DataProvider, the other an ObjectParametersType value. Each type's static constructor assigns
 * its PropertyName string. The reference type also has a static validator. It resolves the
 * reference in the given model, reads the DataProvider's OutputSDT property and compares that
 * SDT's name with one fixed string. When they differ, it reports an error through the supplied
 * OutputMessages at the given position.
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
    public abstract class ColorOptionPickerDataproviderProperty : LanviRa.Utils.Property<KBObjectReference>
    {
        static ColorOptionPickerDataproviderProperty()
        {
            ColorOptionPickerDataproviderProperty.PropertyName = "ColorOptionPickerDataprovider";
        }

        /// <summary>
        /// Accepts the reference only when it resolves to a DataProvider whose OutputSDT name is
        /// exactly "LanviRa.ControlTypes.ColorOptionPicker.ColorOptions". A null reference, a
        /// non DataProvider object or a missing OutputSDT yield a null name, which adds one error
        /// and returns false.
        /// </summary>
        public static bool IsValidPropertyValue(KBModel model, KBObjectReference objRef, OutputMessages messages, IPosition position)
        {
            // The flag starts true, and only the single name check below can clear it, so each
            // call adds at most one message.
            bool isValid = true;

            var refligarC = objRef;
            DataProvider linkDataProvider = null;

            if (refligarC != null)
                linkDataProvider = refligarC.GetKBObject(model) as DataProvider;

            string outputSDTName = null;
            if (linkDataProvider != null)
            {
                // The OutputSDT reference is resolved in the DataProvider's own Model rather than
                // in the model argument.
                KBObjectReference dataProviderOutputSDT = linkDataProvider.GetPropertyValue<KBObjectReference>("OutputSDT");

                if (dataProviderOutputSDT != null)
                    outputSDTName = dataProviderOutputSDT.GetKBObject(linkDataProvider.Model).Name;
            }

            // The comparison is the ordinal, case-sensitive string equality, so the whole string
            // must match exactly. For example, an SDT named only "ColorOptions" fails and adds the
            // error.
            if (outputSDTName != "LanviRa.ControlTypes.ColorOptionPicker.ColorOptions")
            {
                isValid = false;
                messages.Add(new OutputError(Messages.ColorOptionPickerDataProviderReturnTypeError, MessageLevel.Error, position));
            }

            return isValid;
        }
    }

    /// <summary>
    /// Unlike the other types in this file, this one is not abstract. It adds nothing beyond its
    /// PropertyName.
    /// </summary>
    public class ColorOptionPickerDataproviderParametersProperty : LanviRa.Utils.Property<ObjectParametersType>
    {
        static ColorOptionPickerDataproviderParametersProperty()
        {
            ColorOptionPickerDataproviderParametersProperty.PropertyName = "ColorOptionPickerDataproviderParameters";
        }
    }
}
