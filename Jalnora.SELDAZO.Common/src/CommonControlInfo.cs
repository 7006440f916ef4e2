/*
 * Holds the settings of one input control and turns them into a flat property dictionary. Concrete
 * subclasses supply the control type string and most settings through the abstract getters. The
 * base keeps the data-source, item-attribute, mask and toggle settings in protected fields and
 * returns them through plain getters. ControlInfoProperties switches on the control type string
 * and calls exactly one private setter, which adds keys to the caller's dictionary. Built-in types
 * are written as numeric indexes into the static string arrays, and custom controls as a
 * ControlType name plus a "<Properties>…</Properties>" string. The static parsers map stored
 * strings to enums and fall back to a default on anything unrecognised.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using LanviRaControlType_Enum = Jalnora.SELDAZO.Common.Types.LanviRaControlType_Enum;
using ControlDataSourceFrom_Enum = Jalnora.SELDAZO.Common.Types.ControlDataSourceFrom_Enum;
using static Artech.Genexus.Common.Properties.ATT;

namespace Jalnora.SELDAZO.Common
{
	/// <summary>
	/// Base for control settings. Subclasses supply the abstract getters, and the explicit
	/// IControlInfo members adapt the same data to the interface. Subclasses are expected to fill
	/// the protected fields before ControlInfoProperties runs.
	/// </summary>
	public abstract class CommonControlInfo : IControlInfo
	{
		/// <summary>
		/// Display strings of each control type. ControlInfoProperties repeats these as string
		/// literals, so renaming a constant here does not change that switch.
		/// </summary>
		public static class ControlTypeValue_Constants
		{
			public const string CheckBox = "Check Box";
			public const string ComboBox = "Combo Box";
			public const string DynamicComboBox = "Dynamic Combo Box";
			public const string DynamicListBox = "Dynamic List Box";
			public const string Edit = "Edit";
			public const string ListBox = "List Box";
			public const string RadioButton = "Radio Button";
			public const string Switch = "Switch";
			public const string StepperLanviRa = "Stepper LanviRa";
			public const string DynamicComboBoxLanviRa = "Dynamic Combo Box LanviRa";
			public const string ToggleLanviRa = "Toggle LanviRa";
			public const string SuggestLanviRa = "Suggest LanviRa";
			public const string MaskedInputLanviRa = "Masked Input LanviRa";
			public const string NumericInputLanviRa = "Numeric Input LanviRa";
			public const string ImageRegionSelectorLanviRa = "Image Region Selector LanviRa";
		}

		public static class InputTypeValue_Constants
		{
			public const string Values = "Values";
			public const string Descriptions = "Descriptions";
		}

		public static class SuggestValue_Constants
		{
			public const string No = "No";
			public const string Incremental = "Incremental";
			public const string OnRequest = "On Request";
		}

		public static class RadioDirectionValue_Constants
		{
			public const string Vertical = "Vertical";
			public const string Horizontal = "Horizontal";
		}

		public static class FilterOperatorValue_Constants
		{
			public const string BeginsWith = "Begins with";
			public const string Contains = "Contains";
		}

		/// <summary>
		/// The five combo and list box kinds grouped as the control types that carry an empty item.
		/// </summary>
		public static readonly LanviRaControlType_Enum[] ControlTypesWithEmptyItem = new LanviRaControlType_Enum[] {
			LanviRaControlType_Enum.ComboBox,
			LanviRaControlType_Enum.DynamicComboBox,
			LanviRaControlType_Enum.DynamicComboBoxLanviRa,
			LanviRaControlType_Enum.DynamicListBox,
			LanviRaControlType_Enum.ListBox
		};

		/// <summary>
		/// Order matters: the position of a type string is the number written to the "ControlType"
		/// key and the index IsControlInfo looks up. For example, "Check Box" is 0, "Combo Box" 1
		/// and "Edit" 4. An unknown string gives -1 from Array.IndexOf.
		/// </summary>
		public static readonly string[] ControlTypesValues = new string[]
		{
			ControlTypeValue_Constants.CheckBox,
			ControlTypeValue_Constants.ComboBox,
			ControlTypeValue_Constants.DynamicComboBox,
			ControlTypeValue_Constants.DynamicListBox,
			ControlTypeValue_Constants.Edit,
			ControlTypeValue_Constants.ListBox,
			ControlTypeValue_Constants.RadioButton,
			ControlTypeValue_Constants.Switch,
			ControlTypeValue_Constants.StepperLanviRa,
			ControlTypeValue_Constants.DynamicComboBoxLanviRa,
			ControlTypeValue_Constants.ToggleLanviRa,
			ControlTypeValue_Constants.SuggestLanviRa, 
			ControlTypeValue_Constants.MaskedInputLanviRa,
			ControlTypeValue_Constants.NumericInputLanviRa,
			ControlTypeValue_Constants.ImageRegionSelectorLanviRa
		};

		/// <summary>
		/// The index becomes "EditAutocomplete": No is 0, On Request 1 and Incremental 2. This
		/// order differs from the declaration order of SuggestValue_Constants.
		/// </summary>
		public static readonly string[] SuggestValues = new string[]
		{ 
			SuggestValue_Constants.No,
			SuggestValue_Constants.OnRequest,
			SuggestValue_Constants.Incremental
		};

		/// <summary>
		/// The index becomes "InputType": Values is 0 and Descriptions is 1.
		/// </summary>
		public static readonly string[] InputTypeValues = new string[]
		{ 
			InputTypeValue_Constants.Values,
			InputTypeValue_Constants.Descriptions
		};

		/// <summary>
		/// The index becomes "ControlDirection" for radio buttons: Vertical is 0 and Horizontal is
		/// 1.
		/// </summary>
		public static readonly string[] RadioDirectionValues = new string[]
		{ 
			RadioDirectionValue_Constants.Vertical,
			RadioDirectionValue_Constants.Horizontal
		};

		/// <summary>
		/// The index becomes "FilterOperator": Begins with is 0 and Contains is 1.
		/// </summary>
		public static readonly string[] FilterOperatorValues = new string[]
		{ 
			FilterOperatorValue_Constants.BeginsWith,
			FilterOperatorValue_Constants.Contains
		};

		#region Instance Variables

		/// <summary>
		/// Decides whether the dynamic combo and list setters write "DataSourceFrom" as
		/// "Attributes" or "DataProvider". Domain writes no key at all.
		/// </summary>
		protected ControlDataSourceFrom_Enum m_DatasourceFrom;
		protected string m_AddItemCaption; 
		protected string m_SearchFieldInviteMessage; 
		protected string m_NoResultsFoundText;
		/// <summary>
		/// Both flags start false, so an unset subclass emits "False" for IncludeSearch and
		/// EnableAddItem.
		/// </summary>
		protected bool m_IncludeSearch = false;
		protected bool m_EnableAddItem = false;
		/// <summary>
		/// The component and its parameters are only returned through getters. No setter in this
		/// class writes them into the dictionary.
		/// </summary>
		protected KBObjectReference m_NewItemComponent = null;
		protected ObjectParametersType m_NewItemParameters = null;
		/// <summary>
		/// The value and description attributes become "ControlItemValues" and
		/// "ControlItemDescription" by the name of an AttributeVariableReference.
		/// </summary>
		protected Artech.Genexus.Common.Objects.Attribute m_ItemValue = null;
		protected Artech.Genexus.Common.Objects.Attribute m_ItemDescription = null;
		protected Artech.Genexus.Common.Objects.Attribute m_ItemImage = null;
		protected Artech.Genexus.Common.Objects.Attribute m_ItemDetail = null;
		protected Artech.Genexus.Common.Objects.Attribute m_ItemTrailingText = null;
		protected Artech.Genexus.Common.Objects.Attribute m_ItemCategory = null;
		/// <summary>
		/// Raw where-text. It passes through ConditionsHelper.AddSemicolon before it becomes
		/// "ControlWhere".
		/// </summary>
		protected string m_Conditions = null;
		/// <summary>
		/// Written to "ControlRestrictedBy" untrimmed. It is skipped only when it is null or blank
		/// after trimming.
		/// </summary>
		protected string m_InstantiatedAttributes = null;
		/// <summary>
		/// Returned by GetSortDescriptions and written as "ControlSortDescription" by the dynamic
		/// and edit setters.
		/// </summary>
		protected bool m_SortDescriptions = true;
		protected bool m_SortDescriptionsProperty = true;
		protected string m_DataProviderItemImages;
		protected string m_DataProviderItemDetails;
		protected string m_DataProviderItemTrailingText;
		//Toggle
		protected ToggleStyle m_ToggleStyle = ToggleStyle.MediumChip;
		/// <summary>
		/// When set, the dynamic setters write a new KBObjectReference built from its Key, and
		/// ValuesDataProvider wraps the object itself.
		/// </summary>
		protected Artech.Genexus.Common.Objects.DataProvider m_DataProvider = null;
		protected string m_Parameters = null;
		protected string m_DataProviderItemValue = null;
		protected string m_DataProviderItemDescription = null;
		protected string m_OnText = null;
		protected string m_OffText = null;
		/// <summary>
		/// The defaults below feed the masked and numeric input property strings. Their enum names
		/// are written through ToString.
		/// </summary>
		protected OutputValue m_OutputValue = OutputValue.WithMask;
		/// <summary>
		/// Has no getter. Only SetMaskedInputControlInfo reads it, as "Casing".
		/// </summary>
		protected CasingValue m_Casing = CasingValue.None;
		protected bool m_IsNumericMask = false;
		protected string m_Mask = null;
		protected DecimalSeparatorInput m_DecimalSeparatorInput = DecimalSeparatorInput.Explicit;
		/// <summary>
		/// Backing for the ItemValues and ItemDetails properties. These are separate from
		/// m_ItemValue and m_ItemDetail, which the getters and setters below use.
		/// </summary>
		private Artech.Genexus.Common.Objects.Attribute m_ItemValues;
		private Artech.Genexus.Common.Objects.Attribute m_ItemDetails;
		#endregion
		//Image Region Selector
		protected Artech.Genexus.Common.Objects.DataProvider m_ImageRegionsDefinitionDataprovider = null;
		/// <summary>
		/// Returned only through its getter. The image region selector setter writes only its
		/// ControlType.
		/// </summary>
		protected string m_ImageRegionsDefinitionDataproviderParameters = null;
		#region Abstract

		/// <summary>
		/// Must return one of the ControlTypeValue_Constants strings. Any other value makes
		/// ControlInfoProperties add nothing and makes the enum mapping fall back to Edit.
		/// </summary>
		public abstract string GetControlType();

		/// <summary>
		/// Compared with SuggestValue_Constants and looked up in SuggestValues. A value outside
		/// that array is written as -1.
		/// </summary>
		public abstract string GetSuggest();

		/// <summary>
		/// Its index in FilterOperatorValues becomes "FilterOperator".
		/// </summary>
		public abstract string GetFilterOperator();

		public abstract bool GetNotifyContextChange();

		/// <summary>
		/// Compared with InputTypeValue_Constants. For Edit controls, "Descriptions" makes the
		/// control dynamic.
		/// </summary>
		public abstract string GetInputType();

		public abstract bool GetCaseSensitive();

		/// <summary>
		/// Written as "MaxItems" for the edit and dynamic types.
		/// </summary>
		public abstract int GetSuggestMaxItems();

		/// <summary>
		/// Written as "AddEmptyItem" or "IncludeEmptyItem", depending on the control type.
		/// </summary>
		public abstract bool GetEmptyItem();

		public abstract string GetEmptyItemText();

		public abstract string GetControlTitle();

		/// <summary>
		/// The check box values are written unchanged as "ControlCheckValue" and
		/// "ControlUnCheckValue".
		/// </summary>
		public abstract string GetCheckedValue();

		public abstract string GetUncheckValue();

		/// <summary>
		/// Switch values that are null or empty are left out of the switch property string.
		/// </summary>
		public abstract string GetSwitchCheckedValue();

		public abstract string GetSwitchUncheckedValue();
		
		public abstract string GetRadioDirection();
		
		/// <summary>
		/// SetNumericInputControlInfo reads its Type, Length, Signed and Decimals without a null
		/// check.
		/// </summary>
		public abstract Artech.Genexus.Common.ITypedObject GetTypedObject();

		public abstract string GetAttributeClass();

		/// <summary>
		/// May return null. Every caller here tests for null before reading the list.
		/// </summary>
		public abstract CommonControlInfoValues GetControlInfoValues();

		/// <summary>
		/// The stepper values are strings written as they are, with no numeric parsing.
		/// </summary>
		public abstract string GetStepperStep();

		public abstract string GetStepperMinValue();

		public abstract string GetStepperMaxValue();
		#endregion

		/// <summary>
		/// Exact, case-sensitive match against the display strings. Null or any other text maps to
		/// Edit, the same enum used for a real "Edit".
		/// </summary>
		public static LanviRaControlType_Enum LoadControlTypeEnumFromString(string controlType)
		{
			LanviRaControlType_Enum res;
			switch (controlType)
			{
				case CommonControlInfo.ControlTypeValue_Constants.CheckBox:
					res = LanviRaControlType_Enum.CheckBox;
					break;
				case CommonControlInfo.ControlTypeValue_Constants.ComboBox:
					res = LanviRaControlType_Enum.ComboBox;
					break;
				case CommonControlInfo.ControlTypeValue_Constants.DynamicComboBox:
					res = LanviRaControlType_Enum.DynamicComboBox;
					break;
				case CommonControlInfo.ControlTypeValue_Constants.DynamicListBox:
					res = LanviRaControlType_Enum.DynamicListBox;
					break;
				case CommonControlInfo.ControlTypeValue_Constants.Edit:
					res = LanviRaControlType_Enum.Edit;
					break;
				case CommonControlInfo.ControlTypeValue_Constants.ListBox:
					res = LanviRaControlType_Enum.ListBox;
					break;
				case CommonControlInfo.ControlTypeValue_Constants.RadioButton:
					res = LanviRaControlType_Enum.RadioButton;
					break;
				case CommonControlInfo.ControlTypeValue_Constants.StepperLanviRa:
					res = LanviRaControlType_Enum.StepperLanviRa;
					break;
				case CommonControlInfo.ControlTypeValue_Constants.Switch:
					res = LanviRaControlType_Enum.Switch;
					break;
				case CommonControlInfo.ControlTypeValue_Constants.ToggleLanviRa:
					res = LanviRaControlType_Enum.ToggleLanviRa;
					break;
				case CommonControlInfo.ControlTypeValue_Constants.DynamicComboBoxLanviRa:
					res = LanviRaControlType_Enum.DynamicComboBoxLanviRa;
					break;
				case CommonControlInfo.ControlTypeValue_Constants.SuggestLanviRa:
					res = LanviRaControlType_Enum.SuggestLanviRa;
					break;
				case CommonControlInfo.ControlTypeValue_Constants.MaskedInputLanviRa:
					res = LanviRaControlType_Enum.MaskedInputLanviRa;
					break;
				case CommonControlInfo.ControlTypeValue_Constants.NumericInputLanviRa:
					res = LanviRaControlType_Enum.NumericInputLanviRa;
					break;
				case CommonControlInfo.ControlTypeValue_Constants.ImageRegionSelectorLanviRa:
					res = LanviRaControlType_Enum.ImageRegionSelectorLanviRa;
					break;
				default:
					res = LanviRaControlType_Enum.Edit;
					break;
			}
			return res;
		}

		/// <summary>
		/// Enum.TryParse here is case-sensitive and matches member names, and also accepts numeric
		/// strings. Null or unparseable text gives Values.
		/// </summary>
		public static ControlDataSourceFrom_Enum GetDataSourceFrom(string dataSourceFrom)
		{
			ControlDataSourceFrom_Enum dsFrom;
			if (Enum.TryParse<ControlDataSourceFrom_Enum>(dataSourceFrom, out dsFrom))
				return dsFrom;
			else
				return ControlDataSourceFrom_Enum.Values;
		}

		/// <summary>
		/// Anything other than "Contains" falls back to BeginsWith, including null.
		/// </summary>
		public static FilterOperator_Enum GetFilterOperatorFrom(string filterOperator)
		{
			switch (filterOperator)
			{
				case CommonControlInfo.FilterOperatorValue_Constants.BeginsWith:
					return FilterOperator_Enum.BeginsWith;
				case CommonControlInfo.FilterOperatorValue_Constants.Contains:
					return FilterOperator_Enum.Contains;
				default:
					return FilterOperator_Enum.BeginsWith;
			}
		}

		/// <summary>
		/// Unknown or null text is treated as Values.
		/// </summary>
		public static InputType_Enum LoadInputTypeEnumFromString(string inputType) 
		{
			switch (inputType)
			{
				case CommonControlInfo.InputTypeValue_Constants.Values:
					return InputType_Enum.Values;
				case CommonControlInfo.InputTypeValue_Constants.Descriptions:
					return InputType_Enum.Descriptions;
				default:
					return InputType_Enum.Values;
			}
		}

		/// <summary>
		/// Unknown or null text is treated as No, that is, no suggestion.
		/// </summary>
		public static Suggest_Enum LoadSuggestEnumFromString(string suggestValue)
		{
			switch (suggestValue)
			{
				case CommonControlInfo.SuggestValue_Constants.No: return Suggest_Enum.No;
				case CommonControlInfo.SuggestValue_Constants.OnRequest: return Suggest_Enum.OnRequest;
				case CommonControlInfo.SuggestValue_Constants.Incremental: return Suggest_Enum.Incremental;
				default: return Suggest_Enum.No;
			}
		}

		/// <summary>
		/// Returned as stored. The setters trim it only to test whether it is blank.
		/// </summary>
		public string GetInstantiatedAttributes()
		{
			return m_InstantiatedAttributes;
		}

		public string GetConditions()
		{
			return m_Conditions;
		}

		public bool GetSortDescriptions()
		{
			return m_SortDescriptions;
		} 

		public ControlDataSourceFrom_Enum GetDataSourceFrom()
		{
			return m_DatasourceFrom;
		}

		public Artech.Genexus.Common.Objects.DataProvider GetDataProvider()
		{
			return m_DataProvider;
		}

		public string GetParameters()
		{
			return m_Parameters;
		}

		public string GetDataProviderItemValue()
		{
			return m_DataProviderItemValue;
		}

		public string GetDataProviderItemDescription()
		{
			return m_DataProviderItemDescription;
		}
		
		public string GetNoResultsFoundText()
		{
			return m_NoResultsFoundText;
		}

		public bool GetIncludeSearch()
		{
			return m_IncludeSearch;
		}

		public bool GetEnableAddItem()
		{
			return m_EnableAddItem;
		}

		public Artech.Architecture.Common.Objects.KBObjectReference GetNewItemComponent()
		{
			return m_NewItemComponent;
		}

		public ObjectParametersType GetNewItemComponentParameters()
		{
			return m_NewItemParameters;
		}

		public string GetAddItemCaption()
		{
			return m_AddItemCaption;
		}

		public string GetSearchFieldInviteMessage()
		{
			return m_SearchFieldInviteMessage;
		}

		public Artech.Genexus.Common.Objects.Attribute GetItemValue()
		{
			return m_ItemValue;
		}

		public Artech.Genexus.Common.Objects.Attribute GetItemDescription()
		{
			return m_ItemDescription;
		}

		public Artech.Genexus.Common.Objects.Attribute GetItemImage()
		{
			return m_ItemImage;
		}

		public Artech.Genexus.Common.Objects.Attribute GetItemDetail()
		{
			return m_ItemDetail;
		}

		public Artech.Genexus.Common.Objects.Attribute GetItemTrailingText()
		{
			return m_ItemTrailingText;
		}

		public Artech.Genexus.Common.Objects.Attribute GetItemCategory()
		{
			return m_ItemCategory;
		}

		public string GetDataProviderItemImage()
		{
			return m_DataProviderItemImages;
		}

		public string GetDataProviderItemDetail()
		{
			return m_DataProviderItemDetails;
		}

		public string GetDataProviderItemTrailingText()
		{
			return m_DataProviderItemTrailingText;
		}

		public Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ToggleStyle GetToggleStyle()
		{
			return m_ToggleStyle;
		}

		public string GetSwitchOnText()
		{
			return m_OnText;
		}

		public string GetSwitchOffText()
		{
			return m_OffText;
		}

		public Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.OutputValue GetOutputValue()
		{
			return m_OutputValue;
		}

		public bool GetIsNumericMask()
		{
			return m_IsNumericMask;
		}

		public string GetMask()
		{
			return m_Mask;
		}

		public Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.DecimalSeparatorInput GetDecimalSeparatorInput()
		{
			return m_DecimalSeparatorInput;
		}
		public Artech.Genexus.Common.Objects.DataProvider GetImageRegionsDefinitionDataprovider()
		{
			return m_ImageRegionsDefinitionDataprovider;
		}
		public string GetImageRegionsDefinitionDataproviderParameters()
		{
			return m_ImageRegionsDefinitionDataproviderParameters;
		}

		/// <summary>
		/// Dynamic means the three dynamic list types, or an Edit that suggests or shows
		/// descriptions. Example: an Edit with suggest "Incremental" gives true, while suggest "No"
		/// with input "Values" gives false. A null suggest string is not equal to "No", so it also
		/// counts as dynamic.
		/// </summary>
		public bool IsDynamicControlInfo
		{
			get
			{
				switch (this.GetControlType())
				{
					case CommonControlInfo.ControlTypeValue_Constants.DynamicComboBox:
					case CommonControlInfo.ControlTypeValue_Constants.DynamicComboBoxLanviRa:
					case CommonControlInfo.ControlTypeValue_Constants.DynamicListBox:
						return true;
					case CommonControlInfo.ControlTypeValue_Constants.Edit:
						if (this.GetSuggest() != CommonControlInfo.SuggestValue_Constants.No || this.GetInputType() == CommonControlInfo.InputTypeValue_Constants.Descriptions)
							return true;
						else
							return false;
					default:
						return false;
				}
			}
		}

		/// <summary>
		/// Always true for every control built on this base.
		/// </summary>
		bool IControlInfo.HasControlTypeNode
		{
			get { return true; }
		}

		/// <summary>
		/// Stored apart from GetItemValue, so setting this property does not change what
		/// SetEditControlInfo writes.
		/// </summary>
		public Artech.Genexus.Common.Objects.Attribute ItemValues
		{
			get { return m_ItemValues; }
			set { m_ItemValues = value; }
		}

		public Artech.Genexus.Common.Objects.Attribute ItemDetails
		{
			get { return m_ItemDetails; }
			set { m_ItemDetails = value; }
		}

		/// <summary>
		/// Goes through the string parser, so an unrecognised type string appears to the interface
		/// as Edit.
		/// </summary>
		LanviRaControlType_Enum IControlInfo.ControlType
		{
			get { return CommonControlInfo.LoadControlTypeEnumFromString(this.GetControlType()); }
		}

		/// <summary>
		/// The name/value pairs of this control info as the interface's value list: each pair's
		/// name is the Key (the description) and its value the Value, as FilterHelper reads them.
		/// </summary>
		CT_GXTXVAL_type IControlInfo.Values
		{
			get
			{
				CommonControlInfoValues values = this.GetControlInfoValues();
				// A null list yields null rather than an empty value list.
				if (values == null)
					return null;
				CT_GXTXVAL_type result = new CT_GXTXVAL_type();
				foreach (CommonControlInfoValue value in values.GetControlInfoValues())
					result.Data.Add(new KeyValuePair<string, string>(value.GetName(), value.GetValue()));
				return result;
			}
		}

		ControlDataSourceFrom_Enum IControlInfo.DataSourceFrom
		{
			get { return this.GetDataSourceFrom(); }
		}

		KBObjectReference IControlInfo.ValuesDataProvider
		{
			// A new reference is created on each read. With no data provider the result is null.
			get { return this.GetDataProvider() == null ? null : new KBObjectReference(this.GetDataProvider()); }
		}

		bool IControlInfo.EmptyItem
		{
			get { return GetEmptyItem(); }
		}

		/// <summary>
		/// Runs the string overload with this instance's control type, data source and input type.
		/// </summary>
		public bool IsDynamicControlInfoWithDescription()
		{ 
			return CommonControlInfo.IsDynamicControlInfoWithDescription(this.GetControlType(), this.GetDataSourceFrom(), this.GetInputType()); 
		}

		/// <summary>
		/// The three dynamic types, Suggest and Toggle count unless their values come from a
		/// domain, and Edit counts only with Descriptions. Examples: Dynamic Combo Box from Domain
		/// gives false and from Values gives true, and Check Box always gives false.
		/// </summary>
		public static bool IsDynamicControlInfoWithDescription(string controlType, ControlDataSourceFrom_Enum datasourceFrom, string inputType)
		{ 
			switch (controlType)
			{
				case CommonControlInfo.ControlTypeValue_Constants.DynamicComboBox:
				case CommonControlInfo.ControlTypeValue_Constants.DynamicComboBoxLanviRa:
				case CommonControlInfo.ControlTypeValue_Constants.DynamicListBox:
				case CommonControlInfo.ControlTypeValue_Constants.SuggestLanviRa:
				case CommonControlInfo.ControlTypeValue_Constants.ToggleLanviRa:
					return (datasourceFrom!=ControlDataSourceFrom_Enum.Domain);
				case CommonControlInfo.ControlTypeValue_Constants.Edit:
					return (inputType == CommonControlInfo.InputTypeValue_Constants.Descriptions);
				default:
					return false;
			}				
		}

		/// <summary>
		/// Reads the numeric ControlType and InputType properties straight from the object. Only
		/// the two dynamic types and an Edit with Descriptions count here; the LanviRa types and
		/// the data-source check of the string overload are not applied.
		/// </summary>
		public static bool IsDynamicControlInfoWithDescription(ITypedObject typedObject)
		{
			// The double cast through object needs typedObject to be a PropertiesObject at run
			// time, or it throws InvalidCastException. The stored integers are compared with the
			// enums' numeric values. For example, a ControlType equal to DynamicListBox gives true
			// whatever InputType holds.
			int controlType = ((Artech.Common.Properties.PropertiesObject)(object)typedObject).GetPropertyValue<int>("ControlType");
			int inputType = ((Artech.Common.Properties.PropertiesObject)(object)typedObject).GetPropertyValue<int>("InputType");
			if (controlType == (int)LanviRaControlType_Enum.DynamicComboBox ||
				controlType == (int)LanviRaControlType_Enum.DynamicListBox ||
				(controlType == (int)LanviRaControlType_Enum.Edit && inputType == (int)InputType_Enum.Descriptions))
			{
				return true;
			}
			return false; 
		}

		/// <summary>
		/// Indexes ControlTypesValues directly, so an argument outside 0 to 14 throws
		/// IndexOutOfRangeException. IsControlInfo(4) is true only when the type string is "Edit".
		/// </summary>
		public bool IsControlInfo(int ControlType_Value)
		{
			return this.GetControlType() == ControlTypesValues[ControlType_Value];
		}


		/// <summary>
		/// Each case adds keys with Dictionary.Add, which throws if a key is already present. The
		/// caller's dictionary must not already hold keys such as "ControlType" or
		/// "NotifyContextChange". "AddEmptyItem" and "EmptyItemText" are guarded, so values the
		/// caller supplied take precedence. themeClass is used only by the masked and numeric
		/// inputs, and an unlisted type adds nothing.
		/// </summary>
		public void ControlInfoProperties(Dictionary<string, object> properties, string themeClass)
		{
			switch(this.GetControlType())
			{
				case "Edit": 
					this.SetEditControlInfo(properties);
					break;
				case "Check Box":
					this.SetCheckBoxControlInfo(properties);
					break;
				case "Combo Box":
					this.SetComboBoxControlInfo(properties);
					break;
				case "Dynamic Combo Box":
					this.SetDynamicComboBoxControlInfo(properties);
					break;
				case "Dynamic List Box":
					this.SetDynamicListBoxControlInfo(properties);
					break;
				case "List Box":
					this.SetListBoxControlInfo(properties);
					break;
				case "Radio Button":
					this.SetRadioButtonControlInfo(properties);
					break;
				case "Switch":
					this.SetSwitchControlInfo(properties);
					break;
				case "Stepper LanviRa":
					this.SetStepperControlInfo(properties);
					break;
				case "Dynamic Combo Box LanviRa":
					// The ref setters only add entries and never reassign the dictionary, so the
					// caller's object receives the keys either way.
					this.SetLanviRaDynamicComboControlInfo(ref properties);
					break;
				case "Toggle LanviRa":
					this.SetLanviRaToggleControlInfo(ref properties);
					break;
				case "Suggest LanviRa":
					this.SetLanviRaSuggestControlInfo(ref properties);
					break;
				case "Masked Input LanviRa":
					this.SetMaskedInputControlInfo(ref properties, themeClass);
					break;
				case "Numeric Input LanviRa":
					this.SetNumericInputControlInfo(ref properties, themeClass);
					break;
				case "Image Region Selector LanviRa":
					this.SetImageRegionSelectorControlInfo(ref properties);
					break;
			}
		}

		private void SetImageRegionSelectorControlInfo(ref Dictionary<string, object> properties)
		{
			// Only the type name is written. There is no WebUserControlProperties entry and no
			// data provider setting.
			properties.Add("ControlType", "K2BImageRegionSelector");
		}

		/// <summary>
		/// Writes Class, Mask, IsNumericMask, OutputValue and Casing in that order. The enums
		/// appear by member name, for example "WithMask".
		/// </summary>
		private void SetMaskedInputControlInfo(ref Dictionary<string, object> properties, string themeClass)
		{
			properties.Add("ControlType", "Masked Input LanviRa (UC 1.0)");
			StringBuilder sProperties = new StringBuilder();
			sProperties.Append("<Properties>");
			sProperties.Append(Helpers.Helpers.GetPropertyObjectString("Class", themeClass));
			sProperties.Append(Helpers.Helpers.GetPropertyObjectString("Mask", GetMask()));
			sProperties.Append(Helpers.Helpers.GetPropertyObjectString("IsNumericMask", this.GetIsNumericMask()));
			sProperties.Append(Helpers.Helpers.GetPropertyObjectString("OutputValue", this.GetOutputValue().ToString()));
			sProperties.Append(Helpers.Helpers.GetPropertyObjectString("Casing", m_Casing.ToString()));
			sProperties.Append("</Properties>");
			properties.Add("WebUserControlProperties", sProperties.ToString());
		}

		/// <summary>
		/// The class and decimal separator mode are always written. The numeric shape and
		/// formatting are added only when the typed object's type allows.
		/// </summary>
		private void SetNumericInputControlInfo(ref Dictionary<string, object> properties, string themeClass)
		{
			properties.Add("ControlType", "Numeric Input LanviRa (UC 1.0)");

			StringBuilder sProperties = new StringBuilder();
			sProperties.Append("<Properties>");
			sProperties.Append(Helpers.Helpers.GetPropertyObjectString("Class", themeClass));
			sProperties.Append(Helpers.Helpers.GetPropertyObjectString("DecimalSeparatorInput", this.GetDecimalSeparatorInput().ToString()));

			// The result must be non-null, since Type is read from it immediately.
			ITypedObject typedObject = this.GetTypedObject();
			// Signed, Decimals and Integers are written only for NUMERIC types. Other types
			// produce just Class and DecimalSeparatorInput.
			if (typedObject.Type == eDBType.NUMERIC)
			{
				// Integers is the length minus one position for the sign, minus the decimals.
				// Length 10, signed, with 2 decimals gives 10, then 9, then 7. Length 5, unsigned,
				// with 0 decimals stays 5.
				int nLength = typedObject.Length;
				if (typedObject.Signed)
					nLength--;
				sProperties.Append(Helpers.Helpers.GetPropertyObjectString("Signed", typedObject.Signed));
				sProperties.Append(Helpers.Helpers.GetPropertyObjectString("Decimals", typedObject.Decimals));
				nLength -= typedObject.Decimals;
				sProperties.Append(Helpers.Helpers.GetPropertyObjectString("Integers", nLength));

				// The thousands separator, prefix and left fill are written only when the typed
				// object is also a KBObject.
				KBObject kbObj = typedObject as KBObject;
				if (kbObj != null)
				{
					bool basedOnDomain = true;
					// Follows DomainBasedOn from the attribute through each domain until one has
					// no base. The formatting is therefore read from the last domain in the chain:
					// attribute, then domain A, then domain B with no base, reads B.
					while (basedOnDomain)
					{
						basedOnDomain = false;
						if (kbObj is Artech.Genexus.Common.Objects.Attribute && (kbObj as Artech.Genexus.Common.Objects.Attribute).DomainBasedOn != null)
						{
							kbObj = (kbObj as Artech.Genexus.Common.Objects.Attribute).DomainBasedOn;
							basedOnDomain = true;
						}
						else if (kbObj is Artech.Genexus.Common.Objects.Domain && (kbObj as Artech.Genexus.Common.Objects.Domain).DomainBasedOn != null)
						{
							kbObj = (kbObj as Artech.Genexus.Common.Objects.Domain).DomainBasedOn;
							basedOnDomain = true;
						}
					}
					sProperties.Append(Helpers.Helpers.GetPropertyObjectString("ThousandsSeparator", kbObj.GetPropertyValue<Boolean>("idTHOUSANDSEP")));
					sProperties.Append(Helpers.Helpers.GetPropertyObjectString("Prefix", kbObj.GetPropertyValue<string>("idNUMPREFIX")));
					// "Zero" only when the property equals "idNUMNUMBERS_ZERO". Any other value,
					// null included, gives "Blank".
					sProperties.Append(Helpers.Helpers.GetPropertyObjectString("LeftFill", kbObj.GetPropertyValue<String>("idNUMNUMBERS") == "idNUMNUMBERS_ZERO" ? "Zero" : "Blank"));
				}
			}

			sProperties.Append("</Properties>");
			properties.Add("WebUserControlProperties", sProperties.ToString());
		}

		/// <summary>
		/// Three settings only: add-item enablement, the no-results text and the add-item caption.
		/// </summary>
		private void SetLanviRaSuggestControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", "Suggest LanviRa (UC 1.0)");

			StringBuilder sProperties = new StringBuilder();
		
			sProperties.Append("<Properties>");
			sProperties.Append(Helpers.Helpers.GetPropertyObjectString("EnableAddItem", GetEnableAddItem()));
			sProperties.Append(Helpers.Helpers.GetPropertyObjectString("NoResultsFoundText", GetNoResultsFoundText()));
			sProperties.Append(Helpers.Helpers.GetPropertyObjectString("AddItemCaption", GetAddItemCaption()));
			sProperties.Append("</Properties>");
			
			properties.Add("WebUserControlProperties", sProperties.ToString());
		}

		/// <summary>
		/// The type name written here is "Toggle Bar LanviRa", which differs from the "Toggle
		/// LanviRa" display string. The empty-item settings appear as IncludeEmptyItem and
		/// EmptyItemText.
		/// </summary>
		private void SetLanviRaToggleControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", "Toggle Bar LanviRa");

			StringBuilder sProperties = new StringBuilder();

			sProperties.Append("<Properties>");
			sProperties.Append(Helpers.Helpers.GetPropertyObjectString("IncludeEmptyItem", GetEmptyItem()));
			sProperties.Append(Helpers.Helpers.GetPropertyObjectString("EmptyItemText", GetEmptyItemText()));
			sProperties.Append(Helpers.Helpers.GetPropertyObjectString("NoResultsFoundText", GetNoResultsFoundText()));
			sProperties.Append(Helpers.Helpers.GetPropertyObjectString("ToggleStyle", GetToggleStyle().ToString()));
			sProperties.Append("</Properties>");

			properties.Add("WebUserControlProperties", sProperties.ToString());
		}

		/// <summary>
		/// "ControlType" gets the array index, so "List Box" is written as 5. "ControlValues" is
		/// added only when the value list is non-null and holds at least one entry.
		/// </summary>
		private void SetListBoxControlInfo(Dictionary<string, object> properties)
		{
			properties.Add("ControlType", Array.IndexOf<string>(ControlTypesValues, GetControlType()));
			if (GetControlInfoValues() != null && GetControlInfoValues().GetControlInfoValues().Count > 0)
				properties.Add("ControlValues", GetControlInfoValues().GenerateValues);
			if(!properties.ContainsKey("AddEmptyItem"))
				properties.Add("AddEmptyItem", GetEmptyItem());
			if (!properties.ContainsKey("EmptyItemText"))
				properties.Add("EmptyItemText", GetEmptyItemText());
			properties.Add("NotifyContextChange", this.GetNotifyContextChange());
		}

		/// <summary>
		/// Writes every suggest, source, data provider, attribute and filter setting. The optional
		/// ones are skipped when null or empty. The other index-valued keys are written even when
		/// the lookup gives -1.
		/// </summary>
		private void SetDynamicListBoxControlInfo(Dictionary<string, object> properties)
		{
			properties.Add("ControlType", Array.IndexOf<string>(ControlTypesValues, GetControlType()));
			properties.Add("EditAutocomplete", Array.IndexOf<string>(SuggestValues, GetSuggest()));
			properties.Add("InputType", Array.IndexOf<string>(InputTypeValues, GetInputType()));
			// A Domain source writes no "DataSourceFrom" key.
			if (this.GetDataSourceFrom() == ControlDataSourceFrom_Enum.Values)
				properties.Add("DataSourceFrom", "Attributes");
			else if (this.GetDataSourceFrom() == ControlDataSourceFrom_Enum.DataProvider)
				properties.Add("DataSourceFrom", "DataProvider");
			if (GetDataProvider() != null)
				properties.Add("DataProvider", new KBObjectReference(GetDataProvider().Key));
			if (GetParameters() != null)
				properties.Add("DataProviderParameters", GetParameters());
			if (GetDataProviderItemValue() != null)
				properties.Add("DPItemValuesFieldSpecifier", GetDataProviderItemValue());
			if (GetDataProviderItemDescription() != null)
				properties.Add("DPItemDescriptionFieldSpecifier", GetDataProviderItemDescription());
			if (GetItemValue() != null)
			{
				// Only the reference's Name is stored, not the attribute object.
				AttributeVariableReference attrRef = new AttributeVariableReference(GetItemValue());
				properties.Add("ControlItemValues", attrRef.Name);
			}
			if (GetItemDescription() != null)
			{
				AttributeVariableReference attrRef = new AttributeVariableReference(GetItemDescription());
				properties.Add("ControlItemDescription", attrRef.Name);
			}
			string conditions;
			// ControlWhere is added only when the helper returns non-empty text.
			conditions = ConditionsHelper.AddSemicolon(GetConditions());
			if (!string.IsNullOrEmpty(conditions))
				properties.Add("ControlWhere", conditions);
			if (!string.IsNullOrEmpty(GetInstantiatedAttributes()?.Trim()))
				properties.Add("ControlRestrictedBy", GetInstantiatedAttributes());
			// An unrecognised operator string is written as -1.
			properties.Add("FilterOperator", Array.IndexOf<string>(FilterOperatorValues, GetFilterOperator()));
			properties.Add("MaxItems", GetSuggestMaxItems());
			properties.Add("ControlSortDescription", GetSortDescriptions());
			properties.Add("CaseSensitive", GetCaseSensitive());

			if (!properties.ContainsKey("AddEmptyItem"))
				properties.Add("AddEmptyItem", GetEmptyItem());
			if (!properties.ContainsKey("EmptyItemText"))
				properties.Add("EmptyItemText", GetEmptyItemText());
			properties.Add("NotifyContextChange", GetNotifyContextChange());
		}

		/// <summary>
		/// Writes the same keys in the same order as SetDynamicListBoxControlInfo. Only the type
		/// index differs: 2 here against 3 there.
		/// </summary>
		private void SetDynamicComboBoxControlInfo(Dictionary<string, object> properties)
		{
			properties.Add("ControlType", Array.IndexOf<string>(ControlTypesValues, GetControlType()));
			properties.Add("EditAutocomplete", Array.IndexOf<string>(SuggestValues, GetSuggest()));
			properties.Add("InputType", Array.IndexOf<string>(InputTypeValues, GetInputType()));
			if (this.GetDataSourceFrom() == ControlDataSourceFrom_Enum.Values)
				properties.Add("DataSourceFrom", "Attributes");
			else if (this.GetDataSourceFrom() == ControlDataSourceFrom_Enum.DataProvider)
				properties.Add("DataSourceFrom", "DataProvider");
			if (GetDataProvider() != null)
				properties.Add("DataProvider", new KBObjectReference(GetDataProvider().Key));
			if (GetParameters() != null)
				properties.Add("DataProviderParameters", GetParameters());
			if (GetDataProviderItemValue() != null)
				properties.Add("DPItemValuesFieldSpecifier", GetDataProviderItemValue());
			if (GetDataProviderItemDescription() != null)
				properties.Add("DPItemDescriptionFieldSpecifier", GetDataProviderItemDescription());
			if (GetItemValue() != null)
			{
				AttributeVariableReference attrRef = new AttributeVariableReference(GetItemValue());
				properties.Add("ControlItemValues", attrRef.Name);
			}
			if (GetItemDescription() != null)
			{
				AttributeVariableReference attrRef = new AttributeVariableReference(GetItemDescription());
				properties.Add("ControlItemDescription", attrRef.Name);
			}
			string conditions;
			conditions = ConditionsHelper.AddSemicolon(GetConditions());
			if (!string.IsNullOrEmpty(conditions))
				properties.Add("ControlWhere", conditions);
			if (!string.IsNullOrEmpty(GetInstantiatedAttributes()?.Trim()))
				properties.Add("ControlRestrictedBy", GetInstantiatedAttributes());
			properties.Add("FilterOperator", Array.IndexOf<string>(FilterOperatorValues, GetFilterOperator()));
			properties.Add("MaxItems", GetSuggestMaxItems());
			properties.Add("ControlSortDescription", GetSortDescriptions());
			properties.Add("CaseSensitive", GetCaseSensitive());

			if (!properties.ContainsKey("AddEmptyItem"))
				properties.Add("AddEmptyItem", GetEmptyItem());
			if (!properties.ContainsKey("EmptyItemText"))
				properties.Add("EmptyItemText", GetEmptyItemText());
			properties.Add("NotifyContextChange", GetNotifyContextChange());
		}

		/// <summary>
		/// Like the list box, but it writes no "NotifyContextChange".
		/// </summary>
		private void SetComboBoxControlInfo(Dictionary<string, object> properties)
		{
			properties.Add("ControlType", Array.IndexOf<string>(ControlTypesValues, GetControlType()));
			if (GetControlInfoValues() != null && GetControlInfoValues().GetControlInfoValues().Count > 0)
				properties.Add("ControlValues", GetControlInfoValues().GenerateValues);
			if (!properties.ContainsKey("AddEmptyItem"))
				properties.Add("AddEmptyItem", GetEmptyItem());
			if (!properties.ContainsKey("EmptyItemText"))
				properties.Add("EmptyItemText", GetEmptyItemText());
		}

		/// <summary>
		/// CheckedValue and UncheckedValue are left out when empty. OnText and OffText are always
		/// written, even when null.
		/// </summary>
		private void SetSwitchControlInfo(Dictionary<string, object> properties)
		{
			properties.Add("ControlType", "Switch");

			StringBuilder sProperties = new StringBuilder();

			sProperties.Append("<Properties>");
			if (!String.IsNullOrEmpty(GetSwitchCheckedValue()))
				sProperties.Append(Helpers.Helpers.GetPropertyObjectString("CheckedValue", GetSwitchCheckedValue()));
			if (!String.IsNullOrEmpty(GetSwitchUncheckedValue()))
				sProperties.Append(Helpers.Helpers.GetPropertyObjectString("UncheckedValue", GetSwitchUncheckedValue()));
			sProperties.Append(Helpers.Helpers.GetPropertyObjectString("OnText", GetSwitchOnText()));
			sProperties.Append(Helpers.Helpers.GetPropertyObjectString("OffText", GetSwitchOffText()));
			sProperties.Append("</Properties>");

			properties.Add("WebUserControlProperties", sProperties.ToString());
			properties.Add("NotifyContextChange", GetNotifyContextChange());
		}

		/// <summary>
		/// The three stepper strings go into the property string with no checks.
		/// </summary>
		private void SetStepperControlInfo(Dictionary<string, object> properties)
		{
			properties.Add("ControlType", "Stepper LanviRa");

			StringBuilder sProperties = new StringBuilder();

			sProperties.Append("<Properties>");
			sProperties.Append(Helpers.Helpers.GetPropertyObjectString("Step", GetStepperStep()));
			sProperties.Append(Helpers.Helpers.GetPropertyObjectString("MinValue", GetStepperMinValue()));
			sProperties.Append(Helpers.Helpers.GetPropertyObjectString("MaxValue", GetStepperMaxValue()));
			sProperties.Append("</Properties>");

			properties.Add("WebUserControlProperties", sProperties.ToString());
		}

		/// <summary>
		/// The search field invite message is written under the name "SearchFieldPlaceholder".
		/// </summary>
		private void SetLanviRaDynamicComboControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", "Dynamic Combo Box LanviRa (UC 1.0)");

			StringBuilder sProperties = new StringBuilder();

			sProperties.Append("<Properties>");
			sProperties.Append(Helpers.Helpers.GetPropertyObjectString("IncludeSearch", GetIncludeSearch()));
			sProperties.Append(Helpers.Helpers.GetPropertyObjectString("EnableAddItem", GetEnableAddItem()));
			sProperties.Append(Helpers.Helpers.GetPropertyObjectString("IncludeEmptyItem", GetEmptyItem()));
			sProperties.Append(Helpers.Helpers.GetPropertyObjectString("EmptyItemText", GetEmptyItemText()));
			sProperties.Append(Helpers.Helpers.GetPropertyObjectString("NoResultsFoundText", GetNoResultsFoundText()));
			sProperties.Append(Helpers.Helpers.GetPropertyObjectString("AddItemCaption", GetAddItemCaption()));
			sProperties.Append(Helpers.Helpers.GetPropertyObjectString("SearchFieldPlaceholder", GetSearchFieldInviteMessage()));
			sProperties.Append("</Properties>");

			properties.Add("WebUserControlProperties", sProperties.ToString());
		}

		/// <summary>
		/// The title and the two check values are written without null checks.
		/// </summary>
		private void SetCheckBoxControlInfo(Dictionary<string, object> properties)
		{
			properties.Add("ControlType", Array.IndexOf<string>(ControlTypesValues, GetControlType()));
			properties.Add("ControlTitle", GetControlTitle());
			properties.Add("ControlCheckValue", GetCheckedValue());
			properties.Add("ControlUnCheckValue", GetUncheckValue());
			properties.Add("NotifyContextChange", this.GetNotifyContextChange());
		}

		/// <summary>
		/// An unrecognised direction is written as -1 under "ControlDirection".
		/// </summary>
		private void SetRadioButtonControlInfo(Dictionary<string, object> properties)
		{
			properties.Add("ControlType", Array.IndexOf<string>(ControlTypesValues, GetControlType()));
			if (GetControlInfoValues() != null && GetControlInfoValues().GetControlInfoValues().Count > 0)
				properties.Add("ControlValues", GetControlInfoValues().GenerateValues);
			properties.Add("ControlDirection", Array.IndexOf<string>(CommonControlInfo.RadioDirectionValues, this.GetRadioDirection()));
			properties.Add("NotifyContextChange", this.GetNotifyContextChange());
		}

		/// <summary>
		/// Unlike the dynamic setters, this one writes no data source, data provider or empty-item
		/// keys. The attribute, condition and filter settings follow the same rules.
		/// </summary>
		private void SetEditControlInfo(Dictionary<string, object> properties)
		{
			properties.Add("ControlType", Array.IndexOf<string>(ControlTypesValues, GetControlType()));
			properties.Add("EditAutocomplete", Array.IndexOf<string>(SuggestValues, GetSuggest()));
			properties.Add("InputType", Array.IndexOf<string>(InputTypeValues, GetInputType()));
			if (GetItemValue() != null)
			{
				AttributeVariableReference attrRef = new AttributeVariableReference(GetItemValue());
				properties.Add("ControlItemValues", attrRef.Name);
			}
			if (GetItemDescription() != null)
			{
				AttributeVariableReference attrRef = new AttributeVariableReference(GetItemDescription());
				properties.Add("ControlItemDescription", attrRef.Name);
			}
			string conditions;
			conditions = ConditionsHelper.AddSemicolon(GetConditions());
			if (!string.IsNullOrEmpty(conditions))
				properties.Add("ControlWhere", conditions);
			if (!string.IsNullOrEmpty(GetInstantiatedAttributes()?.Trim()))
				properties.Add("ControlRestrictedBy", GetInstantiatedAttributes());
			properties.Add("FilterOperator", Array.IndexOf<string>(FilterOperatorValues, GetFilterOperator()));
			properties.Add("MaxItems", GetSuggestMaxItems());
			properties.Add("ControlSortDescription", GetSortDescriptions());
			properties.Add("CaseSensitive", GetCaseSensitive());            
			properties.Add("NotifyContextChange", GetNotifyContextChange());
		}
	}
}
