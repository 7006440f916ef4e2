/*
 * Describes, inside the panel designer, how a parent attribute or variable is shown as an input
 * control: an edit, check box, combo box, dynamic combo box or radio button. Each typed property
 * reads and writes the node's property bag under its own name, and the resolver attributes on it
 * route visibility, validity and default questions to IsVisibleProperty, IsValid and
 * GetDefaultValue. Those three methods switch on the property name, read sibling values from the
 * bag they are given, and throw SDPanelDesignerException for names they do not handle.
 * SetControlInfoProperties later flattens the chosen control type's settings into a dictionary.
 * Helpers resolve object references through FormDesignerPart.Model, and type lookups need the
 * parent to be a VariableNode or AttributeNode.
 */
using System;
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Common.Properties;
using System.ComponentModel;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen.Types;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Exceptions;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, ImageProperties = "ControlType")]
	public partial class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, INodeGetDefaultValue, IGetTypedObject
	{
        
		/// <summary>
		/// ControlType is read first by nearly every resolver branch, so it decides which other
		/// properties are visible, checked and written out. Property names are the bag keys and
		/// must match the case labels in the resolver methods, which throw on names they do not
		/// handle.
		/// </summary>
		[Category("Control Info")]
        [Description("")]
		[NodePropertyDefinition()]
		public ControlType_Enum ControlType { get { return base.GetPropertyValue<ControlType_Enum>("ControlType"); } set { SetPropertyValue("ControlType", value); } }
        
		/// <summary>
		/// Visible only when ControlType is Edit. Any value other than None makes the suggest-only
		/// properties (SuggestMaxItems, FilterOperator, CaseSensitive) visible.
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[DefaultValue( ATT.Suggest_Enum.None )]
		public ATT.Suggest_Enum Suggest { get { return base.GetPropertyValue<ATT.Suggest_Enum>("Suggest"); } set { SetPropertyValue("Suggest", value); } }
        
		[Category("Control Info")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public ATT.InputType_Enum InputType { get { return base.GetPropertyValue<ATT.InputType_Enum>("InputType"); } set { SetPropertyValue("InputType", value); } }
        
		/// <summary>
		/// Visible only for DynamicComboBox. Choosing DataProvider hides ItemValues and
		/// ItemDescriptions and shows DataProvider, Parameters and the two DataProvider item-name
		/// properties instead.
		/// </summary>
		[DefaultValue( ATT.DataSourceFrom_Enum.Attributes )]
		[Category("Control Info")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public ATT.DataSourceFrom_Enum DataSourceFrom { get { return base.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom"); } set { SetPropertyValue("DataSourceFrom", value); } }
        
		/// <summary>
		/// Resolved to a DataProvider object by KBObjectReferenceToDataProvider whenever defaults
		/// or validity of the DataProvider item-name properties are computed.
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition()]
		[KBObjectReferenceSettings(typeof(DataProvider))]
		[BaseDesignerNodeVisibleResolver("DataSourceFrom")]
		public KBObjectReference DataProvider { get { return base.GetPropertyValue<KBObjectReference>("DataProvider"); } set { SetPropertyValue("DataProvider", value); } }
        
		[Category("Control Info")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("ControlType:DataSourceFrom")]
		public ObjectParametersType Parameters { get { return base.GetPropertyValue<ObjectParametersType>("Parameters"); } set { SetPropertyValue("Parameters", value); } }
        
		/// <summary>
		/// The default comes from the "ItemValues" branch of GetDefaultValue and is filled only
		/// when the parent is a variable based on an attribute.
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition()]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[BaseDesignerNodeValidResolver("ControlType:Suggest:InputType:DataSourceFrom")]
		public BasedOnReference ItemValues { get { return base.GetPropertyValue<BasedOnReference>("ItemValues"); } set { SetPropertyValue("ItemValues", value); } }
        
		[Category("Control Info")]
		[NodePropertyDefinition()]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom")]
		public BasedOnReference ItemDescriptions { get { return base.GetPropertyValue<BasedOnReference>("ItemDescriptions"); } set { SetPropertyValue("ItemDescriptions", value); } }
        
		/// <summary>
		/// Holds the name of an item in the selected data provider's output SDT. The default is the
		/// first leaf item whose type matches the parent's data type, and IsValid checks that the
		/// name exists at the SDT root.
		/// </summary>
		[Category("Control Info")]
        [Description("ItemValues")]
		[NodePropertyDefinition()]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		public string DataProviderItemValues { get { return base.GetPropertyValue<string>("DataProviderItemValues"); } set { SetPropertyValue("DataProviderItemValues", value); } }
        
		/// <summary>
		/// The default is the first leaf item of type CHARACTER in the data provider's output SDT,
		/// whatever the parent's type.
		/// </summary>
		[Category("Control Info")]
        [Description("ItemDescriptions")]
		[NodePropertyDefinition()]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		public string DataProviderItemDescriptions { get { return base.GetPropertyValue<string>("DataProviderItemDescriptions"); } set { SetPropertyValue("DataProviderItemDescriptions", value); } }
        
		[Category("Control Info")]
		[NodePropertyDefinition()]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[DefaultValue( true )]
		public bool SortDescriptions { get { return base.GetPropertyValue<bool>("SortDescriptions"); } set { SetPropertyValue("SortDescriptions", value); } }
        
		[DescriptionHelper("Filter operator used to select suggest options.")]
		[Category("Control Info")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		public ATT.FilterOperator_Enum FilterOperator { get { return base.GetPropertyValue<ATT.FilterOperator_Enum>("FilterOperator"); } set { SetPropertyValue("FilterOperator", value); } }
        
		[DescriptionHelper("Suggest is case-sensitive (edits with suggest only).")]
		[Category("Control Info")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		public bool CaseSensitive { get { return base.GetPropertyValue<bool>("CaseSensitive"); } set { SetPropertyValue("CaseSensitive", value); } }
        
		/// <summary>
		/// Written out as "MaxItems", and only for Edit controls.
		/// </summary>
		[DescriptionHelper("Maximum number of records used in suggest")]
		[Category("Control Info")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[DefaultValue( 5 )]
		public int SuggestMaxItems { get { return base.GetPropertyValue<int>("SuggestMaxItems"); } set { SetPropertyValue("SuggestMaxItems", value); } }
        
		[DescriptionHelper("Use an special \"empty\" item in dynamic combo and dynamic listboxes.")]
		[Category("Control Info")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[DefaultValue( false )]
		public bool EmptyItem { get { return base.GetPropertyValue<bool>("EmptyItem"); } set { SetPropertyValue("EmptyItem", value); } }
        
		/// <summary>
		/// The default depends on the parent: a FilterNode parent gets "GX_AllItems", any other
		/// parent gets "GX_EmptyItemText".
		/// </summary>
		[DescriptionHelper("Text of the \"empty item\" (when EmptyItem is true).")]
		[Category("Control Info")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("ControlType:EmptyItem")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string EmptyItemText { get { return base.GetPropertyValue<string>("EmptyItemText"); } set { SetPropertyValue("EmptyItemText", value); } }
        
		[Category("Control Info")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public string ControlTitle { get { return base.GetPropertyValue<string>("ControlTitle"); } set { SetPropertyValue("ControlTitle", value); } }
        
		[Category("Control Info")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[BaseDesignerNodeValidResolver("ControlType")]
		public string CheckedValue { get { return base.GetPropertyValue<string>("CheckedValue"); } set { SetPropertyValue("CheckedValue", value); } }
        
		[Category("Control Info")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[BaseDesignerNodeValidResolver("ControlType")]
		public string UncheckValue { get { return base.GetPropertyValue<string>("UncheckValue"); } set { SetPropertyValue("UncheckValue", value); } }
        
		/// <summary>
		/// Written out as its integer value under "ControlDirection" for radio buttons.
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[DefaultValue( SDTITEM.RadioDirection_Enum.Vertical )]
		public ATT.RadioDirection_Enum RadioDirection { get { return base.GetPropertyValue<ATT.RadioDirection_Enum>("RadioDirection"); } set { SetPropertyValue("RadioDirection", value); } }
        
		[Category("Control Info")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]
		public ConditionType Conditions { get { return base.GetPropertyValue<ConditionType>("Conditions"); } set { SetPropertyValue("Conditions", value); } }
        
		[Category("Control Info")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]
		public ParseAttributesList InstantiatedAttributes { get { return base.GetPropertyValue<ParseAttributesList>("InstantiatedAttributes"); } set { SetPropertyValue("InstantiatedAttributes", value); } }
        
		/// <summary>
		/// Serialized with its TypeDescriptor converter when written out for combo boxes and radio
		/// buttons.
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public CT_GXTXVAL_type Values { get { return base.GetPropertyValue<CT_GXTXVAL_type>("Values"); } set { SetPropertyValue("Values", value); } }
        
		/// <summary>
		/// Every handled name returns true even when the computed value is null, so a null default
		/// is still treated as resolved. Any other name throws.
		/// </summary>
		public bool GetDefaultValue( string propertyName, IPropertyBag properties, out object value )
		{
			if (propertyName == "ItemValues")
			{
				// Only a variable whose BasedOn is an attribute gives a default. Its ObjKey is
				// wrapped in a new reference, and every other case falls through to null.
				if( ( this.Parent is VariableNode ) )
				{
					VariableNode varNode = this.Parent as VariableNode;
					if( varNode.BasedOn != null && varNode.BasedOn.BasedOn == BasedOnType.Attribute )
					{
						value = new BasedOnReference( varNode.BasedOn.ObjKey );
						return true;
					}
				}
				value = null;
				return true;
			}
			else if (propertyName == "DataProviderItemValues")
			{
				// Reads DataProvider from the bag passed in, not from this node's property, so the
				// default follows whatever value that bag currently holds.
				KBObjectReference objectReference = properties.GetPropertyValue<KBObjectReference>( "DataProvider" );
				DataProvider dataProvider = this.KBObjectReferenceToDataProvider( objectReference );
				// A variable parent with no BasedOn is excluded because GetDataType would
				// dereference BasedOn. A parent that is neither attribute nor variable is not
				// excluded and makes GetDataType throw.
				if( dataProvider != null && !( this.Parent is VariableNode && ( this.Parent as VariableNode ).BasedOn == null ) )
				{
					// The parent's type selects the item: for a CHARACTER parent this yields the
					// same item name as the DataProviderItemDescriptions default.
					eDBType type = GetDataType( (BaseDesignerNode)this.Parent );
					value = GetFirstSDTItemByType( dataProvider, type );
					return true;
				}
				else
				{
					value = null;
					return true;
				}
			}
			else if (propertyName == "DataProviderItemDescriptions")
			{
				KBObjectReference objectReference = properties.GetPropertyValue<KBObjectReference>( "DataProvider" );
				DataProvider dataProvider = this.KBObjectReferenceToDataProvider( objectReference );
				if( dataProvider != null )
				{
					// Descriptions always pick a CHARACTER leaf, and no parent check is made here
					// because the parent's type is not consulted.
					value = GetFirstSDTItemByType( dataProvider, eDBType.CHARACTER );
					return true;
				}
				else
				{
					value = null;
					return true;
				}
			}
			else if (propertyName == "EmptyItemText")
			{
				if( this.Parent is FilterNode )
				{
					value = "GX_AllItems";
					return true;
				}
				else
				{
					value = "GX_EmptyItemText";
					return true;
				}
			}
			else
			{
				// Reports the unhandled property name together with this node's Path.
				throw new SDPanelDesignerException( String.Format( LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path ) );
			}
		}
        
		/// <summary>
		/// Values come from the bag passed in, and ControlType is read inside each case. The cases
		/// that check EmptyItem, Suggest, InputType or DataSourceFrom combine that value with
		/// ControlType, so a property can be hidden even when its own flag is set.
		/// </summary>
		public bool IsVisibleProperty( string propertyName, IPropertyBag propertyBag )
		{
			ControlType_Enum controlType;
			switch (propertyName)
			{
				// The title is shown only for check boxes and radio buttons.
				// SetComboBoxControlInfo still writes a non-null ControlTitle if one is stored.
				case "ControlTitle":
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					return controlType == ControlType_Enum.CheckBox || controlType == ControlType_Enum.RadioButton;
				case "DataProvider":
				case "Parameters":
				case "DataProviderItemValues":
				case "DataProviderItemDescriptions":
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					// Both conditions are required: a combo box reading from DataProvider, or a
					// dynamic combo reading from Attributes, hides all four properties.
					return controlType == ControlType_Enum.DynamicComboBox && propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom") == ATT.DataSourceFrom_Enum.DataProvider;
				case "SuggestMaxItems":
				case "FilterOperator":
				case "CaseSensitive":
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					// Example: an Edit with Suggest None hides these three properties, and the
					// same Edit with any other Suggest value shows them.
					return controlType == ControlType_Enum.Edit && propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.None;
				case "SortDescriptions":
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					// A dynamic combo always shows sorting, whatever its data source. Otherwise it
					// needs an Edit with suggest turned on.
					if (controlType == ControlType_Enum.DynamicComboBox)
					{
						return true;
					}
					return controlType == ControlType_Enum.Edit && propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.None;
				// An Edit shows item values when suggest is on or InputType is Descriptions. A
				// dynamic combo shows them only when it does not read from a data provider.
				case "ItemValues":
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					if (controlType == ControlType_Enum.Edit)
					{
						return propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.None || propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions;
					}
					if (controlType == ControlType_Enum.DynamicComboBox)
					{
						return propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom") != ATT.DataSourceFrom_Enum.DataProvider;
					}
					return false;
				// Unlike ItemValues, an Edit shows descriptions only for InputType Descriptions;
				// suggest alone does not make them visible.
				case "ItemDescriptions":
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					if (controlType == ControlType_Enum.Edit)
					{
						return propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions;
					}
					if (controlType == ControlType_Enum.DynamicComboBox)
					{
						return propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom") != ATT.DataSourceFrom_Enum.DataProvider;
					}
					return false;
				// A dynamic combo shows these for both data sources, while an Edit follows the
				// same rule as ItemValues.
				case "Conditions":
				case "InstantiatedAttributes":
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					if (controlType == ControlType_Enum.DynamicComboBox)
					{
						return true;
					}
					if (controlType == ControlType_Enum.Edit)
					{
						return propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.None || propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions;
					}
					return false;
				case "InputType":
				case "Suggest":
					return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit;
				case "RadioDirection":
					return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.RadioButton;
				case "EmptyItem":
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					return controlType == ControlType_Enum.DynamicComboBox || controlType == ControlType_Enum.ComboBox || controlType == ControlType_Enum.RadioButton;
				// The EmptyItem flag is checked first, so the text stays hidden while EmptyItem is
				// false even for a qualifying control type.
				case "EmptyItemText":
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					if (!propertyBag.GetPropertyValue<bool>("EmptyItem"))
					{
						return false;
					}
					return controlType == ControlType_Enum.DynamicComboBox || controlType == ControlType_Enum.ComboBox || controlType == ControlType_Enum.RadioButton;
				case "CheckedValue":
				case "UncheckValue":
					return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.CheckBox;
				case "Values":
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					return controlType == ControlType_Enum.ComboBox || controlType == ControlType_Enum.RadioButton;
				case "DataSourceFrom":
					return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox;
			}
			// Any name without a case, ControlType itself included, ends here and throws.
			throw new SDPanelDesignerException( String.Format( LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path ) );
		}
        
		/// <summary>
		/// Checks a candidate value against the current bag. Each rule returns true whenever its
		/// control or data-source condition does not apply, so only the matching combinations can
		/// reject a value.
		/// </summary>
		public bool IsValid( string propertyName, IPropertyBag propertyBag, object value )
		{
			ControlType_Enum controlType;
			ATT.DataSourceFrom_Enum dataSourceFrom;
			switch (propertyName)
			{
				case "CheckedValue":
				case "UncheckValue":
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					if (controlType != ControlType_Enum.CheckBox)
					{
						return true;
					}
					// The `as string` cast turns a non-string into null, so for a check box both
					// null and "" are invalid, while any other control type accepts anything.
					return !String.IsNullOrEmpty( value as string );
				case "ItemValues":
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					// Example: an Edit with Suggest None and InputType other than Descriptions
					// accepts null. Turning suggest on makes null invalid.
					if (controlType == ControlType_Enum.Edit)
					{
						if (propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.None || propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions)
						{
							return value != null;
						}
						return true;
					}
					// A dynamic combo reading from Attributes requires a value. Reading from
					// DataProvider accepts null because the DataProvider item-name properties are
					// used instead.
					if (controlType == ControlType_Enum.DynamicComboBox && dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider)
					{
						return value != null;
					}
					return true;
				case "ItemDescriptions":
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					if (controlType == ControlType_Enum.Edit)
					{
						if (propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions)
						{
							return value != null;
						}
						return true;
					}
					if (controlType == ControlType_Enum.DynamicComboBox && dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider)
					{
						return value != null;
					}
					return true;
				case "DataProviderItemValues":
					dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					// Membership is checked only when the source is DataProvider and a value is
					// set, so null always passes.
					if (dataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider && value != null)
					{
						// Values are looked up with searchOnlyChar false and descriptions with
						// true. The lookup compares value.ToString() against the SDT root items.
						return this.SDTDataProviderContainsItem( this.KBObjectReferenceToDataProvider( propertyBag.GetPropertyValue<KBObjectReference>("DataProvider") ), value, false );
					}
					return true;
				case "DataProviderItemDescriptions":
					dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					if (dataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider && value != null)
					{
						return this.SDTDataProviderContainsItem( this.KBObjectReferenceToDataProvider( propertyBag.GetPropertyValue<KBObjectReference>("DataProvider") ), value, true );
					}
					return true;
			}
			// Unhandled names throw, and unlike the other two resolvers the message carries only
			// the property name.
			throw new SDPanelDesignerException( String.Format( LanviRa.Resources.Messages.PELRETECUnableToValidateProperty, propertyName ) );
		}
        
		/// <summary>
		/// Follows the data provider's OutputSDT reference to its SDT and looks the value's string
		/// form up at the structure root. A missing data provider counts as a match, so IsValid
		/// returns true.
		/// </summary>
		private bool SDTDataProviderContainsItem( DataProvider dataProvider, Object value, bool searchOnlyChar )
		{
			if (dataProvider != null)
			{
				return ( dataProvider.GetPropertyValue<KBObjectReference>( "OutputSDT" ).GetKBObject( this.FormDesignerPart.Model ) as SDT ).SDTStructure.Root.GetItem( value.ToString() ) != null;
			}
			else
			{
				return true;
			}
		}
        
		/// <summary>
		/// Returns null for a null reference, and also when the referenced object is not a
		/// DataProvider because of the `as` cast.
		/// </summary>
		private DataProvider KBObjectReferenceToDataProvider( KBObjectReference objectReference )
		{
			if (objectReference != null)
			{
				return objectReference.GetKBObject( this.FormDesignerPart.Model ) as DataProvider;
			}
			else
			{
				return null;
			}
		}
        
		/// <summary>
		/// Walks the items returned by GetItems on the output SDT's root in order, skips non-leaf
		/// items and items of another type, and returns the Name of the first survivor. It returns
		/// null when nothing matches.
		/// </summary>
		private object GetFirstSDTItemByType( DataProvider dataProvider, eDBType type )
		{
			foreach( SDTItem item in ( dataProvider.GetPropertyValue<KBObjectReference>( "OutputSDT" ).GetKBObject( this.FormDesignerPart.Model ) as SDT ).SDTStructure.Root.GetItems<SDTItem>() )
			{
				if (!item.IsLeafItem)
				{
					continue;
				}
				if (item.Type != type)
				{
					continue;
				}
				object result = item.Name;
				return result;
			}
			return null;
		}
        
		/// <summary>
		/// An attribute parent gives the attribute's own type. A variable parent gives the type of
		/// the object its BasedOn resolves to, so BasedOn must be set. Any other node type throws.
		/// </summary>
		private eDBType GetDataType( BaseDesignerNode node )
		{
			if( ( node is AttributeNode ) )
			{
				return ( ( node as AttributeNode ).Attribute.GetKBObject( this.FormDesignerPart.Model ) as Jalnora.Genexus.Common.Objects.Attribute ).Type;
			}
			else if( ( node is VariableNode ) )
			{
				return ( ( node as VariableNode ).BasedOn.GetTypedObject( this.FormDesignerPart.Model ) ).Type;
			}
			else
			{
				throw new SDPanelDesignerException( LanviRa.Resources.Messages.PELRETECErrorInGetNodeDataType );
			}
		}
        
		/// <summary>
		/// Always adds the "ControlType" display string first, then the keys for that type only.
		/// Dictionary.Add throws on a key already present, so the dictionary passed in must not
		/// already hold any of these keys.
		/// </summary>
		internal void SetControlInfoProperties( Dictionary<string, Object> properties )
		{
			properties.Add( "ControlType", GetControlTypeValue( this.ControlType ) );
			// A control type with no case here adds only "ControlType", and for such a type
			// GetControlTypeValue stores null.
			switch (this.ControlType)
			{
				case ControlType_Enum.Edit:
				this.SetEditControlInfo( ref properties );
				break;
				case ControlType_Enum.CheckBox:
				this.SetCheckBoxControlInfo( ref properties );
				break;
				case ControlType_Enum.ComboBox:
				this.SetComboBoxControlInfo( ref properties );
				break;
				case ControlType_Enum.DynamicComboBox:
				this.SetDynamicComboBoxControlInfo( ref properties );
				break;
				case ControlType_Enum.RadioButton:
				this.SetRadioButtonControlInfo( ref properties );
				break;
			}
		}
        
		/// <summary>
		/// Maps each known control type to its display string. Any other value yields null.
		/// </summary>
		private string GetControlTypeValue( ControlType_Enum controlType_Enum )
		{
			switch (controlType_Enum)
			{
				case ControlType_Enum.Edit:
				return "Edit";
				case ControlType_Enum.CheckBox:
				return "Check Box";
				case ControlType_Enum.ComboBox:
				return "Combo Box";
				case ControlType_Enum.DynamicComboBox:
				return "Dynamic Combo Box";
				case ControlType_Enum.RadioButton:
				return "Radio Button";
			}
			return null;
		}
		/// <summary>
		/// InputType is written as its integer value. DataSourceFrom is written only when it is
		/// Attributes or DataProvider. The four entries at the end are always added, EmptyItemText
		/// included even when EmptyItem is false.
		/// </summary>
		private void SetDynamicComboBoxControlInfo( ref Dictionary<string, Object> properties )
		{
			properties.Add( "InputType", (Int32) this.InputType );
			if (this.DataSourceFrom == ATT.DataSourceFrom_Enum.Attributes)
			{
				properties.Add( "DataSourceFrom", "Attributes" );
			}
			else if (this.DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
			{
				properties.Add( "DataSourceFrom", "DataProvider" );
			}
			if (this.DataProvider != null)
			{
				// Writes the referenced object's name, looked up from the model by its EntityKey,
				// not the reference itself.
				properties.Add( "DataProvider", KBObject.Get( this.FormDesignerPart.Model, this.DataProvider.EntityKey ).Name );
			}
			if (this.Parameters != null)
			{
				properties.Add( "DataProviderParameters", this.Parameters.Data );
			}
			if (this.ItemValues != null)
			{
				// Unlike the Edit case, item values are written whenever they are set, without
				// checking that BasedOn is an attribute.
				properties.Add( "ControlItemValues", KBObject.Get( this.FormDesignerPart.Model, this.ItemValues.ObjKey ).Name );
			}
			if (this.ItemDescriptions != null && this.ItemDescriptions.BasedOn == BasedOnType.Attribute)
			{
				properties.Add( "ControlItemDescription", KBObject.Get( this.FormDesignerPart.Model, this.ItemDescriptions.ObjKey ).Name );
			}
			// The DataProvider item-name properties are copied as plain strings and are not
			// checked against the SDT here.
			if (this.DataProviderItemValues != null)
			{
				properties.Add( "DPItemValuesFieldSpecifier", this.DataProviderItemValues );
			}
			if (this.DataProviderItemDescriptions != null)
			{
				properties.Add( "DPItemDescriptionFieldSpecifier", this.DataProviderItemDescriptions );
			}
			if (this.Conditions != null)
			{
				properties.Add( "ControlWhere", this.Conditions.Data );
			}
			if (this.InstantiatedAttributes != null)
			{
				properties.Add( "ControlRestrictedBy", this.InstantiatedAttributes.Data );
			}
			properties.Add( "FilterOperator", (Int32) this.FilterOperator );
			properties.Add( "ControlSortDescription", this.SortDescriptions );
			properties.Add( "AddEmptyItem", this.EmptyItem );
			properties.Add( "EmptyItemText", this.EmptyItemText );
		}
        
		/// <summary>
		/// The empty item text is written only when EmptyItem is true. Values are converted to a
		/// string with the type's own converter.
		/// </summary>
		private void SetComboBoxControlInfo( ref Dictionary<string, Object> properties )
		{
			if (this.ControlTitle != null)
			{
				properties.Add( "ControlTitle", this.ControlTitle );
			}
			properties.Add( "AddEmptyItem", this.EmptyItem );
			if (this.EmptyItem)
			{
				properties.Add( "EmptyItemText", this.EmptyItemText );
			}
			if (this.Values != null)
			{
				properties.Add( "ControlValues", TypeDescriptor.GetConverter( this.Values ).ConvertToString( this.Values ) );
			}
		}
        
		/// <summary>
		/// Both check values are always written, even when null. IsValid rejects empty values only
		/// for check boxes.
		/// </summary>
		private void SetCheckBoxControlInfo( ref Dictionary<string, Object> properties )
		{
			if (this.ControlTitle != null)
			{
				properties.Add( "ControlTitle", this.ControlTitle );
			}
			properties.Add( "ControlCheckValue", this.CheckedValue );
			properties.Add( "ControlUnCheckValue", this.UncheckValue );
		}
        
		/// <summary>
		/// Written like a combo box with the addition of ControlDirection, the RadioDirection value
		/// cast to an integer.
		/// </summary>
		private void SetRadioButtonControlInfo( ref Dictionary<string, Object> properties )
		{
			if (this.ControlTitle != null)
			{
				properties.Add( "ControlTitle", this.ControlTitle );
			}
			if (this.Values != null)
			{
				properties.Add( "ControlValues", TypeDescriptor.GetConverter( this.Values ).ConvertToString( this.Values ) );
			}
			properties.Add( "ControlDirection", (Int32) this.RadioDirection );
			properties.Add( "AddEmptyItem", this.EmptyItem );
			if (this.EmptyItem)
			{
				properties.Add( "EmptyItemText", this.EmptyItemText );
			}
		}
        
		/// <summary>
		/// Suggest is written as "EditAutocomplete" and InputType as its integer value. Item names
		/// are written only for attribute-based references.
		/// </summary>
		private void SetEditControlInfo( ref Dictionary<string, Object> properties )
		{
			properties.Add("EditAutocomplete", (Int32)this.Suggest);
			properties.Add("InputType", (Int32)this.InputType);
			if (this.ItemValues != null && this.ItemValues.BasedOn == BasedOnType.Attribute)
			{
				properties.Add( "ControlItemValues", KBObject.Get( this.FormDesignerPart.Model, this.ItemValues.ObjKey ).Name );
			}
			if (this.ItemDescriptions != null && this.ItemDescriptions.BasedOn == BasedOnType.Attribute)
			{
				properties.Add( "ControlItemDescription", KBObject.Get( this.FormDesignerPart.Model, this.ItemDescriptions.ObjKey ).Name );
			}
			// Where conditions are written only when their text is not blank after trimming, so
			// whitespace-only conditions are left out.
			if (this.Conditions != null && !String.IsNullOrEmpty( this.Conditions.Data.Trim() ))
			{
				properties.Add( "ControlWhere", this.Conditions.Data );
			}
			if (this.InstantiatedAttributes != null)
			{
				properties.Add("ControlRestrictedBy", this.InstantiatedAttributes.Data);
			}
			// These four suggest settings are written for every Edit, whether or not suggest is
			// on.
			properties.Add("FilterOperator", (Int32)this.FilterOperator);
			properties.Add( "MaxItems", this.SuggestMaxItems );
			properties.Add("ControlSortDescription", this.SortDescriptions);
			properties.Add("CaseSensitive", this.CaseSensitive);
		}
        
		/// <summary>
		/// Returns the typed object behind the parent: a variable's BasedOn object or an
		/// attribute's KB object. It returns null when that reference is unset and throws for any
		/// other parent type.
		/// </summary>
		public ITypedObject GetTypedObject()
		{
			if( ( this.Parent is VariableNode ) )
			{
				if( ( this.Parent as VariableNode ).BasedOn != null )
				{
					return KBObject.Get( this.FormDesignerPart.Model, ( this.Parent as VariableNode ).BasedOn.ObjKey ) as ITypedObject;
				}
				else
				{
					return null;
				}
			}
			else if( ( this.Parent is AttributeNode ) )
			{
				if( ( this.Parent as AttributeNode ).Attribute != null )
				{
					return ( this.Parent as AttributeNode ).Attribute.GetKBObject( this.FormDesignerPart.Model ) as ITypedObject;
				}
				else
				{
					return null;
				}
			}
			else
			{
				throw new SDPanelDesignerException( LanviRa.Resources.Messages.PELRETECUnableToGetTypeInformationControlInfo );
			}
		}
        
		/// <summary>
		/// Returns a fixed help page identifier for this node type.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 20028;
		}
	}
}
