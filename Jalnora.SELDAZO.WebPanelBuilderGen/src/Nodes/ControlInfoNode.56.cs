/*
 * Describes how one form control is shown and fed, and turns that description into settings for
 * generation, taking type information from the parent attribute or variable node. Every setting
 * lives in the node's property bag under its own name. GetControlInfoProperties reads those
 * settings and, by control type, adds a fixed set of keys to a dictionary supplied by the caller.
 * The designer works through the same names: IsVisibleProperty, IsValid and GetDefaultValue each
 * switch on a property name and throw for names they do not handle. InternalValidateData reports
 * every Switch and data-provider problem it finds instead of stopping at the first. When items
 * come from a data provider, several paths open its output structure to check or pick item names,
 * and GetVariables declares a variable over that structure inside an advanced filter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;

using Artech.Common.Properties;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Common.Helpers.Structure;
using Artech.Architecture.Common.Objects;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;

using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.Helpers;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.CustomTypes;

using ATT = Artech.Genexus.Common.Properties.ATT;
using SDTITEM = Artech.Genexus.Common.Properties.SDTITEM;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition( "ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof( LanviRa.Resources.Icons ), InternalNameVisible = false, ImageProperties = "ControlType" )]
	[VariableDef( "DataProviderSdtItem", VariableVisibilityType_Enum.ByUser, "DP_SDT_ITEM_{InternalName}", true )]
	public partial class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, INodeGetDefaultValue, IGetTypedObject, IVariablesGenerator
	{        
        #region NodeProperties

        /// <summary>
        /// Selects which Set...ControlInfo method GetControlInfoProperties runs and drives most of
        /// the visibility rules. The same stored value is read as LanviRaControlType_Enum here and
        /// in InternalValidateData, but as ATT.ControlType_Enum in most cases of IsVisibleProperty
        /// and IsValid. The default is declared with the ATT Edit member.
        /// </summary>
        [DefaultValue( ATT.ControlType_Enum.Edit ), Description( "" ), Category( "Control Info" )]
        [ @NodePropertyDefinition]
        public LanviRaControlType_Enum ControlType
        {
            // Values are kept in the node's property bag under the property name. That string must
            // stay equal to the case labels in IsVisibleProperty, IsValid and GetDefaultValue,
            // because they look properties up by name.
            get { return GetPropertyValue<LanviRaControlType_Enum>( "ControlType"); }
            set { SetPropertyValue( "ControlType", value); }
        }

        /// <summary>
        /// Cast to int and written as EditAutocomplete for Edit controls. Any value other than None
        /// shows the suggest settings for Edit and makes ItemValues both visible and required
        /// there.
        /// </summary>
        [DefaultValue( ATT.Suggest_Enum.None ), Category( "Control Info" )]
        [ @NodePropertyDefinition, @BaseDesignerNodeVisibleResolver( "ControlType" )]
        public ATT.Suggest_Enum Suggest
        {
            get { return GetPropertyValue<ATT.Suggest_Enum>( "Suggest"); }
            set { SetPropertyValue( "Suggest", value); }
        }

        /// <summary>
        /// Written by the setter of every handled control type except Switch.
        /// </summary>
        [DefaultValue( false ), Category( "Control Info" )]
        [ @NodePropertyDefinition]
        public bool NotifyContextChange
        {
            get { return GetPropertyValue<bool>( "NotifyContextChange"); }
            set { SetPropertyValue( "NotifyContextChange", value); }
        }

        /// <summary>
        /// For Edit, Descriptions shows ItemDescriptions and makes it required, and it also brings
        /// the control under the data-provider checks in InternalValidateData. The Edit setter and
        /// both dynamic setters write it as an int.
        /// </summary>
        [ @BaseDesignerNodeVisibleResolver( "ControlType" ), Category( "Control Info" )]
        [ @NodePropertyDefinition]
        public ATT.InputType_Enum InputType
        {
            get { return GetPropertyValue<ATT.InputType_Enum>( "InputType"); }
            set { SetPropertyValue( "InputType", value); }
        }

        /// <summary>
        /// Chooses between items built from attributes (ItemValues, ItemDescriptions, Conditions)
        /// and items from a data provider (DataProvider, Parameters and the two DataProvider...
        /// fields). It is visible only for the two dynamic control types. InternalValidateData also
        /// reads it for Edit with Descriptions input, where it keeps whatever was last set or the
        /// Attributes default.
        /// </summary>
        [DefaultValue( ATT.DataSourceFrom_Enum.Attributes ), Category( "Control Info" )]
        [ @NodePropertyDefinition, @BaseDesignerNodeVisibleResolver( "ControlType" )]
        public ATT.DataSourceFrom_Enum DataSourceFrom
        {
            get { return GetPropertyValue<ATT.DataSourceFrom_Enum>( "DataSourceFrom"); }
            set { SetPropertyValue( "DataSourceFrom", value); }
        }

        /// <summary>
        /// Points to the data provider whose output structure supplies item names.
        /// KBObjectReferenceToDataProvider resolves it against the form's model when needed, so a
        /// reference to an object that is not a DataProvider behaves like an empty one.
        /// </summary>
        [ @KBObjectReferenceSettings(typeof(DataProvider)), Category( "Control Info" )]
        [ @NodePropertyDefinition, @BaseDesignerNodeVisibleResolver( "DataSourceFrom" )]
        public KBObjectReference DataProvider
        {
            get { return GetPropertyValue<KBObjectReference>( "DataProvider"); }
            set { SetPropertyValue( "DataProvider", value); }
        }

        /// <summary>
        /// Written under DataProviderParameters as the raw text of its ParseableString form. The
        /// cast requires the stored value to be a ParseableString.
        /// </summary>
        [ @BaseDesignerNodeVisibleResolver( "ControlType:DataSourceFrom" ), Category( "Control Info" )]
        [ @NodePropertyDefinition]
        public ObjectParametersType Parameters
        {
            get { return GetPropertyValue<ObjectParametersType>( "Parameters"); }
            set { SetPropertyValue( "Parameters", value); }
        }

        /// <summary>
        /// Written only when it is based on a model object, and then as that object's name rather
        /// than as the reference. Its default comes from GetDefaultValue, which copies the key of
        /// the attribute that the parent variable is based on.
        /// </summary>
        [DescriptionHelper( "Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.") ]
        [ @BaseDesignerNodeVisibleResolver( "ControlType:Suggest" ), @BaseDesignerNodeValidResolver( "ControlType:Suggest:InputType:DataSourceFrom" ), @BaseDesignerNodeDefaultValueResolver( "OnParentChange" ), Category( "Control Info" )]
        [ @NodePropertyDefinition]
        public BasedOnReference ItemValues
        {
            get { return GetPropertyValue<BasedOnReference>( "ItemValues"); }
            set { SetPropertyValue( "ItemValues", value); }
        }

        /// <summary>
        /// Written under ControlItemDescription, without a final s, as the model object's name, and
        /// only when it is based on a model object. IsValid requires it for Edit with Descriptions
        /// input and for dynamic controls fed from attributes.
        /// </summary>
        [DescriptionHelper( "Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.") ]
        [ @BaseDesignerNodeVisibleResolver( "ControlType:InputType:DataSourceFrom" ), @BaseDesignerNodeValidResolver( "ControlType:InputType:DataSourceFrom" ), Category( "Control Info" )]
        [ @NodePropertyDefinition]
        public BasedOnReference ItemDescriptions
        {
            get { return GetPropertyValue<BasedOnReference>( "ItemDescriptions"); }
            set { SetPropertyValue( "ItemDescriptions", value); }
        }

        /// <summary>
        /// Names an item at the root of the data provider's output structure. InternalValidateData
        /// matches it ignoring case, while IsValid looks it up through Root.GetItem. Its default is
        /// the first leaf item whose type equals the parent's data type.
        /// </summary>
        [DescriptionHelper( "Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.") ]
        [ @BaseDesignerNodeVisibleResolver( "ControlType:InputType:DataSourceFrom" ), @BaseDesignerNodeValidResolver( "ControlType:InputType:DataSourceFrom:DataProvider" ), @BaseDesignerNodeDefaultValueResolver( "ControlType:InputType:DataSourceFrom:DataProvider" ), Category( "Control Info" ), Description( "ItemValues" )]
        [ @NodePropertyDefinition]
        public string DataProviderItemValues
        {
            get { return GetPropertyValue<string>( "DataProviderItemValues"); }
            set { SetPropertyValue( "DataProviderItemValues", value); }
        }

        /// <summary>
        /// Works like DataProviderItemValues, with two differences: InternalValidateData also
        /// requires the matched item to be a character, varchar or long varchar item, and the
        /// default is the first CHARACTER leaf.
        /// </summary>
        [ @BaseDesignerNodeVisibleResolver( "ControlType:InputType:DataSourceFrom" ), @BaseDesignerNodeValidResolver( "ControlType:InputType:DataSourceFrom:DataProvider" ), @BaseDesignerNodeDefaultValueResolver( "ControlType:InputType:DataSourceFrom:DataProvider" ), Category( "Control Info" ), Description( "ItemDescriptions" )]
        [ @NodePropertyDefinition, @DescriptionHelper( "Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        public string DataProviderItemDescriptions
        {
            get { return GetPropertyValue<string>( "DataProviderItemDescriptions"); }
            set { SetPropertyValue( "DataProviderItemDescriptions", value); }
        }

        /// <summary>
        /// Written as ControlSortDescription by the Edit setter and both dynamic setters. It is
        /// visible for the dynamic types whatever the Suggest value.
        /// </summary>
        [DefaultValue( true ), Category( "Control Info" )]
        [ @BaseDesignerNodeVisibleResolver( "ControlType:Suggest" ), @DescriptionHelper( "Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [ @NodePropertyDefinition]
        public bool SortDescriptions
        {
            get { return GetPropertyValue<bool>( "SortDescriptions"); }
            set { SetPropertyValue( "SortDescriptions", value); }
        }

        /// <summary>
        /// Written as an int by the Edit setter and both dynamic setters, although it is visible
        /// only for Edit with a suggest mode.
        /// </summary>
        [ @BaseDesignerNodeVisibleResolver( "ControlType:Suggest" ), Category( "Control Info" ), @NodePropertyDefinition, @DescriptionHelper( "Filter operator used to select suggest options.")]
        public ATT.FilterOperator_Enum FilterOperator
        {
            get { return GetPropertyValue<ATT.FilterOperator_Enum>( "FilterOperator"); }
            set { SetPropertyValue( "FilterOperator", value); }
        }

        /// <summary>
        /// Written by the Edit setter and the dynamic list box setter, but not by the dynamic combo
        /// box setter.
        /// </summary>
        [ @BaseDesignerNodeVisibleResolver( "ControlType:Suggest" ), @NodePropertyDefinition, @DescriptionHelper( "Suggest is case-sensitive (edits with suggest only)."), Category( "Control Info" ) ]
        public bool CaseSensitive
        {
            get { return GetPropertyValue<bool>( "CaseSensitive"); }
            set { SetPropertyValue( "CaseSensitive", value); }
        }
        
        
        /// <summary>
        /// Written as MaxItems, and only by the Edit setter.
        /// </summary>
        [ @NodePropertyDefinition, @DefaultValue( 5 ), Category( "Control Info" ), @DescriptionHelper( "Maximum number of records used in suggest"), @BaseDesignerNodeVisibleResolver( "ControlType:Suggest" ) ]
        public int SuggestMaxItems
        {
            get { return GetPropertyValue<int>( "SuggestMaxItems"); }
            set { SetPropertyValue( "SuggestMaxItems", value); }
        }

        /// <summary>
        /// Written as AddEmptyItem by the ComboBox, ListBox, RadioButton and both dynamic setters.
        /// The three static setters add EmptyItemText only when this is true, while the dynamic
        /// setters add the text either way.
        /// </summary>
        [ @BaseDesignerNodeVisibleResolver( "ControlType" ), Category( "Control Info" ), @DefaultValue( false ), @NodePropertyDefinition, @DescriptionHelper( "Use an special \"empty\" item in dynamic combo and dynamic listboxes.")]
        public bool EmptyItem
        {
            get { return GetPropertyValue<bool>( "EmptyItem"); }
            set { SetPropertyValue( "EmptyItem", value); }
        }

        /// <summary>
        /// The default literal is passed through unchanged. The property is visible only while
        /// EmptyItem is true for one of the five item-list control types.
        /// </summary>
        [ @BaseDesignerNodeVisibleResolver( "ControlType:EmptyItem" ), @NodePropertyDefinition, @DefaultValue( "GX_EmptyItemText" ), @DescriptionHelper( "Text of the \"empty item\" (when EmptyItem is true)."), Category( "Control Info" )]
        public string EmptyItemText
        {
            get { return GetPropertyValue<string>( "EmptyItemText"); }
            set { SetPropertyValue( "EmptyItemText", value); }
        }

        /// <summary>
        /// Visible for CheckBox only. It is left out of the output when null, but an empty string
        /// is still added.
        /// </summary>
        [ @NodePropertyDefinition, @BaseDesignerNodeVisibleResolver( "ControlType" ), Category( "Control Info" )]
        public string ControlTitle
        {
            get { return GetPropertyValue<string>( "ControlTitle"); }
            set { SetPropertyValue( "ControlTitle", value); }
        }

        /// <summary>
        /// Visible for Switch only. It is packed with SwitchUncheckedValue into the
        /// WebUserControlProperties string instead of being written under its own key.
        /// </summary>
        [ @NodePropertyDefinition, @BaseDesignerNodeVisibleResolver( "ControlType" ), Category( "Control Info" ), Description ( "Checked Value" )]
        public string SwitchCheckedValue
        {
            get { return GetPropertyValue<string>( "SwitchCheckedValue"); }
            set { SetPropertyValue( "SwitchCheckedValue", value); }
        }

        [ @NodePropertyDefinition, @BaseDesignerNodeVisibleResolver( "ControlType" ), Category( "Control Info" ), Description ("Unchecked Value" )]
        public string SwitchUncheckedValue
        {
            get { return GetPropertyValue<string>( "SwitchUncheckedValue"); }
            set { SetPropertyValue( "SwitchUncheckedValue", value); }
        }

        /// <summary>
        /// Visible for CheckBox only. IsValid rejects a null or empty value while the control is a
        /// check box, yet the setter adds the value even when it is null.
        /// </summary>
        [ @NodePropertyDefinition, @BaseDesignerNodeVisibleResolver( "ControlType" ), Category( "Control Info" ), @BaseDesignerNodeValidResolver( "ControlType" )]
        public string CheckedValue
        {
            get { return GetPropertyValue<string>( "CheckedValue"); }
            set { SetPropertyValue( "CheckedValue", value); }
        }

        /// <summary>
        /// Paired with CheckedValue and checked by the same IsValid rule. It is written under
        /// ControlUnCheckValue.
        /// </summary>
        [ @NodePropertyDefinition, @BaseDesignerNodeVisibleResolver( "ControlType" ), @BaseDesignerNodeValidResolver( "ControlType" ), Category( "Control Info" )]
        public string UncheckValue
        {
            get { return GetPropertyValue<string>( "UncheckValue"); }
            set { SetPropertyValue( "UncheckValue", value); }
        }

        /// <summary>
        /// The default is declared with the SDTITEM enum member, while the property is typed
        /// ATT.RadioDirection_Enum. It is written as the int ControlDirection for radio buttons.
        /// </summary>
        [ @NodePropertyDefinition, @BaseDesignerNodeVisibleResolver( "ControlType" ), @DefaultValue(  SDTITEM.RadioDirection_Enum.Horizontal ), Category( "Control Info" )]
        public ATT.RadioDirection_Enum RadioDirection
        {
            get { return GetPropertyValue<ATT.RadioDirection_Enum>( "RadioDirection"); }
            set { SetPropertyValue( "RadioDirection", value); }
        }
   
        /// <summary>
        /// Its ParseableString text becomes ControlWhere. The Edit and dynamic list box setters
        /// skip it when the text is blank after trimming, but the dynamic combo box setter adds it
        /// whenever it is non-null.
        /// </summary>
        [ @BaseDesignerNodeVisibleResolver( "ControlType:Suggest:InputType:DataSourceFrom" ), Category( "Control Info" )]
        [ @NodePropertyDefinition]
        public ConditionType Conditions
        {
            get { return GetPropertyValue<ConditionType>( "Conditions"); }
            set { SetPropertyValue( "Conditions", value); }
        }

        /// <summary>
        /// Its ParseableString text becomes ControlRestrictedBy. The Edit setter and both dynamic
        /// setters write it whenever it is non-null.
        /// </summary>
        [ @BaseDesignerNodeVisibleResolver( "ControlType:Suggest:InputType:DataSourceFrom" ), Category( "Control Info" )]
        [ @NodePropertyDefinition]
        public ParseAttributesList InstantiatedAttributes
        {
            get { return GetPropertyValue<ParseAttributesList>( "InstantiatedAttributes"); }
            set { SetPropertyValue( "InstantiatedAttributes", value); }
        }

        /// <summary>
        /// Holds the fixed items for ComboBox, ListBox and RadioButton. Before it is written as
        /// ControlValues, the TypeDescriptor converter for its type turns it into a string.
        /// </summary>
        [ @BaseDesignerNodeVisibleResolver( "ControlType" ), Category( "Control Info" )]
        [ @NodePropertyDefinition]
        public CT_GXTXVAL_type Values
        {
            get { return GetPropertyValue<CT_GXTXVAL_type>( "Values"); }
            set { SetPropertyValue( "Values", value); }
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Fills properties with the keys for the current control type. Every setter uses
        /// Dictionary.Add, so the dictionary must not already hold a key that the chosen setter
        /// writes. Otherwise an ArgumentException is thrown part-way, and the keys added before it
        /// stay in the dictionary. A control type with no case adds nothing.
        /// </summary>
        internal void GetControlInfoProperties( Dictionary<string, object> properties )
        {
            switch( ControlType )
            {
                // Example: Edit with Suggest None and InputType Values writes ControlType,
                // EditAutocomplete, InputType, FilterOperator, MaxItems, ControlSortDescription,
                // CaseSensitive and NotifyContextChange. It adds the item, where and restricted-by
                // keys only when those properties are set.
                case LanviRaControlType_Enum.Edit:
				{
					// The setters only add entries to the dictionary passed by ref and never
					// assign a new one, so the caller sees the additions in its own instance.
					SetEditControlInfo( ref properties );
					break;
				}
                case LanviRaControlType_Enum.CheckBox:
				{
					SetCheckBoxControlInfo( ref properties );
					break;
				}
                case LanviRaControlType_Enum.ComboBox:
				{
					SetComboBoxControlInfo( ref properties );
					break;
				}
                case LanviRaControlType_Enum.DynamicComboBox:
				{
					SetDynamicComboBoxControlInfo( ref properties );
					break;
				}
                case LanviRaControlType_Enum.DynamicListBox:
				{
					SetDynamicListBoxControlInfo( ref properties );
					break;
				}
                case LanviRaControlType_Enum.ListBox:
				{
					SetListBoxControlInfo( ref properties );
					break;
				}
                case LanviRaControlType_Enum.RadioButton:
				{
					SetRadioButtonControlInfo( ref properties );
					break;
				}
                case LanviRaControlType_Enum.Switch:
				{
					SetSwitchControlInfo( ref properties );
					break;
				}
            }
        }

        /// <summary>
        /// Unlike the other setters, it writes ControlType as the string "Switch" rather than the
        /// enum's int. It adds no NotifyContextChange, and it writes nothing more when both switch
        /// values are empty.
        /// </summary>
        private void SetSwitchControlInfo( ref Dictionary<string, object> properties )
        {
            StringBuilder configurationProperties;

            properties.Add( "ControlType", "Switch" );

            // Example: checked "Y" with an empty unchecked value gives "<Properties>" +
            // GetPropertyObjectString("CheckedValue", "Y") + "</Properties>". With both values
            // empty, WebUserControlProperties is not added at all.
            if( !String.IsNullOrEmpty( this.SwitchUncheckedValue ) || !String.IsNullOrEmpty( this.SwitchCheckedValue ) )
            {
                configurationProperties = new StringBuilder();
                configurationProperties.Append( "<Properties>" );

                // The checked entry always comes before the unchecked entry inside the wrapper.
                if( !String.IsNullOrEmpty( this.SwitchCheckedValue ) )
                {
                    configurationProperties.Append( Helpers.GetPropertyObjectString( "CheckedValue", SwitchCheckedValue ) );
                }

                if( !String.IsNullOrEmpty( this.SwitchUncheckedValue ) )
                {
                    configurationProperties.Append( Helpers.GetPropertyObjectString( "UncheckedValue", SwitchUncheckedValue ) );
                }

                configurationProperties.Append( "</Properties>" );

                properties.Add( "WebUserControlProperties", configurationProperties.ToString() );
            }
        }

        /// <summary>
        /// Writes the same keys under the same conditions as SetComboBoxControlInfo; only the
        /// ControlType number differs.
        /// </summary>
        private void SetListBoxControlInfo( ref Dictionary<string, object> properties )
        {
            properties.Add( "ControlType", (int) ControlType );

            properties.Add( "AddEmptyItem", EmptyItem );
            if ( EmptyItem )
            {
                properties.Add( "EmptyItemText", EmptyItemText );
            }

            properties.Add( "NotifyContextChange", NotifyContextChange );

            if( this.Values != null )
            {
                // The converter is chosen from the runtime type of Values, and ConvertToString
                // produces the text that is stored.
                properties.Add( "ControlValues", TypeDescriptor.GetConverter( Values ).ConvertToString( Values ) );
            }
        }

        /// <summary>
        /// Writes both the attribute-based and the data-provider-based settings whenever they are
        /// set, whichever source DataSourceFrom selects. The DataSourceFrom key tells the two
        /// apart.
        /// </summary>
        private void SetDynamicListBoxControlInfo( ref Dictionary<string, object> properties )
        {
            properties.Add( "ControlType", (int) ControlType );
            properties.Add( "InputType", ( int )InputType );

            // Any DataSourceFrom value other than these two leaves the key out.
            if( this.DataSourceFrom == ATT.DataSourceFrom_Enum.Attributes )
            {
                properties.Add( "DataSourceFrom", "Attributes" );
            }
            else if( this.DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider )
            {
                properties.Add( "DataSourceFrom", "DataProvider" );
            }

            if( this.DataProvider != null )
            {
                // Stores the reference object itself rather than a name, unlike ControlItemValues.
                properties.Add( "DataProvider", this.DataProvider );
            }
            if( this.Parameters != null )
            {
                properties.Add( "DataProviderParameters", ( ( ParseableString ) this.Parameters ).Data );
            }

            // KBObject.Get resolves the key against the form's model, and the object's name, not
            // the key, is what gets written.
            if( ItemValues != null && ItemValues.BasedOn == BasedOnType.Model )
            {
                properties.Add( "ControlItemValues", KBObject.Get( FormDesignerPart.Model, ItemValues.ObjKey ).Name );
            }
            if( ItemDescriptions != null && ItemDescriptions.BasedOn == BasedOnType.Model )
            {
                properties.Add( "ControlItemDescription", KBObject.Get( FormDesignerPart.Model, ItemDescriptions.ObjKey ).Name );
            }

            // The trim test skips whitespace-only conditions. For example, "  " is skipped, while
            // " A > 1" is written untrimmed.
            if( this.Conditions != null && !String.IsNullOrEmpty( ( ( ParseableString ) this.Conditions ).Data.Trim() ) )
            {
                properties.Add( "ControlWhere", ( ( ParseableString ) this.Conditions ).Data );
            }
            if( this.InstantiatedAttributes != null )
            {
                properties.Add( "ControlRestrictedBy", ( ( ParseableString ) this.InstantiatedAttributes ).Data );
            }

            // A null specifier is skipped, but an empty string is still written.
            if( this.DataProviderItemValues != null )
            {
                properties.Add( "DPItemValuesFieldSpecifier", this.DataProviderItemValues );
            }
            if( this.DataProviderItemDescriptions != null )
            {
                properties.Add( "DPItemDescriptionFieldSpecifier", this.DataProviderItemDescriptions );
            }

            properties.Add( "FilterOperator", (int) FilterOperator );
            properties.Add( "ControlSortDescription", SortDescriptions );
            properties.Add( "CaseSensitive", CaseSensitive );

            // EmptyItemText is added even when EmptyItem is false, unlike in the static list box
            // setter.
            properties.Add( "AddEmptyItem", EmptyItem );
            properties.Add( "EmptyItemText", EmptyItemText );

            properties.Add( "NotifyContextChange", NotifyContextChange );
        }

        /// <summary>
        /// Writes the same keys as the dynamic list box setter with two differences: CaseSensitive
        /// is not written, and ControlWhere is written for any non-null Conditions, even a blank
        /// one.
        /// </summary>
        private void SetDynamicComboBoxControlInfo( ref Dictionary<string, object> properties )
        {
            properties.Add( "ControlType", (int) ControlType );
            properties.Add( "InputType", ( int )InputType );

            if( this.DataSourceFrom == ATT.DataSourceFrom_Enum.Attributes )
            {
                properties.Add( "DataSourceFrom", "Attributes" );
            }
            else if( this.DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider )
            {
                properties.Add( "DataSourceFrom", "DataProvider" );
            }

            if( this.DataProvider != null )
            {
                properties.Add( "DataProvider", DataProvider );
            }
            if( this.Parameters != null )
            {
                properties.Add( "DataProviderParameters", ( ( ParseableString ) this.Parameters ).Data );
            }

            if( ItemValues != null && ItemValues.BasedOn == BasedOnType.Model )
            {
                properties.Add( "ControlItemValues", KBObject.Get( FormDesignerPart.Model, ItemValues.ObjKey ).Name );
            }
            if( ItemDescriptions != null && ItemDescriptions.BasedOn == BasedOnType.Model )
            {
                properties.Add( "ControlItemDescription", KBObject.Get( FormDesignerPart.Model, ItemDescriptions.ObjKey ).Name );
            }

            if( this.DataProviderItemValues != null )
            {
                properties.Add( "DPItemValuesFieldSpecifier", this.DataProviderItemValues );
            }
            if( this.DataProviderItemDescriptions != null )
            {
                properties.Add( "DPItemDescriptionFieldSpecifier", this.DataProviderItemDescriptions );
            }

            if( this.Conditions != null )
            {
                properties.Add( "ControlWhere", ( ( ParseableString ) this.Conditions ).Data );
            }
            if( this.InstantiatedAttributes != null )
            {
                properties.Add( "ControlRestrictedBy", ( ( ParseableString ) this.InstantiatedAttributes ).Data );
            }

            properties.Add( "FilterOperator", (int) FilterOperator );
            properties.Add( "ControlSortDescription", SortDescriptions );

            properties.Add( "AddEmptyItem", EmptyItem );
            properties.Add( "EmptyItemText", EmptyItemText );

            properties.Add( "NotifyContextChange", NotifyContextChange );
        }

        /// <summary>
        /// Writes the ControlType number, AddEmptyItem, EmptyItemText (only when EmptyItem is
        /// true), NotifyContextChange and ControlValues (only when Values is non-null).
        /// </summary>
        private void SetComboBoxControlInfo( ref Dictionary<string, object> properties )
        {
            properties.Add( "ControlType", (int) ControlType );

            properties.Add( "AddEmptyItem", EmptyItem );
            if ( EmptyItem )
            {
                properties.Add( "EmptyItemText", EmptyItemText );
            }

            properties.Add( "NotifyContextChange", NotifyContextChange );

            if( this.Values != null )
            {
                properties.Add( "ControlValues", TypeDescriptor.GetConverter( Values ).ConvertToString( Values ) );
            }
        }

       /// <summary>
       /// The check and uncheck values are added unconditionally, so a null value is stored as a
       /// null entry. Only IsValid objects to empty values; InternalValidateData does not check
       /// them.
       /// </summary>
       private void SetCheckBoxControlInfo( ref Dictionary<string, object> properties )
        {
            properties.Add( "ControlType", (int) ControlType );

            if ( ControlTitle != null )
            {
                properties.Add( "ControlTitle", ControlTitle );
            }

            properties.Add( "ControlCheckValue", CheckedValue );
            properties.Add( "ControlUnCheckValue", UncheckValue );

            properties.Add( "NotifyContextChange", NotifyContextChange );
        }

        /// <summary>
        /// Writes ControlValues before the direction. Like the static combo box setter, it adds
        /// EmptyItemText only when EmptyItem is set.
        /// </summary>
        private void SetRadioButtonControlInfo( ref Dictionary<string, object> properties )
        {
            properties.Add( "ControlType", (int) ControlType );

            if( this.Values != null )
            {
                properties.Add( "ControlValues", TypeDescriptor.GetConverter( Values ).ConvertToString( Values ) );
            }
            properties.Add( "ControlDirection", ( int )RadioDirection );

            properties.Add( "NotifyContextChange", NotifyContextChange );

            properties.Add( "AddEmptyItem", EmptyItem );
            if( EmptyItem )
            {
                properties.Add( "EmptyItemText", EmptyItemText );
            }
        }

        /// <summary>
        /// Writes the suggest settings whatever the Suggest mode. The designer shows them only when
        /// Suggest is not None, so with None they carry their defaults or earlier values.
        /// </summary>
        private void SetEditControlInfo( ref Dictionary<string, object> properties )
        {
            properties.Add( "ControlType", (int) ControlType );
            properties.Add( "EditAutocomplete", (int) Suggest );
            properties.Add( "InputType", ( int )InputType );

            if( ItemValues != null && ItemValues.BasedOn == BasedOnType.Model )
            {
                properties.Add( "ControlItemValues", KBObject.Get( FormDesignerPart.Model, ItemValues.ObjKey ).Name );
            }
            if( ItemDescriptions != null && ItemDescriptions.BasedOn == BasedOnType.Model )
            {
                properties.Add( "ControlItemDescription", KBObject.Get( FormDesignerPart.Model, ItemDescriptions.ObjKey ).Name );
            }

            if( this.Conditions != null && !String.IsNullOrEmpty( ( ( ParseableString ) this.Conditions ).Data.Trim() ) )
            {
                properties.Add( "ControlWhere", ( ( ParseableString ) this.Conditions ).Data );
            }
            if( this.InstantiatedAttributes != null )
            {
                properties.Add( "ControlRestrictedBy", ( ( ParseableString ) this.InstantiatedAttributes ).Data );
            }

            properties.Add( "FilterOperator", (int) FilterOperator );
            properties.Add( "MaxItems", SuggestMaxItems );
            properties.Add( "ControlSortDescription", SortDescriptions );
            properties.Add( "CaseSensitive", CaseSensitive );

            properties.Add( "NotifyContextChange", NotifyContextChange );
        }

        #endregion

        #region INodeIsVisibleProperty Members

		/// <summary>
		/// Decides from the values in propertyBag whether a property is shown. A name without a
		/// case throws WebPanelDesignerException naming the property and this node's Path, so any
		/// property that uses this resolver needs a case here.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            ATT.ControlType_Enum controlType;
            ATT.DataSourceFrom_Enum dataSourceFrom;

            switch( propertyName )
            {
                // Examples: Edit with Suggest None and InputType Descriptions gives true.
                // DynamicComboBox with DataSourceFrom DataProvider gives false. CheckBox gives
                // false.
                case "ItemValues":
                {
                    dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>( "DataSourceFrom" );
                    controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>( "ControlType" );

                    if( controlType == ATT.ControlType_Enum.Edit )
                    {
                        return propertyBag.GetPropertyValue<ATT.Suggest_Enum>( "Suggest" ) != ATT.Suggest_Enum.None ||
                               propertyBag.GetPropertyValue<ATT.InputType_Enum>( "InputType" ) == ATT.InputType_Enum.Descriptions;
                    }

                    return ( controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox ) &&
                           dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider;
                }
                // Works like ItemValues, except that for Edit only the Descriptions input type
                // counts; a suggest mode alone does not show the property.
                case "ItemDescriptions":
                {
                    dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>( "DataSourceFrom" );
                    controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>( "ControlType" );

                    if( controlType == ATT.ControlType_Enum.Edit )
                    {
                        return propertyBag.GetPropertyValue<ATT.InputType_Enum>( "InputType" ) == ATT.InputType_Enum.Descriptions;
                    }

                    return ( controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox ) &&
                           dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider;
                }
                // ControlType comes from the bag, but DataSourceFrom, Suggest and InputType are
                // read from the node itself. If the bag holds different values for those three,
                // this case follows the node's current values.
                case "Conditions":
                case "InstantiatedAttributes":
                { 
                    controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>( "ControlType" );

                    if( ( controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox ) &&
                        this.DataSourceFrom == ATT.DataSourceFrom_Enum.Attributes )
                    {
                        return true;
                    }

                    if( controlType != ATT.ControlType_Enum.Edit )
                    {
                        return false;
                    }

                    return this.Suggest != ATT.Suggest_Enum.None || this.InputType == ATT.InputType_Enum.Descriptions;
                }
                case "DataSourceFrom" :
                { 
                    controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>( "ControlType" );

                    return controlType == ATT.ControlType_Enum.DynamicComboBox ||
                           controlType == ATT.ControlType_Enum.DynamicListBox;
                }
                // The data-provider fields are shown only when a dynamic control takes its items
                // from a data provider, which is the opposite of the attribute-based rule above.
                case "DataProviderItemValues" :
                case "DataProviderItemDescriptions" :
                case "DataProvider":
                case "Parameters":
                {
                    controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>( "ControlType" );
                    dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>( "DataSourceFrom" );

                    return ( controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox ) &&
                           dataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider;
                }
                case "ControlTitle":
                case "CheckedValue": 
                case "UncheckValue":
                { 
                    return propertyBag.GetPropertyValue<ATT.ControlType_Enum>( "ControlType" ) == ATT.ControlType_Enum.CheckBox;
                }
                case "RadioDirection":
                {
                    return propertyBag.GetPropertyValue<ATT.ControlType_Enum>( "ControlType" ) == ATT.ControlType_Enum.RadioButton;
                }
                // This is the only case here that reads ControlType through
                // LanviRaControlType_Enum, because it compares against that enum's Switch member.
                case "SwitchCheckedValue":
                case "SwitchUncheckedValue":
                {
                    return propertyBag.GetPropertyValue<LanviRaControlType_Enum>( "ControlType" ) == LanviRaControlType_Enum.Switch;
                }
                case "Suggest":
                case "InputType":
                { 
                    return propertyBag.GetPropertyValue<ATT.ControlType_Enum>( "ControlType" ) == ATT.ControlType_Enum.Edit;
                }
                // Dynamic controls always show it, while Edit shows it only with a suggest mode.
                // The Edit test reads ControlType from the bag a second time and gets the same
                // value.
                case "SortDescriptions": 
                { 
                    controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>( "ControlType" );

                    if( controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox )
                    {
                        return true;
                    }

                    return propertyBag.GetPropertyValue<ATT.ControlType_Enum>( "ControlType" ) == ATT.ControlType_Enum.Edit &&
                           propertyBag.GetPropertyValue<ATT.Suggest_Enum>( "Suggest" ) != ATT.Suggest_Enum.None;
                }
                case "CaseSensitive":
                case "FilterOperator":
                case "SuggestMaxItems": 
                { 
                    return propertyBag.GetPropertyValue<ATT.ControlType_Enum>( "ControlType" ) == ATT.ControlType_Enum.Edit &&
                           propertyBag.GetPropertyValue<ATT.Suggest_Enum>( "Suggest" ) != ATT.Suggest_Enum.None;
                }
                // Only the five item-list types return true; Edit, CheckBox and Switch get false.
                case "EmptyItem":
                {
                    controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>( "ControlType" );

                    return controlType == ATT.ControlType_Enum.DynamicComboBox ||
                           controlType == ATT.ControlType_Enum.DynamicListBox ||
                           controlType == ATT.ControlType_Enum.ComboBox ||
                           controlType == ATT.ControlType_Enum.ListBox ||
                           controlType == ATT.ControlType_Enum.RadioButton;
                }
                // EmptyItem in the bag must also be true. For example, a ComboBox with EmptyItem
                // false hides the text.
                case "EmptyItemText":
                {
                    controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>( "ControlType" );

                    return propertyBag.GetPropertyValue<bool>( "EmptyItem" ) &&
                           ( controlType == ATT.ControlType_Enum.DynamicComboBox ||
                             controlType == ATT.ControlType_Enum.DynamicListBox ||
                             controlType == ATT.ControlType_Enum.ComboBox ||
                             controlType == ATT.ControlType_Enum.ListBox ||
                             controlType == ATT.ControlType_Enum.RadioButton );
                }
                case "Values":
                {
                    controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>( "ControlType" );

                    return controlType == ATT.ControlType_Enum.ComboBox ||
                           controlType == ATT.ControlType_Enum.ListBox ||
                           controlType == ATT.ControlType_Enum.RadioButton;
                }
            }     	
            // Reached only for names without a case above.
            throw new WebPanelDesignerException( string.Format( LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path ) );
        }

        #endregion

        #region INodeValidProperty Members

		/// <summary>
		/// Checks a proposed value against the other values in propertyBag. It returns true
		/// whenever the property does not apply in the current setup, so only missing values that
		/// do apply fail. Names without a case throw.
		/// </summary>
		public bool IsValid( string propertyName, IPropertyBag propertyBag, object value )
        {
            switch( propertyName )
            {
                case "CheckedValue":
                case "UncheckValue":
                {
                    // The as cast turns a value that is not a string into null, so for a check box
                    // it fails just like null or "".
                    return propertyBag.GetPropertyValue<ATT.ControlType_Enum>( "ControlType" ) != ATT.ControlType_Enum.CheckBox ||
                           !String.IsNullOrEmpty( value as string );
                }
                case "ItemValues":
                {
                    ATT.ControlType_Enum control = propertyBag.GetPropertyValue<ATT.ControlType_Enum>( "ControlType" );
                    ATT.DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>( "DataSourceFrom" );

                    // Edit needs a value only when ItemValues is visible, that is, with a suggest
                    // mode or Descriptions input.
                    if( control == ATT.ControlType_Enum.Edit )
                    {
                        return ( propertyBag.GetPropertyValue<ATT.Suggest_Enum>( "Suggest" ) != ATT.Suggest_Enum.None ||
                                 propertyBag.GetPropertyValue<ATT.InputType_Enum>( "InputType" ) == ATT.InputType_Enum.Descriptions ) ?
                               value != null : true;
                    }

                    if( control == ATT.ControlType_Enum.DynamicComboBox || control == ATT.ControlType_Enum.DynamicListBox )
                    {
                        // Dynamic controls need a value only when their items come from
                        // attributes.
                        return dataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider ? true : value != null;
                    }

                    return true;
                }
                case "ItemDescriptions" :
                {
                    ATT.ControlType_Enum control = propertyBag.GetPropertyValue<ATT.ControlType_Enum>( "ControlType" );
                    ATT.DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>( "DataSourceFrom" );

                    if( control == ATT.ControlType_Enum.Edit )
                    {
                        return propertyBag.GetPropertyValue<ATT.InputType_Enum>( "InputType" ) == ATT.InputType_Enum.Descriptions ?
                               value != null : true;
                    }

                    if( control == ATT.ControlType_Enum.DynamicComboBox || control == ATT.ControlType_Enum.DynamicListBox )
                    {
                        return dataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider ? true : value != null;
                    }

                    return true;
                }
                case "DataProviderItemValues":
                {
                    ATT.DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>( "DataSourceFrom" );

                    // No check is made when the source is not a data provider or no name is given.
                    // InternalValidateData reports empty names instead.
                    if( dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider || value == null )
                    {
                        return true;
                    }

                    // A missing reference, or one that does not resolve to a DataProvider, makes
                    // SDTDataProviderContainsItem return true, so the field is not flagged until a
                    // provider is chosen.
                    return SDTDataProviderContainsItem( KBObjectReferenceToDataProvider( propertyBag.GetPropertyValue<KBObjectReference>( "DataProvider" ) ), value, false );
                }
                case "DataProviderItemDescriptions":
                {
                    ATT.DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>( "DataSourceFrom" );

                    if( dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider || value == null )
                    {
                        return true;
                    }

                    return SDTDataProviderContainsItem( KBObjectReferenceToDataProvider( propertyBag.GetPropertyValue<KBObjectReference>( "DataProvider" ) ), value, true );
                }
            }
            // Reached only for names without a case above.
            throw new WebPanelDesignerException( string.Format( LanviRa.Resources.Messages.PELRETECUnableToValidateProperty, propertyName ) );
        }
        
		/// <summary>
		/// Collects every problem into output, each placed at this node, and returns false if any
		/// was found. The checks run independently, so one call can report several errors.
		/// </summary>
		protected override bool InternalValidateData( OutputMessages output )
        {	
            bool valid = true;
            
			// Switch is accepted only when the form's root WebFormNode uses the RWD generator.
			if( ControlType == LanviRaControlType_Enum.Switch && ( FormDesignerPart.RootElement as WebFormNode ).WebFormGenerator != WebFormGenerators_Enum.RWD )
            {
                output.Add( new OutputError( LanviRa.Resources.Messages.SwitchOnlyAvailableInRWD, MessageLevel.Error, new IPosition[] { new FormDesignerPosition( this ) } ) );
                valid = false;
            }

            // The data-provider checks cover both dynamic controls and Edit with Descriptions
            // input.
            if( ControlType == LanviRaControlType_Enum.DynamicComboBox ||
                ControlType == LanviRaControlType_Enum.DynamicListBox ||
                ( ControlType == LanviRaControlType_Enum.Edit && InputType == ATT.InputType_Enum.Descriptions ) )
            {
                if( DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider )
                {
                    // A null reference and a reference that does not resolve to a DataProvider
                    // both get the same empty-property error.
                    if( this.DataProvider == null || KBObjectReferenceToDataProvider( this.DataProvider ) == null )
                    {
                        output.Add( new OutputError( LanviRa.Resources.Messages.DataProviderPropertyCannotBeEmpty,
                            MessageLevel.Error, new IPosition[] { new FormDesignerPosition( this ) } ) );
                        valid = false;
                    }
                    else
                    {
                        // The provider is resolved again with the same call that succeeded in the
                        // test above, so here it is a DataProvider.
                        DataProvider dataProvider = DataProvider.GetKBObject( FormDesignerPart.Model ) as DataProvider;
                        // The OutputSDT reference names the structure whose root items are matched
                        // below. An object that is missing or is not an SDT gives the not-found
                        // error.
                        SDT outputStructure = dataProvider.GetPropertyValue<KBObjectReference>( "OutputSDT" ).GetKBObject( dataProvider.Model ) as SDT;

                        if( outputStructure == null )
                        {
                            output.Add( new OutputError( string.Format( LanviRa.Resources.Messages.DataProviderOutputSDTNotFound, dataProvider.Name ),
                                MessageLevel.Error, new IPosition[] { new FormDesignerPosition( this ) } ) );
                            valid = false;
                        }
                        else
                        {
                            string dpItemValue = this.DataProviderItemValues;

                            if( String.IsNullOrEmpty( dpItemValue ) )
                            {
                                output.Add( new OutputError( LanviRa.Resources.Messages.ItemValueCannotBeEmptyIfDataSourceIsDataProvider,
                                    MessageLevel.Error, new IPosition[] { new FormDesignerPosition( this ) } ) );
                                valid = false;
                            }
                            else if( !( outputStructure.SDTStructure.Root.Items.FirstOrDefault( i => i.Name.Equals( dpItemValue,
                                                                                               StringComparison.InvariantCultureIgnoreCase ) ) is SDTItem ) )
                            {
                                // Only direct items of the root are searched, ignoring case, so
                                // "code" matches an item named "Code". A match that is not an
                                // SDTItem counts as not found.
                                output.Add( new OutputError( string.Format( LanviRa.Resources.Messages.FieldNotFoundInDataProvider, dpItemValue, dataProvider.Name ),
                                    MessageLevel.Error, new IPosition[] { new FormDesignerPosition( this ) } ) );
                                valid = false;
                            }

                            // The description is checked even when the value check failed, so both
                            // errors can appear together.
                            string dpItemDescription = this.DataProviderItemDescriptions;

                            if( String.IsNullOrEmpty( dpItemDescription ) )
                            {
                                output.Add( new OutputError( LanviRa.Resources.Messages.ItemDescriptionCannotBeEmptyIfDataSourceIsDataProvider,
                                    MessageLevel.Error, new IPosition[] { new FormDesignerPosition( this ) } ) );
                                valid = false;
                            }
                            else
                            {
                                SDTItem item = outputStructure.SDTStructure.Root.Items.FirstOrDefault( i => i.Name.Equals( dpItemDescription,
                                                                                               StringComparison.InvariantCultureIgnoreCase ) ) as SDTItem;

                                if( item == null )
                                {
                                    output.Add( new OutputError( string.Format( LanviRa.Resources.Messages.FieldNotFoundInDataProvider, dpItemDescription, dataProvider.Name ),
                                        MessageLevel.Error, new IPosition[] { new FormDesignerPosition( this ) } ) );
                                    valid = false;
                                }
                                else if( item.Type != eDBType.CHARACTER && item.Type != eDBType.LONGVARCHAR &&
                                         item.Type != eDBType.VARCHAR )
                                {
                                    // Only character, varchar and long varchar items are accepted
                                    // as descriptions; for example, a numeric item found by name
                                    // is still rejected.
                                    output.Add( new OutputError( string.Format( LanviRa.Resources.Messages.DataProviderItemDescriptionMustBeString,
                                        dpItemDescription ), MessageLevel.Error, new IPosition[] { new FormDesignerPosition( this ) } ) );
                                    valid = false;
                                }
                            }
                        }
                    }
                }
            }

            return valid;
        }

        /// <summary>
        /// Returns true for a null provider, so checks on the item fields wait until a provider is
        /// set. Otherwise it looks up the value's string form with Root.GetItem on the provider's
        /// output structure.
        /// </summary>
        private bool SDTDataProviderContainsItem( DataProvider dataProvider, object value, bool searchOnlyChar )
        {
            if( dataProvider == null )
            {
                return true;
            }
            else
            {
                return ( dataProvider.GetPropertyValue<KBObjectReference>( "OutputSDT" ).GetKBObject( FormDesignerPart.Model ) as SDT )
                                                        .SDTStructure.Root.GetItem( value.ToString() ) != null;
            }
        }

        /// <summary>
        /// A null reference gives null, and an object that is not a DataProvider also gives null
        /// through the as cast.
        /// </summary>
        private DataProvider KBObjectReferenceToDataProvider( KBObjectReference objectReference )
        {
            return objectReference == null ? null : objectReference.GetKBObject( FormDesignerPart.Model ) as DataProvider;
        }
        #endregion

        #region IGetTypedObject Members

        /// <summary>
        /// Supplies type information from the parent: the object that a parent variable is based
        /// on, or the parent attribute. Returns null when the parent has no basis or attribute set,
        /// and throws for any other kind of parent.
        /// </summary>
        public ITypedObject GetTypedObject()
        {
            if( Parent is VariableNode )
            {
                VariableNode variableNode = Parent as VariableNode;

                if( variableNode.BasedOn == null )
                {
                    return null;
                }

                return KBObject.Get( FormDesignerPart.Model, ( ( BasedOnReference )variableNode.BasedOn ).ObjKey ) as ITypedObject;
            }
            else if( Parent is AttributeNode )
            {
                AttributeNode attributeNode = Parent as AttributeNode;

                if( attributeNode.Attribute == null )
                {
                    return null;
                }

                return attributeNode.Attribute.GetKBObject( FormDesignerPart.Model ) as ITypedObject;
            }

            throw new WebPanelDesignerException( LanviRa.Resources.Messages.PELRETECUnableToGetTypeInformationControlInfo );
        }

        #endregion

        #region INodeGetDefaultValue Members

        /// <summary>
        /// Every handled case returns true, even when the default it computes is null. Names
        /// without a case throw.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch( propertyName )
            {
                case "ItemValues":
                {
                    // Only a parent variable based on an attribute gives a default, which is a new
                    // BasedOnReference to the same key. Other parents, including attribute nodes,
                    // get null.
                    VariableNode variableNode = Parent as VariableNode;

                    if( variableNode != null && variableNode.IsBasedOnAttribute() )
                    {
                        value = new BasedOnReference( ( ( BasedOnReference )variableNode.BasedOn ).ObjKey );
                        return true;
                    }

                    value = null;
                    return true;
                }
                case "DataProviderItemValues":
                {
                    DataProvider dataProvider = KBObjectReferenceToDataProvider( properties.GetPropertyValue<KBObjectReference>( "DataProvider" ) );

                    value = null;
                    if( dataProvider != null )
                    {
                        // Example: with a parent attribute of type T and an output root with leaf
                        // items A of type T followed by B of type CHARACTER, the values field
                        // defaults to A and the descriptions field to B.
                        value = GetFirstSDTItemByType( dataProvider, GetDataType( ( BaseDesignerNode )Parent ) );
                    }
                    return true;
                }
                case "DataProviderItemDescriptions":
                {
                    DataProvider dataProvider = KBObjectReferenceToDataProvider( properties.GetPropertyValue<KBObjectReference>( "DataProvider" ) );

                    value = null;
                    if( dataProvider != null )
                    {
                        value = GetFirstSDTItemByType( dataProvider, eDBType.CHARACTER );
                    }
                    return true;
                }
            }
            throw new WebPanelDesignerException( string.Format( LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path ) );
        }

        /// <summary>
        /// Walks the root's SDTItem items in order and returns the name of the first leaf whose
        /// type equals the given type, or null if there is none. Types must match exactly, so a
        /// VARCHAR item does not match CHARACTER.
        /// </summary>
        private object GetFirstSDTItemByType( DataProvider dataProvider, eDBType type )
        {
            foreach( SDTItem item in ( ( StructureItem< SDTLevelEntity > )( dataProvider.GetPropertyValue<KBObjectReference>( "OutputSDT" ).GetKBObject(
            FormDesignerPart.Model) as SDT ).SDTStructure.Root ).GetItems<SDTItem>() )
            {
                if( item.IsLeafItem && ( item.Type == type ) )
                {
                    return item.Name;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the parent's data type: the attribute's type, or the type of what a variable is
        /// based on. A variable with no basis counts as INTEGER, and any other kind of node throws.
        /// </summary>
        private eDBType GetDataType( BaseDesignerNode node)
        {
            VariableNode variableNode;

            if( node is AttributeNode )
            {
                return ( ( node as AttributeNode ).Attribute.GetKBObject( FormDesignerPart.Model ) as Jalnora.Genexus.Common.Objects.Attribute ).Type;
            }
            else if( node is VariableNode )
            {
                variableNode = node as VariableNode;

                if( variableNode.BasedOn != null )
                {
                    return ( (( BasedOnReference )variableNode.BasedOn).GetTypedObject( FormDesignerPart.Model ) ).Type;
                }
				else
				{
					return eDBType.INTEGER;
				}
            }

            throw new WebPanelDesignerException( LanviRa.Resources.Messages.PELRETECErrorInGetNodeDataType );
        }

        #endregion

        #region IVariablesGenerator Members

        /// <summary> Gets the variables generated by this object.</summary>
        /// <param name="varPart">The variables part to which the variables will be added.</param>
        /// <returns>Returns a collection of variables.</returns>
        public IEnumerable<FormVariable> GetVariables( VariablesPart varPart)
		{   
            // The body runs lazily: nothing is resolved until the sequence is enumerated, and it
            // yields at most one variable.
            ControlInfoNode node = this;

            if( node.ControlType == LanviRaControlType_Enum.DynamicComboBox ||
                node.ControlType == LanviRaControlType_Enum.DynamicListBox )
            {
                // Applies only inside an AdvancedFilters ancestor, with a data-provider source and
                // a provider set. Otherwise the sequence is empty.
                if( node.GetParent<AdvancedFilters>() != null && node.DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider && node.DataProvider != null )
                {
                    Variable variable;
                    SDT sdt;
                    KBObject dataProviderObject;
                    bool outputCollection;

                    dataProviderObject = node.DataProvider.GetKBObject( node.FormDesignerPart.Model );
                    sdt = dataProviderObject.GetPropertyValue<KBObjectReference>( "OutputSDT" ).GetKBObject( node.FormDesignerPart.Model ) as SDT;
                    // OutputCollection decides the variable's shape. When it is set, the variable
                    // is defined on the whole output SDT; otherwise it is defined on the root's
                    // level named by CollectionItemName.
                    outputCollection = dataProviderObject.GetPropertyValue<bool>( "OutputCollection" );

                    variable = new Variable( varPart );

                    if( outputCollection )
                    {
                        CommonHelpers.DefineVariableOnSDT( variable, sdt );
                    }
                    else
                    {
                        CommonHelpers.DefineVariableOnSDTLevel( variable, sdt, sdt.SDTStructure.Root.CollectionItemName );
                    }

                    // The name matches the first argument of the VariableDef attribute on this
                    // class.
                    yield return new FormVariable( variable, "DataProviderSdtItem" );
                }
            }
        }

        #endregion

        /// <summary> Gets the help page id of this node. </summary>
        /// <returns>The help page id.</returns>
        public override int GetHelpPageId()
        {
            // A fixed id, the same for every control type.
            return 20028;
        }
    }
}
