/*
 * Holds the settings of one form control in a panel designer node, keeps each setting in the
 * node's property store under its own name, and turns those settings into a flat key/value
 * dictionary for export. The designer asks the node three questions per property by name:
 * IsVisibleProperty decides whether it is shown, IsValid whether its value is acceptable, and
 * GetDefaultValue what it starts with. All three read sibling values from the IPropertyBag passed
 * in, so the answers follow values as they are edited. ControlType is the pivot: it gates most
 * visibility and validity cases and picks the branch SetControlInfoProperties uses. The helper
 * methods resolve a data provider's output SDT through FormDesignerPart.Model to find item names.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;

using Artech.Architecture.Common.Objects;

using Artech.Udm.Framework;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.CustomTypes;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.Common.Types;

using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// Representa un nodo de control information
    /// </summary>
    [NodeDefinition("ControlInfo", false, "ControlInfo", InternalNameVisible = false, ImageProperties = "ControlType")]
    public partial class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, INodeGetDefaultValue, IGetTypedObject
    {
        #region Properties

        /// <summary>
        /// Gets/sets the ControlType property
        /// </summary>
        [NodePropertyDefinition]
        [Category("Control Info")]
        [Description("")]
        public ControlType_Enum ControlType
        {
            // The kind of control being configured; IsVisibleProperty and IsValid test it for
            // almost every property, and SetControlInfoProperties uses it to choose which of the
            // five Set...ControlInfo helpers writes the remaining keys.
            get { return GetPropertyValue<ControlType_Enum>("ControlType"); }
            set { SetPropertyValue("ControlType", value); }
        }

        /// <summary>
        /// Especifica el comportamiento de suggest de las ediciones con sugerencia automática (sólo para Edits)
        /// </summary>
        [NodePropertyDefinition]
        [DefaultValue(ATT.Suggest_Enum.None)]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [Category("Control Info")]
        public ATT.Suggest_Enum Suggest
        {
            // Shown only when ControlType is Edit; any value other than None makes FilterOperator,
            // CaseSensitive and SuggestMaxItems visible and makes ItemValues visible and required.
            // The Edit export writes it as an int under "EditAutocomplete".
            get { return GetPropertyValue<ATT.Suggest_Enum>("Suggest"); }
            set { SetPropertyValue("Suggest", value); }
        }

        /// <summary>
        /// Especifica el tipo de control (sólo para Edits)
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [Category("Control Info")]
        public ATT.InputType_Enum InputType
        {
            // Shown only for Edit; when it is Descriptions, ItemValues and ItemDescriptions become
            // visible and required even if Suggest is None. It is also written as an int by the
            // dynamic combo export, where it is hidden.
            get { return GetPropertyValue<ATT.InputType_Enum>("InputType"); }
            set { SetPropertyValue("InputType", value); }
        }

        /// <summary>
        /// Especifica la fuente de datos para combos dinámicos
        /// </summary>
        [NodePropertyDefinition]
        [DefaultValue(ATT.DataSourceFrom_Enum.Attributes)]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [Category("Control Info")]
        public ATT.DataSourceFrom_Enum DataSourceFrom
        {
            // Shown only for DynamicComboBox. The DataProvider value switches the visible group
            // from ItemValues/ItemDescriptions to Parameters, DataProvider and the two
            // DataProviderItem... strings.
            get { return GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom"); }
            set { SetPropertyValue("DataSourceFrom", value); }
        }

        /// <summary>
        /// Data provider
        /// </summary>
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.DataProvider))]
        [BaseDesignerNodeVisibleResolver("DataSourceFrom")]
        [Category("Control Info")]
        public KBObjectReference DataProvider
        {
            // Reference to the data provider feeding a dynamic combo; it is resolved with
            // KBObjectReferenceToDataProvider, and it drives both the defaults and the validity
            // checks of DataProviderItemValues and DataProviderItemDescriptions.
            get
            {
                return GetPropertyValue<KBObjectReference>("DataProvider");
            }
            set
            {
                SetPropertyValue("DataProvider", value);
            }
        }

        /// <summary>
        /// Maximum number of records used in suggest
        /// </summary>
        [NodePropertyDefinition]
        [DefaultValue(5)]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [DescriptionHelper("Maximum number of records used in suggest")]
        [Category("Control Info")]
        public int SuggestMaxItems
        {
            // Exported under "MaxItems" only by the Edit branch; visible only for Edit with
            // Suggest other than None.
            get { return GetPropertyValue<int>("SuggestMaxItems"); }
            set { SetPropertyValue("SuggestMaxItems", value); }
        }

        /// <summary>
        /// Especifica si habrá un item vacío en combos y radios
        /// </summary>
        [NodePropertyDefinition]
        [DefaultValue(false)]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [DescriptionHelper("Use an special \"empty\" item in dynamic combo and dynamic listboxes.")]
        [Category("Control Info")]
        public bool EmptyItem
        {
            // Visible for DynamicComboBox, ComboBox and RadioButton; it also gates whether
            // EmptyItemText is visible and, for ComboBox and RadioButton, whether EmptyItemText is
            // exported.
            get { return GetPropertyValue<bool>("EmptyItem"); }
            set { SetPropertyValue("EmptyItem", value); }
        }

        /// <summary>
        /// Texto de item vacío en combos y radios
        /// </summary>
        [NodePropertyDefinition]
        [DescriptionHelper("Text of the \"empty item\" (when EmptyItem is true).")]
        [BaseDesignerNodeVisibleResolver("ControlType:EmptyItem")]
        [Category("Control Info")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public string EmptyItemText
        {
            // Its default comes from GetDefaultValue and depends on whether the parent node is a
            // FilterNode.
            get { return GetPropertyValue<string>("EmptyItemText"); }
            set { SetPropertyValue("EmptyItemText", value); }
        }

        /// <summary>
        /// Título del control
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [Category("Control Info")]
        public string ControlTitle
        {
            // Visible only for CheckBox and RadioButton, though the ComboBox export also writes it
            // when it is not null.
            get
            {
                return GetPropertyValue<string>("ControlTitle");
            }
            set
            {
                SetPropertyValue("ControlTitle", value);
            }
        }

        /// <summary>
        /// Valor del check box cuando está check
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [BaseDesignerNodeValidResolver("ControlType")]
        [Category("Control Info")]
        public string CheckedValue
        {
            // Must be a non-empty string when ControlType is CheckBox; for any other control type
            // IsValid accepts any value.
            get
            {
                return GetPropertyValue<string>("CheckedValue");
            }
            set
            {
                SetPropertyValue("CheckedValue", value);
            }
        }

        /// <summary>
        /// Valor del check box cuando está no está check
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeValidResolver("ControlType")]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [Category("Control Info")]
        public string UncheckValue
        {
            // Same rule as CheckedValue: required and non-empty only for CheckBox; exported as
            // "ControlUnCheckValue" even when null.
            get
            {
                return GetPropertyValue<string>("UncheckValue");
            }
            set 
            {
                SetPropertyValue("UncheckValue", value);
            }
        }

        /// <summary>
        /// Indica si el radio button es vertical u horizontal
        /// </summary>
        [NodePropertyDefinition]
        [DefaultValue(SDTITEM.RadioDirection_Enum.Vertical)]
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        public ATT.RadioDirection_Enum RadioDirection
        {
            // Visible only for RadioButton; the RadioButton export writes it as an int under
            // "ControlDirection".
            get { return GetPropertyValue<ATT.RadioDirection_Enum>("RadioDirection"); }
            set { SetPropertyValue("RadioDirection", value); }
        }

        /// <summary>
        /// Condiciones de filtro
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]
        [Category("Control Info")]
        public ConditionType Conditions
        {
            // Where-condition text, visible for DynamicComboBox and for Edit with suggest or
            // Descriptions input. It is exported as "ControlWhere"; the Edit branch skips it when
            // its text is blank after trimming, the dynamic combo branch does not.
            get { return GetPropertyValue<ConditionType>("Conditions"); }
            set { SetPropertyValue("Conditions", value); }
        }

        /// <summary>
        /// Valores instanciados de los atributos del suggest. 
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]
        [Category("Control Info")]
        public ParseAttributesList InstantiatedAttributes
        {
            // Exported as "ControlRestrictedBy" by both the Edit and DynamicComboBox branches
            // whenever it is not null.
            get { return GetPropertyValue<ParseAttributesList>("InstantiatedAttributes"); }
            set { SetPropertyValue("InstantiatedAttributes", value); }
        }

        /// <summary>
        /// Fixed item list for ComboBox and RadioButton, the only types where it is visible. On
        /// export it is turned into a string by its TypeDescriptor converter and written as
        /// "ControlValues".
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [Category("Control Info")]
        public CT_GXTXVAL_type Values
        {
            get { return GetPropertyValue<CT_GXTXVAL_type>("Values"); }
            set { SetPropertyValue("Values", value); }
        }

        /// <summary>
        /// Gets/sets the parameters of a control
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:DataSourceFrom")]
        [Category("Control Info")]
        public ObjectParametersType Parameters
        {
            // Visible only for a DynamicComboBox whose DataSourceFrom is DataProvider; exported as
            // "DataProviderParameters" from its Data text.
            get { return GetPropertyValue<ObjectParametersType>("Parameters"); }
            set { SetPropertyValue("Parameters", value); }
        }

        /// <summary>
        /// Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [BaseDesignerNodeValidResolver("ControlType:Suggest:InputType:DataSourceFrom")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [Category("Control Info")]
        public BasedOnReference ItemValues
        {
            // Reference to the attribute that supplies item values. Its default is the attribute a
            // parent variable is based on, and it is required exactly where it is visible, except
            // when a dynamic combo reads from a data provider.
            get { return GetPropertyValue<BasedOnReference>("ItemValues"); }
            set { SetPropertyValue("ItemValues", value); }
        }

        /// <summary>
        /// Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes... when Data Provider is used
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
        [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [Description("ItemValues")]
        [Category("Control Info")]
        public string DataProviderItemValues
        {
            // Holds the name of an item in the data provider's output SDT, not a reference. The
            // default is the first leaf item whose type matches the parent node's data type;
            // IsValid checks that the name exists in the SDT root.
            get { return GetPropertyValue<string>("DataProviderItemValues"); }
            set { SetPropertyValue("DataProviderItemValues", value); }
        }

        /// <summary>
        /// Attribute used as the description for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
        [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [Category("Control Info")]
        public BasedOnReference ItemDescriptions
        {
            // Attribute that supplies item descriptions; for Edit it is visible and required only
            // when InputType is Descriptions, not for suggest alone.
            get { return GetPropertyValue<BasedOnReference>("ItemDescriptions"); }
            set { SetPropertyValue("ItemDescriptions", value); }
        }

        /// <summary>
        /// Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes... when Data Provider is used
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
        [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [Description("ItemDescriptions")]
        [Category("Control Info")]
        public string DataProviderItemDescriptions
        {
            // Name of an output SDT item used for descriptions; its default is the first leaf item
            // of CHARACTER type.
            get { return GetPropertyValue<string>("DataProviderItemDescriptions"); }
            set { SetPropertyValue("DataProviderItemDescriptions", value); }
        }

        /// <summary>
        /// Is the description sorted in suggest edits with suggest, dynamic combo boxes, and dynamic list boxes..
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [Category("Control Info")]
        [DefaultValue(true)]
        public bool SortDescriptions
        {
            // Visible for every DynamicComboBox and for Edit with suggest; both of those exports
            // write it as "ControlSortDescription".
            get { return GetPropertyValue<bool>("SortDescriptions"); }
            set { SetPropertyValue("SortDescriptions", value); }
        }   

        /// <summary>
        /// Filter operator used to select suggest options.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [DescriptionHelper("Filter operator used to select suggest options.")]
        [Category("Control Info")]
        public ATT.FilterOperator_Enum FilterOperator
        {
            // Written as an int by both the Edit and DynamicComboBox exports, even though it is
            // only visible for Edit with suggest.
            get { return GetPropertyValue<ATT.FilterOperator_Enum>("FilterOperator"); }
            set { SetPropertyValue("FilterOperator", value); }
        }
 
        /// <summary>
        /// Suggest is case-sensitive (edits with suggest only).
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [DescriptionHelper("Suggest is case-sensitive (edits with suggest only).")]
        [Category("Control Info")]
        public bool CaseSensitive
        {
            // Exported only by the Edit branch, as "CaseSensitive".
            get { return GetPropertyValue<bool>("CaseSensitive"); }
            set { SetPropertyValue("CaseSensitive", value); }
        }
        #endregion

        #region IGetDefaultValue Implementation
        /// <summary>
        /// Gets the default value for a property
        /// </summary>
        /// <param name="propertyName">Property name</param>
        /// <param name="properties">Parent node properties</param>
        /// <param name="value">Modified value for the property (if the return value is true)</param>
        /// <returns>true if the property is modified, false otherwise</returns>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            // Each handled name returns true, including when the resulting value is null; a name
            // without a branch here throws, so any property given a default resolver needs a
            // matching branch.
            if (propertyName == "ItemValues")
            {
                //If the parent variable is based on an attribute, that attribute is used
                if (this.Parent is VariableNode)
                {
                    // Only a parent VariableNode can supply a default; any other parent falls
                    // through to a null value.
                    VariableNode varNode = this.Parent as VariableNode;

                    // The parent's BasedOn is cast to BasedOnReference, and only an
                    // attribute-based variable yields a default; a variable with no BasedOn or
                    // based on another kind gives null.
                    if (varNode.BasedOn != null && ((BasedOnReference)varNode.BasedOn).BasedOn == BasedOnType.Attribute)
                    {
                        // A new BasedOnReference is built from the attribute's key instead of
                        // handing back the parent's own object.
                        value = new BasedOnReference(((BasedOnReference)varNode.BasedOn).ObjKey);
                        return true;
                    }
                }

                // true is still returned, with a null value.
                value = null;
                return true;
            }
            else if (propertyName == "DataProviderItemValues")
            {
                // The data provider is read from the passed property bag rather than this node's
                // DataProvider getter, so the default follows the value currently being edited.
                DataProvider dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));

                value = null;

                //If the data provider is specified -> Return the first item with the node data type
                if (dataProvider != null)
                {
                    eDBType type;

                    // GetDataType throws when the parent is neither an AttributeNode nor a
                    // VariableNode, so this default only works under those parents.
                    type = GetDataType(this.Parent as BaseDesignerNode);

                    // Example: an output SDT with leaves Id (numeric) and Name (character) under a
                    // numeric parent attribute yields "Id"; with no matching leaf the value stays
                    // null.
                    value = GetFirstSDTItemByType(dataProvider, type);
                }

                return true;
            }
            else if (propertyName == "DataProviderItemDescriptions")
            {
                DataProvider dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));

                value = null;

                //If the data provider is specified -> Return the first Char item
                if (dataProvider != null)
                {
                    // With the same SDT as above this yields "Name", the first character leaf,
                    // whatever the parent's type.
                    value = GetFirstSDTItemByType(dataProvider, eDBType.CHARACTER);
                }

                return true;
            }           
            else if (propertyName == "EmptyItemText")
            {
                // Under a FilterNode the empty item text defaults to "GX_AllItems", anywhere else
                // to "GX_EmptyItemText".
                if (this.Parent is FilterNode)
                {
                    value = "GX_AllItems";
                }
                else
                {
                    value = "GX_EmptyItemText";
                }

                return true;
            }

            // Reached for any property name not handled above; the message includes the name and
            // this node's Path.
            throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
        }
        #endregion

        #region IsVisibleProperty Implementation

        /// <summary>
        /// Determines if a property es visible or not
        /// </summary>
        /// <param name="propertyName">Property name</param>
        /// <param name="propertyBag">Parent node properties</param>
        /// <returns>True if the property must be displayed, false otherwise</returns>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Declared once before the switch because several cases assign them and all cases
            // share one scope.
            ControlType_Enum controlType;
            ATT.DataSourceFrom_Enum dataSourceFrom;

            // Each case reads the other settings from propertyBag instead of this node's getters,
            // so visibility changes as soon as a value is edited.
            switch (propertyName)
            {
                case "CheckedValue":
                case "UncheckValue":
                    // CheckedValue and UncheckValue are shown only for a CheckBox.
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.CheckBox;
                case "RadioDirection":
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.RadioButton;
                case "FilterOperator":
                case "CaseSensitive":
                case "SuggestMaxItems":
                    // Example: an Edit with Suggest None hides all three of these; switching
                    // Suggest to any other value shows them.
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit && propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.None;
                case "ControlTitle":
                    // The title is shown for CheckBox and RadioButton only.
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.CheckBox || propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.RadioButton;
                case "EmptyItem":
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    // Of the three types allowing an empty item, only ComboBox and RadioButton
                    // export it conditionally; the dynamic combo always writes it.
                    return controlType == ControlType_Enum.DynamicComboBox || controlType == ControlType_Enum.ComboBox || controlType == ControlType_Enum.RadioButton;
                case "EmptyItemText":
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    // Needs EmptyItem true and one of the same three control types; for example, a
                    // RadioButton with EmptyItem false hides it.
                    return propertyBag.GetPropertyValue<bool>("EmptyItem") && (controlType == ControlType_Enum.DynamicComboBox || controlType == ControlType_Enum.ComboBox || controlType == ControlType_Enum.RadioButton);
                case "Values":
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    // A DynamicComboBox does not show Values; its items come from attributes or a
                    // data provider instead.
                    return controlType == ControlType_Enum.ComboBox || controlType == ControlType_Enum.RadioButton;
                case "Suggest":
                case "InputType":
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit;
                case "DataSourceFrom":
                    // Only a dynamic combo offers a choice of data source.
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox;
                case "SortDescriptions":
                    // Shown for any DynamicComboBox, and for an Edit only when suggest is on;
                    // InputType Descriptions alone does not show it.
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox || (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit && propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.None);
                case "Parameters":
                case "DataProvider":
                case "DataProviderItemValues":
                case "DataProviderItemDescriptions":
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");

                    // These four share one rule, so they appear and disappear together when
                    // DataSourceFrom switches to DataProvider.
                    return controlType == ControlType_Enum.DynamicComboBox && dataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider;
                case "ItemValues":
                    dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");

                    // Example: an Edit with Suggest None and InputType Descriptions shows it; a
                    // DynamicComboBox with DataProvider source hides it, and
                    // DataProviderItemValues is shown instead.
                    return 
                        (controlType == ControlType_Enum.Edit && 
                        (propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.None || propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions)) ||
                        (controlType == ControlType_Enum.DynamicComboBox && dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider);
                case "ItemDescriptions":
                    dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");

                    // Unlike ItemValues, suggest alone does not show it for an Edit; InputType
                    // must be Descriptions.
                    return 
                        (controlType == ControlType_Enum.Edit && propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions) ||
                        (controlType == ControlType_Enum.DynamicComboBox && dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider);
                case "Conditions":
                case "InstantiatedAttributes":
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");

                    // Visible for every DynamicComboBox whatever its data source, and for an Edit
                    // with suggest or Descriptions input.
                    return controlType == ControlType_Enum.DynamicComboBox || 
                        (controlType == ControlType_Enum.Edit && 
                        (propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.None || propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions));
                default:
                    // A name without a case here throws rather than defaulting to visible.
                    throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
            }
        }

        #endregion

        #region IsValidProperty Implementation

        /// <summary>
        /// Valida el contenido de la propiedad 
        /// </summary>
        /// <param name="propertyName">Nombre de la propiedad a validar</param>
        /// <param name="propertyBag">Propiedades del nodo</param>
        /// <param name="value">Valor de la propiedad a validar</param>
        /// <returns>True si la propiedad es válida, false si no es válida</returns>
        public bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
        {
            // Shared across cases for the same reason as in IsVisibleProperty.
            ControlType_Enum controlType;
            ATT.DataSourceFrom_Enum dataSourceFrom;

            switch (propertyName)
            {
                case "CheckedValue":
                case "UncheckValue":
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");

                    if (controlType == ControlType_Enum.CheckBox)
                    {
                        // value as string turns a non-string into null, so it counts as empty and
                        // fails validation.
                        return !string.IsNullOrEmpty(value as string);
                    }

                    return true;
                case "ItemValues":
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");

                    if (controlType == ControlType_Enum.Edit)
                    {
                        // Required under exactly the conditions that make it visible for an Edit.
                        if (propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.None || propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions)
                        {
                            // Only presence is checked; a non-null reference is not resolved or
                            // type-checked here.
                            return value != null;
                        }
                    }
                    else if (controlType == ControlType_Enum.DynamicComboBox)
                    {
                        // With a data provider source ItemValues is not required, since
                        // DataProviderItemValues takes its place.
                        if (dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider)
                        {
                            return value != null;
                        }
                    }

                    // Every other combination, including hidden cases, is valid.
                    return true;
                case "ItemDescriptions":
                    controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");

                    if (controlType == ControlType_Enum.Edit)
                    {
                        // For an Edit only Descriptions input requires it, mirroring its
                        // visibility rule.
                        if (propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions)
                        {
                            return value != null;
                        }
                    }
                    else if (controlType == ControlType_Enum.DynamicComboBox)
                    {
                        if (dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider)
                        {
                            return value != null;
                        }
                    }

                    // Any other control type or state accepts the value.
                    return true;
                case "DataProviderItemValues":
                    dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");

                    // Only checked when the source is DataProvider and a value is set; a null
                    // value always passes.
                    if (dataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider && value != null)
                    {
                        // The stored value must name an item found at the root of the provider's
                        // output SDT.
                        return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, false);
                    }

                    return true;
                case "DataProviderItemDescriptions":
                    dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");

                    if (dataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider && value != null)
                    {
                        // Same check as above for the description item name.
                        return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, true);
                    }

                    return true;                
                default:
                    // Names not handled above throw instead of being treated as valid.
                    throw new SDPanelDesignerException(string.Format(Messages.PELRETECUnableToValidateProperty, propertyName));
            }
        }

        /// <summary>
        /// A missing data provider makes any item name pass, since there is nothing to check
        /// against.
        /// </summary>
        private bool SDTDataProviderContainsItem(DataProvider dataProvider, object value, bool searchOnlyChar)
        {
            if (dataProvider == null)
            {
                return true;
            }

            // Loads the provider's OutputSDT reference through the model, casts it to an SDT and
            // looks up value.ToString() at the structure's root; a found item means valid.
            return (dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT).SDTStructure.Root.GetItem(value.ToString()) != null;
        }

        #endregion

        #region Utilitary functions --  Helper Functions

        /// <summary>
        /// Devuelve un objeto data provider desde el KBObjectReference.
        /// </summary>
        /// <param name="objectReference">KBObjectReference.</param>
        /// <returns>Data Provider.</returns>
        private DataProvider KBObjectReferenceToDataProvider(KBObjectReference objectReference)
        {
            // A null reference yields null, which callers treat as "no data provider specified".
            if (objectReference == null)
            {
                return null;
            }
            else
            {
                // The as cast yields null when the referenced object is not a DataProvider.
                return objectReference.GetKBObject(this.FormDesignerPart.Model) as DataProvider;
            }
        }

        /// <summary>
        /// Devuelve el nombre del primer item hoja del SDT de salida que coincida con el tipo Type
        /// </summary>
        /// <param name="dataProvider">Data provider</param>
        /// <param name="type">Tipo buscado</param>
        /// <returns>Retorna el nombre del item</returns>
        private object GetFirstSDTItemByType(DataProvider dataProvider, eDBType type)
        {
            // Walks the root items of the provider's output SDT in the order GetItems returns them
            // and stops at the first match.
            foreach (SDTItem item in (dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT).SDTStructure.Root.GetItems<SDTItem>())
            {
                // Only leaf items qualify, so a group item of the right type is passed over.
                if (item.IsLeafItem && item.Type == type)
                {
                    return item.Name;
                }
            }

            // No matching leaf gives null, which becomes the default value.
            return null;
        }

        /// <summary>
        /// Gets the node data type.
        /// </summary>
        /// <param name="node">Node</param>
        /// <returns>Node data type.</returns>
        private eDBType GetDataType(BaseDesignerNode node)
        {
            // An attribute parent contributes its attribute's type, loaded through the model.
            if (node is AttributeNode)
            {
                return (((AttributeNode)node).Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type;
            }
            else if (node is VariableNode)
            {
                // A variable parent's BasedOn is cast to BasedOnReference and resolved to a typed
                // object for its type.
                return (((BasedOnReference)(node as VariableNode).BasedOn).GetTypedObject(this.FormDesignerPart.Model) as ITypedObject).Type;
            }
            else
            {
                // Any other parent has no data type, so this throws.
                throw new SDPanelDesignerException(Messages.PELRETECErrorInGetNodeDataType);
            }
        }
        #endregion

        #region Helper Functions
        /// <summary>
        /// Setea las propiedades 
        /// </summary>
        /// <param name="properties">Diccionario de propiedades a setear.</param>
        internal void SetControlInfoProperties(Dictionary<string, object> properties)
        {
            // Dictionary.Add throws on a duplicate key, so the caller must pass a dictionary that
            // does not already hold "ControlType" or any key the chosen branch writes.
            properties.Add("ControlType", GetControlTypeValue(ControlType));

            // A control type with no case here leaves "ControlType" as the only key added.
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
        /// Retorna el valor para la propiedad controlType basado en el valor del enum
        /// </summary>
        /// <param name="controlType_Enum">Enum del controlType</param>
        /// <returns>Valor que se pasará por propiedad</returns>
        private string GetControlTypeValue(ControlType_Enum controlType_Enum)
        {
            // Maps the enum to the display string written under "ControlType"; any value not
            // listed gives null.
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
        /// Setea las propiedades en el caso de que sea un control de tipo Dynamic Combo Box
        /// </summary>
        /// <param name="properties">diccionario de propiedades</param>
        private void SetDynamicComboBoxControlInfo(ref Dictionary<string, object> properties)
        {
            // Written for every dynamic combo, even though InputType is only visible for Edit.
            properties.Add("InputType", (int)InputType);

            // A DataSourceFrom value other than these two writes no "DataSourceFrom" key.
            if (DataSourceFrom == ATT.DataSourceFrom_Enum.Attributes)
            {
                properties.Add("DataSourceFrom", "Attributes");
            }
            else if (DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
            {
                properties.Add("DataSourceFrom", "DataProvider");
            }

            // Written whenever set, even when DataSourceFrom is Attributes.
            if (this.DataProvider != null)
            {
                properties.Add("DataProvider", this.DataProvider);
            }

            if (Parameters != null)
            {
                properties.Add("DataProviderParameters", Parameters.Data);
            }

            if (ItemValues != null)
            {
                // Resolves the reference by its key and writes the object's name; unlike the Edit
                // branch, it does not check that the reference is attribute-based.
                properties.Add("ControlItemValues", KBObject.Get(this.FormDesignerPart.Model, ItemValues.ObjKey).Name);
            }

            if (ItemDescriptions != null && (ItemDescriptions.BasedOn == BasedOnType.Attribute))
            {
                properties.Add("ControlItemDescription", KBObject.Get(this.FormDesignerPart.Model, ItemDescriptions.ObjKey).Name);                
            }

            // The SDT item name is written as stored, with no lookup.
            if (DataProviderItemValues != null)
            {
                properties.Add("DPItemValuesFieldSpecifier", DataProviderItemValues);
            }

            if (DataProviderItemDescriptions != null)
            {
                properties.Add("DPItemDescriptionFieldSpecifier", DataProviderItemDescriptions);
            }

            // Written without the blank-text check the Edit branch applies.
            if (Conditions != null)
            {
                properties.Add("ControlWhere", Conditions.Data);
            }

            if (InstantiatedAttributes != null)
            {
                properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data);
            }

            // FilterOperator, sort, empty item flag and empty item text are always written for a
            // dynamic combo, whatever their visibility.
            properties.Add("FilterOperator", (int)FilterOperator);

            properties.Add("ControlSortDescription", SortDescriptions);

            properties.Add("AddEmptyItem", EmptyItem);

            // Written even when EmptyItem is false, unlike the ComboBox and RadioButton branches.
            properties.Add("EmptyItemText", EmptyItemText);
        }

        /// <summary>
        /// Setea las propiedades en el caso de que sea un control de tipo Combo Box
        /// </summary>
        /// <param name="properties">diccionario de propiedades</param>
        private void SetComboBoxControlInfo(ref Dictionary<string, object> properties)
        {
            // Omitted when the title is null.
            if (ControlTitle != null)
            {
                properties.Add("ControlTitle", ControlTitle);
            }

            properties.Add("AddEmptyItem", EmptyItem);

            // Empty item text is exported only when EmptyItem is true.
            if (EmptyItem)
            {
                properties.Add("EmptyItemText", EmptyItemText);
            }

            if (Values != null)
            {
                // Values is serialized through its TypeDescriptor converter into a single string.
                properties.Add("ControlValues", TypeDescriptor.GetConverter(Values).ConvertToString(Values));
            }
        }

        /// <summary>
        /// Setea las propiedades en el caso de que sea un control de tipo Check Box
        /// </summary>
        /// <param name="properties">diccionario de propiedades</param>
        private void SetCheckBoxControlInfo(ref Dictionary<string, object> properties)
        {
            if (ControlTitle != null)
            {
                properties.Add("ControlTitle", ControlTitle);
            }

            // Both values are written even when null; IsValid is what requires them to be
            // non-empty.
            properties.Add("ControlCheckValue", CheckedValue);
            properties.Add("ControlUnCheckValue", UncheckValue);
        }

        /// <summary>
        /// Setea las propiedades en el caso de que sea un control de tipo Radio Buttom
        /// </summary>
        /// <param name="properties">diccionario de propiedades</param>
        private void SetRadioButtonControlInfo(ref Dictionary<string, object> properties)
        {
            // Omitted when the title is null.
            if (ControlTitle != null)
            {
                properties.Add("ControlTitle", ControlTitle);                
            }

            if (Values != null)
            {
                properties.Add("ControlValues", TypeDescriptor.GetConverter(Values).ConvertToString(Values));                
            }

            // The direction is written as the enum's integer value.
            properties.Add("ControlDirection", (int)RadioDirection);

            properties.Add("AddEmptyItem", EmptyItem);

            // As for ComboBox, the text is written only when EmptyItem is true.
            if (EmptyItem)
            {
                properties.Add("EmptyItemText", EmptyItemText);
            }
        }

        /// <summary>
        /// Setea las propiedades en el caso de que sea un control de tipo Edit
        /// </summary>
        /// <param name="properties">diccionario de propiedades</param>
        private void SetEditControlInfo(ref Dictionary<string, object> properties)
        {
            // The suggest mode is written as its integer value under "EditAutocomplete".
            properties.Add("EditAutocomplete", (int)Suggest);

            properties.Add("InputType", (int)InputType);

            // Only attribute-based references are exported; any other BasedOn kind is skipped
            // silently.
            if (ItemValues != null && (ItemValues.BasedOn == BasedOnType.Attribute))
            {
                properties.Add("ControlItemValues", KBObject.Get(this.FormDesignerPart.Model, ItemValues.ObjKey).Name);
            }

            // Same rule for the description reference.
            if ((ItemDescriptions != null) && ((ItemDescriptions.BasedOn == BasedOnType.Attribute)))
            {
                properties.Add("ControlItemDescription", KBObject.Get(this.FormDesignerPart.Model, ItemDescriptions.ObjKey).Name);
            }

            // Whitespace-only condition text is not exported.
            if (Conditions != null && !string.IsNullOrEmpty(Conditions.Data.Trim())) 
            {
                properties.Add("ControlWhere", Conditions.Data);
            }

            if (InstantiatedAttributes != null)
            {
                properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data);
            }

            // These four settings are always written for an Edit, whether or not suggest is on.
            properties.Add("FilterOperator", (int)FilterOperator);

            properties.Add("MaxItems", SuggestMaxItems);

            properties.Add("ControlSortDescription", SortDescriptions);

            properties.Add("CaseSensitive", CaseSensitive);
        }
        #endregion

        #region IGetTypedObject Implementation
        /// <summary>
        /// Gets the typed object.
        /// </summary>
        /// <returns><see cref="ITypedObject"/> for the current node.</returns>
        public ITypedObject GetTypedObject()
        {
            // The typed object comes from the parent node: a variable's BasedOn or an attribute
            // node's attribute.
            if (this.Parent is VariableNode)
            {
                // A variable with no BasedOn has no typed object, so null is returned.
                if (((this.Parent as VariableNode)).BasedOn == null)
                {
                    return null;
                }

                // The object is fetched by the reference's key; the result is null if it does not
                // implement ITypedObject.
                return KBObject.Get(this.FormDesignerPart.Model, ((BasedOnReference)(this.Parent as VariableNode).BasedOn).ObjKey) as ITypedObject;
            }
            else if (this.Parent is AttributeNode)
            {
                // An attribute node without an attribute reference gives null.
                if ((this.Parent as AttributeNode).Attribute != null)
                {
                    return (this.Parent as AttributeNode).Attribute.GetKBObject(this.FormDesignerPart.Model) as ITypedObject;
                }

                return null;
            }
            else
            {
                // Any other parent kind throws, since no type information can be obtained.
                throw new SDPanelDesignerException(Messages.PELRETECUnableToGetTypeInformationControlInfo);
            }
        }
        #endregion

        /// <summary>
        /// Gets the help page id.
        /// </summary>
        /// <returns>Help page id.</returns>
        public override int GetHelpPageId()
        {
            // The same fixed id is returned for every ControlInfo node.
            return 20028;
        }
    }
}
