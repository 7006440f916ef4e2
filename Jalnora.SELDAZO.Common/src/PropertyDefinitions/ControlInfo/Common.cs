using System.Linq;

using Artech.Architecture.Common.Objects;

using LanviRa.Utils;

using Artech.Common.Diagnostics;

using Artech.Common.Location;

using Artech.Genexus.Common.Objects;

using Artech.Genexus.Common.CustomTypes;

using Artech.Common.Properties;

using Jalnora.SELDAZO.Common.Types;

using Artech.Genexus.Common;


namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    /// <summary>
    /// Reference to a get items descriptions for Dataprovider of the steering behavior
    /// </summary>
    public abstract class ItemDescriptionsProperty : Property<BasedOnReference>
    {
        /// <summary>
        /// Set Property Name
        /// </summary>
        static ItemDescriptionsProperty()
        {
            PropertyName = "ItemDescriptions";
        }
    }

    /// <summary>
    /// Reference to a get items images for Dataprovider of the steering behavior
    /// </summary>
    public abstract class ItemImagesProperty : Property<BasedOnReference>
    {
    }

    /// <summary>
    /// Reference to a get items details for Dataprovider of the steering behavior
    /// </summary>
    public abstract class ItemDetailsProperty : Property<BasedOnReference>
    {
    }

    /// <summary>
    /// Reference to a get items trailing text for Dataprovider of the steering behavior
    /// </summary>
    public abstract class ItemTrailingTextProperty : Property<BasedOnReference>
    {
    }

    /// <summary>
    /// Reference to a control structure's item category attribute
    /// </summary>
    public abstract class ItemCategoryProperty : Property<BasedOnReference>
    {
    }

    /// <summary>
    /// Reference to a control Dataprovider's item images attribute
    /// </summary>
    public abstract class DataproviderItemImagesProperty : Property<string>
    {
    }

    /// <summary>
    /// Reference to a control Dataprovider item values list attribute
    /// </summary>
    public abstract class DataProviderItemValuesProperty : Property<string>
    {
        /// <summary>
        /// Set Property Name
        /// </summary>
        static DataProviderItemValuesProperty()
        {
            PropertyName = "DataProviderItemValues";
        }
    }

    /// <summary>
    /// Reference to a control Dataprovider's item descriptions attribute
    /// </summary>
    public abstract class DataProviderItemDescriptionsProperty : Property<string>
    {
        /// <summary>
        /// Set Property Name
        /// </summary>
        static DataProviderItemDescriptionsProperty()
        {
            PropertyName = "DataProviderItemDescriptions";
        }
    }

    /// <summary>
    /// Reference to a control Dataprovider's item details attribute
    /// </summary>
    public abstract class DataproviderItemDetailsProperty : Property<string>
    {
    }

    /// <summary>
    /// Reference to a control Dataprovider's item trailing text attribute
    /// </summary>
    public abstract class DataproviderItemTrailingTextProperty : Property<string>
    {
    }

    /// <summary>
    /// Reference to a control Dataprovider's item category attribute
    /// </summary>
    public abstract class DataproviderItemCategoryProperty : Property<string>
    {
    }


    /// <summary>
    /// Reference to a Base Class for ControlSwitch Properties
    /// </summary>
    public abstract class ControlSwitchPropertyBaseClass : Property<string>
    {
    }

    /// <summary>
    /// Reference to a ControlSwitch OnProperty
    /// </summary>
    public abstract class SwitchOnProperty : ControlSwitchPropertyBaseClass
    {
        /// <summary>
        /// Get and Set Property Name, Description and Default Value
        /// </summary>
        protected SwitchOnProperty() : base("OnText", "On Text", "ON")
        {

        }
    }

    /// <summary>
    /// Reference to a ControlSwitch OffProperty
    /// </summary>
    public abstract class SwitchOffProperty : ControlSwitchPropertyBaseClass
    {
        /// <summary>
        /// Get and Set Property Name, Description and Default Value
        /// </summary>
        protected SwitchOffProperty() : base("OffText", "Off Text", "OFF")
        {
        }
    }

    /// <summary>
    /// Reference to a ControlSwitch style property
    /// </summary>
    public abstract class ToggleStyleProperty : Property<ToggleStyle>
    {
        /// <summary>
        /// Set Property Name
        /// </summary>
        static ToggleStyleProperty()
        {
            PropertyName = "ToggleStyle";
        }
    }
    /// <summary>
    /// Reference to a Mask of Control
    /// </summary>
    public abstract class MaskProperty : Property<string>
    {
        /// <summary>
        /// Set Property Name
        /// </summary>
        static MaskProperty()
        {
            PropertyName = "Mask";
        }
    }

    /// <summary>
    /// Reference to IsNumericMask Property of the Control
    /// </summary>
    public abstract class IsNumericMaskProperty : Property<bool>
    {
        /// <summary>
        /// Set Property Name
        /// </summary>
        static IsNumericMaskProperty()
        {
            PropertyName = "IsNumericMask";
        }
    }

    /// <summary>
    /// Reference to a Output Value of the Control
    /// </summary>
    public abstract class OutputValueProperty : Property<OutputValue>
    {
        /// <summary>
        /// Set Property Name
        /// </summary>
        static OutputValueProperty()
        {
            PropertyName = "OutputValue";
        }
    }

    /// <summary>
    /// Reference to a Casing Property of the Control
    /// </summary>
    public abstract class CasingProperty : Property<CasingValue>
    {
        /// <summary>
        /// Set Property Name
        /// </summary>
        static CasingProperty()
        {
            PropertyName = "Casing";
        }
    }

    /// <summary>
    /// Reference to a Decimal Separator Input of the Control
    /// </summary>
    public abstract class DecimalSeparatorInputProperty : Property<DecimalSeparatorInput>
    {
        /// <summary>
        /// Set Property Name
        /// </summary>
        static DecimalSeparatorInputProperty()
        {
            PropertyName = "DecimalSeparatorInput";
        }
    }
    /// <summary>
    /// Reference to a Image Region Definition Dataprovider of the Control
    /// </summary>
    public abstract class ImageRegionsDefinitionDataproviderProperty : Property<KBObjectReference>
    {
        /// <summary>
        /// Static check run for the chosen data provider. The "new" modifier hides the inherited
        /// member rather than overriding it, so it is only reached when called through this type.
        /// Returns false and adds one error at the given position unless the provider's output
        /// structure has exactly the expected name.
        /// </summary>
        public static new bool IsValidPropertyValue(Jalnora.Architecture.Common.Objects.KBModel model, Jalnora.Architecture.Common.Objects.KBObjectReference objRef, Jalnora.Common.Diagnostics.OutputMessages messages, Jalnora.Common.Location.IPosition position)
        {
            Jalnora.Genexus.Common.Objects.DataProvider dataProvider = null;
            // A null reference, or a reference to an object that is not a DataProvider, leaves
            // dataProvider null. The name then stays null and the check below fails.
            if (objRef != null)
                dataProvider = objRef.GetKBObject(model) as Jalnora.Genexus.Common.Objects.DataProvider;
            string outputName = null;
            if (dataProvider != null)
            {
                // The "OutputSDT" property names the structure the provider returns. A provider
                // with no output structure leaves outputName null and is rejected.
                Jalnora.Architecture.Common.Objects.KBObjectReference xEndInstance = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT");
                if (xEndInstance != null)
                    outputName = (xEndInstance.GetKBObject(dataProvider.Model) as Jalnora.Udm.Framework.Entity)?.Name;
            }
            // Plain string equality is ordinal and case-sensitive, so a structure named with
            // different casing or a different module prefix is rejected.
            if (outputName != "K2BT_ImageRegionsDefinition")
            {
                // Only one error is added for every failure cause (no reference, wrong object
                // kind, no output structure, wrong structure). The message cannot tell them apart.
                messages.Add(new OutputError(LanviRa.Resources.Messages.ImageRegionsDefinitionDataProviderReturnTypeError, MessageLevel.Error, position));
                return false;
            }
            return true;
        }
        /// <summary>
        /// Set Property Name
        /// </summary>
        static ImageRegionsDefinitionDataproviderProperty()
        {
            PropertyName = "ImageRegionsDefinitionDataprovider";
        }
    }

    public class ImageRegionsDefinitionDataproviderParametersProperty : Property<ObjectParametersType>
    {
        /// <summary>
        /// Set Property Name
        /// </summary>
        static ImageRegionsDefinitionDataproviderParametersProperty()
        {
            PropertyName = "ImageRegionsDefinitionDataproviderParameters";
        }
    }
    /// <summary>
    /// Reference to a ColorOption Picker Dataprovider of the Control
    /// </summary>
    public abstract class ColorOptionPickerDataproviderProperty : Property<KBObjectReference>
    {
        /// <summary>
        /// Same validation as the image regions provider, but the accepted output structure is the
        /// color option list. Returns false and records one error on any mismatch.
        /// </summary>
        public static new bool IsValidPropertyValue(Jalnora.Architecture.Common.Objects.KBModel model, Jalnora.Architecture.Common.Objects.KBObjectReference objRef, Jalnora.Common.Diagnostics.OutputMessages messages, Jalnora.Common.Location.IPosition position)
        {
            Jalnora.Genexus.Common.Objects.DataProvider dataProvider = null;
            // A null reference or a non-DataProvider object leaves dataProvider null, and that
            // leads to the error below.
            if (objRef != null)
                dataProvider = objRef.GetKBObject(model) as Jalnora.Genexus.Common.Objects.DataProvider;
            string outputName = null;
            if (dataProvider != null)
            {
                Jalnora.Architecture.Common.Objects.KBObjectReference xEndInstance = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT");
                // Without an output structure reference, outputName stays null and the value is
                // rejected.
                if (xEndInstance != null)
                    outputName = (xEndInstance.GetKBObject(dataProvider.Model) as Jalnora.Udm.Framework.Entity)?.Name;
            }
            // The expected name is the structure's short name. It is compared ordinally and
            // case-sensitively, so only that exact structure passes.
            if (outputName != "ColorOptions")
            {
                // One error covers every failure cause, so the message does not say which step
                // failed.
                messages.Add(new OutputError(LanviRa.Resources.Messages.ColorOptionPickerDataProviderReturnTypeError, MessageLevel.Error, position));
                return false;
            }
            return true;
        }
        /// <summary>
        /// Set Property Name
        /// </summary>
        static ColorOptionPickerDataproviderProperty()
        {
            PropertyName = "ColorOptionPickerDataprovider";
        }
    }

    public class ColorOptionPickerDataproviderParametersProperty : Property<ObjectParametersType>
    {
        /// <summary>
        /// Set Property Name
        /// </summary>
        static ColorOptionPickerDataproviderParametersProperty()
        {
            PropertyName = "ColorOptionPickerDataproviderParameters";
        }
    }
    public partial class ControlInfoCollectionMaxSelectionSizeProperty : Property<int>
    {
        private partial class ControlInfoCollectionMaxSelectionSizeVisibleResolver : IVisibleResolver
        {
            public ControlInfoCollectionMaxSelectionSizeVisibleResolver(IControlInfoResolverProxy proxy)
            {
                // The proxy decides whether the properties belong to a collection context. It is
                // kept for every IsVisible call.
                this.proxy = proxy;
            }

            /// <summary>
            /// Lists "ControlType" as the property this visibility depends on. Changing the control
            /// type is what makes the property bag re-ask IsVisible.
            /// </summary>
            public string[] GetDependencies()
            {
                return new string[] { "ControlType" };
            }

            /// <summary>
            /// Shows the setting only when both conditions hold: the control sits in a collection
            /// context, and its ControlType is one of the supported multi-select types. If the
            /// first condition is false, ControlType is not read at all.
            /// </summary>
            public bool IsVisible(IPropertyBag properties)
            {
                return this.proxy.IsInCollectionContext(properties) &&
                    supportedControlTypes.Contains(properties.GetPropertyValue<LanviRaControlType_Enum>("ControlType"));
            }
        }

        /// <summary>
        /// Define supported control types
        /// </summary>
        static ControlInfoCollectionMaxSelectionSizeProperty()
        {
            // Fills the array the visibility resolver checks. A control type added here makes the
            // selection-size setting appear for it inside collections. A type left out never shows
            // the setting.
            supportedControlTypes = new LanviRaControlType_Enum[]
            {
                LanviRaControlType_Enum.ImageRegionSelectorLanviRa,
                LanviRaControlType_Enum.ColorOptionPickerLanviRa
            };
        }
    }

    #region 
    /// <summary>
    /// Reference to a ShowSelectionAsTags property
    /// </summary>
    public abstract class ShowSelectionAsTagsProperty : Property<bool>
    {
    }

    /// <summary>
    /// Reference to a HeaderMaxVisibleItems property
    /// </summary>
    public abstract class HeaderMaxVisibleItemsProperty : Property<int>
    {
    }

    /// <summary>
    /// Reference to a EnableClearSelectionAction property
    /// </summary>
    public abstract class EnableClearSelectionActionProperty : Property<bool>
    {
    }

    /// <summary>
    /// Reference to a ClearSelectionActionCaption property
    /// </summary>
    public abstract class ClearSelectionActionCaptionProperty : Property<string>
    {
    }
    #endregion
}
