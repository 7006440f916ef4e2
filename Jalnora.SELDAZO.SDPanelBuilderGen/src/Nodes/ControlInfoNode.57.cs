/*
 * Describes how a field's input control is set up in the panel designer (edit, check box, combo
 * box, dynamic combo box or radio button) and turns those settings into key-value widget
 * properties. Every property is stored in the node's property bag under a string key equal to its
 * name. The resolver attributes on each property list the sibling properties it depends on, and
 * the designer calls IsVisibleProperty, IsValid and GetDefaultValue with those same names, so a
 * rename has to be made in all of these places. During generation, SetControlInfoProperties writes
 * the control type label and then hands the same dictionary to one builder method for that control
 * type. Type information and defaults come from the parent node, which must be a VariableNode or
 * an AttributeNode.
 */
using System ;
using System.Collections.Generic;
using System.ComponentModel ;
using System.Data ;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Properties;
using Artech.Common.Helpers.Structure;
using Artech.Udm.Framework;
using LanviRa.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen.Support;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
  [NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(Icons), InternalNameVisible= false, ImageProperties="ControlType")]
  public partial class ControlInfoNode : BaseDesignerNode , INodeIsVisibleProperty, INodeValidProperty, INodeGetDefaultValue, IGetTypedObject
  {
    #region global properties

    /// <summary>
    /// Master switch for the node: almost every visibility and validity rule below reads this value
    /// from the bag, and SetControlInfoProperties uses it to choose which builder fills the widget
    /// dictionary.
    /// </summary>
    [NodePropertyDefinition]
		[Category ( "Control Info" )]
		[Description ( "" )]
		public ControlType_Enum ControlType 
		{
			get {
				// The bag key must match the property name exactly, because the resolver methods
				// read sibling values through the bag using these same strings.
				return GetPropertyValue<ControlType_Enum>("ControlType");
			}
			set { 
				SetPropertyValue("ControlType", (object)value);
			}
		}

    /// <summary>
    /// Shown only for Edit controls; any value other than No makes ItemValues, SortDescriptions,
    /// FilterOperator, CaseSensitive and SuggestMaxItems visible, and makes ItemValues required.
    /// </summary>
    [NodePropertyDefinition]
    [DefaultValue(ATT.Suggest_Enum.No)]
    [BaseDesignerNodeVisibleResolver("ControlType")]
		[Category ( "Control Info" )]
		public ATT.Suggest_Enum Suggest 
		{
			get {
				return GetPropertyValue<ATT.Suggest_Enum>("Suggest");
			}
			set { 
				SetPropertyValue("Suggest", (object)value);
			}
		}

    /// <summary>
    /// Shown only for Edit controls; the Descriptions value makes ItemValues and ItemDescriptions
    /// visible and required, and shows Conditions and InstantiatedAttributes.
    /// </summary>
    [NodePropertyDefinition]
    [BaseDesignerNodeVisibleResolver("ControlType")]
		[Category ( "Control Info" )]
		public ATT.InputType_Enum InputType 
		{
			get {
				return GetPropertyValue<ATT.InputType_Enum>("InputType");
			}
			set { 
				SetPropertyValue("InputType", (object)value);
			}
		}

    /// <summary>
    /// Shown only for DynamicComboBox; choosing DataProvider hides ItemValues and ItemDescriptions
    /// and shows DataProvider, Parameters and the two DataProvider item properties instead.
    /// </summary>
    [NodePropertyDefinition]
    [DefaultValue(ATT.DataSourceFrom_Enum.Attributes)]
    [BaseDesignerNodeVisibleResolver("ControlType")]
		[Category ( "Control Info" )]
		public ATT.DataSourceFrom_Enum DataSourceFrom 
		{
			get {
				return GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
			}
			set { 
				SetPropertyValue("DataSourceFrom", (object)value);
			}
		}

		/// <summary>
		/// The reference is limited to DataProvider objects and is turned into an object through
		/// KBObjectReferenceToDataProvider; its output SDT supplies the item names used as defaults
		/// and validated against.
		/// </summary>
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(DataProvider))]
    [Category ( "Control Info" )]
    [BaseDesignerNodeVisibleResolver("DataSourceFrom")]
		public KBObjectReference DataProvider 
		{
			get {
				return GetPropertyValue<KBObjectReference>("DataProvider");
			}
			set { 
				SetPropertyValue("DataProvider", value);
			}
		}

    /// <summary>
    /// Visible only for a DynamicComboBox whose source is DataProvider; its Data text is emitted as
    /// DataProviderParameters.
    /// </summary>
    [NodePropertyDefinition]
    [BaseDesignerNodeVisibleResolver("ControlType:DataSourceFrom")]
		[Category ( "Control Info" )]
		public ObjectParametersType Parameters 
		{
			get {
				return GetPropertyValue<ObjectParametersType>("Parameters");
			}
			set { 
				SetPropertyValue("Parameters", (object)value);
			}
		}

    /// <summary>
    /// The OnParentChange default resolver makes GetDefaultValue copy the attribute behind the
    /// parent variable; it is required whenever it is visible.
    /// </summary>
    [NodePropertyDefinition]
		[BaseDesignerNodeValidResolver("ControlType:Suggest:InputType:DataSourceFrom")]
    [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
    [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
    [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[Category ( "Control Info" )]
    public BasedOnReference ItemValues 
		{
			get {
				return GetPropertyValue<BasedOnReference>("ItemValues");
			}
			set { 
				SetPropertyValue("ItemValues", value);
			}
		}

    /// <summary>
    /// Required under the same conditions that make it visible; emitted as ControlItemDescription
    /// only when it refers to an attribute.
    /// </summary>
    [NodePropertyDefinition]
    [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[Category ( "Control Info" )]
    public BasedOnReference ItemDescriptions 
		{
			get {
				return GetPropertyValue<BasedOnReference>("ItemDescriptions");
			}
			set { 
				SetPropertyValue("ItemDescriptions", value);
			}
		}

		/// <summary>
		/// Holds the name of a leaf item in the data provider's output SDT; it defaults to the
		/// first leaf whose type matches the parent field, and IsValid rejects names that are not
		/// found in the SDT.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
    [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
    [BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
    [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[Description("ItemValues")]
		[Category ( "Control Info" )]
		public string DataProviderItemValues 
		{
			get {
				return GetPropertyValue<string>("DataProviderItemValues");
			}
			set { 
				SetPropertyValue("DataProviderItemValues", (object)value);
			}
		}
		
		/// <summary>
		/// Holds a leaf item name from the output SDT; it defaults to the first VARCHAR leaf,
		/// whatever the parent's type.
		/// </summary>
		[NodePropertyDefinition]
    [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
    [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[Description("ItemDescriptions")]
		[Category ( "Control Info" )]
		public string DataProviderItemDescriptions 
		{
			get {
				return GetPropertyValue<string>("DataProviderItemDescriptions");
			}
			set { 
				SetPropertyValue("DataProviderItemDescriptions", (object)value);
			}
		}
    
		/// <summary>
		/// Defaults to true; shown for every DynamicComboBox and for Edit controls with suggest on,
		/// and both builders emit it as ControlSortDescription.
		/// </summary>
		[NodePropertyDefinition]
    [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
    [DefaultValue(true)]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
    [Category ( "Control Info" )]
    public bool SortDescriptions 
		{
			get {
				return GetPropertyValue<bool>("SortDescriptions");
			}
			set { 
				SetPropertyValue("SortDescriptions", (object)value);
			}
		}

    /// <summary>
    /// Emitted as an integer enum value by both the edit and the dynamic combo builders, even
    /// though it is shown only for Edit controls with suggest.
    /// </summary>
    [NodePropertyDefinition]
    [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
    [DescriptionHelper("Filter operator used to select suggest options.")]
		[Category ( "Control Info" )]
    public ATT.FilterOperator_Enum FilterOperator 
		{
			get {
				return GetPropertyValue<ATT.FilterOperator_Enum>("FilterOperator");
			}
			set { 
				SetPropertyValue("FilterOperator", (object)value);
			}
		}

    [NodePropertyDefinition]
    [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
    [DescriptionHelper("Suggest is case-sensitive (edits with suggest only).")]
		[Category ( "Control Info" )]
    public bool CaseSensitive 
		{
			get {
				return GetPropertyValue<bool>("CaseSensitive");
			}
			set { 
				SetPropertyValue("CaseSensitive", (object)value);
			}
		}

    /// <summary>
    /// Defaults to 5 and is emitted by the edit builder under the key MaxItems.
    /// </summary>
    [NodePropertyDefinition]
    [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
    [DescriptionHelper("Maximum number of records used in suggest")]
    [DefaultValue(5)]
		[Category ( "Control Info" )]
    public int SuggestMaxItems 
		{
			get {
				return GetPropertyValue<int>("SuggestMaxItems");
			}
			set { 
				SetPropertyValue("SuggestMaxItems", (object)value);
			}
		}

    /// <summary>
    /// Shown for DynamicComboBox, ComboBox and RadioButton; when it is true, the combo and radio
    /// builders also emit EmptyItemText.
    /// </summary>
    [NodePropertyDefinition]
    [BaseDesignerNodeVisibleResolver("ControlType")]
    [DefaultValue(false)]
    [DescriptionHelper("Use an special \"empty\" item in dynamic combo and dynamic listboxes.")]
		[Category ( "Control Info" )]
    public bool EmptyItem 
		{
			get {
				return GetPropertyValue<bool>("EmptyItem");
			}
			set { 
				SetPropertyValue("EmptyItem", (object)value);
			}
		}

    /// <summary>
    /// The default text depends on whether the parent is a filter; see GetDefaultValue.
    /// </summary>
    [NodePropertyDefinition]
    [BaseDesignerNodeVisibleResolver("ControlType:EmptyItem")]
    [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
    [DescriptionHelper("Text of the \"empty item\" (when EmptyItem is true).")]
		[Category ( "Control Info" )]
		public string EmptyItemText 
		{
			get {
				return GetPropertyValue<string>("EmptyItemText");
			}
			set { 
				SetPropertyValue("EmptyItemText", (object)value);
			}
		}

    /// <summary>
    /// Shown only for CheckBox and RadioButton; the combo box, check box and radio builders emit it
    /// whenever it is non-null.
    /// </summary>
    [NodePropertyDefinition]
    [BaseDesignerNodeVisibleResolver("ControlType")]
		[Category ( "Control Info" )]
		public string ControlTitle 
		{
			get {
				return GetPropertyValue<string>("ControlTitle");
			}
			set { 
				SetPropertyValue("ControlTitle", (object)value);
			}
		}

    /// <summary>
    /// Must be a non-empty string when the control is a CheckBox; for any other control type it
    /// always passes validation.
    /// </summary>
    [NodePropertyDefinition]
    [BaseDesignerNodeValidResolver("ControlType")]
    [BaseDesignerNodeVisibleResolver("ControlType")]
		[Category ( "Control Info" )]
		public string CheckedValue 
		{
			get {
				return GetPropertyValue<string>("CheckedValue");
			}
			set { 
				SetPropertyValue("CheckedValue", (object)value);
			}
		}

    [NodePropertyDefinition]
    [BaseDesignerNodeValidResolver("ControlType")]
    [BaseDesignerNodeVisibleResolver("ControlType")]
		[Category ( "Control Info" )]
		public string UncheckValue 
		{
			get {
				return GetPropertyValue<string>("UncheckValue");
			}
			set { 
				SetPropertyValue("UncheckValue", (object)value);
			}
		}
		
    /// <summary>
    /// Emitted as the integer value ControlDirection by the radio button builder only.
    /// </summary>
    [NodePropertyDefinition]
    [BaseDesignerNodeVisibleResolver("ControlType")]
    [DefaultValue(SDTITEM.RadioDirection_Enum.Vertical)]
		[Category ( "Control Info" )]
		public ATT.RadioDirection_Enum RadioDirection 
		{
			get {
				return GetPropertyValue<ATT.RadioDirection_Enum>("RadioDirection");
			}
			set { 
				SetPropertyValue("RadioDirection", (object)value);
			}
		}

    /// <summary>
    /// The free-text Data is emitted as ControlWhere; the edit builder skips blank text, while the
    /// dynamic combo builder emits any non-null value.
    /// </summary>
    [NodePropertyDefinition]
    [BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]
		[Category ( "Control Info" )]
		public Jalnora.Genexus.Common.CustomTypes.ConditionType Conditions 
		{
			get {
				return GetPropertyValue<Jalnora.Genexus.Common.CustomTypes.ConditionType>("Conditions");
			}
			set { 
				SetPropertyValue("Conditions", (object)value);
			}
		}

    /// <summary>
    /// The Data is emitted as ControlRestrictedBy by both the edit and the dynamic combo builders.
    /// </summary>
    [NodePropertyDefinition]
    [BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]
		[Category ( "Control Info" )]
    public ParseAttributesList InstantiatedAttributes 
		{
			get {
				return GetPropertyValue<ParseAttributesList>("InstantiatedAttributes");
			}
			set { 
				SetPropertyValue("InstantiatedAttributes", value);
			}
		}

    /// <summary>
    /// Static item list for ComboBox and RadioButton; it is serialized to a string through its
    /// TypeDescriptor converter when emitted.
    /// </summary>
    [NodePropertyDefinition]
    [BaseDesignerNodeVisibleResolver("ControlType")]
    [Category ( "Control Info" )]
		public CT_GXTXVAL_type Values
		{
			get {
				return GetPropertyValue<CT_GXTXVAL_type>("Values");
			}
			set {
				SetPropertyValue("Values", (object)value);
			}
		}
    #endregion global properties

		#region BaseDesignerNode

    /// <summary>
    /// Returns true for every name it handles, even when the resolved value is null, and throws for
    /// any other name. The properties bag is where it reads the current DataProvider reference.
    /// </summary>
    public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value) 
    {
      DataProvider dataProvider;
      if (propertyName == "ItemValues") 
			{
        // A default exists only when the parent is a variable based on an attribute; for example,
        // a variable based on an attribute gets a BasedOnReference to that attribute's key.
        VariableNode node = Parent as VariableNode;
        if (node != null && node.BasedOn != null && node.BasedOn.BasedOn == BasedOnType.Attribute) 
				{
          value = new BasedOnReference(node.BasedOn.ObjKey);
          return true;
        } 
				else 
				{
          // Returning true with null still reports the default as resolved, so the property simply
          // stays empty.
          value = null;
          return true;
        }
      }
      else if (propertyName == "EmptyItemText")
      {
        // A filter parent gets the GX_AllItems text; any other parent gets GX_EmptyItemText.
        value = (Parent is FilterNode) ? "GX_AllItems" : "GX_EmptyItemText";
        return true;
      }
      else if (propertyName == "DataProviderItemValues")
      {
        dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));

        value = null;
        // This guard comes before GetDataType, which dereferences the variable's BasedOn and would
        // fail when it is null.
        if (dataProvider == null || (Parent is VariableNode && (Parent as VariableNode).BasedOn == null))
          return true;
        // GetDataType throws if the parent is neither an attribute node nor a variable node.
        eDBType type = GetDataType(Parent as BaseDesignerNode);
        // For example, with a VARCHAR parent and output SDT leaves Id and then Name, where Name is
        // the first VARCHAR leaf, the default becomes "Name"; if no leaf matches, the value stays
        // null.
        value = GetFirstSDTItemByType(dataProvider, type);
        return true;
      }
      else if (propertyName == "DataProviderItemDescriptions")
      {
        dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
        value = null;
        if (dataProvider != null)
          value = GetFirstSDTItemByType(dataProvider, eDBType.VARCHAR);
        return true;
      }

      // Reached for any property that declares a default resolver but has no branch above.
      throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
    }

    /// <summary>
    /// Each case computes visibility again from the current bag values, so the result follows edits
    /// to ControlType, Suggest, InputType, DataSourceFrom and EmptyItem at once; unknown names
    /// throw.
    /// </summary>
    public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag) 
    { 
      switch ( propertyName )
			{
				case "ControlTitle":
          // The title appears only for CheckBox and RadioButton.
          return (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.CheckBox || 
                  propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.RadioButton);
        case "Suggest":
        case "InputType":
          return (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit);
        case "DataSourceFrom":
          return (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox);
        case "DataProvider":
        case "Parameters":
          // Both conditions must hold: a DynamicComboBox whose source is DataProvider.
          ControlType_Enum control = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
          return (propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom") == ATT.DataSourceFrom_Enum.DataProvider && control == ControlType_Enum.DynamicComboBox);
        case "ItemValues":
          ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
          // For example, Edit with Suggest No and InputType Descriptions is visible, while
          // DynamicComboBox with source DataProvider is hidden; IsValid repeats this same test.
          return  ((controlType == ControlType_Enum.Edit &&
                   (propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.No || propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions)) ||
                  (controlType == ControlType_Enum.DynamicComboBox && propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom") != ATT.DataSourceFrom_Enum.DataProvider));
        case "ItemDescriptions":
          ControlType_Enum descriptionsControl = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
          // Unlike ItemValues, Suggest alone does not show descriptions for an Edit; InputType
          // must be Descriptions.
          return ((descriptionsControl == ControlType_Enum.Edit && propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions) ||
                  (descriptionsControl == ControlType_Enum.DynamicComboBox && propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom") != ATT.DataSourceFrom_Enum.DataProvider));
        case "DataProviderItemValues":
        case "DataProviderItemDescriptions":
          // Exactly the opposite dynamic combo case from ItemValues and ItemDescriptions, so only
          // one pair of item properties is visible at a time.
          return (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox && propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom") == ATT.DataSourceFrom_Enum.DataProvider );
        case "SortDescriptions":
          // Every DynamicComboBox shows this, whatever its data source; an Edit shows it only with
          // suggest on.
          return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox ||
                 (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit && propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.No);
        case "CheckedValue":
        case "UncheckValue":
          return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.CheckBox;
        case "RadioDirection":
          return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.RadioButton;
        case "Conditions":
        case "InstantiatedAttributes":
          ControlType_Enum conditionsControl = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
          // Shown for any DynamicComboBox, and for an Edit under the same suggest-or-descriptions
          // test used for ItemValues.
          return (conditionsControl == ControlType_Enum.DynamicComboBox || 
                  (conditionsControl == ControlType_Enum.Edit &&
                   (propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.No || propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions)));
        case "FilterOperator":
        case "CaseSensitive":
        case "SuggestMaxItems":
          return (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit && propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.No);
        case "EmptyItem":
          ControlType_Enum emptyItemControl = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
          // The empty item applies only to list-style controls: both combo types and radio
          // buttons.
          return (emptyItemControl == ControlType_Enum.DynamicComboBox || emptyItemControl == ControlType_Enum.ComboBox || emptyItemControl == ControlType_Enum.RadioButton);
        case "EmptyItemText":
          ControlType_Enum emptyItemTextControl = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
          // Needs EmptyItem to be true as well as a list-style control type.
          return (propertyBag.GetPropertyValue<bool>("EmptyItem") && 
                  (emptyItemTextControl == ControlType_Enum.DynamicComboBox || emptyItemTextControl == ControlType_Enum.ComboBox || emptyItemTextControl == ControlType_Enum.RadioButton));
        case "Values":
          return (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.ComboBox ||
                  propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.RadioButton);
        default :
          // Any property that names this node as its visible resolver must have a case here, or
          // showing it throws.
          throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
      }
    }

		/// <summary>
		/// Only checks that required values are present, or that DataProvider item names exist;
		/// properties in a hidden state always pass. Unknown names throw.
		/// </summary>
		public bool IsValid(string propertyName, IPropertyBag propertyBag, object value) 
    {
      switch (propertyName)
      {
        case "ItemValues":
          ControlType_Enum valuesControl = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
          // The same condition as in IsVisibleProperty, so ItemValues is required exactly when it
          // is shown.
          if ((valuesControl == ControlType_Enum.Edit &&
               (propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.No || propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions)) ||
              (valuesControl == ControlType_Enum.DynamicComboBox && propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom") != ATT.DataSourceFrom_Enum.DataProvider))
            return value != null;
          return true;
				case "ItemDescriptions":
          ControlType_Enum descriptionsControl = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
          if ((descriptionsControl == ControlType_Enum.Edit && propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions) ||
              (descriptionsControl == ControlType_Enum.DynamicComboBox && propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom") != ATT.DataSourceFrom_Enum.DataProvider))
            return value != null;
          return true;
        case "DataProviderItemValues":
          // Only the data source is checked here, not the control type, so any control whose
          // DataSourceFrom is not DataProvider passes at once.
          if (propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom") != ATT.DataSourceFrom_Enum.DataProvider)
						  return true;
          // A null name is accepted; a non-null name must exist in the data provider's output SDT.
          if (value != null)
            return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, false);
        	else
						  return true;
        case "DataProviderItemDescriptions":
          if (propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom") != ATT.DataSourceFrom_Enum.DataProvider)
						  return true;
          if (value != null)
            return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, true);
        	else
						  return true;
        case "CheckedValue" :
        case "UncheckValue":
          ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
          // The value is read with an as string cast, so a non-string value counts as empty and
          // fails for a CheckBox.
          if (controlType == ControlType_Enum.CheckBox)
            return !string.IsNullOrEmpty(value as string);
          return true;
				default:
          // Reached for any property that names this node as its valid resolver but has no case
          // here.
          throw new SDPanelDesignerException(string.Format(Messages.PELRETECUnableToValidateProperty, propertyName));
      }
    }

    /// <summary>
    /// Returns true when no data provider is set, so a name cannot be rejected before a provider is
    /// chosen.
    /// </summary>
    private bool SDTDataProviderContainsItem(DataProvider dataProvider, object value, bool searchOnlyChar)
    {
      if (dataProvider == null)
        return true;
      else
      {
        // Looks the name up with value.ToString() among the root items of the provider's output
        // SDT.
        return    ((dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model) as SDT)
                     .SDTStructure
                     .Root)
                     .GetItem(value.ToString()) != null;
      }
    }

    /// <summary>
    /// Returns null for a null reference, and also when the referenced object is not a
    /// DataProvider, because of the as cast.
    /// </summary>
    private DataProvider KBObjectReferenceToDataProvider(KBObjectReference objectReference)
    {
      if (objectReference == null)
        return null;

      return objectReference.GetKBObject(FormDesignerPart.Model) as DataProvider;
    }

    /// <summary>
    /// Search for first sdt item by type in dataProvider output sdt
    /// </summary>
    /// <param name="dataProvider"></param>
    /// <param name="type"></param>
    /// <returns></returns>
    private object GetFirstSDTItemByType(DataProvider dataProvider, eDBType type)
    {
      // Walks the root items of the output SDT in order and considers only leaf items; the first
      // leaf of the requested type wins, and its name is returned, not the item.
      foreach (SDTItem item in (dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model) as SDT).SDTStructure.Root.GetItems<SDTItem>())
      {
        if (item.IsLeafItem)
        {
          if (item.Type == type)
            return item.Name;
        }
      }
      // Null when no leaf of the requested type exists, which leaves the default empty.
      return null;
    }

    /// <summary>
    /// return attribute data type (char, numeric, date ...) based on node
    /// </summary>
    /// <param name="node"></param>
    /// <returns></returns>
    private eDBType GetDataType(BaseDesignerNode node)
    {
      // The type comes from the parent: an attribute node gives its attribute's type, a variable
      // node gives the type of the object its BasedOn refers to, and anything else throws.
      if (node is AttributeNode)
        return ((node as AttributeNode).Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type;
      else if (node is VariableNode)
        return (node as VariableNode).BasedOn.GetTypedObject(FormDesignerPart.Model).Type;
      else
        throw new SDPanelDesignerException(Messages.PELRETECErrorInGetNodeDataType);
    }

    #endregion BaseDesignerNode

    #region SD Panel Builder Generation

    /// <summary>
    /// set widget properties used in gavascript (key-value) to build widget            
    /// </summary>
    internal void SetControlInfoProperties(Dictionary<string, object> properties)
    {
      // Dictionary.Add throws on a duplicate key, so the caller must pass a dictionary without
      // these keys, and each builder adds each key at most once.
      properties.Add("ControlType", GetControlTypeValue(ControlType));

      // A control type with no case here adds only the ControlType entry, whose label is null from
      // GetControlTypeValue.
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
        default :
          break;
      }
    }

    /// <summary>
    /// Get control type value based on property ControlType
    /// e.g : DynamicComboBox = > Dynamic Combo Box
    /// </summary>
    private string GetControlTypeValue(ControlType_Enum controlType_Enum)
    {
      // Maps each enum member to a label with spaces; any other value gives null.
      switch (controlType_Enum)
      {
        case ControlType_Enum.CheckBox: return "Check Box";
        case ControlType_Enum.ComboBox: return "Combo Box";
        case ControlType_Enum.DynamicComboBox: return "Dynamic Combo Box";
        case ControlType_Enum.Edit: return "Edit";
        case ControlType_Enum.RadioButton: return "Radio Button";
        default: return null;
      }
    }

    /// <summary>
    /// set dynamic combo box control info
    /// </summary>
    /// <param name="properties">key-value pair used to create widget</param>
    private void SetDynamicComboBoxControlInfo(ref Dictionary<string, object> properties)
    {
      // InputType is emitted as its integer enum value.
      properties.Add("InputType", (int)InputType);

      // The source is written as text; a DataSourceFrom value other than these two adds no
      // DataSourceFrom key.
      if (DataSourceFrom == ATT.DataSourceFrom_Enum.Attributes)
      {
        properties.Add("DataSourceFrom", "Attributes");
      }
      else if (DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
      {
        properties.Add("DataSourceFrom", "DataProvider");
      }

      // The reference is resolved to its KB object and emitted by its Entity name, not by key.
      if (DataProvider != null)
        properties.Add("DataProvider", ((KBObject.Get(FormDesignerPart.Model, DataProvider.EntityKey) as Entity).Name));

      if (Parameters != null)
        properties.Add("DataProviderParameters", Parameters.Data);

      // Here ItemValues is emitted whenever it is set, while the edit builder also requires it to
      // refer to an attribute.
      if (ItemValues != null)
        properties.Add("ControlItemValues", ((KBObject.Get(FormDesignerPart.Model, ItemValues.ObjKey) as Entity).Name));

      if (ItemDescriptions != null && ItemDescriptions.BasedOn == BasedOnType.Attribute)
        properties.Add("ControlItemDescription", ((KBObject.Get(FormDesignerPart.Model, ItemDescriptions.ObjKey) as Entity).Name));

      if (DataProviderItemValues != null)
        properties.Add("DPItemValuesFieldSpecifier", DataProviderItemValues);

      if (DataProviderItemDescriptions != null)
        properties.Add("DPItemDescriptionFieldSpecifier", DataProviderItemDescriptions);

      // Condition text is emitted whenever Conditions is non-null, even if blank.
      if (Conditions != null)
        properties.Add("ControlWhere", Conditions.Data);

      if (InstantiatedAttributes != null)
        properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data);

      // These last four entries are always added, whatever the data source or EmptyItem.
      properties.Add("FilterOperator", (int)FilterOperator);

      properties.Add("ControlSortDescription", SortDescriptions);
    
      properties.Add("AddEmptyItem", EmptyItem);

      properties.Add("EmptyItemText", EmptyItemText);
    }

    private void SetComboBoxControlInfo(ref Dictionary<string, object> properties)
    {
      if (ControlTitle != null)
        properties.Add("ControlTitle", ControlTitle);

      properties.Add("AddEmptyItem", EmptyItem);

      // The empty item text is added only when EmptyItem is true, so the key is missing otherwise.
      if (((bool)EmptyItem))
        properties.Add("EmptyItemText", EmptyItemText);

      if (Values != null)
        properties.Add("ControlValues", System.ComponentModel.TypeDescriptor.GetConverter(Values).ConvertToString(Values));
    }

    /// <summary>
    /// Check and uncheck values are always added, even when null; IsValid is what requires them for
    /// a CheckBox.
    /// </summary>
    private void SetCheckBoxControlInfo(ref Dictionary<string, object> properties)
    {
      if (ControlTitle != null)
        properties.Add("ControlTitle", ControlTitle);

      properties.Add("ControlCheckValue", CheckedValue);
      properties.Add("ControlUnCheckValue", UncheckValue);
    }

    private void SetRadioButtonControlInfo(ref Dictionary<string, object> properties)
    {
      if (ControlTitle != null)
        properties.Add("ControlTitle", ControlTitle);

      if (Values != null)
        properties.Add("ControlValues", System.ComponentModel.TypeDescriptor.GetConverter(Values).ConvertToString(Values));

      // Direction and AddEmptyItem are always added; EmptyItemText follows only when EmptyItem is
      // true.
      properties.Add("ControlDirection", (int)RadioDirection);      
      properties.Add("AddEmptyItem", EmptyItem);

      if (((bool)EmptyItem))
        properties.Add("EmptyItemText", EmptyItemText);
    }

    /// <summary>
    /// Suggest is emitted under the key EditAutocomplete as its integer enum value.
    /// </summary>
    private void SetEditControlInfo(ref Dictionary<string, object> properties)
    {
      properties.Add("EditAutocomplete", (int)Suggest);

      properties.Add("InputType", (int)InputType);

      // Item references are emitted only when they refer to attributes, resolved to their entity
      // names.
      if (ItemValues != null && ItemValues.BasedOn == BasedOnType.Attribute)
        properties.Add("ControlItemValues", ((KBObject.Get(FormDesignerPart.Model, ItemValues.ObjKey) as Entity).Name));
      if (ItemDescriptions != null && ItemDescriptions.BasedOn == BasedOnType.Attribute)
        properties.Add("ControlItemDescription", ((KBObject.Get(FormDesignerPart.Model, ItemDescriptions.ObjKey) as Entity).Name));

      if (Conditions != null )
      {
        // Whitespace-only condition text is left out so that no empty ControlWhere is emitted.
        if (!string.IsNullOrEmpty(Conditions.Data.Trim()))
          properties.Add("ControlWhere", Conditions.Data);
      }

      if (InstantiatedAttributes != null)
        properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data);

      properties.Add("FilterOperator", (int)FilterOperator);

      properties.Add("MaxItems", SuggestMaxItems);

      properties.Add("ControlSortDescription", SortDescriptions);

      properties.Add("CaseSensitive", CaseSensitive);
    }

		/// <summary>
		/// Gives the type of the field the control is attached to, or null when the parent variable
		/// has no BasedOn or the parent attribute node has no attribute; other parents throw.
		/// </summary>
		public ITypedObject GetTypedObject()
    {
      if (Parent is VariableNode)
      {
        if ((Parent as VariableNode).BasedOn == null)
        {
          return null;
        }

        // The variable's type is the KB object its BasedOn key refers to, viewed as an
        // ITypedObject.
        return
          KBObject.Get(FormDesignerPart.Model, (Parent as VariableNode).BasedOn.ObjKey) as ITypedObject;
      }
      else if (Parent is AttributeNode)
      {
        if ((Parent as AttributeNode).Attribute == null)
        {
          return null;
        }
        return
          (Parent as AttributeNode).Attribute.GetKBObject(FormDesignerPart.Model) as ITypedObject;
      }
      else
        throw new SDPanelDesignerException(Messages.PELRETECUnableToGetTypeInformationControlInfo);
    }

    #endregion SD Panel DLL Generation

    #region Overrides of BaseDesignerNode

    /// <summary>
    /// Returns a fixed help page id for every ControlInfo node.
    /// </summary>
    public override int GetHelpPageId()
    {
      return 20028;
    }

    #endregion
  }
}
