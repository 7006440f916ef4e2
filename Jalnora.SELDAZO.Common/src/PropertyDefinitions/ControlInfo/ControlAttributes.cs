/*
 * Declares abstract, typed property definitions for control-info settings, grouped by control
 * pattern; many are empty and many others only set PropertyName in a static constructor. Two
 * data-provider reference properties add a static check that the referenced Data Provider returns
 * one specific structured type, adding an error to the caller's message list when it does not. A
 * partial maximum selection size property holds the control types it supports. Its nested resolver
 * uses that list and a proxy to decide when the property is visible.
 */
using System;
using System.Linq;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Udm.Framework.References;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Collections;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	#region "IToggle pattern"
	public abstract class SearchFieldInviteMessageProperty : Property<string>
	{
	}
	#endregion
	#region "IItemList pattern"

	public abstract class ItemValuesProperty : Property<BasedOnReference>
	{
		static ItemValuesProperty()
		{
			PropertyName = "ItemValues";
		}
	}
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
	#endregion
	#region "IItemListDynamic pattern"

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
	#endregion
	#region "IControlSwitch pattern"
	public abstract class ControlSwitchPropertyBaseClass : Property<string>
	{
	}
	public abstract class SwitchOnProperty : ControlSwitchPropertyBaseClass
	{
		/// <summary>
		/// Supplies three fixed strings to the base constructor; SwitchOffProperty below does the
		/// same with the Off counterparts.
		/// </summary>
		protected SwitchOnProperty() 
			: base("OnText", "On Text", "ON")
		{
		}
	}
	public abstract class SwitchOffProperty : ControlSwitchPropertyBaseClass
	{
		protected SwitchOffProperty() 
			:base("OffText", "Off Text", "OFF")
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
	#endregion
	#region "IInputMask pattern"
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
	#endregion
	#region "Mobility combo properties"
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
	#endregion
	#region "Image Region Selector properties"
	public abstract class ImageRegionsDefinitionDataproviderProperty : Property<KBObjectReference>
	{
		static ImageRegionsDefinitionDataproviderProperty()
		{
			PropertyName = "ImageRegionsDefinitionDataprovider";
		}

		/// <summary>
		/// Returns true only when objRef resolves in model to a DataProvider whose OutputSDT
		/// property resolves to an object named exactly "K2BT_ImageRegionsDefinition". Otherwise it
		/// adds one OutputError to messages at position and returns false. A null objRef, a
		/// reference to an object that is not a DataProvider, or a provider with no OutputSDT all
		/// leave fullName null and so fail.
		/// </summary>
		public static bool IsValidPropertyValue(KBModel model, KBObjectReference objRef, OutputMessages messages, IPosition position)
		{
			bool validValue = true;
			DataProvider dataProvider = (objRef != null) ? objRef.GetKBObject(model) as DataProvider : null;
			string fullName = null;
			if (dataProvider != null)
			{
				KBObjectReference outputSDT = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT");
				// Compares the plain Name, not the QualifiedName that
				// ColorOptionPickerDataproviderProperty uses.
				fullName = (outputSDT != null) ? outputSDT.GetKBObject(dataProvider.Model).Name : null;
			}
			// String != is ordinal and case-sensitive, so a name such as
			// "k2bt_ImageRegionsDefinition" fails the check.
			if (fullName != "K2BT_ImageRegionsDefinition")
			{
				messages.Add(new OutputError(LanviRa.Resources.Messages.ImageRegionsDefinitionDataProviderReturnTypeError, MessageLevel.Error, position));
				validValue = false;
			}
			return validValue;
		}
	};

	public class ImageRegionsDefinitionDataproviderParametersProperty : Property<ObjectParametersType>
	{
		static ImageRegionsDefinitionDataproviderParametersProperty()
		{
			PropertyName = "ImageRegionsDefinitionDataproviderParameters";
		}
	}
	#endregion
	#region "Color options Picker properties"
	public abstract class ColorOptionPickerDataproviderProperty : Property<KBObjectReference>
	{
		static ColorOptionPickerDataproviderProperty()
		{
			PropertyName = "ColorOptionPickerDataprovider";
		}

		/// <summary>
		/// Follows the same flow as the image-regions check. Here the output SDT's qualified name
		/// must equal "LanviRa.ControlTypes.ColorOptionPicker.ColorOptions" exactly, so an SDT
		/// named ColorOptions under a different qualifier is rejected.
		/// </summary>
		public static bool IsValidPropertyValue(KBModel model, KBObjectReference objRef, OutputMessages messages, IPosition position)
		{
			bool validValue = true;
			DataProvider dataProvider = (objRef != null) ? objRef.GetKBObject(model) as DataProvider : null;
			string fullName = null;
			if (dataProvider != null)
			{
				KBObjectReference outputSDT = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT");
				// The qualified name is turned into a string so it can be compared with the
				// literal below; a missing OutputSDT leaves fullName null, which never matches.
				fullName = (outputSDT != null) ? outputSDT.GetKBObject(dataProvider.Model).QualifiedName.ToString() : null;
			}
			if (fullName != "LanviRa.ControlTypes.ColorOptionPicker.ColorOptions")
			{
				messages.Add(new OutputError(LanviRa.Resources.Messages.ColorOptionPickerDataProviderReturnTypeError, MessageLevel.Error, position));
				validValue = false;
			}
			return validValue;
		}
	}


	public class ColorOptionPickerDataproviderParametersProperty : Property<ObjectParametersType>
	{
		static ColorOptionPickerDataproviderParametersProperty()
		{
			PropertyName = "ColorOptionPickerDataproviderParameters";
		}
	}
	#endregion

#region "ItemCollection properties"

	public partial class ControlInfoCollectionMaxSelectionSizeProperty : Property<int>
	{
		/// <summary>
		/// Touching this static field from the nested resolver triggers this constructor first, so
		/// IsVisible never sees the array unset.
		/// </summary>
		static ControlInfoCollectionMaxSelectionSizeProperty()
        {
            supportedControlTypes = new LanviRaControlType_Enum[] { LanviRaControlType_Enum.ImageRegionSelectorLanviRa, LanviRaControlType_Enum.ColorOptionPickerLanviRa };
        }

        private partial class ControlInfoCollectionMaxSelectionSizeVisibleResolver : IVisibleResolver
        {
            public ControlInfoCollectionMaxSelectionSizeVisibleResolver(IControlInfoResolverProxy proxy)
            {
                this.proxy = proxy;
            }

            /// <summary>
            /// Names ControlType as the only property that IsVisible reads from the bag.
            /// </summary>
            public string[] GetDependencies()
            {
                return new string[] { "ControlType" };
            }

            /// <summary>
            /// The &amp;&amp; short-circuits, so when the proxy reports no collection context,
            /// ControlType is never read and the result is false. Otherwise, a control type of
            /// ColorOptionPickerLanviRa yields true, and any type outside the two-entry
            /// supportedControlTypes array yields false.
            /// </summary>
            public bool IsVisible(IPropertyBag properties)
            {
                return proxy.IsInCollectionContext(properties) &&
                    supportedControlTypes.Contains(properties.GetPropertyValue<LanviRaControlType_Enum>("ControlType"));
            }
        }
    }

	#endregion
}
