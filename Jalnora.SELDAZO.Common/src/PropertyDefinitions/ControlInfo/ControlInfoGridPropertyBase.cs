/*
 * Declares the property types that control-info settings use: item descriptions, images, details,
 * trailing text and category (as references or as data provider strings), switch on/off text,
 * toggle style, masks, casing, decimal separator input and image-region selector options. Several
 * types set their PropertyName in a static constructor, so the name is in place before the type is
 * first used. Only two types carry logic. ImageRegionsDefinitionDataproviderProperty checks that a
 * referenced data provider returns the expected structured type.
 * ControlInfoCollectionMaxSelectionSizeProperty's resolver shows the setting only for supported
 * control types inside a collection context.
 */
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Constants;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Resources;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    #region Properties

    public abstract class ItemDescriptionsProperty : Property<BasedOnReference>
    {
        static ItemDescriptionsProperty()
        {
            PropertyName = "ItemDescriptions";
        }
    }

    public abstract class ItemImagesProperty : Property<BasedOnReference>
    {
    }

    public abstract class ItemDetailsProperty : Property<BasedOnReference>
    {
    }

    public abstract class ItemTrailingTextProperty : Property<BasedOnReference>
    {
    }

    public abstract class ItemCategoryProperty : Property<BasedOnReference>
    {
    }

    public abstract class DataproviderItemImagesProperty : Property<string>
    {
    }

    public abstract class DataProviderItemValuesProperty : Property<string>
    {
        static DataProviderItemValuesProperty()
        {
            PropertyName = "DataProviderItemValues";
        }
    }

    public abstract class DataProviderItemDescriptionsProperty : Property<string>
    {
        static DataProviderItemDescriptionsProperty()
        {
            PropertyName = "DataProviderItemDescriptions";
        }
    }

    public abstract class DataproviderItemDetailsProperty : Property<string>
    {
    }

    public abstract class DataproviderItemTrailingTextProperty : Property<string>
    {
    }

    public abstract class DataproviderItemCategoryProperty : Property<string>
    {
    }

    public abstract class ControlSwitchPropertyBaseClass : Property<string>
    {
    }

    public abstract class SwitchOnProperty : ControlSwitchPropertyBaseClass
    {
        /// <summary>
        /// Supplies the internal name, display label and default text for the switch's on state.
        /// SwitchOffProperty mirrors this with "OFF".
        /// </summary>
        protected SwitchOnProperty()
            : base("OnText", "On Text", "ON")
        {
        }
    }

    public abstract class SwitchOffProperty : ControlSwitchPropertyBaseClass
    {
        protected SwitchOffProperty()
            : base("OffText", "Off Text", "OFF")
        {
        }
    }

    public abstract class ToggleStyleProperty : Property<ToggleStyle>
    {
        static ToggleStyleProperty()
        {
            PropertyName = "ToggleStyle";
        }
    }

    public abstract class MaskProperty : Property<string>
    {
        static MaskProperty()
        {
            PropertyName = "Mask";
        }
    }

    public abstract class IsNumericMaskProperty : Property<bool>
    {
        static IsNumericMaskProperty()
        {
            PropertyName = "IsNumericMask";
        }
    }

    public abstract class OutputValueProperty : Property<OutputValue>
    {
        static OutputValueProperty()
        {
            PropertyName = "OutputValue";
        }
    }

    public abstract class CasingProperty : Property<CasingValue>
    {
        static CasingProperty()
        {
            PropertyName = "Casing";
        }
    }

    public abstract class DecimalSeparatorInputProperty : Property<DecimalSeparatorInput>
    {
        static DecimalSeparatorInputProperty()
        {
            PropertyName = "DecimalSeparatorInput";
        }
    }

    public abstract class ImageRegionsDefinitionDataproviderProperty : Property<KBObjectReference>
    {
        static ImageRegionsDefinitionDataproviderProperty()
        {
            PropertyName = "ImageRegionsDefinitionDataprovider";
        }

        /// <summary>
        /// Fails in every case except one: the reference resolves to a DataProvider whose OutputSDT
        /// names the object "K2BT_ImageRegionsDefinition". A null reference, an object that is not
        /// a DataProvider, or a missing OutputSDT all leave typeObjectName null and produce the
        /// error. On failure it adds exactly one error at the given position, so messages must not
        /// be null then.
        /// </summary>
        public static bool IsValidPropertyValue(KBModel model, KBObjectReference objRef, OutputMessages messages, IPosition position)
        {
            bool isValid = true;
            // The "as" cast turns a reference to any other kind of object into null, which is then
            // reported like a missing reference.
            DataProvider dataProvider = objRef == null ? null : objRef.GetKBObject(model) as DataProvider;

            string typeObjectName = null;
            if (dataProvider != null)
            {
                KBObjectReference outputSDT = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT");
                typeObjectName = outputSDT == null ? null : outputSDT.GetKBObject(dataProvider.Model).Name;
            }

            // An ordinal, case-sensitive comparison. An SDT named "k2bt_imageregionsdefinition"
            // would still be rejected.
            if (typeObjectName != "K2BT_ImageRegionsDefinition")
            {
                messages.Add(new OutputError(Messages.ImageRegionsDefinitionDataProviderReturnTypeError, MessageLevel.Error, position));
                isValid = false;
            }

            return isValid;
        }
    }

    public class ImageRegionsDefinitionDataproviderParametersProperty : Property<ObjectParametersType>
    {
        static ImageRegionsDefinitionDataproviderParametersProperty()
        {
            PropertyName = "ImageRegionsDefinitionDataproviderParameters";
        }
    }

    public partial class ControlInfoCollectionMaxSelectionSizeProperty : Property<int>
    {
        static ControlInfoCollectionMaxSelectionSizeProperty()
        {
            // Holds the only control type for which the max selection size is shown. To support
            // another control, add its enum value here.
            supportedControlTypes = new[] { LanviRaControlType_Enum.ImageRegionSelectorLanviRa };
        }

        private partial class ControlInfoCollectionMaxSelectionSizeVisibleResolver : IVisibleResolver
        {
            /// <summary>
            /// Keeps the proxy so IsVisible can ask whether the property bag belongs to a
            /// collection.
            /// </summary>
            public ControlInfoCollectionMaxSelectionSizeVisibleResolver(IControlInfoResolverProxy proxy)
            {
                this.proxy = proxy;
            }

            public string[] GetDependencies()
            {
                // Names ControlType because IsVisible reads it, so visibility depends on that
                // property's value.
                return new string[] { "ControlType" };
            }

            public bool IsVisible(IPropertyBag properties)
            {
                // Both conditions must hold. Outside a collection context, the && stops evaluation
                // before ControlType is read. For example, an ImageRegionSelectorLanviRa control
                // outside a collection keeps the setting hidden.
                return this.proxy.IsInCollectionContext(properties) && supportedControlTypes.Contains(properties.GetPropertyValue<LanviRaControlType_Enum>("ControlType"));
            }
        }
    }
    #endregion

    #region ImageRegionSelector Properties

    public abstract class ShowSelectionAsTagsProperty : Property<bool>
    {
    }

    public abstract class HeaderMaxVisibleItemsProperty : Property<int>
    {
    }

    public abstract class EnableClearSelectionActionProperty : Property<bool>
    {
    }

    public abstract class ClearSelectionActionCaptionProperty : Property<string>
    {
    }

    #endregion
}
