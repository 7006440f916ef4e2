/*
 * Describes the settings of the control that shows an attribute or variable in the designer: a
 * control type plus the options that apply to it. Each property is stored by name through the base
 * node's GetPropertyValue and SetPropertyValue. The per-property callbacks dispatch on that name.
 * IsVisibleProperty shows only the options that fit the chosen ControlType and its Suggest,
 * InputType and DataSourceFrom values, IsValid enforces required values, and GetDefaultValue
 * derives defaults from the parent node or from the selected data provider's output SDT.
 * SetControlInfoProperties then flattens the chosen control's options into a string-keyed
 * dictionary. Operations that need type information expect the parent to be a VariableNode or an
 * AttributeNode and throw SDPanelDesignerException otherwise.
 */
namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
           using System;
           using System.Collections.Generic;
           using Jalnora.SELDAZO.ObjectDesigner.Interop;
           using Jalnora.SELDAZO.ObjectDesigner.Properties;
           using System.ComponentModel;
           using Artech.Architecture.Common.Objects;
           using Artech.Common.Properties;
           using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
           using Artech.Genexus.Common.Objects;
    [Artech.K2B.ObjectDesigner.Interop.NodeDefinitionAttribute("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, ImageProperties = "ControlType")]
   public partial class ControlInfoNode : Artech.K2B.ObjectDesigner.UDM.BaseDesignerNode, Artech.K2B.ObjectDesigner.Interop.INodeIsVisibleProperty, 
Artech.K2B.ObjectDesigner.Interop.INodeValidProperty, 
Artech.K2B.ObjectDesigner.Interop.INodeGetDefaultValue, 
Artech.K2B.ObjectDesigner.Interop.IGetTypedObject
   {    
    /// <summary>
    /// Every visibility and validity decision below branches on this value. The string keys passed
    /// to GetPropertyValue and SetPropertyValue here and in the other properties are the same names
    /// the resolver methods read from IPropertyBag, so renaming a property means changing both
    /// places.
    /// </summary>
    [NodePropertyDefinition]
    [Category("Control Info")]
    [Description("")]
    public ControlType_Enum ControlType
    {
      get { return GetPropertyValue<ControlType_Enum>("ControlType"); }
      set { this.SetPropertyValue("ControlType", value); }
    }    
    
    #region ControlInfo

    /// <summary>
    /// Defaults to No and is visible only for Edit. Any value other than No counts as suggest being
    /// on. That shows FilterOperator, SuggestMaxItems, CaseSensitive and SortDescriptions and makes
    /// ItemValues required. It is exported as the integer EditAutocomplete.
    /// </summary>
    [NodePropertyDefinition]
    [BaseDesignerNodeVisibleResolver("ControlType")]
    [Category("Control Info")]
    [DefaultValue(Genexus.Common.Properties.ATT.Suggest_Enum.No)]
    public Artech.Genexus.Common.Properties.ATT.Suggest_Enum Suggest
    {
      get { return GetPropertyValue<Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest"); }
      set { this.SetPropertyValue("Suggest", value); }
    }
    /// <summary>
    /// Visible only for Edit. The Descriptions value shows ItemDescriptions, Conditions and
    /// InstantiatedAttributes and makes ItemValues and ItemDescriptions non-null in IsValid. Both
    /// the Edit and the DynamicComboBox exporters write it as an integer.
    /// </summary>
    [NodePropertyDefinition]
    [BaseDesignerNodeVisibleResolver("ControlType")]
    [Category("Control Info")]
    public Artech.Genexus.Common.Properties.ATT.InputType_Enum InputType
    {
      get { return GetPropertyValue<Genexus.Common.Properties.ATT.InputType_Enum>("InputType"); }
      set { this.SetPropertyValue("InputType", value); }
    }
    /// <summary>
    /// Defaults to Attributes and is visible only for DynamicComboBox. Choosing DataProvider swaps
    /// the attribute-based ItemValues and ItemDescriptions for DataProvider, Parameters and the two
    /// DataProviderItem string properties, and turns off the null checks on ItemValues and
    /// ItemDescriptions.
    /// </summary>
    [NodePropertyDefinition]
    [BaseDesignerNodeVisibleResolver("ControlType")]
    [Category("Control Info")]
    [DefaultValue(Genexus.Common.Properties.ATT.DataSourceFrom_Enum.Attributes)]
    public Artech.Genexus.Common.Properties.ATT.DataSourceFrom_Enum DataSourceFrom
    {
      get { return GetPropertyValue<Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom"); }
      set { this.SetPropertyValue("DataSourceFrom", value); }
    }
    /// <summary>
    /// The reference settings attribute is given typeof(DataProvider).
    /// KBObjectReferenceToDataProvider resolves this value whenever defaults or validation need the
    /// provider's output SDT.
    /// </summary>
    [NodePropertyDefinition]
    [BaseDesignerNodeVisibleResolver("DataSourceFrom")]
    [KBObjectReferenceSettings(typeof(DataProvider))]
    [Category("Control Info")]
    public KBObjectReference DataProvider
    {
      get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
      set { this.SetPropertyValue("DataProvider", value); }
    }
    /// <summary>
    /// Visible only for a DynamicComboBox whose DataSourceFrom is DataProvider.
    /// SetDynamicComboBoxControlInfo exports its Data as DataProviderParameters.
    /// </summary>
    [NodePropertyDefinition]
    [BaseDesignerNodeVisibleResolver("ControlType:DataSourceFrom")]
    [Category("Control Info")]
    public Artech.Genexus.Common.CustomTypes.ObjectParametersType Parameters
    {
      get { return GetPropertyValue<Genexus.Common.CustomTypes.ObjectParametersType>("Parameters"); }
      set { this.SetPropertyValue("Parameters", value); }
    }
    /// <summary>
    /// The OnParentChange default comes from the ItemValues case of GetDefaultValue. It copies the
    /// parent variable's attribute base when there is one and yields null otherwise.
    /// </summary>
    [NodePropertyDefinition]
    [BaseDesignerNodeValidResolver("ControlType:Suggest:InputType:DataSourceFrom")]
    [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
    [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
    [Category("Control Info")]
    [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
    public Artech.K2B.ObjectDesigner.Types.BasedOnReference ItemValues
    {
      get { return GetPropertyValue<Artech.K2B.ObjectDesigner.Types.BasedOnReference>("ItemValues"); }
      set { this.SetPropertyValue("ItemValues", value); }
    }
    /// <summary>
    /// Required when an Edit's InputType is Descriptions or when a DynamicComboBox reads from
    /// attributes. Exporters write it only when its BasedOn is Attribute.
    /// </summary>
    [NodePropertyDefinition]
    [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom")]
    [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
    [Category("Control Info")]
    [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
    public Artech.K2B.ObjectDesigner.Types.BasedOnReference ItemDescriptions
    {
      get { return GetPropertyValue<Artech.K2B.ObjectDesigner.Types.BasedOnReference>("ItemDescriptions"); }
      set { this.SetPropertyValue("ItemDescriptions", value); }
    }
    /// <summary>
    /// Holds the name of an item of the data provider's output SDT, not a reference. The default is
    /// the first leaf whose type matches the parent's data type, and IsValid checks that the name
    /// exists in that SDT.
    /// </summary>
    [BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
    [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
    [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
    [NodePropertyDefinition]
    [Category("Control Info")]
    [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
    [Description("ItemValues")]
    public string DataProviderItemValues
    {
      get { return GetPropertyValue<string>("DataProviderItemValues"); }
      set { this.SetPropertyValue("DataProviderItemValues", value); }
    }
    /// <summary>
    /// Same shape as DataProviderItemValues, except that its default always looks for the first
    /// VARCHAR leaf, whatever the parent's type.
    /// </summary>
    [BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
    [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
    [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
    [NodePropertyDefinition]
    [Category("Control Info")]
    [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
    [Description("ItemDescriptions")]
    public string DataProviderItemDescriptions
    {
      get { return GetPropertyValue<string>("DataProviderItemDescriptions"); }
      set { this.SetPropertyValue("DataProviderItemDescriptions", value); }
    }
    /// <summary>
    /// Defaults to true. It is visible for any DynamicComboBox and for an Edit with suggest on, and
    /// is exported as ControlSortDescription.
    /// </summary>
    [NodePropertyDefinition]
    [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
    [Category("Control Info")]
    [DefaultValue(true)]
    [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
    public bool SortDescriptions
    {
      get { return GetPropertyValue<bool>("SortDescriptions"); }
      set { this.SetPropertyValue("SortDescriptions", value); }
    }
    /// <summary>
    /// Visible only for an Edit with suggest on. Both the Edit and the DynamicComboBox exporters
    /// write it as an integer, whatever its visibility.
    /// </summary>
    [NodePropertyDefinition]
    [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
    [Category("Control Info")]
    [DescriptionHelper("Filter operator used to select suggest options.")]
    public Artech.Genexus.Common.Properties.ATT.FilterOperator_Enum FilterOperator
    {
      get { return GetPropertyValue<Genexus.Common.Properties.ATT.FilterOperator_Enum>("FilterOperator"); }
      set { this.SetPropertyValue("FilterOperator", value); }
    }
    /// <summary>
    /// Visible only for an Edit with suggest on and exported only by SetEditControlInfo.
    /// </summary>
    [NodePropertyDefinition]
    [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
    [Category("Control Info")]
    [DescriptionHelper("Suggest is case-sensitive (edits with suggest only).")]
    public bool CaseSensitive
    {
      get { return GetPropertyValue<bool>("CaseSensitive"); }
      set { this.SetPropertyValue("CaseSensitive", value); }
    }
    /// <summary>
    /// Defaults to 5. SetEditControlInfo exports it under the key MaxItems; no other exporter reads
    /// it.
    /// </summary>
    [NodePropertyDefinition]
    [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
    [Category("Control Info")]
    [DefaultValue(5)]
    [DescriptionHelper("Maximum number of records used in suggest")]
    public int SuggestMaxItems
    {
      get { return GetPropertyValue<int>("SuggestMaxItems"); }
      set { this.SetPropertyValue("SuggestMaxItems", value); }
    }

   #endregion

    #region SDPControlValues
    #region DynamicComboBox
    /// <summary>
    /// Visible for ComboBox, DynamicComboBox and RadioButton. Its value also gates whether
    /// EmptyItemText is visible, and whether the ComboBox and RadioButton exporters write that
    /// text.
    /// </summary>
    [NodePropertyDefinition]
    [BaseDesignerNodeVisibleResolver("ControlType")]
    [Category("Control Info")]
    [DescriptionHelper("Use an special \"empty\" item in dynamic combo and dynamic listboxes.")]
    [DefaultValue(false)]
    public bool EmptyItem
    {
      get { return GetPropertyValue<bool>("EmptyItem"); }
      set { this.SetPropertyValue("EmptyItem", value); }
    }
    /// <summary>
    /// The OnParentChange default picks a text by parent kind in GetDefaultValue: "GX_AllItems"
    /// under a FilterNode and "GX_EmptyItemText" under anything else.
    /// </summary>
    [NodePropertyDefinition]
    [BaseDesignerNodeVisibleResolver("ControlType:EmptyItem")]
    [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
    [Category("Control Info")]
    [DescriptionHelper("Text of the \"empty item\" (when EmptyItem is true).")]
    public string EmptyItemText
    {
      get { return GetPropertyValue<string>("EmptyItemText"); }
      set { this.SetPropertyValue("EmptyItemText", value); }
    }
    #endregion
    #region ComboBox and DynamicComboBox
    /// <summary>
    /// IsVisibleProperty shows it only for CheckBox and RadioButton, yet SetComboBoxControlInfo
    /// also writes it when it is non-null.
    /// </summary>
    [NodePropertyDefinition]
    [BaseDesignerNodeVisibleResolver("ControlType")]
    [Category("Control Info")]
    public string ControlTitle
    {
      get { return GetPropertyValue<string>("ControlTitle"); }
      set { this.SetPropertyValue("ControlTitle", value); }
    }
    #endregion
    #region CheckBox
    /// <summary>
    /// Visible only for CheckBox. IsValid requires a non-empty string there and accepts anything
    /// for other types.
    /// </summary>
    [NodePropertyDefinition]
    [BaseDesignerNodeVisibleResolver("ControlType")]
    [BaseDesignerNodeValidResolver("ControlType")]
    [Category("Control Info")]
    public string CheckedValue
    {
      get { return GetPropertyValue<string>("CheckedValue"); }
      set { this.SetPropertyValue("CheckedValue", value); }
    }
    /// <summary>
    /// Same rules as CheckedValue. It is exported under the key ControlUnCheckValue.
    /// </summary>
    [NodePropertyDefinition]
    [BaseDesignerNodeVisibleResolver("ControlType")]
    [BaseDesignerNodeValidResolver("ControlType")]
    [Category("Control Info")]
    public string UncheckValue
    {
      get { return GetPropertyValue<string>("UncheckValue"); }
      set { this.SetPropertyValue("UncheckValue", value); }
    }
    #endregion

    #region RadioButton
    /// <summary>
    /// Visible only for RadioButton and exported as its integer enum value under ControlDirection.
    /// </summary>
    [Category("Control Info")]
    [BaseDesignerNodeVisibleResolver("ControlType")]
    [DefaultValue(Genexus.Common.Properties.SDTITEM.RadioDirection_Enum.Horizontal)]
    [NodePropertyDefinition]
    public Artech.Genexus.Common.Properties.ATT.RadioDirection_Enum RadioDirection
    {
      get { return GetPropertyValue<Genexus.Common.Properties.ATT.RadioDirection_Enum>("RadioDirection"); }
      set { this.SetPropertyValue("RadioDirection", value); }
    }

    #endregion
    #region Edit
    /// <summary>
    /// Visible for any DynamicComboBox and for an Edit with suggest on or InputType Descriptions.
    /// SetEditControlInfo skips it when its Data is whitespace, while the dynamic combo exporter
    /// writes any non-null value.
    /// </summary>
    [BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]
    [NodePropertyDefinition]
    [Category("Control Info")]
    public Artech.Genexus.Common.CustomTypes.ConditionType Conditions
    {
        get { return GetPropertyValue<Genexus.Common.CustomTypes.ConditionType>("Conditions"); }
        set { this.SetPropertyValue("Conditions", value); }
    }
    /// <summary>
    /// Shares its visibility rule with Conditions and is exported as ControlRestrictedBy.
    /// </summary>
    [NodePropertyDefinition]
    [BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]
    [Category("Control Info")]
    public Artech.Genexus.Common.CustomTypes.ParseAttributesList InstantiatedAttributes
    {
        get { return GetPropertyValue<Genexus.Common.CustomTypes.ParseAttributesList>("InstantiatedAttributes"); }
        set { this.SetPropertyValue("InstantiatedAttributes", value); }
    }

    #endregion
    #region ComboBox
    /// <summary>
    /// Visible for ComboBox and RadioButton. The exporters turn it into a string with its
    /// TypeDescriptor converter rather than writing the object.
    /// </summary>
    [NodePropertyDefinition]
    [BaseDesignerNodeVisibleResolver("ControlType")]
    [Category("Control Info")]
    public Artech.K2B.ObjectDesigner.Types.CT_GXTXVAL_type Values
    {
        get { return GetPropertyValue<Artech.K2B.ObjectDesigner.Types.CT_GXTXVAL_type>("Values"); }
        set { this.SetPropertyValue("Values", value); }
    }

    #endregion
    #endregion

    #region INodeGetDefaultValue Members

    /// <summary>
    /// Computes defaults for the properties that carry a default value resolver. It returns true
    /// for each handled name, with value possibly null, and reads DataProvider from the passed bag
    /// rather than from this node, so it sees the value being edited.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
    {
      // Shared by the two DataProviderItem cases, which each assign it before reading it.
      Artech.Genexus.Common.Objects.DataProvider dpGetDefaultValue;
      switch (propertyName) {
        case "ItemValues":
          {
            // The as cast yields null when the parent is an AttributeNode or any other kind, and
            // that leads to a null default.
            VariableNode variableNodeGetDefault = Parent as VariableNode;
            // Example: a parent variable based on an attribute gets a BasedOnReference built from
            // that attribute's ObjKey, so item values default to the variable's own attribute. A
            // variable based on something else, or with no BasedOn, yields null.
            if (variableNodeGetDefault != null && variableNodeGetDefault.BasedOn != null && variableNodeGetDefault.BasedOn.BasedOn == Artech.K2B.ObjectDesigner.Types.BasedOnType.Attribute)
              value = new Artech.K2B.ObjectDesigner.Types.BasedOnReference((Artech.Udm.Framework.EntityKey)variableNodeGetDefault.BasedOn.ObjKey);
            else
              value = null;
            return true;
          }
        case "DataProviderItemValues":
          // A missing or non-DataProvider reference comes back null from
          // KBObjectReferenceToDataProvider, and the default stays null.
          dpGetDefaultValue = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
          value = null;
          // The guard skips a VariableNode parent with no BasedOn, because GetDataType would
          // dereference that BasedOn to read the type.
          if (dpGetDefaultValue != null && !(Parent is VariableNode && (Parent as VariableNode).BasedOn == null))
          {
            // GetDataType throws SDPanelDesignerException when the parent is neither an
            // AttributeNode nor a VariableNode. Example: with a VARCHAR parent attribute, the
            // default becomes the name of the first VARCHAR leaf in the provider's output SDT, or
            // null if there is none.
            Genexus.Common.eDBType dbType = GetDataType((Artech.K2B.ObjectDesigner.UDM.BaseDesignerNode)Parent);
            value = GetFirstSDTItemByType(dpGetDefaultValue, dbType);
          }
          return true;
        case "DataProviderItemDescriptions":
          dpGetDefaultValue = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
          value = null;
          // Descriptions need only a resolvable provider, because the type searched for is fixed
          // at VARCHAR rather than taken from the parent.
          if (dpGetDefaultValue != null)
            value = GetFirstSDTItemByType(dpGetDefaultValue, Genexus.Common.eDBType.VARCHAR);
          return true;
        case "EmptyItemText":
          // The choice depends on the parent's type alone, not on ControlType.
          if (Parent is FilterNode)
            value = "GX_AllItems";
          else
            value = "GX_EmptyItemText";
          return true;
      }
      // Any name without a case falls through to this exception, formatted with the name and the
      // node Path. A new property given a default value resolver therefore needs a case here.
      throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
    }

    #endregion 

    #region INodeIsVisibleProperty Members

    /// <summary>
    /// Decides per property name from the values in propertyBag. Most cases start from ControlType,
    /// and some also read Suggest, InputType, DataSourceFrom or EmptyItem. Every Suggest test is
    /// written as != No, so any non-No suggest value counts as on.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag) {
      switch(propertyName){
                // Example: DynamicComboBox with DataSourceFrom DataProvider gives true,
                // DynamicComboBox with Attributes gives false, and Edit or any other type gives
                // false.
                case "DataProviderItemValues":
                  {
                    ControlType_Enum controlTypeGetDefault = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    Genexus.Common.Properties.ATT.DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom");
switch (controlTypeGetDefault)
                {
                    case	ControlType_Enum.DynamicComboBox:
                        return (dataSourceFrom == Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider);
                    default:
                        return false;
                }
              }
                // DynamicComboBox returns true at once. Any type other than Edit returns false,
                // and an Edit depends on suggest being on.
                case "SortDescriptions":
                  {
                    ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    if (controlType == ControlType_Enum.DynamicComboBox)
                        return true;
                    if (controlType != ControlType_Enum.Edit)
                        return false;
                    return (propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest") != Genexus.Common.Properties.ATT.Suggest_Enum.No);
                  }
                // These three options apply only to an Edit with suggest on, so any other
                // ControlType returns false before Suggest is read.
                case "FilterOperator":
          case "SuggestMaxItems":
          case "CaseSensitive":
                  {
                    if (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") != ControlType_Enum.Edit)
                        return false;
                    return (propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest") != Genexus.Common.Properties.ATT.Suggest_Enum.No);
                  }
                // The same three control types as EmptyItemText, which further depends on this
                // flag.
                case "EmptyItem":
                  {
                    ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
switch (controlType)
                    {
                      case ControlType_Enum.ComboBox:
                      case ControlType_Enum.DynamicComboBox:
                      case ControlType_Enum.RadioButton:
                        return true;
                      default:
                        return false;
                    }
                  }
                case "EmptyItemText":
                  {
                    ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    // EmptyItem is checked before the type switch, so a false flag hides the text
                    // for every control type.
                    if (!propertyBag.GetPropertyValue<bool>("EmptyItem"))
                        return false;
switch (controlType)
                    {
                      case ControlType_Enum.ComboBox:
                      case ControlType_Enum.DynamicComboBox:
                      case ControlType_Enum.RadioButton:
                        return true;
                      default:
                        return false;
                    }
                  }
                // Only CheckBox and RadioButton return true; ComboBox returns false here even
                // though its exporter writes a title.
                case "ControlTitle":
                  {
                    ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
switch (controlType)
                    {
                        case ControlType_Enum.CheckBox:
                        case ControlType_Enum.RadioButton:
                            return true;
                        default:
                            return false;
                    }
                  }
                // Both check values are shown only for CheckBox, matching the CheckBox branch in
                // IsValid.
                case "CheckedValue":
                  return (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.CheckBox);
                case "UncheckValue":
                  return (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.CheckBox);
                // Shown only for RadioButton, the one exporter that writes ControlDirection.
                case "RadioDirection":
                  return (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.RadioButton);
                // Conditions and InstantiatedAttributes share one rule: true for any
                // DynamicComboBox, and for an Edit with suggest on or InputType Descriptions.
                case "Conditions":
                case "InstantiatedAttributes":
                  {
                    ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
switch (controlType)
                    {
                    case ControlType_Enum.DynamicComboBox:
                        return true;
                    case ControlType_Enum.Edit:
                        if (propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest") != Genexus.Common.Properties.ATT.Suggest_Enum.No)
                            return true;
                        return (propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.InputType_Enum>("InputType") == Genexus.Common.Properties.ATT.InputType_Enum.Descriptions);
                    default:
                        return false;
                    }
                  }
                // Static value lists apply to ComboBox and RadioButton; DynamicComboBox takes its
                // items from attributes or a data provider instead.
                case "Values":
                  {
                    ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
switch (controlType)
                    {
                    case ControlType_Enum.ComboBox:
                    case ControlType_Enum.RadioButton:
                        return true;
                    default:
                        return false;
                    }
                  }

                // Suggest and InputType are Edit-only options.
                case "InputType":
                case "Suggest":
                  return (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit);
                // Only a DynamicComboBox chooses between attributes and a data provider.
                case "DataSourceFrom":
                  {
                    ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    return (controlType == ControlType_Enum.DynamicComboBox);
                  }
                // Example: DynamicComboBox with DataProvider gives true, DynamicComboBox with
                // Attributes gives false, and an Edit gives false whatever its other values.
                case "DataProvider":
                  {
                    ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
Genexus.Common.Properties.ATT.DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom");

if (controlType == ControlType_Enum.DynamicComboBox)
                        return (dataSourceFrom == Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider);
                    else
                        return false;
                  }
                // Mirrors the ItemValues rule in IsValid. An Edit shows it when suggest is on or
                // InputType is Descriptions, and a DynamicComboBox shows it when reading from
                // attributes.
                case "ItemValues":
                  {
                    Genexus.Common.Properties.ATT.DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom");
                    ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    switch (controlType)
                    {
                    case ControlType_Enum.Edit:
                        if (propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest") != Genexus.Common.Properties.ATT.Suggest_Enum.No)
                            return true;
                        return (propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.InputType_Enum>("InputType") == Genexus.Common.Properties.ATT.InputType_Enum.Descriptions);
                    case ControlType_Enum.DynamicComboBox:
                        return (dataSourceFrom != Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider);
                    default:
                        return false;
                    }
                  }
                // Unlike ItemValues, an Edit shows descriptions only for InputType Descriptions;
                // suggest alone does not show them.
                case "ItemDescriptions":
                  {
                    Genexus.Common.Properties.ATT.DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom");
                    ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    switch (controlType)
                    {
                    case ControlType_Enum.Edit:
                        return (propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.InputType_Enum>("InputType") == Genexus.Common.Properties.ATT.InputType_Enum.Descriptions);
                    case ControlType_Enum.DynamicComboBox:
                        return (dataSourceFrom != Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider);
                    default:
                        return false;
                    }
                  }
                // Same rule as DataProviderItemValues, DataProvider and Parameters:
                // DynamicComboBox reading from a data provider.
                case "DataProviderItemDescriptions":
                  {
                    ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    Genexus.Common.Properties.ATT.DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom");
switch (controlType)
                    {
                        case ControlType_Enum.DynamicComboBox:
                            return (dataSourceFrom == Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider);
                        default:
                            return false;
                    }
                  }
                // Parameters follow the DataProvider selector, since they are arguments for that
                // provider.
                case "Parameters":
                  {
                    ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
Genexus.Common.Properties.ATT.DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom");

if (controlType == ControlType_Enum.DynamicComboBox)
                        return (dataSourceFrom == Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider);
                    else
                        return false;
                  }
      } 
      // Any name without a case throws, so a new property with a visible resolver needs a case
      // here.
      throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
    }

    #endregion

    #region INodeValidProperty Members

    /// <summary>
    /// Returns false to reject value for propertyName. Each check returns true when the property
    /// does not apply to the current ControlType or DataSourceFrom, so hidden properties never
    /// block a node.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
    {
      switch(propertyName){
                case "CheckedValue":
            case "UncheckValue":
                  {
                    // For any type other than CheckBox the value is accepted. For a CheckBox, a
                    // non-string value becomes null through the as cast and is rejected together
                    // with null and "".
                    if (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") != ControlType_Enum.CheckBox)
                        return true;
                    return !string.IsNullOrEmpty(value as string);
                  }
                // Example: an Edit with Suggest No and InputType not Descriptions accepts null,
                // while turning suggest on makes null invalid. A DynamicComboBox reading from a
                // data provider accepts anything, and one reading from attributes needs a non-null
                // reference.
                case "ItemValues":
                  {
                    ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    Genexus.Common.Properties.ATT.DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom");
                    switch (controlType)
                    {
                      case ControlType_Enum.Edit:
                        if (propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest") != Genexus.Common.Properties.ATT.Suggest_Enum.No)
                            return (value != null);
                        if (propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.InputType_Enum>("InputType") == Genexus.Common.Properties.ATT.InputType_Enum.Descriptions)
                            return (value != null);
                        return true;
                      case ControlType_Enum.DynamicComboBox:
                        if (dataSourceFrom == Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider)
                            return true;
                        return (value != null);
                      default:
                        return true;
                    }
                  }
                // Same pattern as ItemValues, but an Edit requires a value only for InputType
                // Descriptions.
                case "ItemDescriptions":
                  {
                    ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
Genexus.Common.Properties.ATT.DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom");
switch (controlType)
                    {
                    case ControlType_Enum.Edit:
                        if (propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.InputType_Enum>("InputType") == Genexus.Common.Properties.ATT.InputType_Enum.Descriptions)
                            return (value != null);
                        return true;
                    case ControlType_Enum.DynamicComboBox:
                        if (dataSourceFrom == Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider)
                            return true;
                        return (value != null);
                    default:
                        return true;
                    }
                  }
                case "DataProviderItemValues":
                  {
                    Genexus.Common.Properties.ATT.DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom");
                    // Values count as valid when the data source is not a data provider or when no
                    // name was entered; only a non-null name is checked against the provider.
                    if (dataSourceFrom != Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider || value == null)
                        return true;
                    // When DataProvider is unset or does not resolve to a DataProvider, the helper
                    // receives null and accepts the value.
                    return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, false);
                  }
                case "DataProviderItemDescriptions":
                  {
                    Genexus.Common.Properties.ATT.DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom");
                    if (dataSourceFrom != Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider || value == null)
                        return true;
                    // Checks the description name against the same output SDT items as the item
                    // values case.
                    return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, true);
                  }
      }

      // Unlike the other resolvers, this message is formatted with the property name only, not the
      // node Path.
      throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECUnableToValidateProperty, propertyName));
    }

    #endregion

    #region GetDataType
    /// <summary>
    /// Returns true when no data provider is given. Otherwise it resolves the provider's OutputSDT
    /// reference through FormDesignerPart.Model and looks the name up in the SDT structure's root.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
private bool SDTDataProviderContainsItem(Artech.Genexus.Common.Objects.DataProvider dataProvider, object value, bool searchOnlyChar)
    {
      if (dataProvider == null)
        return true;
      else
      { 
        // value.ToString() is the lookup key, so a name such as "Code" matches when GetItem on the
        // root finds an item of that name.
        bool retVal = (dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model) as Artech.Genexus.Common.Objects.SDT).SDTStructure.Root.GetItem(value.ToString()) != null;
        return retVal;
      }
    }
    /// <summary>
    /// A null reference gives null without touching the model. The as cast also gives null when the
    /// resolved object is not a DataProvider, and callers treat that the same as no provider.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
private Artech.Genexus.Common.Objects.DataProvider KBObjectReferenceToDataProvider(Artech.
Architecture.Common.Objects.KBObjectReference objectReference)
    {
      if (objectReference == null)
        return null;
      else
        return objectReference.GetKBObject(FormDesignerPart.Model) as Artech.Genexus.Common.Objects.DataProvider;
    }
    /// <summary>
    /// Scans the items GetItems returns from the output SDT's root, in that order, and returns the
    /// Name of the first one that is a leaf and has exactly the requested type. It returns null
    /// when none matches.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
private object GetFirstSDTItemByType(Artech.Genexus.Common.Objects.DataProvider dataProvider, Genexus.Common.eDBType type)
    {
      foreach (var item in (dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model) as Artech.Genexus.Common.Objects.SDT).SDTStructure.Root.GetItems<Artech.Genexus.Common.Parts.SDT.SDTItem>()) {
        // Group items are skipped even when their Type matches, so only leaves can become field
        // names.
        if (item.Type != type || !item.IsLeafItem)
          continue;
        else
          return item.Name;
      }
      return null;
    }
    /// <summary>
    /// Reads the data type of the node the control belongs to: an attribute node's attribute type,
    /// or the type of the object a variable node is based on.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
private Artech.Genexus.Common.eDBType GetDataType(Artech.K2B.ObjectDesigner.UDM.BaseDesignerNode node)
    {
      // AttributeNode is tested first. Any node of another kind falls through to the exception
      // rather than yielding a default type.
      if (node is AttributeNode)
        return ((node as AttributeNode).Attribute.GetKBObject(FormDesignerPart.Model) as Artech.Genexus.Common.Objects.Attribute).Type;
      else if (node is VariableNode)
        return (node as VariableNode).BasedOn.GetTypedObject(FormDesignerPart.Model).Type;
      else
        throw new SDPanelDesignerException(LanviRa.Resources.Messages.PELRETECErrorInGetNodeDataType);
    }
    #endregion

    #region SetProperties

    /// <summary>
    /// Writes the exported settings into properties. The ControlType text is added first, then the
    /// keys of the one helper matching ControlType. Dictionary.Add throws ArgumentException on an
    /// existing key, so the dictionary must not already hold any of these keys, and calling this
    /// twice on the same dictionary fails.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal void SetControlInfoProperties(Dictionary<string, object> properties)
    {
      // An unlisted ControlType stores null under this key, because Dictionary allows null values.
      properties.Add("ControlType", GetControlTypeValue(ControlType));
      // A ControlType without a case here adds nothing beyond the ControlType key.
      switch(ControlType)
      {
      case ControlType_Enum.ComboBox:
        SetComboBoxControlInfo(ref properties);
        break;
      case ControlType_Enum.CheckBox:
        SetCheckBoxControlInfo(ref properties);
        break;
      case ControlType_Enum.RadioButton:
        SetRadioButtonControlInfo(ref properties);
        break;
      case ControlType_Enum.DynamicComboBox:
        SetDynamicComboBoxControlInfo(ref properties);
        break;
      case ControlType_Enum.Edit:
        SetEditControlInfo(ref properties);
        break;
      }
      
    }

    /// <summary>
    /// Maps the enum to the display text stored under the ControlType key, for example
    /// DynamicComboBox to "Dynamic Combo Box".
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
        }

        // Reached only for a value not listed above, which is exported as null.
        return null;
    }

    /// <summary>
    /// Writes every option a dynamic combo can carry: data source, provider and parameters, item
    /// fields, filters, and the always-present sort, filter operator and empty-item entries.
    /// InputType and FilterOperator are written even though IsVisibleProperty hides them for this
    /// type.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
private void SetDynamicComboBoxControlInfo(ref Dictionary<string, object> properties)
    {
      //SDTControl properties 
        properties.Add("InputType", (int)InputType);

        // DataSourceFrom is exported as text, and any value other than these two adds no
        // DataSourceFrom key.
        if (DataSourceFrom == Genexus.Common.Properties.ATT.DataSourceFrom_Enum.Attributes)
            properties.Add("DataSourceFrom", "Attributes");
        else if (DataSourceFrom == Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider)
            properties.Add("DataSourceFrom", "DataProvider");

        // The provider name is looked up by EntityKey in FormDesignerPart.Model and written
        // whenever a reference is set, whatever DataSourceFrom says.
        if (DataProvider != null)
            properties.Add("DataProvider", KBObject.Get(FormDesignerPart.Model, DataProvider.EntityKey).Name);
        if (Parameters != null)
            properties.Add("DataProviderParameters", Parameters.Data);

        //Control Value properties
        if (ItemValues != null)
            properties.Add("ControlItemValues", KBObject.Get(FormDesignerPart.Model, ItemValues.ObjKey).Name);
        // Item values are written for any non-null reference, but descriptions only when they are
        // based on an attribute.
        if (ItemDescriptions != null && ItemDescriptions.BasedOn == Artech.K2B.ObjectDesigner.Types.BasedOnType.Attribute)
            properties.Add("ControlItemDescription", KBObject.Get(FormDesignerPart.Model, ItemDescriptions.ObjKey).Name);
        // The provider field names are written as the raw strings the user or GetDefaultValue set,
        // without checking them against the SDT here.
        if (DataProviderItemValues != null)
            properties.Add("DPItemValuesFieldSpecifier", DataProviderItemValues);
        if (DataProviderItemDescriptions != null)
            properties.Add("DPItemDescriptionFieldSpecifier", DataProviderItemDescriptions);

        //Filter properties
        if (Conditions != null)
            properties.Add("ControlWhere", Conditions.Data);
        if (InstantiatedAttributes != null)
            properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data);

        // These four keys are added unconditionally. EmptyItemText is added even when EmptyItem is
        // false, and may be null.
        properties.Add("FilterOperator", (int)FilterOperator);
        properties.Add("ControlSortDescription", SortDescriptions);
        properties.Add("AddEmptyItem", EmptyItem);
        properties.Add("EmptyItemText", EmptyItemText);
        }

    /// <summary>
    /// Writes the title when set, the empty-item flag, the empty-item text only when that flag is
    /// true, and the static Values converted to a string by their TypeDescriptor converter.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
private void SetComboBoxControlInfo(ref Dictionary<string, object> properties)
    {
      //SDTControl properties
            if (ControlTitle != null)
              properties.Add("ControlTitle", ControlTitle);
            // AddEmptyItem is always present, so consumers see an explicit false rather than a
            // missing key.
            properties.Add("AddEmptyItem", EmptyItem);
            if (EmptyItem)
            {
              properties.Add("EmptyItemText", EmptyItemText);
            }
            //Control Value properties
            if (Values != null)
              properties.Add("ControlValues", 
TypeDescriptor.GetConverter(Values).ConvertToString(Values));

        }

    /// <summary>
    /// Writes the optional title and both check values. The check values are added even when null,
    /// since the non-empty rule lives in IsValid, not here.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
private void SetCheckBoxControlInfo(ref Dictionary<string, object> properties)
    {
      //SDTControl properties
            if (ControlTitle != null)
              properties.Add("ControlTitle", ControlTitle);
        //Control Value properties
            properties.Add("ControlCheckValue", CheckedValue);
            properties.Add("ControlUnCheckValue", UncheckValue);

        }

    /// <summary>
    /// Same shape as the ComboBox exporter, plus ControlDirection. The title is written when set,
    /// even though IsVisibleProperty also shows it here.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
private void SetRadioButtonControlInfo(ref Dictionary<string, object> properties)
    {
      //SDTControl properties
            if (ControlTitle != null)
              properties.Add("ControlTitle", ControlTitle);
            //Control Value properties
            if (Values != null)
              properties.Add("ControlValues", 
TypeDescriptor.GetConverter(Values).ConvertToString(Values));
            // RadioDirection is exported as its integer enum value.
            properties.Add("ControlDirection", (int)RadioDirection);
            properties.Add("AddEmptyItem", EmptyItem);
            if (EmptyItem)
              properties.Add("EmptyItemText", EmptyItemText);
    }

    /// <summary>
    /// Writes suggest, input and filter settings. Suggest is exported as the integer under
    /// EditAutocomplete, and FilterOperator, MaxItems, ControlSortDescription and CaseSensitive are
    /// added unconditionally, even when suggest is off.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
private void SetEditControlInfo(ref Dictionary<string, object> properties)
    {
      //SDTControl properties
            properties.Add("EditAutocomplete", (int)Suggest);
            properties.Add("InputType", (int)InputType);
            // Unlike the dynamic combo exporter, item values are written here only when based on
            // an attribute.
            if (ItemValues != null && ItemValues.BasedOn == Artech.K2B.ObjectDesigner.Types.BasedOnType.Attribute)
                properties.Add("ControlItemValues", KBObject.Get(FormDesignerPart.Model, ItemValues.ObjKey).Name);
            if (ItemDescriptions != null && ItemDescriptions.BasedOn == Artech.K2B.ObjectDesigner.Types.BasedOnType.Attribute)
                properties.Add("ControlItemDescription", KBObject.Get(FormDesignerPart.Model, ItemDescriptions.ObjKey).Name);
            // Conditions whose Data is empty or only whitespace are left out, so no ControlWhere
            // key appears for them.
            if (Conditions != null && !string.IsNullOrEmpty(Conditions.Data.Trim()))
              properties.Add("ControlWhere", Conditions.Data);
            if (InstantiatedAttributes != null)
              properties.Add("ControlRestrictedBy", 
InstantiatedAttributes.Data);
            properties.Add("FilterOperator", (int)FilterOperator);
            // SuggestMaxItems is exported under the shorter key MaxItems.
            properties.Add("MaxItems", SuggestMaxItems);
            properties.Add("ControlSortDescription", SortDescriptions);
            properties.Add("CaseSensitive", CaseSensitive);
        }

    #endregion

    #region IGetTypedObject Members

    /// <summary>
    /// Returns the typed object behind the parent, giving null when the parent variable has no
    /// BasedOn or the parent attribute node has no Attribute. Any other parent kind throws
    /// SDPanelDesignerException.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public Genexus.Common.ITypedObject GetTypedObject()
    {
      if (Parent is VariableNode)
      {
        if ((Parent as VariableNode).BasedOn == null)
          return null;
        // The as cast yields null when the object found by ObjKey does not implement ITypedObject.
        return KBObject.Get(FormDesignerPart.Model, (Parent as VariableNode).BasedOn.ObjKey) as Genexus.Common.ITypedObject;
      }
      else if (Parent is AttributeNode)
      {
        if ((Parent as AttributeNode).Attribute == null)
          return null;
        // Resolves the attribute reference through FormDesignerPart.Model, the same way
        // GetDataType does.
        return (Parent as AttributeNode).Attribute.GetKBObject(FormDesignerPart.Model) as Genexus.Common.ITypedObject;
      }
      else
        throw new SDPanelDesignerException(LanviRa.Resources.Messages.PELRETECUnableToGetTypeInformationControlInfo);
    }

    #endregion

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override int GetHelpPageId()
    {
      // A constant, so every ControlInfo node reports the same help page.
      return 20028; 
    }
  }
}
