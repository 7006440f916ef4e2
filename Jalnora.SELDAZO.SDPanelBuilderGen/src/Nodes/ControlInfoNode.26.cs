/*
 * Describes the input control attached to a designer node: its kind (edit, check box, combo box,
 * dynamic combo box or radio button) and the settings for that kind, each kept in the node's
 * property store under a string key. The node answers per-property queries through
 * IsVisibleProperty, IsValid and GetDefaultValue. Each of these reads the current ControlType and
 * related settings from the supplied property bag to decide which options apply, which are
 * required and what to prefill. Defaults and checks that involve a data provider resolve its
 * output SDT through the form's model and look up item names in it. SetControlInfoProperties then
 * flattens the settings into a dictionary whose keys depend on the control kind.
 */
namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	using System;
	using System.Collections.Generic;
    using System.ComponentModel;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.ObjectDesigner.Types;
	using Artech.Architecture.Common.Objects;
	using Artech.Architecture.Common.Descriptors;
	using Artech.Architecture.UI.Framework.Services;
	using Artech.Common.Properties;
	using Artech.Genexus.Common.CoreSystem;
	using Artech.Genexus.Common.CustomTypes;
	using Artech.Genexus.Common.Objects;
	using Artech.Genexus.Common;
	using Artech.Genexus.Common.Parts;
	using Artech.Genexus.Common.Parts.SDT;
	using Artech.Architecture.Common.Services;
	using Jalnora.SELDAZO.ObjectDesigner.Properties;
	using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
	using Artech.Packages.Patterns.Panels.Properties;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using GarmeLin.WorkWithDevices.Instantiation;
	using Artech.Architecture.Common.Properties;
	using Artech.Udm.Framework;
	using Artech.Architecture.Common.Events;
	using LanviRa.Resources;
	using LanviRa.Utils;
	using LanviRa.CoreSystem;

    [NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(Icons), InternalNameVisible = false, ImageProperties = "ControlType")]
    public partial class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, INodeGetDefaultValue, IGetTypedObject
    {
        /// <summary>
        /// Kind of control. Nearly every other property here is shown, required or exported
        /// depending on this value, and SetControlInfoProperties picks its export branch from it.
        /// Each property reads and writes the node's property store under a string key equal to its
        /// name. Those same strings are the case labels in IsVisibleProperty, IsValid and
        /// GetDefaultValue, so renaming a property means renaming the key and every case label that
        /// uses it.
        /// </summary>
        [Category("Control Info")]
		[Description("")]
        [NodePropertyDefinition]
		public ControlType_Enum ControlType
        {
			get { return this.GetPropertyValue<ControlType_Enum>("ControlType"); }
			set { this.SetPropertyValue("ControlType", value); }
        }

		/// <summary>
		/// Autocomplete mode for edits. IsVisibleProperty shows it only when ControlType is Edit.
		/// Any value other than Off makes the suggest options (ItemValues, SortDescriptions,
		/// FilterOperator, CaseSensitive, SuggestMaxItems) visible, and the edit export writes it
		/// as an integer under EditAutocomplete.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[DefaultValue(Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum.Off)]
		[NodePropertyDefinition]
		[Category("Control Info")]
		public Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum Suggest
		{
			get { return this.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest"); }
			set { this.SetPropertyValue("Suggest", value); }
		}

		/// <summary>
		/// Shown only for edits. The value Descriptions makes ItemValues and ItemDescriptions
		/// visible and required even when Suggest is Off. It is exported as its integer value by
		/// both the edit and the dynamic combo branches.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		[NodePropertyDefinition]
		public Jalnora.Genexus.Common.Properties.ATT.InputType_Enum InputType
		{
			get { return this.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.InputType_Enum>("InputType"); }
			set { this.SetPropertyValue("InputType", value); }
		}

		/// <summary>
		/// Source of a dynamic combo's items, visible only for DynamicComboBox. Choosing
		/// DataProvider hides the ItemValues and ItemDescriptions references and shows
		/// DataProvider, Parameters and the two DataProviderItem string fields instead.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[DefaultValue(Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.Attributes)]
		[NodePropertyDefinition]
		[Category("Control Info")]
		public Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum DataSourceFrom
		{
			get { return this.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom"); }
			set { this.SetPropertyValue("DataSourceFrom", value); }
		}

		/// <summary>
		/// Data provider whose output SDT supplies the item fields. The DataProviderItem defaults
		/// and checks read it from the bag and resolve it through KBObjectReferenceToDataProvider,
		/// and the export writes the resolved object's name.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("DataSourceFrom")]
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(DataProvider))]
		[Category("Control Info")]
		public Jalnora.Architecture.Common.Objects.KBObjectReference DataProvider
		{
			get { return this.GetPropertyValue<KBObjectReference>("DataProvider"); }
			set { this.SetPropertyValue("DataProvider", value); }
		}

		/// <summary>
		/// Arguments for the data provider. When set, it is exported as its raw Data under
		/// DataProviderParameters.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("ControlType:DataSourceFrom")]
		[NodePropertyDefinition]
		[Category("Control Info")]
		public Jalnora.Genexus.Common.CustomTypes.ObjectParametersType Parameters
		{
			get { return this.GetPropertyValue<Jalnora.Genexus.Common.CustomTypes.ObjectParametersType>("Parameters"); }
			set { this.SetPropertyValue("Parameters", value); }
		}

		#region ItemValues

		/// <summary>
		/// Reference to the item used as the value. When the parent is a variable based on a data
		/// provider, GetDefaultValue seeds it with that same object. IsValid requires it to be
		/// non-null in exactly the cases where IsVisibleProperty shows it.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[NodePropertyDefinition]
		[BaseDesignerNodeValidResolver("ControlType:Suggest:InputType:DataSourceFrom")]
		[Category("Control Info")]
		public Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference ItemValues
		{
			get { return this.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference>("ItemValues"); }
			set { this.SetPropertyValue("ItemValues", value); }
		}

		/// <summary>
		/// Reference to the item used as the description. It is shown and required for edits whose
		/// InputType is Descriptions and for dynamic combos not fed by a data provider. Unlike
		/// ItemValues, it has no default resolver.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[Category("Control Info")]
		[NodePropertyDefinition]
		public Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference ItemDescriptions
		{
			get { return this.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference>("ItemDescriptions"); }
			set { this.SetPropertyValue("ItemDescriptions", value); }
		}
		#endregion

		#region DataProviderItemValues

		/// <summary>
		/// Name of the output SDT item used for values when the combo is fed by a data provider.
		/// The default is the first leaf item whose type matches the parent attribute or variable,
		/// and IsValid checks that the name exists on the SDT root.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[NodePropertyDefinition]
		[Description("ItemValues")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[Category("Control Info")]
		public string DataProviderItemValues
		{
			get { return this.GetPropertyValue<string>("DataProviderItemValues"); }
			set { this.SetPropertyValue("DataProviderItemValues", value); }
		}

		#endregion

		#region DataProviderItemDescriptions

		/// <summary>
		/// Name of the output SDT item used for descriptions. The default is the first VARCHAR leaf
		/// in the data provider's output SDT, and IsValid applies the same root lookup as for
		/// values.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[NodePropertyDefinition]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[Description("ItemDescriptions")]
		[Category("Control Info")]
		public string DataProviderItemDescriptions
		{
			get { return this.GetPropertyValue<string>("DataProviderItemDescriptions"); }
			set { this.SetPropertyValue("DataProviderItemDescriptions", value); }
		}
		#endregion

		#region SortDescriptions

		/// <summary>
		/// Visible for every dynamic combo and for edits with suggest on. Both of those export
		/// branches write it under ControlSortDescription.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[DefaultValue(true)]
		[NodePropertyDefinition]
		[Category("Control Info")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		public bool SortDescriptions
		{
			get { return this.GetPropertyValue<bool>("SortDescriptions"); }
			set { this.SetPropertyValue("SortDescriptions", value); }
		}
		#endregion

		#region FilterOperator

		/// <summary>
		/// IsVisibleProperty shows it only for edits with suggest on, yet both the edit and the
		/// dynamic combo exports write it as an integer.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[NodePropertyDefinition]
		[Category("Control Info")]
		[DescriptionHelper("Filter operator used to select suggest options.")]
		public Jalnora.Genexus.Common.Properties.ATT.FilterOperator_Enum FilterOperator
		{
			get { return this.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.FilterOperator_Enum>("FilterOperator"); }
			set { this.SetPropertyValue("FilterOperator", value); }
		}
		#endregion

		#region CaseSensitive
		/// <summary>
		/// Visible only for edits with suggest on, and exported only by the edit branch.
		/// </summary>
		[DescriptionHelper("Suggest is case-sensitive (edits with suggest only).")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[NodePropertyDefinition]
		[Category("Control Info")]
		public bool CaseSensitive
		{
			get { return this.GetPropertyValue<bool>("CaseSensitive"); }
			set { this.SetPropertyValue("CaseSensitive", value); }
		}
		#endregion

		#region SuggestMaxItems

		/// <summary>
		/// Exported under MaxItems by the edit branch, and set to five unless changed.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[DefaultValue(5)]
		[NodePropertyDefinition]
		[Category("Control Info")]
		[DescriptionHelper("Maximum number of records used in suggest")]
		public int SuggestMaxItems
		{
			get { return this.GetPropertyValue<int>("SuggestMaxItems"); }
			set { this.SetPropertyValue("SuggestMaxItems", value); }
		}
		#endregion

		#region EmptyItem
        /// <summary>
        /// Visible for dynamic combos, combo boxes and radio buttons. The combo and radio exports
        /// write EmptyItemText only when this is true, while the dynamic combo export writes it
        /// regardless.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [DefaultValue(false)]
		[NodePropertyDefinition]
		[Category("Control Info")]
		[DescriptionHelper("Use an special \"empty\" item in dynamic combo and dynamic listboxes.")]
		public bool EmptyItem
		{
			get { return this.GetPropertyValue<bool>("EmptyItem"); }
			set { this.SetPropertyValue("EmptyItem", value); }
		}
		#endregion

		#region EmptyItemText
        
        /// <summary>
        /// The default depends on the parent: under a FilterNode it is GX_AllItems, otherwise
        /// GX_EmptyItemText. It is shown only when EmptyItem is true for a combo, a dynamic combo
        /// or a radio button.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("ControlType:EmptyItem")]
		[NodePropertyDefinition]
		[Category("Control Info")]
		[DescriptionHelper("Text of the \"empty item\" (when EmptyItem is true).")]
		public string EmptyItemText
		{
			get { return this.GetPropertyValue<string>("EmptyItemText"); }
			set { this.SetPropertyValue("EmptyItemText", value); }
		}
		#endregion

		/// <summary>
		/// Visible for check boxes and radio buttons. The check box, combo and radio exports write
		/// it only when it is non-null.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[NodePropertyDefinition]
		[Category("Control Info")]
		public string ControlTitle
		{
			get { return this.GetPropertyValue<string>("ControlTitle"); }
			set { this.SetPropertyValue("ControlTitle", value); }
		}

		/// <summary>
		/// Value stored when the box is checked. For check boxes, IsValid rejects null or empty
		/// text.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[BaseDesignerNodeValidResolver("ControlType")]
		[NodePropertyDefinition]
		[Category("Control Info")]
		public string CheckedValue
		{
			get { return this.GetPropertyValue<string>("CheckedValue"); }
			set { this.SetPropertyValue("CheckedValue", value); }
		}

		/// <summary>
		/// Counterpart of CheckedValue, with the same non-empty rule for check boxes.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[BaseDesignerNodeValidResolver("ControlType")]
		[NodePropertyDefinition]
		[Category("Control Info")]
		public string UncheckValue
		{
			get { return this.GetPropertyValue<string>("UncheckValue"); }
			set { this.SetPropertyValue("UncheckValue", value); }
		}

		/// <summary>
		/// Layout of the radio options, exported under ControlDirection as its integer value.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[DefaultValue(Jalnora.Genexus.Common.Properties.SDTITEM.RadioDirection_Enum.Vertical)]
		[NodePropertyDefinition]
		[Category("Control Info")]
		public Jalnora.Genexus.Common.Properties.ATT.RadioDirection_Enum RadioDirection
		{
			get { return this.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.RadioDirection_Enum>("RadioDirection"); }
			set { this.SetPropertyValue("RadioDirection", value); }
		}

		#region Conditions
		/// <summary>
		/// Filter condition text, visible for dynamic combos and for edits that use suggest or
		/// descriptions. The edit export skips it when Data is only whitespace, but the dynamic
		/// combo export does not.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]
		[NodePropertyDefinition]
		[Category("Control Info")]
		public ConditionType Conditions
		{
			get { return this.GetPropertyValue<ConditionType>("Conditions"); }
			set { this.SetPropertyValue("Conditions", value); }
		}
		#endregion

		#region InstantiatedAttributes
		/// <summary>
		/// Visible in the same cases as Conditions. Whenever it is non-null, the edit and dynamic
		/// combo exports write its raw Data under ControlRestrictedBy.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]
		[NodePropertyDefinition]
		[Category("Control Info")]
		public ParseAttributesList InstantiatedAttributes
		{
			get { return this.GetPropertyValue<ParseAttributesList>("InstantiatedAttributes"); }
			set { this.SetPropertyValue("InstantiatedAttributes", value); }
		}
		#endregion

		/// <summary>
		/// Fixed option list for combo boxes and radio buttons, exported as the string its
		/// TypeDescriptor converter produces.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[NodePropertyDefinition]
		[Category("Control Info")]
		public Jalnora.SELDAZO.ObjectDesigner.Types.CT_GXTXVAL_type Values
		{
			get { return this.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.CT_GXTXVAL_type>("Values"); }
			set { this.SetPropertyValue("Values", value); }
		}

        #region INodeGetDefaultValue
        /// <summary>
        /// Computes the default for one property and returns it through value. Every handled name
        /// returns true, even when value stays null, and an unknown name throws. Each property
        /// marked with a default-value resolver therefore needs a case here.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            // Set first so that every path breaking out of the switch leaves a defined out value.
            value = null;

            const string ComboComplete = "GX_AllItems";
            const string ComboEmptyItem = "GX_EmptyItemText";

            switch (propertyName)
            {
                case "ItemValues":
					// Only a parent variable whose BasedOn is a data provider yields a default.
					// Attribute parents and all other variables end with null.
					if (this.Parent is VariableNode &&
						(this.Parent as VariableNode).BasedOn != null &&
						(this.Parent as VariableNode).BasedOn.BasedOn == BasedOnType.DataProvider)
					{
						value = new BasedOnReference((this.Parent as VariableNode).BasedOn.ObjKey);
						return true;
					}
					else
                        value = null;
                    break;

                case "DataProviderItemValues":
					{
                        // Reads DataProvider from the passed bag rather than from this node, so
                        // the default follows the value in the bag being edited. A missing
                        // reference, or one that does not resolve to a data provider, leaves value
                        // null.
                        Jalnora.Genexus.Common.Objects.DataProvider dataProvider =
                            this.KBObjectReferenceToDataProvider(properties.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("DataProvider"));
                        value = null;
                        if (dataProvider != null)
                        {
                            // The value item must match the type of the field the control edits.
                            // GetDataType reads the attribute's type for an attribute parent and
                            // the based-on type for a variable parent. Example: a VARCHAR parent
                            // picks the first VARCHAR leaf in the output SDT.
                            Jalnora.Genexus.Common.eDBType type = this.GetDataType(this.Parent as BaseDesignerNode);
                            value = GetFirstSDTItemByType(dataProvider, type);
                        }
					}
                    break;

                case "DataProviderItemDescriptions":
					{
                        Jalnora.Genexus.Common.Objects.DataProvider dataProvider =
                            this.KBObjectReferenceToDataProvider(properties.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("DataProvider"));
                        value = null;
                        // Descriptions always take the first VARCHAR leaf, whatever the parent's
                        // type. If the SDT has no such leaf, the default stays null.
                        if (dataProvider != null)
                            value = GetFirstSDTItemByType(dataProvider, Jalnora.Genexus.Common.eDBType.VARCHAR);
					}
                    break;

                case "EmptyItemText":
                    // Under a FilterNode the empty entry reads GX_AllItems; anywhere else it falls
                    // through to GX_EmptyItemText.
                    if (this.Parent is FilterNode)
                    {
                        value = ComboComplete;
                        return true;
                    }

                    value = ComboEmptyItem;
                    break;

                default:
                    // Any name without a case ends here and throws an SDPanelDesignerException
                    // naming the property and this node's Path.
                    throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }
            return true;
        } 
        #endregion

        #region INodeIsVisibleProperty
        /// <summary>
        /// Decides from the current values in the bag whether a property is shown. Each case reads
        /// ControlType and, where needed, Suggest, InputType, DataSourceFrom or EmptyItem, and a
        /// name with no case throws.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "Suggest":
                case "InputType":
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit;
                case "DataSourceFrom":
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox;
                // For an edit, it is shown when suggest is on or InputType is Descriptions. For
                // any other kind it is shown only for a dynamic combo not fed by a data provider.
                // Example: an Edit with Suggest Off and InputType Descriptions gives true.
                case "ItemValues":
                    {
                        ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                        if (controlType == ControlType_Enum.Edit)
                            return propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest") != Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum.Off ||
                                propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.InputType_Enum>("InputType") == Jalnora.Genexus.Common.Properties.ATT.InputType_Enum.Descriptions;
                        return controlType == ControlType_Enum.DynamicComboBox &&
                            propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom") != Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider;
                    }
                // Follows the same shape as ItemValues, except that for edits suggest alone is not
                // enough: only InputType Descriptions shows it.
                case "ItemDescriptions":
                    {
                        ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                        if (controlType == ControlType_Enum.Edit)
                            return propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.InputType_Enum>("InputType") == Jalnora.Genexus.Common.Properties.ATT.InputType_Enum.Descriptions;
                        return controlType == ControlType_Enum.DynamicComboBox &&
                            propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom") != Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider;
                    }
                // The four data provider settings appear together, and only for a dynamic combo
                // whose DataSourceFrom is DataProvider. That is the exact complement of ItemValues
                // and ItemDescriptions for that kind.
                case "DataProviderItemValues":
                case "DataProviderItemDescriptions":
                case "DataProvider":
                case "Parameters":
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox &&
                        propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom") == Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider;
                // Always shown for dynamic combos, whatever their source, while edits need suggest
                // on.
                case "SortDescriptions":
                    if (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox)
                        return true;
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit &&
                        propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest") != Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum.Off;
                case "FilterOperator":
                case "CaseSensitive":
                case "SuggestMaxItems":
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit &&
                        propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest") != Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum.Off;
                // Check boxes and edits never show the empty item option.
                case "EmptyItem":
                    ControlType_Enum controlTypeForItemTypes = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    return controlTypeForItemTypes == ControlType_Enum.DynamicComboBox || controlTypeForItemTypes == ControlType_Enum.ComboBox ||
                        controlTypeForItemTypes == ControlType_Enum.RadioButton;
                // Requires both the flag and a kind that shows the flag, so hiding EmptyItem also
                // hides its text.
                case "EmptyItemText":
                    {
                        ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                        bool emptyItem = propertyBag.GetPropertyValue<bool>("EmptyItem");
                        return emptyItem && (controlType == ControlType_Enum.DynamicComboBox || controlType == ControlType_Enum.ComboBox ||
                            controlType == ControlType_Enum.RadioButton);
                    }
                case "ControlTitle":
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.CheckBox ||
                        propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.RadioButton;
                case "CheckedValue":
                case "UncheckValue":
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.CheckBox;
                case "RadioDirection":
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.RadioButton;
                // Shown for every dynamic combo, and for edits using suggest or descriptions,
                // which is the same edit rule as for ItemValues.
                case "InstantiatedAttributes":
                case "Conditions":
                    {
                        ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                        if (controlType == ControlType_Enum.DynamicComboBox)
                            return true;
                        return controlType == ControlType_Enum.Edit &&
                            (propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest") != Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum.Off ||
                            propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.InputType_Enum>("InputType") == Jalnora.Genexus.Common.Properties.ATT.InputType_Enum.Descriptions);
                    }
                case "Values":
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.ComboBox ||
                        propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.RadioButton;
                default:
                    // An unknown name throws rather than defaulting to visible.
                    throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
            }
        }
        #endregion

        #region INodeValidResolver
        /// <summary>
        /// Checks a proposed value for one property against the current settings in the bag. Rules
        /// apply only where the property is in use, so every other combination returns true, and an
        /// unknown name throws.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
        {
            switch (propertyName)
            {
                case "CheckedValue":
                case "UncheckValue":
                    // The "as string" cast turns any non-string value into null, which counts as
                    // invalid here just like an empty string.
                    if (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.CheckBox)
                        return !string.IsNullOrEmpty(value as string);
                    return true;
                // Requires a non-null reference exactly where IsVisibleProperty shows ItemValues.
                // Hidden cases accept anything, including null.
                case "ItemValues":
                    {
                        ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                        if (controlType == ControlType_Enum.Edit)
                        {
                            if (propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest") != Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum.Off ||
                                propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.InputType_Enum>("InputType") == Jalnora.Genexus.Common.Properties.ATT.InputType_Enum.Descriptions)
                                return value != null;
                            return true;
                        }
                        if (controlType == ControlType_Enum.DynamicComboBox &&
                            propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom") !=
                            Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider)
                            return value != null;
                        return true;
                    }
                // Follows the same pattern as ItemValues, but for edits only InputType
                // Descriptions makes it required.
                case "ItemDescriptions":
                    {
                        ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                        if (controlType == ControlType_Enum.Edit)
                        {
                            if (propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.InputType_Enum>("InputType") == Jalnora.Genexus.Common.Properties.ATT.InputType_Enum.Descriptions)
                                return value != null;
                            return true;
                        }
                        if (controlType == ControlType_Enum.DynamicComboBox &&
                            propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom") !=
                            Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider)
                            return value != null;
                        return true;
                    }
                // A null name is accepted; otherwise the name must exist on the root of the data
                // provider's output SDT. If DataProvider is unset or does not resolve to a data
                // provider, the helper returns true.
                case "DataProviderItemValues":
                    if (propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom") ==
                        Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider && value != null)
                        return SDTDataProviderContainsItem(this.KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("DataProvider")), value, false);
                    else
                        return true;
                case "DataProviderItemDescriptions":
                    if (propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom") ==
                         Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider && value != null)
                        return SDTDataProviderContainsItem(this.KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("DataProvider")), value, true);
                    else
                        return true;
                default:
                    throw new SDPanelDesignerException(string.Format(Messages.PELRETECUnableToValidateProperty, propertyName));
            }
        }

        /// <summary>
        /// Resolves the data provider's OutputSDT reference through the form model. It then looks
        /// up the string form of value with GetItem on the structure root and reports whether an
        /// item was found. A null data provider counts as a match.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool SDTDataProviderContainsItem(Jalnora.Genexus.Common.Objects.DataProvider dataProvider, object value, bool searchOnlyChar)
        {
            if (dataProvider == null)
                return true;

            SDT outputSDT = dataProvider.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model) as SDT;
            return outputSDT.SDTStructure.Root.GetItem(value.ToString()) != null;
        }

        /// <summary>
        /// Resolves a reference in the form's model. It returns null for a null reference or when
        /// the object is not a DataProvider, and callers treat that as having no data provider.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private Jalnora.Genexus.Common.Objects.DataProvider KBObjectReferenceToDataProvider(Jalnora.Architecture.Common.Objects.KBObjectReference objectReference)
        {
            if (objectReference == null)
                return null;
            return objectReference.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.DataProvider;
        }

        /// <summary>
        /// Walks the items the output SDT root returns, in order, and gives the Name of the first
        /// leaf whose Type equals type, or null when none match. Example: with leaves Code of a
        /// numeric type and Title of VARCHAR, asking for VARCHAR yields Title.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private object GetFirstSDTItemByType(Jalnora.Genexus.Common.Objects.DataProvider dataProvider, Jalnora.Genexus.Common.eDBType type)
        {
            foreach (SDTItem item in (dataProvider.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model) as SDT).SDTStructure.Root.GetItems<SDTItem>())
            {
                // Non-leaf items are skipped even when their Type matches.
                if (item.IsLeafItem && item.Type == type)
                    return item.Name;
            }
            return null;
        }

        /// <summary>
        /// Gives the database type of the field a node stands for: the attribute's type for an
        /// attribute node, or for a variable node the type of the object its BasedOn resolves to.
        /// Any other node, including null, throws.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private Jalnora.Genexus.Common.eDBType GetDataType(BaseDesignerNode node)
        {
            if (node is AttributeNode)
            {
                AttributeNode attributeNode = node as AttributeNode;
                Jalnora.Genexus.Common.Objects.Attribute attribute = attributeNode.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                return attribute.Type;
            }
            else if (node is VariableNode)
            {
                VariableNode variableNode = node as VariableNode;
                ITypedObject typedObject = variableNode.BasedOn.GetTypedObject(this.FormDesignerPart.Model);
                return typedObject.Type;
            }
            else
                throw new SDPanelDesignerException(Messages.PELRETECErrorInGetNodeDataType);
        }
        #endregion
      
        /// <summary>
        /// Writes this control's settings into properties: first ControlType as a display string,
        /// then the keys of the branch for that kind. Dictionary.Add throws on a duplicate key, so
        /// the dictionary must not already hold any of these keys and the method runs at most once
        /// per dictionary. A kind with no branch adds only ControlType.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void SetControlInfoProperties(Dictionary<string, object> properties)
        {
            // GetControlTypeValue maps an unmatched kind to null, so in that case the key is still
            // added, with a null value.
            properties.Add("ControlType", GetControlTypeValue(ControlType));
            switch (this.ControlType)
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
        /// Maps each of the five supported kinds to the spaced display name written to the export;
        /// any other value returns null.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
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
        /// Exports every dynamic combo setting, both the attribute-based and the
        /// data-provider-based ones, adding each optional reference only when set. The flags, the
        /// filter operator and EmptyItemText are always written, even when EmptyItem is false.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void SetDynamicComboBoxControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("InputType", (int)InputType);

            // DataSourceFrom is written as a name, and a value other than the two handled ones
            // adds no key.
            if (this.DataSourceFrom == Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.Attributes)
                properties.Add("DataSourceFrom", "Attributes");
            else if (this.DataSourceFrom == Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider)
                properties.Add("DataSourceFrom", "DataProvider");

            // Object references are exported by name, resolved through KBObject.Get with the
            // form's model.
            if (this.DataProvider != null)
                properties.Add("DataProvider", KBObject.Get(this.FormDesignerPart.Model, this.DataProvider.EntityKey).Name);
            if (this.Parameters != null)
                properties.Add("DataProviderParameters", this.Parameters.Data);

            // Item values and item descriptions are exported whenever they are set, whatever
            // their kind.
            if (this.ItemValues != null)
                properties.Add("ControlItemValues", KBObject.Get(this.FormDesignerPart.Model, this.ItemValues.ObjKey).Name);

            if (this.ItemDescriptions != null)
                properties.Add("ControlItemDescription", KBObject.Get(this.FormDesignerPart.Model, this.ItemDescriptions.ObjKey).Name);

            if (this.DataProviderItemValues != null)
                properties.Add("DPItemValuesFieldSpecifier", this.DataProviderItemValues);
            if (this.DataProviderItemDescriptions != null)
                properties.Add("DPItemDescriptionFieldSpecifier", this.DataProviderItemDescriptions);

            if (this.Conditions != null)
                properties.Add("ControlWhere", this.Conditions.Data);
            if (this.InstantiatedAttributes != null)
                properties.Add("ControlRestrictedBy", this.InstantiatedAttributes.Data);

            properties.Add("FilterOperator", (int)this.FilterOperator);
            properties.Add("ControlSortDescription", this.SortDescriptions);
            properties.Add("AddEmptyItem", this.EmptyItem);
            properties.Add("EmptyItemText", this.EmptyItemText);
        }

        /// <summary>
        /// Exports the title, the empty-item settings and the fixed value list. EmptyItemText is
        /// written only when EmptyItem is true, so a consumer of the dictionary cannot expect that
        /// key otherwise.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void SetComboBoxControlInfo(ref Dictionary<string, object> properties)
        {
            if (this.ControlTitle != null)
                properties.Add("ControlTitle", this.ControlTitle);

            properties.Add("AddEmptyItem", this.EmptyItem);

            if (this.EmptyItem)
                properties.Add("EmptyItemText", this.EmptyItemText);

            // Values is serialized into a single string with the converter TypeDescriptor returns
            // for its type.
            if (Values != null)
                properties.Add("ControlValues", TypeDescriptor.GetConverter(Values).ConvertToString(Values));
        }


        /// <summary>
        /// Writes the title when set, and both check values always, even when they are null.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void SetCheckBoxControlInfo(ref Dictionary<string, object> properties)
        {
            if (this.ControlTitle != null)
                properties.Add("ControlTitle", this.ControlTitle);

            properties.Add("ControlCheckValue", this.CheckedValue);
            properties.Add("ControlUnCheckValue", this.UncheckValue);
        }

        /// <summary>
        /// Writes the same optional title and value list as the combo export, plus the direction as
        /// an integer and the empty-item pair.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void SetRadioButtonControlInfo(ref Dictionary<string, object> properties)
        {
            if (this.ControlTitle != null)
                properties.Add("ControlTitle", this.ControlTitle);

            if (this.Values != null)
                properties.Add("ControlValues", TypeDescriptor.GetConverter(Values).ConvertToString(Values));

            properties.Add("ControlDirection", (int)this.RadioDirection);
            properties.Add("AddEmptyItem", EmptyItem);

            if (this.EmptyItem)
                properties.Add("EmptyItemText", this.EmptyItemText);
        }


        /// <summary>
        /// Exports the edit settings, with suggest and input type as integers. ItemValues and
        /// ItemDescriptions are written only when their reference is based on a data provider.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void SetEditControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("EditAutocomplete", (int)this.Suggest);
            properties.Add("InputType", (int)this.InputType);

            if (this.ItemValues != null && this.ItemValues.BasedOn == BasedOnType.DataProvider)
                properties.Add("ControlItemValues", KBObject.Get(this.FormDesignerPart.Model, this.ItemValues.ObjKey).Name);

            if (this.ItemDescriptions != null && this.ItemDescriptions.BasedOn == BasedOnType.DataProvider)
                properties.Add("ControlItemDescription", KBObject.Get(this.FormDesignerPart.Model, this.ItemDescriptions.ObjKey).Name);

            // Whitespace-only conditions are left out of the edit export.
            if (this.Conditions != null && !string.IsNullOrEmpty(this.Conditions.Data.Trim()))
                properties.Add("ControlWhere", this.Conditions.Data);

            if (this.InstantiatedAttributes != null)
                properties.Add("ControlRestrictedBy", this.InstantiatedAttributes.Data);

            // FilterOperator, MaxItems, ControlSortDescription and CaseSensitive are written for
            // every edit, even when Suggest is Off and the editor hides them.
            properties.Add("FilterOperator", (int)this.FilterOperator);
            properties.Add("MaxItems", this.SuggestMaxItems);

            properties.Add("ControlSortDescription", this.SortDescriptions);

            properties.Add("CaseSensitive", this.CaseSensitive);
        }

        #region IGetTypedObject
        /// <summary>
        /// Returns the typed object behind the parent: a variable's BasedOn object or an
        /// attribute's KB object, resolved in the form's model. A missing reference, or an object
        /// that is not an ITypedObject, gives null; any other parent kind throws.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Jalnora.Genexus.Common.ITypedObject GetTypedObject()
        {
            if (this.Parent is VariableNode)
            {
                if ((this.Parent as VariableNode).BasedOn != null)
                    return KBObject.Get(this.FormDesignerPart.Model, (this.Parent as VariableNode).BasedOn.ObjKey) as ITypedObject;
                else
                    return null;
            }
            else if (this.Parent is AttributeNode)
            {
                if ((this.Parent as AttributeNode).Attribute != null)
                    return (this.Parent as AttributeNode).Attribute.GetKBObject(this.FormDesignerPart.Model) as ITypedObject;
                else
                    return null;
            }
            else
                throw new SDPanelDesignerException(Messages.PELRETECUnableToGetTypeInformationControlInfo);
        }
        #endregion

        #region Help
        /// <summary>
        /// Returns the same fixed help page id for every node of this type.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int GetHelpPageId()
        {
            return 20028;
        }
        #endregion
    }
}
