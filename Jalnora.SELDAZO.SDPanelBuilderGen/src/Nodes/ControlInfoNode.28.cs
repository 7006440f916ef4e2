/*
 * Describes how a parent variable or attribute is shown as an input control in the panel designer:
 * an edit, check box, combo box, dynamic combo box or radio button. Each property is stored in the
 * base node's property bag under its own name string. GetDefaultValue, IsVisibleProperty and
 * IsValid each switch on a property name and read ControlType and related values from the bag they
 * are given. GetTypedObject, and the item defaults that depend on the data type, need the parent
 * to be a VariableNode or AttributeNode. SetControlInfoProperties writes the settings into a
 * dictionary, and ControlType decides which keys are added.
 */
using System;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common.Objects;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using LanviRa.Resources;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using System.ComponentModel;
using System.Collections.Generic;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(Icons), InternalNameVisible = false, ImageProperties = "ControlType")]
	public partial class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, INodeGetDefaultValue, IGetTypedObject
	{
		#region IGetTypedObject Implementation

		/// <summary>
		/// Gets a object and his type.
		/// </summary>
		/// <returns>An object ITypedObject. This object has his type and entity key.</returns>
		public Jalnora.Genexus.Common.ITypedObject GetTypedObject()
		{
			// The typed object always comes from the parent node. A variable parent gives the
			// object its BasedOn key points to, and an attribute parent gives its attribute
			// object. Null means the parent has no base reference, or the loaded object does not
			// implement ITypedObject. Any other kind of parent throws instead of returning null.
			if (this.Parent is VariableNode)
			{
				if ((this.Parent as VariableNode).BasedOn == null)
					return null;
				// The key is resolved against the form designer part's model, and the `as` cast
				// gives null rather than throwing when the object is not an ITypedObject.
				return KBObject.Get(this.FormDesignerPart.Model, (this.Parent as VariableNode).BasedOn.ObjKey) as Jalnora.Genexus.Common.ITypedObject;
			}
			else if (this.Parent is AttributeNode)
			{
				if ((this.Parent as AttributeNode).Attribute == null)
					return null;
				// An attribute parent with no attribute reference returns null before the
				// reference is resolved against the model.
				return (this.Parent as AttributeNode).Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.ITypedObject;
			}
			else
				throw new SDPanelDesignerException(Messages.PELRETECUnableToGetTypeInformationControlInfo);
		}

        #endregion IGetTypedObject Implementation

        #region CustomProperties

        /// <summary>
        /// ControlType is the switch for almost everything else: visibility, validity and the
        /// exported keys all branch on it first.
        /// </summary>
        [Category("Control Info")]
		[Description("")]
		[NodePropertyDefinition]
		public ControlType_Enum ControlType
		{
			// Every accessor reads and writes the bag under a literal name. That name must match
			// the case labels in GetDefaultValue, IsVisibleProperty and IsValid, or the resolvers
			// reach their default branch and throw.
			get { return GetPropertyValue<ControlType_Enum>("ControlType"); }
			set { SetPropertyValue("ControlType", value); }
		}

		/// <summary>
		/// Any Suggest value other than _No turns on the suggest settings (SuggestMaxItems,
		/// FilterOperator, CaseSensitive, SortDescriptions) for edits. For edits the value is also
		/// exported as the integer "EditAutocomplete".
		/// </summary>
		[Category("Control Info")]
		[DefaultValue(ATT.Suggest_Enum._No)]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public ATT.Suggest_Enum Suggest
		{
			get { return GetPropertyValue<ATT.Suggest_Enum>("Suggest"); }
			set { SetPropertyValue("Suggest", value); }
		}

		/// <summary>
		/// For edits, InputType _Descriptions makes ItemDescriptions visible and required, and
		/// makes ItemValues visible too. InputType is exported as an integer for both edits and
		/// dynamic combo boxes.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public ATT.InputType_Enum InputType
		{
			get { return GetPropertyValue<ATT.InputType_Enum>("InputType"); }
			set { SetPropertyValue("InputType", value); }
		}

		/// <summary>
		/// Used only by dynamic combo boxes. _DataProvider swaps the item source from
		/// ItemValues/ItemDescriptions to DataProvider, Parameters and the DataProviderItem* names.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[DefaultValue(ATT.DataSourceFrom_Enum._Attributes)]
		[Category("Control Info")]
		public ATT.DataSourceFrom_Enum DataSourceFrom
		{
			get { return GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom"); }
			set { SetPropertyValue("DataSourceFrom", value); }
		}

		/// <summary>
		/// GetDefaultValue and IsValid load this data provider's "OutputSDT" to pick or check item
		/// names. For export it is reduced to the loaded object's Name.
		/// </summary>
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("DataSourceFrom")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.DataProvider))]
		[NodePropertyDefinition]
		public KBObjectReference DataProvider
		{
			get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
			set { SetPropertyValue("DataProvider", value); }
		}

		/// <summary>
		/// Shown only for a dynamic combo box fed by a data provider. Its Data string is exported
		/// as "DataProviderParameters".
		/// </summary>
		[BaseDesignerNodeVisibleResolver("ControlType:DataSourceFrom")]
		[Category("Control Info")]
		[NodePropertyDefinition]
		public ObjectParametersType Parameters
		{
			get { return GetPropertyValue<ObjectParametersType>("Parameters"); }
			set { SetPropertyValue("Parameters", value); }
		}
		
		/// <summary>
		/// Defaults to the parent variable's base attribute when the parent changes. It is required
		/// for edits that use suggest or description input, and for dynamic combos fed from
		/// attributes.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[BaseDesignerNodeValidResolver("ControlType:Suggest:InputType:DataSourceFrom")]
		[Category("Control Info")]
		public BasedOnReference ItemValues
		{
			get { return GetPropertyValue<BasedOnReference>("ItemValues"); }
			set { SetPropertyValue("ItemValues", value); }
		}

		/// <summary>
		/// For edits it is required only when InputType is _Descriptions. Only attribute-based
		/// references are exported, for edits and dynamic combos alike.
		/// </summary>
		[Category("Control Info")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom")]
		public BasedOnReference ItemDescriptions
		{
			get { return GetPropertyValue<BasedOnReference>("ItemDescriptions"); }
			set { SetPropertyValue("ItemDescriptions", value); }
		}

		/// <summary>
		/// Holds the name of a leaf item in the data provider's output SDT. The default is the
		/// first leaf whose type equals the parent's data type, and the value is valid only if that
		/// name exists in the output SDT.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[Category("Control Info")]
		[Description("ItemValues")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		public string DataProviderItemValues
		{
			get { return GetPropertyValue<string>("DataProviderItemValues"); }
			set { SetPropertyValue("DataProviderItemValues", value); }
		}

		/// <summary>
		/// The default is the first VARCHAR leaf of the output SDT. Validation looks the name up in
		/// the same SDT that DataProviderItemValues uses.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[Description("ItemDescriptions")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[Category("Control Info")]
		public string DataProviderItemDescriptions
		{
			get { return GetPropertyValue<string>("DataProviderItemDescriptions"); }
			set { SetPropertyValue("DataProviderItemDescriptions", value); }
		}

		/// <summary>
		/// Defaults to true. It is exported as "ControlSortDescription" for both edits and dynamic
		/// combo boxes.
		/// </summary>
		[Category("Control Info")]
		[DefaultValue(true)]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		public bool SortDescriptions
		{
			get { return GetPropertyValue<bool>("SortDescriptions"); }
			set { SetPropertyValue("SortDescriptions", value); }
		}

		/// <summary>
		/// Exported as an integer "FilterOperator" for both edits and dynamic combo boxes, whatever
		/// the Suggest setting.
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[DescriptionHelper("Filter operator used to select suggest options.")]
		public ATT.FilterOperator_Enum FilterOperator
		{
			get { return GetPropertyValue<ATT.FilterOperator_Enum>("FilterOperator"); }
			set { SetPropertyValue("FilterOperator", value); }
		}

		/// <summary>
		/// Exported as "CaseSensitive" only for edits.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[Category("Control Info")]
		[NodePropertyDefinition]
		[DescriptionHelper("Suggest is case-sensitive (edits with suggest only).")]
		public bool CaseSensitive
		{
			get { return GetPropertyValue<bool>("CaseSensitive"); }
			set { SetPropertyValue("CaseSensitive", value); }
		}

		/// <summary>
		/// Defaults to 5. It is exported under the key "MaxItems" for edits only.
		/// </summary>
		[DefaultValue(5)]
		[NodePropertyDefinition]
		[Category("Control Info")]
		[DescriptionHelper("Maximum number of records used in suggest")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		public int SuggestMaxItems
		{
			get { return GetPropertyValue<int>("SuggestMaxItems"); }
			set { SetPropertyValue("SuggestMaxItems", value); }
		}

		/// <summary>
		/// For combo boxes and radio buttons, EmptyItemText is exported only when this flag is
		/// true. Dynamic combo boxes export both the flag and the text unconditionally.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[DefaultValue(false)]
		[DescriptionHelper("Use an special \"empty\" item in dynamic combo and dynamic listboxes.")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public bool EmptyItem
		{
			get { return GetPropertyValue<bool>("EmptyItem"); }
			set { SetPropertyValue("EmptyItem", value); }
		}

		/// <summary>
		/// The default depends on the parent node; see the EmptyItemText case in GetDefaultValue.
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:EmptyItem")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[DescriptionHelper("Text of the \"empty item\" (when EmptyItem is true).")]
		public string EmptyItemText
		{
			get { return GetPropertyValue<string>("EmptyItemText"); }
			set { SetPropertyValue("EmptyItemText", value); }
		}

		/// <summary>
		/// Visible only for check boxes and radio buttons. It is exported for check boxes, combo
		/// boxes and radio buttons whenever it is non-null.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public string ControlTitle
		{
			get { return GetPropertyValue<string>("ControlTitle"); }
			set { SetPropertyValue("ControlTitle", value); }
		}

		/// <summary>
		/// For a check box it is invalid when null or empty. It is exported as "ControlCheckValue"
		/// even when null.
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[BaseDesignerNodeValidResolver("ControlType")]
		public string CheckedValue
		{
			get { return GetPropertyValue<string>("CheckedValue"); }
			set { SetPropertyValue("CheckedValue", value); }
		}

		/// <summary>
		/// Same rule as CheckedValue. It is exported as "ControlUnCheckValue".
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[BaseDesignerNodeValidResolver("ControlType")]
		public string UncheckValue
		{
			get { return GetPropertyValue<string>("UncheckValue"); }
			set { SetPropertyValue("UncheckValue", value); }
		}

		/// <summary>
		/// Exported as the integer "ControlDirection" for radio buttons only.
		/// </summary>
		[Category("Control Info")]
		[DefaultValue(SDTITEM.RadioDirection_Enum._Horizontal)]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[NodePropertyDefinition]
		public ATT.RadioDirection_Enum RadioDirection
		{
			get { return GetPropertyValue<ATT.RadioDirection_Enum>("RadioDirection"); }
			set { SetPropertyValue("RadioDirection", value); }
		}

		/// <summary>
		/// Edits export Conditions only when its Data is not blank after trimming. Dynamic combos
		/// export it whenever the reference is non-null.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]
		[Category("Control Info")]
		public Jalnora.Genexus.Common.CustomTypes.ConditionType Conditions
		{
			get { return GetPropertyValue<Jalnora.Genexus.Common.CustomTypes.ConditionType>("Conditions"); }
			set { SetPropertyValue("Conditions", value); }
		}

		/// <summary>
		/// Its Data string is exported as "ControlRestrictedBy" for edits and dynamic combos
		/// whenever it is non-null.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]
		public ParseAttributesList InstantiatedAttributes
		{
			get { return GetPropertyValue<Jalnora.Genexus.Common.CustomTypes.ParseAttributesList>("InstantiatedAttributes"); }
			set { SetPropertyValue("InstantiatedAttributes", value); }
		}

		/// <summary>
		/// A fixed list for combo boxes and radio buttons. It is exported as a string through the
		/// type's TypeConverter.
		/// </summary>
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[NodePropertyDefinition]
		public CT_GXTXVAL_type Values
		{
			get { return GetPropertyValue<CT_GXTXVAL_type>("Values"); }
			set { SetPropertyValue("Values", value); }
		}

		#endregion CustomProperties

		#region BaseDesignerNode's methods implementation

		#region BaseDesignerNode methods application

		/// <summary>
		/// Gets the default value.
		/// </summary>
		/// <param name="propertyName">Name of the property.</param>
		/// <param name="properties">The properties.</param>
		/// <param name="value">The value.</param>
		/// <returns>True if exist a default value.</returns>
		/// <exception cref="SDPanelDesignerException">If propertyName has no default resolver.</exception>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// Each handled case returns true, even when value ends up null. True only means a
			// resolver exists for the name. Names without a case throw instead of returning false.
			VariableNode variableNode;
			DataProvider dataProvider;
			switch (propertyName)
			{
				// A default is produced only for a variable parent whose base is an attribute.
				// Attribute parents, other base kinds and missing bases all give null.
				case "ItemValues":
					if (this.Parent is VariableNode)
					{
						variableNode = this.Parent as VariableNode;
						if (variableNode.BasedOn != null)
						{
							if (variableNode.BasedOn.BasedOn == BasedOnType.Attribute)
								value = new BasedOnReference(variableNode.BasedOn.ObjKey);
							else
								value = null;
						}
						else
							value = null;
					}
					else
						value = null;
					return true;
				case "DataProviderItemValues":
					// The data provider is read from the supplied bag, not from this node's
					// accessor. The guard skips variables without BasedOn because GetDataType
					// dereferences it. Example: if the parent attribute's type is VARCHAR, the
					// first VARCHAR leaf name is chosen.
					dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
					value = null;
					if (dataProvider != null && !(this.Parent is VariableNode && (this.Parent as VariableNode).BasedOn == null))
						value = GetFirstSDTItemByType(dataProvider, GetDataType((BaseDesignerNode)this.Parent));
					return true;
				case "DataProviderItemDescriptions":
					dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
					value = null;
					if (dataProvider != null)
						value = GetFirstSDTItemByType(dataProvider, eDBType.VARCHAR);
					return true;
				case "EmptyItemText":
					// Example: a control under a FilterNode gets "GX_AllItems", and a control
					// under any other parent gets "GX_EmptyItemText".
					if (this.Parent is FilterNode)
						value = "GX_AllItems";
					else
						value = "GX_EmptyItemText";
					return true;
				default:
					// An unhandled name is reported with the node's Path to help locate the node.
					throw new SDPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}
		}

		/// <summary>
		/// Check if the property must be Visible in the Properties panel.
		/// </summary>
		/// <param name="propertyName">Name of the property to evaluate his visibility.</param>
		/// <param name="propertyBag">The node's propertyBag.</param>
		/// <returns>True if the property is visible.</returns>
		/// <exception cref="SDPanelDesignerException">If propertyName has no visible resolver.</exception>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Every case reads its inputs from the propertyBag argument rather than from this
			// node's accessors, so the answer follows the bag being edited.
			ControlType_Enum controlType;
			ATT.DataSourceFrom_Enum dataSourceFrom;
			switch (propertyName)
			{
				case "DataProvider":
				case "Parameters":
				case "DataProviderItemValues":
				case "DataProviderItemDescriptions":
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					// Example: a DynamicComboBox with _Attributes returns false here. The
					// data-provider fields hide, and ItemValues/ItemDescriptions become visible
					// instead.
					return controlType == ControlType_Enum.DynamicComboBox && dataSourceFrom == ATT.DataSourceFrom_Enum._DataProvider;
				case "ControlTitle":
					return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.CheckBox ||
						propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.RadioButton;
				case "SuggestMaxItems":
				case "FilterOperator":
				case "CaseSensitive":
					// The suggest tuning settings need both an Edit control and a Suggest value
					// other than _No.
					return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit &&
						propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum._No;
				case "ItemValues":
					dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					// For edits, ItemValues appears with suggest or with description input.
					// Example: Edit, Suggest _No and InputType _Descriptions gives true. Other
					// control types show it only for a dynamic combo not fed by a data provider.
					if (controlType == ControlType_Enum.Edit)
						return propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum._No ||
							propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum._Descriptions;
					return controlType == ControlType_Enum.DynamicComboBox && dataSourceFrom != ATT.DataSourceFrom_Enum._DataProvider;
				case "ItemDescriptions":
					dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					// For edits only description input matters here; Suggest alone does not show
					// ItemDescriptions.
					if (controlType == ControlType_Enum.Edit)
						return propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum._Descriptions;
					return controlType == ControlType_Enum.DynamicComboBox && dataSourceFrom != ATT.DataSourceFrom_Enum._DataProvider;
				case "Conditions":
				case "InstantiatedAttributes":
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					// && binds tighter than ||, so a DynamicComboBox always returns true, while an
					// Edit also needs suggest or description input.
					return controlType == ControlType_Enum.DynamicComboBox ||
						controlType == ControlType_Enum.Edit &&
						(propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum._No ||
						propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum._Descriptions);
				case "SortDescriptions":
					// The same precedence applies: dynamic combo boxes always qualify, and edits
					// qualify only with Suggest other than _No.
					return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox ||
						propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit &&
						propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum._No;
				case "Suggest":
				case "InputType":
					return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit;
				case "RadioDirection":
					return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.RadioButton;
				case "EmptyItem":
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					// The empty item applies to DynamicComboBox, ComboBox and RadioButton only.
					return controlType == ControlType_Enum.DynamicComboBox || controlType == ControlType_Enum.ComboBox || controlType == ControlType_Enum.RadioButton;
				case "EmptyItemText":
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					// The text is visible only when EmptyItem is true and the control is one of
					// the same three types.
					return propertyBag.GetPropertyValue<bool>("EmptyItem") &&
						(controlType == ControlType_Enum.DynamicComboBox || controlType == ControlType_Enum.ComboBox || controlType == ControlType_Enum.RadioButton);
				case "CheckedValue":
				case "UncheckValue":
					// Both check values are visible only for check boxes, which matches their
					// validity rule.
					return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.CheckBox;
				case "Values":
					ControlType_Enum controlType_Enum = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					// The static value list applies to the ComboBox and RadioButton controls only.
					return controlType_Enum == ControlType_Enum.ComboBox || controlType_Enum == ControlType_Enum.RadioButton;
				case "DataSourceFrom":
					return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox;
				default:
					// An unhandled name throws, so every property with a visibility resolver must
					// have a case here.
					throw new SDPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}

		/// <summary>
		/// Check if the property is valid with the other node's property values.
		/// </summary>
		/// <param name="propertyName">Name of the property to check.</param>
		/// <param name="propertyBag">A collection with the properties values.</param>
		/// <param name="value">Value to validate.</param>
		/// <returns>True if the property is valid else return false.</returns>
		/// <exception cref="SDPanelDesignerException">If propertyName has no valid resolver.</exception>
		public bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			// Returns true whenever the property does not matter in the current state. False means
			// it is required but missing, or names an item the data provider lacks.
			ControlType_Enum controlType;
			ATT.DataSourceFrom_Enum dataSourceFrom;
			switch (propertyName)
			{
				case "CheckedValue":
				case "UncheckValue":
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					// Example: a CheckBox with "" gives false, and an Edit with "" gives true,
					// because the value is not used there.
					return controlType != ControlType_Enum.CheckBox || !String.IsNullOrEmpty(value as string);
				case "ItemValues":
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					// For an edit, no item list is needed when Suggest is _No and InputType is not
					// _Descriptions. Otherwise a null value makes it invalid.
					if (controlType == ControlType_Enum.Edit)
						return propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") == ATT.Suggest_Enum._No &&
							propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") != ATT.InputType_Enum._Descriptions ||
							value != null;
					// For other controls, a value is required only for a DynamicComboBox fed from
					// attributes.
					return controlType != ControlType_Enum.DynamicComboBox || dataSourceFrom == ATT.DataSourceFrom_Enum._DataProvider || value != null;
				case "ItemDescriptions":
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					if (controlType == ControlType_Enum.Edit)
						return propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") != ATT.InputType_Enum._Descriptions || value != null;
					return controlType != ControlType_Enum.DynamicComboBox || dataSourceFrom == ATT.DataSourceFrom_Enum._DataProvider || value != null;
				case "DataProviderItemValues":
					dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					// A null value, or a source other than a data provider, is valid. The
					// short-circuit means the lookup only receives a non-null value.
					return dataSourceFrom != ATT.DataSourceFrom_Enum._DataProvider || value == null ||
						SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, false);
				case "DataProviderItemDescriptions":
					dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					// Same check as DataProviderItemValues. A resolved data provider must contain
					// an item with this name.
					return dataSourceFrom != ATT.DataSourceFrom_Enum._DataProvider || value == null ||
						SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, true);
				default:
					throw new SDPanelDesignerException(String.Format(Messages.PELRETECUnableToValidateProperty, propertyName));
			}
		}

		#endregion BaseDesignerNode methods application

		/// <summary>
		/// Check if some data provider output item has the given name.
		/// </summary>
		/// <param name="dataProvider">DataProvider to validate.</param>
		/// <param name="value">Value of the description or value.</param>
		/// <param name="searchOnlyChar">Not used by the search.</param>
		/// <returns>True if the value exists in the selected data provider.</returns>
		private bool SDTDataProviderContainsItem(DataProvider dataProvider, object value, bool searchOnlyChar)
		{
			// An unresolved data provider counts as valid, so item names are not rejected before a
			// data provider is chosen.
			if (dataProvider == null)
				return true;
			// The name (value.ToString()) is looked up among the output SDT's root items, and a
			// non-null item means it exists.
			return (dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT")
				.GetKBObject(this.FormDesignerPart.Model) as SDT)
				.SDTStructure.Root.GetItem(value.ToString()) != null;
		}

		/// <summary>
		/// Convert a object reference to data provider.
		/// </summary>
		/// <param name="objectReference">The object reference to convert.</param>
		/// <returns>Null if the parameter is null else is the datataProvider.</returns>
		private DataProvider KBObjectReferenceToDataProvider(KBObjectReference objectReference)
		{
			// A null reference gives null. A reference to something other than a DataProvider also
			// gives null, through the `as` cast.
			if (objectReference == null)
				return null;
			return objectReference.GetKBObject(this.FormDesignerPart.Model) as DataProvider;
		}

		/// <summary>
		/// Get the name of the first SDT item of the given type.
		/// </summary>
		/// <param name="dataProvider">Node's data provider.</param>
		/// <param name="type">eDbType of SDT item.</param>
		/// <returns>First item by type.</returns>
		private object GetFirstSDTItemByType(DataProvider dataProvider, eDBType type)
		{
			// Walks the output SDT's root items in order and returns the name of the first leaf
			// whose type matches. Non-leaf items are skipped, and null is returned when nothing
			// matches.
			foreach (SDTItem item in (dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT")
				.GetKBObject(this.FormDesignerPart.Model) as SDT)
				.SDTStructure.Root.GetItems<SDTItem>())
				if (item.IsLeafItem && item.Type == type)
					return item.Name;
			return null;
		}

		/// <summary>
		/// Gets a type of a Variable or Attribute.
		/// </summary>
		/// <param name="node">Node to evaluate.</param>
		/// <returns>A eDbType interation.</returns>
		private eDBType GetDataType(BaseDesignerNode node)
		{
			// An attribute parent uses its attribute object's type, and a variable parent uses the
			// type of its BasedOn typed object.
			if (node is AttributeNode)
				return ((node as AttributeNode)
					.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type;
			else if (node is VariableNode)
				return ((node as VariableNode)
					.BasedOn.GetTypedObject(this.FormDesignerPart.Model)).Type;
			
			 // Any other node kind throws. GetDefaultValue passes the parent node, so a control
			 // under another node kind fails here.
			 throw new SDPanelDesignerException(Messages.PELRETECErrorInGetNodeDataType);
		}

		#endregion BaseDesignerNode's methods implementation

		#region Internal methods

		/// <summary>
		/// Sets the control info properties inside of Control answer.
		/// </summary>
		/// <param name="properties">Dictionary of properties.</param>
		internal void SetControlInfoProperties(Dictionary<string, object> properties)
		{
			// ControlType is always added first as a display name. Dictionary.Add throws on
			// duplicate keys, so the dictionary must not already hold any key this method or its
			// helpers add.
			properties.Add("ControlType", GetControlTypeValue(ControlType));
			// A type with no case gets only the ControlType entry. The helpers take the dictionary
			// by ref but only add entries to it.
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
				default:
					break;
			}
		}

		/// <summary>
		/// Gets the display name of the control type enum property.
		/// </summary>
		/// <param name="controlType_Enum">Enum value of control type.</param>
		/// <returns>The display name of the control type, or null.</returns>
		private string GetControlTypeValue(ControlType_Enum controlType_Enum)
		{
			// Maps each known enum value to its display name. Any other value gives null, which is
			// still stored under "ControlType".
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
		/// Sets the DynamicComboBox special properties.
		/// </summary>
		/// <param name="properties">A dictionary with all control properties.</param>
		private void SetDynamicComboBoxControlInfo(ref Dictionary<string, object> properties)
		{
			// DataSourceFrom becomes "Attributes" or "DataProvider". Any other value adds no key
			// at all.
			properties.Add("InputType", (int)InputType);
			if (DataSourceFrom == ATT.DataSourceFrom_Enum._Attributes)
				properties.Add("DataSourceFrom", "Attributes");
			else if (DataSourceFrom == ATT.DataSourceFrom_Enum._DataProvider)
				properties.Add("DataSourceFrom", "DataProvider");
			// References are exported as names by loading the object through its key and taking
			// Name.
			if (DataProvider != null)
				properties.Add("DataProvider", KBObject.Get(this.FormDesignerPart.Model, DataProvider.EntityKey).Name);
			if (Parameters != null)
				properties.Add("DataProviderParameters", Parameters.Data);
			// Any non-null ItemValues is exported here. Edits, by contrast, export it only when
			// its base is an attribute.
			if (ItemValues != null)
				properties.Add("ControlItemValues", KBObject.Get(this.FormDesignerPart.Model, ItemValues.ObjKey).Name);
			if (ItemDescriptions != null && ItemDescriptions.BasedOn == BasedOnType.Attribute)
				properties.Add("ControlItemDescription", KBObject.Get(this.FormDesignerPart.Model, ItemDescriptions.ObjKey).Name);
			if (DataProviderItemValues != null)
				properties.Add("DPItemValuesFieldSpecifier", DataProviderItemValues);
			if (DataProviderItemDescriptions != null)
				properties.Add("DPItemDescriptionFieldSpecifier", DataProviderItemDescriptions);
			if (Conditions != null)
				properties.Add("ControlWhere", Conditions.Data);
			if (InstantiatedAttributes != null)
				properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data);
			// These four entries are always added, so the dictionary holds "AddEmptyItem" and
			// "EmptyItemText" even when EmptyItem is false.
			properties.Add("FilterOperator", (int)FilterOperator);
			properties.Add("ControlSortDescription", SortDescriptions);
			properties.Add("AddEmptyItem", EmptyItem);
			properties.Add("EmptyItemText", EmptyItemText);
		}

		/// <summary>
		/// Sets the ComboBox special properties.
		/// </summary>
		/// <param name="properties">A dictionary with all control properties.</param>
		private void SetComboBoxControlInfo(ref Dictionary<string, object> properties)
		{
			// ControlTitle is added only when non-null.
			if (this.ControlTitle != null)
				properties.Add("ControlTitle", ControlTitle);
			properties.Add("AddEmptyItem", EmptyItem);
			// The text is written only when the empty item is enabled.
			if (this.EmptyItem)
				properties.Add("EmptyItemText",this.EmptyItemText);
			// The value list is serialized to a single string by the TypeConverter for its runtime
			// type.
			if (this.Values != null)
				properties.Add("ControlValues", TypeDescriptor.GetConverter(this.Values).ConvertToString(this.Values));
		}

		/// <summary>
		/// Sets the CheckBok special properties.
		/// </summary>
		/// <param name="properties">A dictionary with all control properties.</param>
		private void SetCheckBoxControlInfo(ref Dictionary<string, object> properties)
		{
			// ControlTitle is added only when non-null.
			if (this.ControlTitle != null)
				properties.Add("ControlTitle", ControlTitle);
			// Both check values are added even when null, so these keys are always present for
			// check boxes.
			properties.Add("ControlCheckValue", this.CheckedValue);
			properties.Add("ControlUnCheckValue", this.UncheckValue);
		}
		
		/// <summary>
		/// Sets the RadioButton special properties.
		/// </summary>
		/// <param name="properties">A dictionary with all control properties.</param>
		private void SetRadioButtonControlInfo(ref Dictionary<string, object> properties)
		{
			if (this.ControlTitle != null)
				properties.Add("ControlTitle", ControlTitle);
			// The value list is serialized the same way as for combo boxes.
			if (this.Values != null)
				properties.Add("ControlValues", TypeDescriptor.GetConverter(this.Values).ConvertToString(this.Values));
			// The direction is stored as the enum's integer value.
			properties.Add("ControlDirection", (int)RadioDirection);
			properties.Add("AddEmptyItem", EmptyItem);
			if (this.EmptyItem)
				properties.Add("EmptyItemText", this.EmptyItemText);
		}

		/// <summary>
		/// Sets the EditWithSuggest special properties.
		/// </summary>
		/// <param name="properties">A dictionary with all control properties.</param>
		private void SetEditControlInfo(ref Dictionary<string, object> properties)
		{
			// Suggest and InputType are exported as integers.
			properties.Add("EditAutocomplete", (int)Suggest);
			properties.Add("InputType", (int)InputType);
			// Item values and descriptions are exported only when they are based on attributes, as
			// the attribute object's Name.
			if (ItemValues != null && ItemValues.BasedOn == BasedOnType.Attribute)
				properties.Add("ControlItemValues", KBObject.Get(this.FormDesignerPart.Model,ItemValues.ObjKey).Name);
			if (ItemDescriptions != null && ItemDescriptions.BasedOn == BasedOnType.Attribute)
				properties.Add("ControlItemDescription", KBObject.Get(this.FormDesignerPart.Model, ItemDescriptions.ObjKey).Name);
			// Conditions whose Data is only whitespace are left out.
			if (Conditions != null && !String.IsNullOrEmpty(Conditions.Data.Trim()))
				properties.Add("ControlWhere", Conditions.Data);
			if (InstantiatedAttributes != null)
				properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data);
            // The suggest settings are always added for edits, even when Suggest is _No.
            properties.Add("FilterOperator", (int)FilterOperator);
			properties.Add("MaxItems", SuggestMaxItems);
			properties.Add("ControlSortDescription", SortDescriptions);
			properties.Add("CaseSensitive", CaseSensitive);
		}

		#endregion Internal methods

		#region Constants

		/// <summary>
		/// Gets the help page id.
		/// </summary>
		/// <returns>The help page id.</returns>
		public override int GetHelpPageId()
		{
			// Returns a fixed help page id.
			return 20028;
		}

        #endregion Constants
	}
}
