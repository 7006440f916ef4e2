/*
 * Describes how a data-bound control on a panel is rendered, and gives the designer the rules for
 * each of its properties. Values are stored and read by name through SetPropertyValue and
 * GetPropertyValue. IsVisibleProperty uses ControlType to decide which properties to show. IsValid
 * checks values, and GetDefaultValue fills defaults from the parent variable or attribute node and
 * from a data provider's output SDT. When generator parameters are built, SetControlInfoProperties
 * writes a ControlType label into a dictionary, then one Set…ControlInfo helper adds the keys for
 * that control type. The resolver methods throw SDPanelDesignerException for property names they
 * do not handle.
 */
namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;

	using Artech.Architecture.Common.Objects;
	using Artech.Common.Properties;
	using Artech.Genexus.Common.Objects;
	using Artech.Genexus.Common;
	using Artech.Genexus.Common.Parts.SDT;
	using Artech.Genexus.Common.Properties;
	using Artech.Genexus.Common.CustomTypes;
	using Jalnora.SELDAZO.Common.Properties;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
	using LanviRa.Resources;

	using Attribute = Artech.Genexus.Common.Objects.Attribute;
	using DataSourceFrom_Enum = Artech.Genexus.Common.Properties.ATT.DataSourceFrom_Enum;
	using FilterOperator_Enum = Artech.Genexus.Common.Properties.ATT.FilterOperator_Enum;
	using InputType_Enum = Artech.Genexus.Common.Properties.ATT.InputType_Enum;
	using RadioDirection_Enum = Artech.Genexus.Common.Properties.ATT.RadioDirection_Enum;
	using Suggest_Enum = Artech.Genexus.Common.Properties.ATT.Suggest_Enum;
	using Jalnora.SELDAZO.Common.Types;

	[
		Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition
		(
			"ControlInfo",
			false,
			"LanviRa.Resources.Icons, ControlInfo",
			typeof(Icons),
			InternalNameVisible = false,
			ImageProperties = "ControlType"
		)
	]
	public partial class ControlInfoNode :
	    BaseDesignerNode,
	    INodeIsVisibleProperty,
	    INodeValidProperty,
	    INodeGetDefaultValue,
        IGetTypedObject
		{
		#region Properties
		/// <summary>
		/// ControlType drives almost everything else: IsVisibleProperty and IsValid branch on it,
		/// and SetControlInfoProperties uses it to choose which helper fills the generator
		/// dictionary.
		/// </summary>
		[
			NodePropertyDefinition,
			Category("Control Info"),
			Description("")
		]
		public ControlType_Enum ControlType
		{
			get { return GetPropertyValue<ControlType_Enum>("ControlType"); }
			set { SetPropertyValue("ControlType", value); }
		}

		/// <summary>
		/// Shown only for Edit controls. Any value other than No counts as suggest being on, which
		/// makes the suggest-related properties visible and makes ItemValues required.
		/// </summary>
		[
			NodePropertyDefinition,
			Category("Control Info"),
			DefaultValue(Suggest_Enum.No),
			BaseDesignerNodeVisibleResolver("ControlType")
		]
		public Suggest_Enum Suggest
		{
			get { return GetPropertyValue<Suggest_Enum>("Suggest"); }
			set { SetPropertyValue("Suggest", value); }
		}

		/// <summary>
		/// Shown only for Edit controls. The Descriptions value makes ItemValues, ItemDescriptions,
		/// Conditions and InstantiatedAttributes visible, and makes ItemValues and ItemDescriptions
		/// required.
		/// </summary>
		[
		    NodePropertyDefinition,
		    Category("Control Info"),
            BaseDesignerNodeVisibleResolver("ControlType")
		]
	    public InputType_Enum InputType
	    {
	        get { return GetPropertyValue<InputType_Enum>("InputType"); }
	        set { SetPropertyValue("InputType", value); }
	    }

        /// <summary>
        /// Shown only for dynamic combo boxes. DataProvider switches the item source from the
        /// ItemValues and ItemDescriptions attributes to the DataProvider* properties.
        /// </summary>
        [
            NodePropertyDefinition,
            Category("Control Info"),
            BaseDesignerNodeVisibleResolver("ControlType"),
            DefaultValue(DataSourceFrom_Enum.Attributes)
        ]
        public DataSourceFrom_Enum DataSourceFrom
        {
            get { return GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom"); }
            set { SetPropertyValue("DataSourceFrom", value); }
        }

		/// <summary>
		/// GetDefaultValue and IsValid read this reference from the property bag and resolve it to
		/// a DataProvider object. A null reference, or an object that is not a DataProvider,
		/// resolves to null.
		/// </summary>
		[
	            KBObjectReferenceSettings(typeof(DataProvider)),
	            NodePropertyDefinition,
	            Category("Control Info"),
	            BaseDesignerNodeVisibleResolver("DataSourceFrom")
		]
		public KBObjectReference DataProvider
		{
			get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
			set { SetPropertyValue("DataProvider", value); }
		}

		/// <summary>
		/// Shown only for a dynamic combo box fed by a data provider. Its Data is sent to the
		/// generator as DataProviderParameters.
		/// </summary>
		[
			NodePropertyDefinition,
			Category("Control Info"),
            BaseDesignerNodeVisibleResolver("ControlType:DataSourceFrom")
		]
		public ObjectParametersType Parameters
		{
			get { return GetPropertyValue<ObjectParametersType>("Parameters"); }
			set { SetPropertyValue("Parameters", value); }
		}

        /// <summary>
        /// When the parent is a VariableNode based on an attribute, the default is a reference to
        /// that attribute. Otherwise the default is null.
        /// </summary>
        [
            DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes."),
            NodePropertyDefinition,
            Category("Control Info"),
            BaseDesignerNodeVisibleResolver("ControlType:Suggest"),
            BaseDesignerNodeValidResolver("ControlType:Suggest:InputType:DataSourceFrom"),
            BaseDesignerNodeDefaultValueResolver("OnParentChange")
        ]
        public BasedOnReference ItemValues
        {
            get { return GetPropertyValue<BasedOnReference>("ItemValues"); }
            set { SetPropertyValue("ItemValues", value); }
        }

        /// <summary>
        /// Required for an Edit with InputType Descriptions, and for a dynamic combo box that takes
        /// its items from attributes. It is sent only when it refers to an attribute.
        /// </summary>
        [
            DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes."),
            NodePropertyDefinition,
            Category("Control Info"),
            BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom"),
            BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom")
        ]
        public BasedOnReference ItemDescriptions
        {
            get { return GetPropertyValue<BasedOnReference>("ItemDescriptions"); }
            set { SetPropertyValue("ItemDescriptions", value); }
        }

        /// <summary>
        /// Holds the name of an item in the data provider's output SDT. The default is the first
        /// leaf item whose type equals the parent node's data type. IsValid accepts a name only if
        /// the SDT root has an item with that name.
        /// </summary>
        [
            DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes."),
            NodePropertyDefinition,
            Category("Control Info"),
            BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom"),
            BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider"),
            BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider"),
            Description("ItemValues")
        ]
        public string DataProviderItemValues
        {
            get { return GetPropertyValue<string>("DataProviderItemValues"); }
            set { SetPropertyValue("DataProviderItemValues", value); }
        }

        /// <summary>
        /// The default is the name of the first VARCHAR leaf item in the data provider's output
        /// SDT.
        /// </summary>
        [
            DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes."),
            NodePropertyDefinition,
            Category("Control Info"),
            BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom"),
            BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider"),
            BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider"),
            Description("ItemDescriptions")
        ]
        public string DataProviderItemDescriptions
        {
            get { return GetPropertyValue<string>("DataProviderItemDescriptions"); }
            set { SetPropertyValue("DataProviderItemDescriptions", value); }
        }
		/// <summary>
		/// Sent as ControlSortDescription for both Edit and dynamic combo box controls.
		/// </summary>
		[
			DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes."),
			NodePropertyDefinition,
			Category("Control Info"),
			DefaultValue(true),
			BaseDesignerNodeVisibleResolver("ControlType:Suggest")
		]
		public bool SortDescriptions
		{
			get { return GetPropertyValue<bool>("SortDescriptions"); }
			set { SetPropertyValue("SortDescriptions", value); }
		}

        /// <summary>
        /// Sent to the generator as its integer enum value, under the FilterOperator key.
        /// </summary>
        [
            DescriptionHelper("Filter operator used to select suggest options."),
            NodePropertyDefinition,
            Category("Control Info"),
            BaseDesignerNodeVisibleResolver("ControlType:Suggest")
        ]
        public FilterOperator_Enum FilterOperator
        {
            get { return GetPropertyValue<FilterOperator_Enum>("FilterOperator"); }
            set { SetPropertyValue("FilterOperator", value); }
        }

        [
            DescriptionHelper("Suggest is case-sensitive (edits with suggest only)."),
            NodePropertyDefinition,
            Category("Control Info"),
            BaseDesignerNodeVisibleResolver("ControlType:Suggest")
		]
		public bool CaseSensitive
		{
			get { return GetPropertyValue<bool>("CaseSensitive"); }
			set { SetPropertyValue("CaseSensitive", value); }
		}

		/// <summary>
		/// Sent as MaxItems, but only by the Edit helper. The dynamic combo box output does not
		/// include it.
		/// </summary>
		[
			DescriptionHelper("Maximum number of records used in suggest"),
			NodePropertyDefinition,
			Category("Control Info"),
			DefaultValue(5),
			BaseDesignerNodeVisibleResolver("ControlType:Suggest")
		]
		public int SuggestMaxItems
		{
			get { return GetPropertyValue<int>("SuggestMaxItems"); }
			set { SetPropertyValue("SuggestMaxItems", value); }
		}

		/// <summary>
		/// Shown for combo, dynamic combo and radio button controls. Combo and radio send
		/// EmptyItemText only when this is true, while the dynamic combo box always sends it.
		/// </summary>
		[
			DescriptionHelper("Use an special \"empty\" item in dynamic combo and dynamic listboxes."),
			NodePropertyDefinition,
			Category("Control Info"),
			DefaultValue(false),
			BaseDesignerNodeVisibleResolver("ControlType")
		]
		public bool EmptyItem
		{
			get { return GetPropertyValue<bool>("EmptyItem"); }
			set { SetPropertyValue("EmptyItem", value); }
		}

		/// <summary>
		/// The default is "GX_AllItems" under a FilterNode and "GX_EmptyItemText" anywhere else. It
		/// is shown only when EmptyItem is true for a list-type control.
		/// </summary>
		[
			DescriptionHelper("Text of the \"empty item\" (when EmptyItem is true)."),
			NodePropertyDefinition,
			Category("Control Info"),
			BaseDesignerNodeVisibleResolver("ControlType:EmptyItem"),
			BaseDesignerNodeDefaultValueResolver("OnParentChange")
		]
		public string EmptyItemText
		{
			get { return GetPropertyValue<string>("EmptyItemText"); }
			set { SetPropertyValue("EmptyItemText", value); }
		}

		/// <summary>
		/// Shown only for check boxes and radio buttons, but the combo box helper also sends it
		/// when it is not null.
		/// </summary>
		[
			NodePropertyDefinition,
			Category("Control Info"),
			BaseDesignerNodeVisibleResolver("ControlType")
		]
		public string ControlTitle
		{
			get { return GetPropertyValue<string>("ControlTitle"); }
			set { SetPropertyValue("ControlTitle", value); }
		}
		/// <summary>
		/// For a check box, IsValid rejects null or empty text. For any other control type, every
		/// value passes.
		/// </summary>
		[
			NodePropertyDefinition,
			Category("Control Info"),
			BaseDesignerNodeVisibleResolver("ControlType"),
			BaseDesignerNodeValidResolver("ControlType")
		]
		public string CheckedValue
		{
			get { return GetPropertyValue<string>("CheckedValue"); }
			set { SetPropertyValue("CheckedValue", value); }
		}

		[
			NodePropertyDefinition,
			Category("Control Info"),
			BaseDesignerNodeVisibleResolver("ControlType"),
			BaseDesignerNodeValidResolver("ControlType")
		]
		public string UncheckValue
		{
			get { return GetPropertyValue<string>("UncheckValue"); }
			set { SetPropertyValue("UncheckValue", value); }
		}

		/// <summary>
		/// Sent to the generator as its integer enum value, under ControlDirection.
		/// </summary>
		[
			NodePropertyDefinition,
			Category("Control Info"),
			DefaultValue(Jalnora.Genexus.Common.Properties.SDTITEM.RadioDirection_Enum.Vertical),
			BaseDesignerNodeVisibleResolver("ControlType")
		]
		public RadioDirection_Enum RadioDirection
		{
			get { return GetPropertyValue<RadioDirection_Enum>("RadioDirection"); }
			set { SetPropertyValue("RadioDirection", value); }
		}

		/// <summary>
		/// For an Edit, this is sent as ControlWhere only when its Data, trimmed, is not empty. The
		/// dynamic combo box sends it whenever it is not null.
		/// </summary>
		[
			NodePropertyDefinition,
			Category("Control Info"),
			BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")
		]
		public ConditionType Conditions
		{
			get { return GetPropertyValue<ConditionType>("Conditions"); }
			set { SetPropertyValue("Conditions", value); }
		}
		[
			NodePropertyDefinition,
			Category("Control Info"),
			BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")
		]
		public ParseAttributesList InstantiatedAttributes
		{
			get { return GetPropertyValue<ParseAttributesList>("InstantiatedAttributes"); }
			set { SetPropertyValue("InstantiatedAttributes", value); }
		}
		/// <summary>
		/// Converted to a string through its TypeDescriptor converter and sent as ControlValues,
		/// for combo boxes and radio buttons.
		/// </summary>
		[
			NodePropertyDefinition,
			Category("Control Info"),
			BaseDesignerNodeVisibleResolver("ControlType")
		]
		public CT_GXTXVAL_type Values
		{
			get { return GetPropertyValue<CT_GXTXVAL_type>("Values"); }
			set { SetPropertyValue("Values", value); }
		}
		#endregion

		#region INodeGetDefaultValue Members
		/// <summary>
		/// Always returns true for the four names it handles, with value set (possibly to null).
		/// Any other property name throws instead of returning false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (string.Equals(propertyName, "ItemValues"))
				{
				VariableNode variableNode = this.Parent as VariableNode;

				if (variableNode != null && variableNode.BasedOn != null && variableNode.BasedOn.BasedOn == BasedOnType.Attribute)
					value = new BasedOnReference(variableNode.BasedOn.ObjKey);
				else
					value = null;
				}
			else if (string.Equals(propertyName, "DataProviderItemValues"))
				{
				// The DataProvider reference is read from the property bag being edited, not from
				// this node's own stored property.
				DataProvider dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
				value = null;

				VariableNode parentVariable = this.Parent as VariableNode;

				// A parent variable without a base has no type to match, so it gets no default.
				if (dataProvider != null && (parentVariable == null || parentVariable.BasedOn != null))
					{
					eDBType type = this.GetDataType((BaseDesignerNode) this.Parent);
					// For example, if the parent is an attribute of type NUMERIC and the output
					// SDT has leaves Id (NUMERIC) and Name (VARCHAR), the default is "Id".
					value = GetFirstSDTItemByType(dataProvider, type);
					}
				}
			else if (string.Equals(propertyName, "DataProviderItemDescriptions"))
				{
				DataProvider dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
				value = null;

				if (dataProvider != null)
					value = GetFirstSDTItemByType(dataProvider, eDBType.VARCHAR);
				}
			else if (string.Equals(propertyName, "EmptyItemText"))
				{
				// These are names of text keys rather than the displayed text itself, chosen by
				// whether the control sits under a filter.
				if (this.Parent is FilterNode)
					value = "GX_AllItems";
				else
					value = "GX_EmptyItemText";
				}
			else
				throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName,
				                                                  this.Path));

			return true;
		}
		#endregion

		#region INodeIsVisibleProperty Members
		/// <summary>
		/// The decision reads ControlType, Suggest, InputType, DataSourceFrom and EmptyItem from
		/// the property bag given, so pending edits count. For example, an Edit with suggest on and
		/// InputType not Descriptions shows ItemValues and SortDescriptions but hides
		/// ItemDescriptions.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			bool dynamicComboBox = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") ==
			                       ControlType_Enum.DynamicComboBox;
			bool edit = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit;
			bool comboBox = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.ComboBox;
			bool radioButton = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") ==
			                   ControlType_Enum.RadioButton;
			bool checkBox = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.CheckBox;
			bool suggest = propertyBag.GetPropertyValue<Suggest_Enum>("Suggest") != Suggest_Enum.No;
			bool descriptions = propertyBag.GetPropertyValue<InputType_Enum>("InputType") == InputType_Enum.Descriptions;
			bool fromDataProvider = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom") ==
			                        DataSourceFrom_Enum.DataProvider;

			switch (propertyName)
				{
					case "DataProvider":
					case "DataProviderItemValues":
					case "DataProviderItemDescriptions":
					case "Parameters":
						// Properties for the data provider source appear only when both conditions
						// hold. Switching DataSourceFrom back to attributes hides them again.
						return dynamicComboBox && fromDataProvider;
					case "ControlTitle":
						return checkBox || radioButton;
					case "SuggestMaxItems":
					case "FilterOperator":
					case "CaseSensitive":
						return edit && suggest;
					case "ItemDescriptions":
						// Outside Edit and dynamic combo box controls this is always false. For a
						// dynamic combo box, it also hides once the data provider source is
						// chosen.
						return (edit && descriptions) || (dynamicComboBox && !fromDataProvider);
					case "ItemValues":
						return (edit && (suggest || descriptions)) || (dynamicComboBox && !fromDataProvider);
					case "Conditions":
					case "InstantiatedAttributes":
						return dynamicComboBox || (edit && (suggest || descriptions));
					case "SortDescriptions":
						return dynamicComboBox || (edit && suggest);
					case "InputType":
					case "Suggest":
						return edit;
					case "RadioDirection":
						return radioButton;
					case "EmptyItem":
						return dynamicComboBox || comboBox || radioButton;
					case "EmptyItemText":
						// Needs both EmptyItem set and a list-type control. A stale true EmptyItem
						// on an Edit therefore keeps the text hidden.
						return propertyBag.GetPropertyValue<bool>("EmptyItem") && (dynamicComboBox || comboBox || radioButton);
					case "CheckedValue":
					case "UncheckValue":
						return checkBox;
					case "Values":
						return comboBox || radioButton;
					case "DataSourceFrom":
						return dynamicComboBox;
					// Every property that carries a visibility resolver has to be listed above, or
					// showing it throws.
					default:
						throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName,
						                                                  this.Path));
				}
		}
		#endregion

		#region INodeValidProperty Members
		/// <summary>
		/// Returns false only when a required value is missing or does not match. Control types
		/// that a rule does not cover pass every value.
		/// </summary>
		public bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			switch (propertyName)
				{
					case "UncheckValue":
					case "CheckedValue":
						ControlType_Enum controlType1 = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");

						if (controlType1 == ControlType_Enum.CheckBox)
							return !String.IsNullOrEmpty(value as string);
						else
							return true;
					case "ItemValues":
						ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
						DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");

						if (controlType == ControlType_Enum.Edit)
							{
							// A value is needed when the Edit has suggest or shows descriptions.
							// For example, Suggest set to No with InputType Descriptions and a
							// null value returns false.
							if (propertyBag.GetPropertyValue<Suggest_Enum>("Suggest") != Suggest_Enum.No ||
							    propertyBag.GetPropertyValue<InputType_Enum>("InputType") == InputType_Enum.Descriptions)
								return value != null;
							else
								return true;
							}
						else if (controlType == ControlType_Enum.DynamicComboBox)
							return dataSourceFrom == DataSourceFrom_Enum.DataProvider || value != null;
						else
							return true;
					case "ItemDescriptions":
						ControlType_Enum controlType2 = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
						DataSourceFrom_Enum dataSourceFrom2 = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");

						if (controlType2 == ControlType_Enum.Edit)
							{
							if (propertyBag.GetPropertyValue<InputType_Enum>("InputType") == InputType_Enum.Descriptions)
								return value != null;
							else
								return true;
							}
						else if (controlType2 == ControlType_Enum.DynamicComboBox)
							return dataSourceFrom2 == DataSourceFrom_Enum.DataProvider || value != null;
						else
							return true;
					case "DataProviderItemValues":
					case "DataProviderItemDescriptions":
						DataSourceFrom_Enum dataSourceFrom3 = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");

						// A null value, or a source other than a data provider, passes without
						// looking in the SDT.
						if (dataSourceFrom3 == DataSourceFrom_Enum.DataProvider && value != null)
							{
							DataProvider dataProvider = KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider"));

							// The flag is true only when checking item descriptions.
							return this.SDTDataProviderContainsItem(dataProvider, value, propertyName == "DataProviderItemDescriptions");
							}
						else
							return true;
					default:
						throw new SDPanelDesignerException(string.Format(Messages.PELRETECUnableToValidateProperty,
						                                                  propertyName));
				}
		}
		#endregion

		#region Auxiliary
		/// <summary>
		/// Looks up the value's string form as an item name on the root of the data provider's
		/// output SDT. Returns true when no data provider is given.
		/// </summary>
		private bool SDTDataProviderContainsItem(DataProvider dataProvider, object value, bool searchOnlyChar)
		{
			// Without a data provider it can contain anything
			if (dataProvider == null)
				return true;

			// This assumes the data provider has an OutputSDT reference that resolves to an SDT.
			object item = (dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model) as SDT).SDTStructure.Root.
				GetItem(value.ToString());
			return item != null;
		}

		private DataProvider KBObjectReferenceToDataProvider(KBObjectReference objectReference)
		{
			if (objectReference == null)
				return null;

			return objectReference.GetKBObject(FormDesignerPart.Model) as DataProvider;
		}
		/// <summary>
		/// Walks the items of the output SDT's root in order and returns the Name of the first leaf
		/// with a matching type, or null when none matches.
		/// </summary>
		private object GetFirstSDTItemByType(DataProvider dataProvider, eDBType type)
			{
			foreach (SDTItem item in (dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model) as SDT).SDTStructure.Root.GetItems<SDTItem>())
				{
				if (item.IsLeafItem && item.Type == type)
					return item.Name;
				}

			return null;
			}

		/// <summary>
		/// Works only for attribute and variable parents. A variable node must have BasedOn set, or
		/// the call fails.
		/// </summary>
		private eDBType GetDataType(BaseDesignerNode node)
			{
			if (node is AttributeNode)
				return ((node as AttributeNode).Attribute.GetKBObject(FormDesignerPart.Model) as Attribute).Type;
			else if (node is VariableNode)
				return (node as VariableNode).BasedOn.GetTypedObject(FormDesignerPart.Model).Type;
			else
				throw new SDPanelDesignerException(Messages.PELRETECErrorInGetNodeDataType);
			}

		#endregion

		#region GeneratorParameters Support

		/// <summary>
		/// Dictionary.Add throws on a key that is already present, so the dictionary must not
		/// already hold ControlType or any key the chosen helper writes. Control types not listed
		/// in the switch get only the ControlType entry.
		/// </summary>
		internal void SetControlInfoProperties(Dictionary<string, object> properties)
			{
			properties.Add("ControlType", this.GetControlTypeValue(this.ControlType));

			switch (this.ControlType)
				{
					case ControlType_Enum.Edit:
						this.SetEditControlInfo(ref properties);
						break;
					case ControlType_Enum.CheckBox:
						this.SetCheckBoxControlInfo(ref properties);
						break;
					case ControlType_Enum.ComboBox:
						this.SetComboBoxControlInfo(ref properties);
						break;
					case ControlType_Enum.DynamicComboBox:
						this.SetDynamicComboBoxControlInfo(ref properties);
						break;
					case ControlType_Enum.RadioButton:
						this.SetRadioButtonControlInfo(ref properties);
						break;
				}
			}

		/// <summary>
		/// Turns the enum into the display label the generator expects. An unlisted value maps to
		/// null.
		/// </summary>
		private string GetControlTypeValue(ControlType_Enum controlType_Enum)
			{
			switch (controlType_Enum)
				{
					case ControlType_Enum.CheckBox:
						return "Check Box";
					case ControlType_Enum.ComboBox:
						return "Combo Box";
					case ControlType_Enum.DynamicComboBox:
						return "Dynamic Combo Box";
					case ControlType_Enum.Edit:
						return "Edit";
					case ControlType_Enum.RadioButton:
						return "Radio Button";
					default:
						return null;
				}
			}

		/// <summary>
		/// Most keys are added only when their source value is not null. The filter operator,
		/// sorting and empty-item entries are always added, and EmptyItemText is added even when
		/// EmptyItem is false.
		/// </summary>
		private void SetDynamicComboBoxControlInfo(ref Dictionary<string, object> properties)
			{
			properties.Add("InputType", (int) this.InputType);

			if (this.DataSourceFrom == DataSourceFrom_Enum.Attributes)
				properties.Add("DataSourceFrom", "Attributes");
			else if (this.DataSourceFrom == DataSourceFrom_Enum.DataProvider)
				properties.Add("DataSourceFrom", "DataProvider");

			if (this.DataProvider != null)
				properties.Add("DataProvider", this.DataProvider);
			if (this.Parameters != null)
				properties.Add("DataProviderParameters", this.Parameters.Data);

			if (this.ItemValues != null)
				properties.Add("ControlItemValues",
				               KBObject.Get(FormDesignerPart.Model, this.ItemValues.ObjKey).Name);

			if (this.ItemDescriptions != null && this.ItemDescriptions.BasedOn == BasedOnType.Attribute)
				properties.Add("ControlItemDescription",
					KBObject.Get(FormDesignerPart.Model, this.ItemDescriptions.ObjKey).Name);

			if (this.DataProviderItemValues != null)
				properties.Add("DPItemValuesFieldSpecifier", this.DataProviderItemValues);
			if (this.DataProviderItemDescriptions != null)
				properties.Add("DPItemDescriptionFieldSpecifier", this.DataProviderItemDescriptions);
			if (this.Conditions != null)
				properties.Add("ControlWhere", this.Conditions.Data);
			if (this.InstantiatedAttributes != null)
				properties.Add("ControlRestrictedBy", this.InstantiatedAttributes.Data);

			properties.Add("FilterOperator", (int) this.FilterOperator);
			properties.Add("ControlSortDescription", this.SortDescriptions);
			properties.Add("AddEmptyItem", this.EmptyItem);
			properties.Add("EmptyItemText", this.EmptyItemText);
			}

		/// <summary>
		/// ControlTitle and ControlValues are optional. AddEmptyItem is always written, and
		/// EmptyItemText is written only when EmptyItem is true.
		/// </summary>
		private void SetComboBoxControlInfo(ref Dictionary<string, object> properties)
			{
			if (this.ControlTitle != null)
				properties.Add("ControlTitle", this.ControlTitle);

			properties.Add("AddEmptyItem", this.EmptyItem);

			if (this.EmptyItem)
				properties.Add("EmptyItemText", this.EmptyItemText);

			if (this.Values != null)
				properties.Add("ControlValues", TypeDescriptor.GetConverter(this.Values).ConvertToString(this.Values));
			}

		private void SetCheckBoxControlInfo(ref Dictionary<string, object> properties)
			{
			if (this.ControlTitle != null)
				properties.Add("ControlTitle", this.ControlTitle);
				// The if statement above guards only the ControlTitle line. Both check values are
				// always added, even when they are null.
				properties.Add("ControlCheckValue", this.CheckedValue);
				properties.Add("ControlUnCheckValue", this.UncheckValue);
			}

		/// <summary>
		/// Same empty-item handling as the combo box, plus the direction as an integer.
		/// </summary>
		private void SetRadioButtonControlInfo(ref Dictionary<string, object> properties)
			{
			if (this.ControlTitle != null)
				properties.Add("ControlTitle", this.ControlTitle);

			if (this.Values != null)
				properties.Add("ControlValues", TypeDescriptor.GetConverter(this.Values).ConvertToString(this.Values));

			properties.Add("ControlDirection", (int) this.RadioDirection);
			properties.Add("AddEmptyItem", this.EmptyItem);

			if (this.EmptyItem)
				properties.Add("EmptyItemText", this.EmptyItemText);
			}

		/// <summary>
		/// Item attributes are sent by their object names, and only when they are based on an
		/// attribute.
		/// </summary>
		private void SetEditControlInfo(ref Dictionary<string, object> properties)
			{
			properties.Add("EditAutocomplete", (int) this.Suggest);
			properties.Add("InputType", (int) this.InputType);

			if (this.ItemValues != null && this.ItemValues.BasedOn == BasedOnType.Attribute)
				properties.Add("ControlItemValues",
				               KBObject.Get(FormDesignerPart.Model, this.ItemValues.ObjKey).Name);

			if (this.ItemDescriptions != null && this.ItemDescriptions.BasedOn == BasedOnType.Attribute)
				properties.Add("ControlItemDescription",
					KBObject.Get(FormDesignerPart.Model, this.ItemDescriptions.ObjKey).Name);

			// The cast assumes Conditions.Data holds a string. Whitespace-only conditions are left
			// out.
			if (this.Conditions != null && !String.IsNullOrEmpty(((string) this.Conditions.Data).Trim()))
				properties.Add("ControlWhere", this.Conditions.Data);

			if (this.InstantiatedAttributes != null)
				properties.Add("ControlRestrictedBy", this.InstantiatedAttributes.Data);

			properties.Add("FilterOperator", (int) this.FilterOperator);
			properties.Add("MaxItems", this.SuggestMaxItems);
			properties.Add("ControlSortDescription", this.SortDescriptions);
			properties.Add("CaseSensitive", this.CaseSensitive);
			}

		#endregion

		#region IGetTypedObject Members

		/// <summary>
		/// Returns the typed object behind the parent node: the object keyed by a variable's
		/// BasedOn, or the parent's attribute. Returns null when neither is set, and throws for any
		/// other parent.
		/// </summary>
		public Jalnora.Genexus.Common.ITypedObject GetTypedObject()
			{
			if (this.Parent is VariableNode)
				{
				if (((VariableNode) this.Parent).BasedOn != null)
					return
						KBObject.Get(this.FormDesignerPart.Model, ((VariableNode) this.Parent).BasedOn.ObjKey) as
						Jalnora.Genexus.Common.ITypedObject;
				else
					return null;
				}
			else if (this.Parent is AttributeNode)
				{
				if (((AttributeNode) this.Parent).Attribute != null)
					return
						((AttributeNode) this.Parent).Attribute.GetKBObject(this.FormDesignerPart.Model) as
						Jalnora.Genexus.Common.ITypedObject;
				else
					return null;
				}
			else
				throw new SDPanelDesignerException(Messages.PELRETECUnableToGetTypeInformationControlInfo);
			}

		#endregion

		#region Help
		public override int GetHelpPageId()
		{
			return 20028;
		}
		#endregion

		}
	}
