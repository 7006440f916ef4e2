/*
 * Describes how a form field's input control is set up in the panel designer: the kind of control,
 * plus its settings for suggest lists, combo boxes, check boxes and radio buttons, each kept in
 * the node's property bag by name. The designer calls IsVisibleProperty and IsValid for each
 * setting. Both read ControlType first, then narrow the answer with Suggest, InputType and
 * DataSourceFrom. GetDefaultValue takes item defaults from the parent variable or attribute node,
 * or from the leaf items of the data provider's output SDT. SetControlInfoProperties writes the
 * settings into a dictionary under export key names, calling one helper chosen by ControlType.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, ImageProperties = "ControlType")]
	public partial class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, INodeGetDefaultValue, IGetTypedObject
	{
		#region Properties

		#region Control Info

		/// <summary>
		/// Every case of IsVisibleProperty reads this value, and SetControlInfoProperties picks its
		/// helper from it. An enum member with no case there is exported with a null ControlType
		/// name and no further settings.
		/// </summary>
		[NodePropertyDefinition]
		[Description("")]
		[Category("Control Info")]
		public ControlType_Enum ControlType
		{
			// Values live in the property bag under the property's own name, so this string must
			// match the names used in the resolvers, IsValid and GetDefaultValue.
			get { return GetPropertyValue<ControlType_Enum>("ControlType"); }
			set { SetPropertyValue("ControlType", value); }
		}

		/// <summary>
		/// Shown only for Edit controls. Any value other than No switches on the suggest settings
		/// (ItemValues, SortDescriptions, FilterOperator, CaseSensitive, SuggestMaxItems,
		/// Conditions). It is exported as its integer under EditAutocomplete.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		[DefaultValue(ATT.Suggest_Enum.No)]
		public ATT.Suggest_Enum Suggest
		{
			get { return GetPropertyValue<ATT.Suggest_Enum>("Suggest"); }
			set { SetPropertyValue("Suggest", value); }
		}

		/// <summary>
		/// Shown only for Edit controls. The Descriptions value makes ItemValues and
		/// ItemDescriptions visible and required, even when Suggest is No. The Edit and
		/// DynamicComboBox helpers both export it as an integer.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		public ATT.InputType_Enum InputType
		{
			get { return GetPropertyValue<ATT.InputType_Enum>("InputType"); }
			set { SetPropertyValue("InputType", value); }
		}

		/// <summary>
		/// Shown only for DynamicComboBox. Attributes keeps ItemValues and ItemDescriptions in use.
		/// DataProvider hides them and shows DataProvider, Parameters and the two DataProviderItem
		/// fields instead. It is exported as the text Attributes or DataProvider; any other enum
		/// value adds no DataSourceFrom key.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[DefaultValue(ATT.DataSourceFrom_Enum.Attributes)]
		[Category("Control Info")]
		public ATT.DataSourceFrom_Enum DataSourceFrom
		{
			get { return GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom"); }
			set { SetPropertyValue("DataSourceFrom", value); }
		}

		/// <summary>
		/// Points at the data provider whose output SDT supplies the item fields. GetDefaultValue
		/// and IsValid resolve it through the form model, and both skip the SDT lookup when it
		/// resolves to null. It is exported by name.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("DataSourceFrom")]
		[Category("Control Info")]
		[KBObjectReferenceSettings(typeof(DataProvider))]
		public KBObjectReference DataProvider
		{
			get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
			set { SetPropertyValue("DataProvider", value); }
		}

		/// <summary>
		/// Visible together with DataProvider. Its Data text is exported as DataProviderParameters
		/// when set.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:DataSourceFrom")]
		[Category("Control Info")]
		public ObjectParametersType Parameters
		{
			get { return GetPropertyValue<ObjectParametersType>("Parameters"); }
			set { SetPropertyValue("Parameters", value); }
		}

		/// <summary>
		/// Visible for Edit when Suggest is not No or InputType is Descriptions, and for
		/// DynamicComboBox when the source is not a data provider; in those same cases IsValid
		/// rejects null. The default is the parent variable's based-on attribute.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[BaseDesignerNodeValidResolver("ControlType:Suggest:InputType:DataSourceFrom")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("Control Info")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		public BasedOnReference ItemValues
		{
			get { return GetPropertyValue<BasedOnReference>("ItemValues"); }
			set { SetPropertyValue("ItemValues", value); }
		}

		/// <summary>
		/// Visible and required to be non-null for Edit with InputType Descriptions, and for
		/// DynamicComboBox when the source is not a data provider. Suggest alone does not show it.
		/// Both helpers export it only when it refers to an attribute.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom")]
		[Category("Control Info")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		public BasedOnReference ItemDescriptions
		{
			get { return GetPropertyValue<BasedOnReference>("ItemDescriptions"); }
			set { SetPropertyValue("ItemDescriptions", value); }
		}

		/// <summary>
		/// Holds the name of a field in the data provider's output SDT, not an attribute reference.
		/// IsValid accepts it when the SDT root has an item with that name. The default is the
		/// first leaf item whose type matches the parent's data type.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[Description("ItemValues")]
		[Category("Control Info")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		public string DataProviderItemValues
		{
			get { return GetPropertyValue<string>("DataProviderItemValues"); }
			set { SetPropertyValue("DataProviderItemValues", value); }
		}

		/// <summary>
		/// The default is the first VARCHAR leaf item of the output SDT. It is validated by the
		/// same name lookup as DataProviderItemValues.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[Category("Control Info")]
		[Description("ItemDescriptions")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		public string DataProviderItemDescriptions
		{
			get { return GetPropertyValue<string>("DataProviderItemDescriptions"); }
			set { SetPropertyValue("DataProviderItemDescriptions", value); }
		}

		/// <summary>
		/// Defaults to true. Visible for every DynamicComboBox and for Edit with suggest on, and
		/// exported for both as ControlSortDescription.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[Category("Control Info")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		public bool SortDescriptions
		{
			get { return GetPropertyValue<bool>("SortDescriptions"); }
			set { SetPropertyValue("SortDescriptions", value); }
		}

		/// <summary>
		/// Visible only for Edit with suggest on, but the Edit and DynamicComboBox helpers both
		/// export it as an integer.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[Category("Control Info")]
		[DescriptionHelper("Filter operator used to select suggest options.")]
		public ATT.FilterOperator_Enum FilterOperator
		{
			get { return GetPropertyValue<ATT.FilterOperator_Enum>("FilterOperator"); }
			set { SetPropertyValue("FilterOperator", value); }
		}

		/// <summary>
		/// Visible only for Edit with suggest on, and exported only by the Edit helper.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[Category("Control Info")]
		[DescriptionHelper("Suggest is case-sensitive (edits with suggest only).")]
		public bool CaseSensitive
		{
			get { return GetPropertyValue<bool>("CaseSensitive"); }
			set { SetPropertyValue("CaseSensitive", value); }
		}

		/// <summary>
		/// Defaults to 5. Only the Edit helper exports it, under the key MaxItems.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[Category("Control Info")]
		[DefaultValue(5)]
		[DescriptionHelper("Maximum number of records used in suggest")]
		public int SuggestMaxItems
		{
			get { return GetPropertyValue<int>("SuggestMaxItems"); }
			set { SetPropertyValue("SuggestMaxItems", value); }
		}

		/// <summary>
		/// Visible for DynamicComboBox, ComboBox and RadioButton, and exported as AddEmptyItem for
		/// those three. ComboBox and RadioButton export EmptyItemText only when this is true;
		/// DynamicComboBox always exports it.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[DescriptionHelper("Use an special \"empty\" item in dynamic combo and dynamic listboxes.")]
		[Category("Control Info")]
		[DefaultValue(false)]
		public bool EmptyItem
		{
			get { return GetPropertyValue<bool>("EmptyItem"); }
			set { SetPropertyValue("EmptyItem", value); }
		}

		/// <summary>
		/// Visible only when EmptyItem is true on the same three control kinds. The default depends
		/// on the parent node kind, set in GetDefaultValue.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:EmptyItem")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("Control Info")]
		[DescriptionHelper("Text of the \"empty item\" (when EmptyItem is true).")]
		public string EmptyItemText
		{
			get { return GetPropertyValue<string>("EmptyItemText"); }
			set { SetPropertyValue("EmptyItemText", value); }
		}

		/// <summary>
		/// Visible for CheckBox and RadioButton. The ComboBox helper also exports it when non-null,
		/// though it is hidden for that kind.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		public string ControlTitle
		{
			get { return GetPropertyValue<string>("ControlTitle"); }
			set { SetPropertyValue("ControlTitle", value); }
		}

		/// <summary>
		/// For CheckBox, IsValid rejects null or empty text; for other kinds any value passes. It
		/// is exported unconditionally as ControlCheckValue, so a null value is written as null.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		[BaseDesignerNodeValidResolver("ControlType")]
		public string CheckedValue
		{
			get { return GetPropertyValue<string>("CheckedValue"); }
			set { SetPropertyValue("CheckedValue", value); }
		}

		/// <summary>
		/// Same rules as CheckedValue, exported as ControlUnCheckValue.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		[BaseDesignerNodeValidResolver("ControlType")]
		public string UncheckValue
		{
			get { return GetPropertyValue<string>("UncheckValue"); }
			set { SetPropertyValue("UncheckValue", value); }
		}

		/// <summary>
		/// Visible only for RadioButton, and exported as its integer under ControlDirection.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		[DefaultValue(SDTITEM.RadioDirection_Enum.Vertical)]
		public ATT.RadioDirection_Enum RadioDirection
		{
			get { return GetPropertyValue<ATT.RadioDirection_Enum>("RadioDirection"); }
			set { SetPropertyValue("RadioDirection", value); }
		}

		/// <summary>
		/// Visible for every DynamicComboBox, and for Edit when suggest is on or InputType is
		/// Descriptions. The Edit helper skips Data that is empty or only whitespace; the
		/// DynamicComboBox helper exports any non-null value.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]
		[NodePropertyDefinition]
		[Category("Control Info")]
		public ConditionType Conditions
		{
			get { return GetPropertyValue<ConditionType>("Conditions"); }
			set { SetPropertyValue("Conditions", value); }
		}

		/// <summary>
		/// Same visibility rule as Conditions. Its Data is exported as ControlRestrictedBy when
		/// non-null.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]
		[Category("Control Info")]
		public ParseAttributesList InstantiatedAttributes
		{
			get { return GetPropertyValue<ParseAttributesList>("InstantiatedAttributes"); }
			set { SetPropertyValue("InstantiatedAttributes", value); }
		}

		/// <summary>
		/// Fixed item list for ComboBox and RadioButton. It is exported as the string produced by
		/// its TypeDescriptor converter.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		public CT_GXTXVAL_type Values
		{
			get { return GetPropertyValue<CT_GXTXVAL_type>("Values"); }
			set { SetPropertyValue("Values", value); }
		}
		#endregion

		#region INodeGetDefaultValue Members
		/// <summary>
		/// Called when getting the default value of a property
		/// </summary>
		/// <param name="propertyName">Default value of this property will be returned</param>
		/// <param name="properties">The properties values of this node</param>
		/// <param name="value">Default value</param>
		/// <returns>true when the default value has been resolved</returns>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// Each branch returns true even when the value comes out null, so a null default still
			// counts as resolved. Only names without a branch reach the exception at the end.
			if (string.Equals(propertyName, "ItemValues"))
			{
				// A default is set only when the parent is a variable based on an attribute, and
				// it wraps that same object key. A ControlInfo under an attribute node gets null.
				VariableNode variableNode = Parent as VariableNode;
				if (variableNode != null && variableNode.BasedOn != null && variableNode.BasedOn.BasedOn == BasedOnType.Attribute)
					value = new BasedOnReference(variableNode.BasedOn.ObjKey);
				else
					value = null;
				return true;
			}
			else if (string.Equals(propertyName, "DataProviderItemValues"))
			{
				// The DataProvider value is read from the supplied bag rather than through the
				// node's getter.
				DataProvider providerClone = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
				value = null;
				VariableNode parentVariable = Parent as VariableNode;
				// A variable parent without BasedOn is skipped, because GetDataType needs its
				// BasedOn. Any non-variable parent goes to GetDataType, which handles attribute
				// nodes and throws for any other kind.
				if (providerClone != null && (parentVariable == null || parentVariable.BasedOn != null))
					value = GetFirstSDTItemByType(providerClone, GetDataType((BaseDesignerNode)Parent));
				return true;
			}
			else if (string.Equals(propertyName, "DataProviderItemDescriptions"))
			{
				DataProvider providerClone = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
				value = null;
				// Descriptions are matched by text type, so the first VARCHAR leaf is chosen
				// whatever the parent's type is.
				if (providerClone != null)
					value = GetFirstSDTItemByType(providerClone, eDBType.VARCHAR);
				return true;
			}
			else if (string.Equals(propertyName, "EmptyItemText"))
			{
				// Example: a control under a FilterNode defaults to GX_AllItems; under any other
				// parent it gets GX_EmptyItemText.
				if (Parent is FilterNode)
					value = "GX_AllItems";
				else
					value = "GX_EmptyItemText";
				return true;
			}
			// Reached for any property name with no branch above. The message includes the
			// property name and this node's path.
			throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}
		#endregion

		#region INodeIsVisibleProperty Members
		/// <summary>
		/// Answers from the supplied bag, not the node's getters, so visibility follows the values
		/// being edited. Unknown names throw instead of defaulting to hidden.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			ControlType_Enum controlType;
			ATT.DataSourceFrom_Enum dataSourceFrom;
			switch (propertyName)
			{
				case "Suggest":
				case "InputType":
					return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit;
				case "ItemValues":
					dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					// Example: an Edit with Suggest No and InputType Descriptions still shows
					// ItemValues; with Suggest No and any other InputType it is hidden.
					if (controlType == ControlType_Enum.Edit)
						return propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.No || propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions;
					// With a DataProvider source, DataProviderItemValues takes the place of
					// ItemValues, so ItemValues is hidden.
					if (controlType == ControlType_Enum.DynamicComboBox)
						return dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider;
					return false;
				case "ItemDescriptions":
					dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					// Unlike ItemValues, Suggest alone does not make descriptions visible for an
					// Edit.
					if (controlType == ControlType_Enum.Edit)
						return propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions;
					if (controlType == ControlType_Enum.DynamicComboBox)
						return dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider;
					return false;
				case "SortDescriptions":
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					return controlType == ControlType_Enum.DynamicComboBox ||
						   (controlType == ControlType_Enum.Edit && propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.No);
				case "DataSourceFrom":
					return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox;
				case "DataProvider":
				case "Parameters":
				case "DataProviderItemValues":
				case "DataProviderItemDescriptions":
					// These four appear together, and only for a DynamicComboBox whose source is
					// DataProvider.
					return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox && propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom") == ATT.DataSourceFrom_Enum.DataProvider;
				case "FilterOperator":
				case "CaseSensitive":
				case "SuggestMaxItems":
					return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit && propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.No;
				case "EmptyItem":
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					// CheckBox and Edit never offer an empty item.
					return controlType == ControlType_Enum.DynamicComboBox || controlType == ControlType_Enum.ComboBox || controlType == ControlType_Enum.RadioButton;
				case "EmptyItemText":
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					// EmptyItemText is shown only when EmptyItem is true and the control kind
					// supports an empty item.
					return propertyBag.GetPropertyValue<bool>("EmptyItem") &&
						   (controlType == ControlType_Enum.DynamicComboBox || controlType == ControlType_Enum.ComboBox || controlType == ControlType_Enum.RadioButton);
				case "ControlTitle":
					return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.CheckBox || propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.RadioButton;
				case "CheckedValue":
				case "UncheckValue":
					return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.CheckBox;
				case "RadioDirection":
					return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.RadioButton;
				case "Conditions":
				case "InstantiatedAttributes":
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					// Conditions and restricting attributes always apply to DynamicComboBox. For
					// Edit they apply only when items come from attributes through suggest or
					// descriptions.
					if (controlType == ControlType_Enum.DynamicComboBox)
						return true;
					if (controlType == ControlType_Enum.Edit)
						return propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.No || propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions;
					return false;
				case "Values":
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					return controlType == ControlType_Enum.ComboBox || controlType == ControlType_Enum.RadioButton;
			}

			throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}
		#endregion

		#region INodeValidProperty
		/// <summary>
		/// Returns true whenever a rule does not apply to the current control kind, so only
		/// settings in use can fail. Six property names have rules here; any other name throws.
		/// </summary>
		public bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			ControlType_Enum controlType;
			ATT.DataSourceFrom_Enum from;
			switch (propertyName)
			{
				case "CheckedValue":
				case "UncheckValue":
					if (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") != ControlType_Enum.CheckBox)
						return true;
					// The "as string" cast turns a non-string into null, which fails the check
					// just like an empty string.
					return !string.IsNullOrEmpty(value as string);
				case "ItemValues":
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					from = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					// The inner breaks fall through to return true. Example: an Edit with Suggest
					// No and InputType not Descriptions accepts a null ItemValues.
					switch (controlType)
					{
						case ControlType_Enum.Edit:
							if (propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.No || propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions)
								return value != null;
							break;
						case ControlType_Enum.DynamicComboBox:
							if (from != ATT.DataSourceFrom_Enum.DataProvider)
								return value != null;
							break;
					}
					return true;
				case "ItemDescriptions":
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					from = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					switch (controlType)
					{
						case ControlType_Enum.Edit:
							if (propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions)
								return value != null;
							break;
						case ControlType_Enum.DynamicComboBox:
							if (from != ATT.DataSourceFrom_Enum.DataProvider)
								return value != null;
							break;
					}
					return true;
				case "DataProviderItemValues":
					// Null passes, so no choice is accepted; otherwise the name must exist in the
					// provider's output SDT. This case does not look at ControlType.
					if (propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom") == ATT.DataSourceFrom_Enum.DataProvider && value != null)
						return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, false);
					return true;
				case "DataProviderItemDescriptions":
					if (propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom") == ATT.DataSourceFrom_Enum.DataProvider && value != null)
						return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, true);
					return true;
			}

			throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECUnableToValidateProperty, propertyName));
		}

		private bool SDTDataProviderContainsItem(DataProvider dataProvider, object value, bool searchOnlyChar)
		{
			// Without a provider that resolves, the name cannot be checked, so it is accepted.
			if (dataProvider == null)
				return true;
			// Looks up the value's text as an item name at the root of the output SDT.
			return (dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model) as SDT).SDTStructure.Root.GetItem(value.ToString()) != null;
		}

		private DataProvider KBObjectReferenceToDataProvider(KBObjectReference objectReference)
		{
			if (objectReference == null)
				return null;
			// The "as" cast gives null when the referenced object is not a DataProvider, and
			// callers treat that as no provider.
			return objectReference.GetKBObject(FormDesignerPart.Model) as DataProvider;
		}
		#endregion

		/// <summary>
		/// Walks the items that GetItems returns for the SDT root and returns the name of the first
		/// leaf whose type equals the requested one, or null when none match. Example: with leaves
		/// Id (NUMERIC) and Name (VARCHAR), asking for VARCHAR returns Name.
		/// </summary>
		private object GetFirstSDTItemByType(DataProvider dataProvider, eDBType type)
		{
			foreach (SDTItem sdtItem in (dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model) as SDT).SDTStructure.Root.GetItems<SDTItem>()) {
				if (sdtItem.IsLeafItem)
				{
					if (sdtItem.Type == type)
						{
							 return sdtItem.Name;
						}
				}
			}
			return null;
		}

		/// <summary>
		/// Attribute nodes give the attribute's type; variable nodes give the type of what BasedOn
		/// resolves to. Any other node kind throws. So the DataProviderItemValues default throws
		/// under such a parent once a provider is set.
		/// </summary>
		private eDBType GetDataType(BaseDesignerNode node)
		{
			if (node is AttributeNode)
				return (((AttributeNode)node).Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type;
			else if (node is VariableNode)
				return ((ITypedObject)((VariableNode)node).BasedOn.GetTypedObject(FormDesignerPart.Model)).Type;
			else
				throw new SDPanelDesignerException(LanviRa.Resources.Messages.PELRETECErrorInGetNodeDataType);
		}

		/// <summary>
		/// ControlType is always written first, then one helper adds the keys for that kind.
		/// Dictionary.Add throws on a duplicate key, so the dictionary passed in must not already
		/// hold any of these keys.
		/// </summary>
		internal void SetControlInfoProperties(Dictionary<string, object> properties)
		{
			properties.Add("ControlType", GetControlTypeValue(ControlType));
			switch (ControlType)
			{
				case ControlType_Enum.Edit:
					SetEditControlInfo(ref properties);
					break;
				case ControlType_Enum.CheckBox:
					SetCheckBoxControlInfo(ref properties);
					break;
				case ControlType_Enum.ComboBox:
					SetComboBoxControlInfo(ref properties);
					break;
				case ControlType_Enum.DynamicComboBox:
					SetDynamicComboBoxControlInfo(ref properties);
					break;
				case ControlType_Enum.RadioButton:
					SetRadioButtonControlInfo(ref properties);
					break;
			}
		}

		/// <summary>
		/// Maps each of the five known kinds to its display name. Any other value gives null, which
		/// is still added as the ControlType entry.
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
			}
			return null;
		}

		/// <summary>
		/// Exports both the attribute settings and the provider settings whenever they are set,
		/// whatever DataSourceFrom says. Object keys are turned into names through the form model.
		/// </summary>
		private void SetDynamicComboBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("InputType", (int)InputType);
			if (DataSourceFrom == ATT.DataSourceFrom_Enum.Attributes)
				properties.Add("DataSourceFrom", "Attributes");
			else if (DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
				properties.Add("DataSourceFrom", "DataProvider");
			if (DataProvider != null)
				properties.Add("DataProvider", KBObject.Get(FormDesignerPart.Model, DataProvider.EntityKey).Name);
			if (Parameters != null)
				properties.Add("DataProviderParameters", Parameters.Data);
			if (ItemValues != null)
				properties.Add("ControlItemValues", KBObject.Get(FormDesignerPart.Model, ItemValues.ObjKey).Name);
			// Descriptions are exported only when they refer to an attribute.
			if (ItemDescriptions != null && ItemDescriptions.BasedOn == BasedOnType.Attribute)
				properties.Add("ControlItemDescription", KBObject.Get(FormDesignerPart.Model, ItemDescriptions.ObjKey).Name);
			if (DataProviderItemValues != null)
				properties.Add("DPItemValuesFieldSpecifier", DataProviderItemValues);
			if (DataProviderItemDescriptions != null)
				properties.Add("DPItemDescriptionFieldSpecifier", DataProviderItemDescriptions);
			if (Conditions != null)
				properties.Add("ControlWhere", Conditions.Data);
			if (InstantiatedAttributes != null)
				properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data);
			// These four are always written, EmptyItemText even when EmptyItem is false.
			properties.Add("FilterOperator", (int)FilterOperator);
			properties.Add("ControlSortDescription", SortDescriptions);
			properties.Add("AddEmptyItem", EmptyItem);
			properties.Add("EmptyItemText", EmptyItemText);
		}

		/// <summary>
		/// EmptyItemText is added only when EmptyItem is true. Values is turned into text by its
		/// type converter.
		/// </summary>
		private void SetComboBoxControlInfo(ref Dictionary<string, object> properties)
		{
			if (ControlTitle != null)
				properties.Add("ControlTitle", ControlTitle);
			properties.Add("AddEmptyItem", EmptyItem);
			if (EmptyItem)
				properties.Add("EmptyItemText", EmptyItemText);
			if (Values != null)
				properties.Add("ControlValues", TypeDescriptor.GetConverter(Values).ConvertToString(Values));
		}

		/// <summary>
		/// The check values are added even when null; IsValid is what requires them to be
		/// non-empty.
		/// </summary>
		private void SetCheckBoxControlInfo(ref Dictionary<string, object> properties)
		{
			if (ControlTitle != null)
				properties.Add("ControlTitle", ControlTitle);
			properties.Add("ControlCheckValue", CheckedValue);
			properties.Add("ControlUnCheckValue", UncheckValue);
		}

		/// <summary>
		/// Writes the title and fixed values when set, then the direction and the empty-item
		/// settings. EmptyItemText is written only when EmptyItem is true.
		/// </summary>
		private void SetRadioButtonControlInfo(ref Dictionary<string, object> properties)
		{
			if (ControlTitle != null)
				properties.Add("ControlTitle", ControlTitle);
			if (Values != null)
				properties.Add("ControlValues", TypeDescriptor.GetConverter(Values).ConvertToString(Values));
			properties.Add("ControlDirection", (int)RadioDirection);
			properties.Add("AddEmptyItem", EmptyItem);
			if (EmptyItem)
				properties.Add("EmptyItemText", EmptyItemText);
		}

		/// <summary>
		/// Item references are exported only when they point at attributes. Suggest is written as
		/// its integer under EditAutocomplete.
		/// </summary>
		private void SetEditControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("EditAutocomplete", (int)Suggest);
			properties.Add("InputType", (int)InputType);
			if (ItemValues != null && ItemValues.BasedOn == BasedOnType.Attribute)
				properties.Add("ControlItemValues", KBObject.Get(FormDesignerPart.Model, ItemValues.ObjKey).Name);
			if (ItemDescriptions != null && ItemDescriptions.BasedOn == BasedOnType.Attribute)
				properties.Add("ControlItemDescription", KBObject.Get(FormDesignerPart.Model, ItemDescriptions.ObjKey).Name);
			// Trim is called on Data, so Data must be non-null whenever Conditions is set. A value
			// of only whitespace is left out.
			if (Conditions != null && !string.IsNullOrEmpty(Conditions.Data.Trim()))
				properties.Add("ControlWhere", Conditions.Data);
			if (InstantiatedAttributes != null)
				properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data);
			properties.Add("FilterOperator", (int)FilterOperator);
			properties.Add("MaxItems", SuggestMaxItems);
			properties.Add("ControlSortDescription", SortDescriptions);
			properties.Add("CaseSensitive", CaseSensitive);
		}

		#endregion

		#region IGetTypedObject Members

		/// <summary>
		/// Returns the typed object behind the parent variable or attribute. It returns null when
		/// the parent has no BasedOn or Attribute, and throws for any other parent kind.
		/// </summary>
		public ITypedObject GetTypedObject()
		{
			if (Parent is VariableNode)
			{
				VariableNode variableNode = Parent as VariableNode;
				if (variableNode.BasedOn == null)
					return null;
				return KBObject.Get(FormDesignerPart.Model, variableNode.BasedOn.ObjKey) as ITypedObject;
			}
			else if (Parent is AttributeNode)
			{
				AttributeNode attributeNode = Parent as AttributeNode;
				if (attributeNode.Attribute == null)
					return null;
				return attributeNode.Attribute.GetKBObject(FormDesignerPart.Model) as ITypedObject;
			}
			else
				throw new SDPanelDesignerException(LanviRa.Resources.Messages.PELRETECUnableToGetTypeInformationControlInfo);
		}
		#endregion

		/// <summary>
		/// Fixed help page id returned for this node kind.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 20028;
		}
	}
}
