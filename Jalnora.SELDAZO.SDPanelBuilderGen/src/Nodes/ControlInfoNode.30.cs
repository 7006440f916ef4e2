/*
 * Describes how a panel control behaves and writes that description into a flat dictionary of
 * named values. One node holds every control-info property for all control kinds. ControlType,
 * Suggest, InputType and DataSourceFrom decide which of the other properties are shown, required
 * or filled with a default. The answers come from IsVisibleProperty, IsValid and GetDefaultValue,
 * each keyed by the property name as a string. SetControlInfoProperties then writes the control
 * type plus only the keys that belong to the chosen kind, reading names and types from the parent
 * attribute or variable node and from FormDesignerPart.Model.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using LanviRa.Resources;
using static Jalnora.Genexus.Common.Properties.ATT;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    #region NODE DEFINITION
    [NodeDefinition("ControlInfo", false,
        "LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons),
        InternalNameVisible= false,
        ImageProperties="ControlType")]
    public partial class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, INodeGetDefaultValue, IGetTypedObject
    {

        #region PROPERTIES

        #region GENERAL CONTROL

        /// <summary>
        /// The central switch of the node: nearly every visibility and validity rule below reads
        /// it, and SetControlInfoProperties picks its per-kind writer from it.
        /// </summary>
        [NodePropertyDefinition()]
        [Category("Control Info")]
        [Description(Messages.PELRETECDescControlType)]
        public ControlType_Enum ControlType
        {
            // Values live in the node's property bag under the property's name, so that string
            // must match the case labels in IsVisibleProperty, IsValid and GetDefaultValue;
            // renaming one without the others makes those methods throw for the new name.
            get { return GetPropertyValue<ControlType_Enum>("ControlType"); }
            set { SetPropertyValue("ControlType", value); }
        }

        #endregion

        #region EDIT AND COMBOS

        #region EDIT

        #region SUGGEST

        /// <summary>
        /// Shown only when ControlType is Edit; any value other than None turns on the
        /// suggest-related properties (SuggestMaxItems, CaseSensitive, FilterOperator, and for
        /// edits ItemValues, Conditions and InstantiatedAttributes).
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [Category("Control Info")]
        [DefaultValue(Suggest_Enum.None)]
        public Suggest_Enum Suggest
        {
            get { return GetPropertyValue<Suggest_Enum>("Suggest"); }
            set { SetPropertyValue("Suggest", value); }
		}

        /// <summary>
        /// Defaults to 5 and is shown only for an Edit whose Suggest is not None; only the edit
        /// writer emits it, under the key "MaxItems".
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [DefaultValue(5)]
        [DescriptionHelper("Maximum number of records used in suggest")]
        [Category("Control Info")]
        public int SuggestMaxItems
        {
            get { return GetPropertyValue<int>("SuggestMaxItems"); }
            set { SetPropertyValue("SuggestMaxItems", value); }
		}

		/// <summary>
		/// Same visibility rule as SuggestMaxItems; only the edit writer emits it, so other control
		/// kinds ignore it.
		/// </summary>
		[NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [Category("Control Info")]
        [DescriptionHelper("Suggest is case-sensitive (edits with suggest only).")]
        public bool CaseSensitive
        {
            get { return GetPropertyValue<bool>("CaseSensitive"); }
            set { SetPropertyValue("CaseSensitive", value); }
		}

		/// <summary>
		/// Shown only for an Edit with suggest, yet both the edit writer and the dynamic combo
		/// writer emit it as an int under "FilterOperator", whatever its visibility.
		/// </summary>
		[NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [Category("Control Info")]
        [DescriptionHelper("Filter operator used to select suggest options.")]
        public FilterOperator_Enum FilterOperator
        {
            get { return GetPropertyValue<FilterOperator_Enum>("FilterOperator"); }
            set { SetPropertyValue("FilterOperator", value); }
        }

        #endregion

        /// <summary>
        /// Shown only for Edit. For edits, the Descriptions value makes ItemValues,
        /// ItemDescriptions, Conditions and InstantiatedAttributes visible, and makes ItemValues
        /// and ItemDescriptions required.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [Category("Control Info")]
        public InputType_Enum InputType
        {
            get { return GetPropertyValue<InputType_Enum>("InputType"); }
            set { SetPropertyValue("InputType", value); }
        }

        /// <summary>
        /// Defaults to Attributes and is shown only for DynamicComboBox. Choosing DataProvider
        /// hides ItemValues and ItemDescriptions and shows DataProvider, Parameters and the two
        /// DataProvider* name fields in their place.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [Category("Control Info")]
        [DefaultValue(DataSourceFrom_Enum.Attributes)]
        public DataSourceFrom_Enum DataSourceFrom
        {
            get { return GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom"); }
            set { SetPropertyValue("DataSourceFrom", value); }
        }

        /// <summary>
        /// Restricted by its settings attribute to Data Provider objects. The output SDT of the
        /// referenced object is what DataProviderItemValues and DataProviderItemDescriptions are
        /// defaulted from and checked against.
        /// </summary>
        [Category("Control Info")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("DataSourceFrom")]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.DataProvider))]
        public KBObjectReference DataProvider
        {
            get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
            set { SetPropertyValue("DataProvider", value); }
        }

        /// <summary>
        /// Shown under the same rule as DataProvider; the dynamic combo writer emits its raw Data
        /// text as "DataProviderParameters".
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("ControlType:DataSourceFrom")]
        [Category("Control Info")]
        public ObjectParametersType Parameters
        {
            get { return GetPropertyValue<ObjectParametersType>("Parameters"); }
            set { SetPropertyValue("Parameters", value); }
		}

		/// <summary>
		/// Its default comes from GetDefaultValue and is set only when the parent is a variable
		/// based on an attribute. IsValid demands a non-null value for an Edit with suggest or
		/// Descriptions input, and for a dynamic combo not fed by a data provider.
		/// </summary>
		[NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [BaseDesignerNodeValidResolver("ControlType:Suggest:InputType:DataSourceFrom")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [Category("Control Info")]
        public BasedOnReference ItemValues
        {
            get { return GetPropertyValue<BasedOnReference>("ItemValues"); }
            set { SetPropertyValue("ItemValues", value); }
		}

		/// <summary>
		/// Required under the same conditions as ItemValues except that suggest alone does not
		/// require it for an Edit. Both writers emit it only when the reference is based on an
		/// attribute.
		/// </summary>
		[NodePropertyDefinition()]
        [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom")]
        [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [Category("Control Info")]
        public BasedOnReference ItemDescriptions
        {
            get { return GetPropertyValue<BasedOnReference>("ItemDescriptions"); }
            set { SetPropertyValue("ItemDescriptions", value); }
		}

		/// <summary>
		/// Holds the name of a leaf item in the data provider's output SDT. The default is the
		/// first leaf whose type matches the parent's data type, and the name is valid when the SDT
		/// root finds an item by that name.
		/// </summary>
		[NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
        [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [Description("ItemValues")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [Category("Control Info")]
        public string DataProviderItemValues
        {
            get { return GetPropertyValue<string>("DataProviderItemValues"); }
            set { SetPropertyValue("DataProviderItemValues", value); }
		}

		/// <summary>
		/// Like DataProviderItemValues, but its default is the first leaf item of type LONGVARCHAR,
		/// whatever the parent's own type.
		/// </summary>
		[NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
        [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
        [Description("ItemDescriptions")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [Category("Control Info")]
        public string DataProviderItemDescriptions
        {
            get { return GetPropertyValue<string>("DataProviderItemDescriptions"); }
            set { SetPropertyValue("DataProviderItemDescriptions", value); }
		}

		/// <summary>
		/// Defaults to true. Shown for any DynamicComboBox, or for an Edit whose Suggest is not
		/// None; written as "ControlSortDescription" by the edit and dynamic combo writers.
		/// </summary>
		[NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
        [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [DefaultValue(true)]
        [Category("Control Info")]
        public bool SortDescriptions
        {
            get { return GetPropertyValue<bool>("SortDescriptions"); }
            set { SetPropertyValue("SortDescriptions", value); }
		}

		#endregion

		#region EDIT AND COMBOS
        /// <summary>
        /// Shown only for DynamicComboBox, ComboBox and RadioButton; its value also gates whether
        /// EmptyItemText is shown and, for combo boxes and radio buttons, whether it is written.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [Category("Control Info")]
        [DefaultValue(false)]
        [DescriptionHelper("Use an special \"empty\" item in dynamic combo and dynamic listboxes.")]
        public  bool EmptyItem
        {
            get { return GetPropertyValue<bool>("EmptyItem"); }
            set { SetPropertyValue("EmptyItem", value); }
		}

		/// <summary>
		/// Its default depends on the parent: "GX_AllItems" under a FilterNode, "GX_EmptyItemText"
		/// elsewhere. It is shown only when EmptyItem is true on one of the three list-type
		/// controls.
		/// </summary>
		[NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("ControlType:EmptyItem")]
        [Category("Control Info")]
        [DescriptionHelper("Text of the \"empty item\" (when EmptyItem is true).")]
        public string EmptyItemText
        {
            get { return GetPropertyValue<string>("EmptyItemText"); }
            set { SetPropertyValue("EmptyItemText", value); }
        }
        #endregion

        #endregion

        #region BUTTON, CHECK BOX AND RADIO BUTTON
        /// <summary>
        /// Shown only for CheckBox and RadioButton, but the combo box writer also emits it whenever
        /// it is non-null.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [Category("Control Info")]
        public string ControlTitle
        {
            get { return GetPropertyValue<string>("ControlTitle"); }
            set { SetPropertyValue("ControlTitle", value); }
        }

        /// <summary>
        /// For a CheckBox, IsValid rejects a null or empty string; for any other control kind the
        /// value is accepted unchecked.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [BaseDesignerNodeValidResolver("ControlType")]
        [Category("Control Info")]
        public string CheckedValue
        {
            get { return GetPropertyValue<string>("CheckedValue"); }
            set { SetPropertyValue("CheckedValue", value); }
        }

        /// <summary>
        /// Same rule as CheckedValue; the check box writer emits it as "ControlUnCheckValue" even
        /// when null.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [BaseDesignerNodeValidResolver("ControlType")]
        [Category("Control Info")]
        public string UncheckValue
        {
            get { return GetPropertyValue<string>("UncheckValue"); }
            set { SetPropertyValue("UncheckValue", value); }
        }

        /// <summary>
        /// Defaults to Vertical and is shown only for RadioButton; the radio writer emits it as an
        /// int under "ControlDirection".
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [Category("Control Info")]
        [DefaultValue(SDTITEM.RadioDirection_Enum.Vertical)]
        public RadioDirection_Enum RadioDirection
        {
            get { return GetPropertyValue<RadioDirection_Enum>("RadioDirection"); }
            set { SetPropertyValue("RadioDirection", value); }
        }
        #endregion

        /// <summary>
        /// Shown for any dynamic combo and for an Edit with suggest or Descriptions input. The edit
        /// writer skips it when its text is blank, while the dynamic combo writer emits it whenever
        /// it is non-null.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]
        [Category("Control Info")]
        public ConditionType Conditions
        {
            get { return GetPropertyValue<ConditionType>("Conditions"); }
            set { SetPropertyValue("Conditions", value); }
		}

		/// <summary>
		/// Same visibility as Conditions; written as its Data text under "ControlRestrictedBy" by
		/// the edit and dynamic combo writers.
		/// </summary>
		[NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]
        [Category("Control Info")]
        public ParseAttributesList InstantiatedAttributes
        {
            get { return GetPropertyValue<ParseAttributesList>("InstantiatedAttributes"); }
            set { SetPropertyValue("InstantiatedAttributes", value); }
		}

		/// <summary>
		/// Shown only for ComboBox and RadioButton; those writers turn it into one string through
		/// the TypeConverter registered for its type.
		/// </summary>
		[NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("ControlType")]
        [Category("Control Info")]
        public CT_GXTXVAL_type Values
        {
            get { return GetPropertyValue<CT_GXTXVAL_type>("Values"); }
            set { SetPropertyValue("Values", value); }
        }
        #endregion

        #region OVERRIDE METHODS
        /// <summary>
        /// Returns true for every handled name even when the computed value is null, and throws for
        /// any other name. DataProvider is read from the passed bag rather than from this node's
        /// property, so defaults follow the values being edited.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case ("ItemValues"):
                    {
                        // Example: a variable based on an attribute gets a reference to that
                        // attribute's key. A variable based on anything else, a variable with no
                        // BasedOn, and a non-variable parent all get null.
                        if (Parent is VariableNode)
                        {
                            VariableNode varNode = Parent as VariableNode;

                            // The null test must come first because the second condition
                            // dereferences BasedOn.
                            if (varNode.BasedOn == null || varNode.BasedOn.BasedOn != BasedOnType.Attribute)
                            {
                                value = null;
                                break;
                            }

                            value = new BasedOnReference(varNode.BasedOn.ObjKey);
                            break;
                        }
                        value = null;
                        break;
                    }
                case ("DataProviderItemValues"):
                    {
                        // With no data provider chosen, or a reference that is not a Data
                        // Provider, this yields null and so does the default.
                        DataProvider dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));

                        if (dataProvider != null)
                        {
                            // The parent must be an AttributeNode or a VariableNode; GetDataType
                            // throws for any other parent kind.
                            eDBType dataType = GetDataType((BaseDesignerNode)Parent);

                            // Example: if the parent attribute's type is LONGVARCHAR, the first
                            // leaf item of the output SDT with that type is chosen; null if no
                            // leaf matches.
                            value = GetFirstSDTItemByType(dataProvider, dataType);

                            break;
                        }
                        value = null;
                        break;
                    }
                case ("DataProviderItemDescriptions"):
                    {
                        DataProvider dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));

                        if (dataProvider != null)
                        {

                            // Descriptions always look for a LONGVARCHAR leaf, so an output SDT
                            // without one leaves this default null.
                            value = GetFirstSDTItemByType(dataProvider, eDBType.LONGVARCHAR);

                            break;
                        }
                        value = null;
                        break;
                    }
                case ("EmptyItemText"):
                    {
                        // Filter parents get a different default text from every other parent
                        // kind.
                        if (Parent is FilterNode)
                        {
                            value = "GX_AllItems";
                            break;
                        }
                        value = "GX_EmptyItemText";
                        break;
                    }
                // Every property carrying a BaseDesignerNodeDefaultValueResolver attribute needs a
                // case here; otherwise this throws with the property name and the node's Path.
                default:
                    {
                        throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
                    }
            }
            return true;
        }

        /// <summary>
        /// Answers from the passed property bag, not from this node's own getters, so it reflects
        /// values being edited. Every property with a visible resolver needs a case, and an unknown
        /// name throws.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                #region Common Input
                // Example: ControlType Edit with Suggest None gives false; Edit with any other
                // Suggest value gives true; any other control kind gives false.
                case ("CaseSensitive"):
                {
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit
                        && propertyBag.GetPropertyValue<Suggest_Enum>("Suggest") != Suggest_Enum.None;
                }
                // A dynamic combo always shows it; other non-Edit kinds never do; an Edit shows it
                // when Suggest is not None or InputType is Descriptions. Example: Edit, Suggest
                // None, InputType other than Descriptions gives false.
                case ("InstantiatedAttributes"):
                {
                    ControlType_Enum contolType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");

                    if (contolType == ControlType_Enum.DynamicComboBox)
                        return true;
                    if (contolType != ControlType_Enum.Edit)
                        return false;
                    return propertyBag.GetPropertyValue<Suggest_Enum>("Suggest") != Suggest_Enum.None
                        || propertyBag.GetPropertyValue<InputType_Enum>("InputType") == InputType_Enum.Descriptions;
                }
                // Uses exactly the same rule as InstantiatedAttributes, so the two always appear
                // together.
                case ("Conditions"):
                {
                    ControlType_Enum contolType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");

                    if (contolType == ControlType_Enum.DynamicComboBox)
                        return true;
                    if (contolType != ControlType_Enum.Edit)
                        return false;
                    return propertyBag.GetPropertyValue<Suggest_Enum>("Suggest") != Suggest_Enum.None
                        || propertyBag.GetPropertyValue<InputType_Enum>("InputType") == InputType_Enum.Descriptions;
                }
                // Shares the suggest rule of CaseSensitive and SuggestMaxItems.
                case ("FilterOperator"):
                {
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit
                        && propertyBag.GetPropertyValue<Suggest_Enum>("Suggest") != Suggest_Enum.None;
                }
                case ("SuggestMaxItems"):
                    {
                        return (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit
                            && propertyBag.GetPropertyValue<Suggest_Enum>("Suggest") != Suggest_Enum.None);
                    }
                // Suggest and InputType apply to edits only.
                case ("Suggest"):
                {
                    return (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit);
                }
                case ("InputType"):
                {
                    return (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit);
                }
                // Only dynamic combos choose between attributes and a data provider.
                case ("DataSourceFrom"):
                {
                    return (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox);
                }
                // Both data-provider settings appear only once DataSourceFrom is DataProvider on a
                // dynamic combo.
                case ("DataProvider"):
                case ("Parameters"):
                {
                    return (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox
                        && propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom") == DataSourceFrom_Enum.DataProvider);
                }
                // Mirrors the ItemValues rule in IsValid, so the property is shown exactly when a
                // value is required. Example: a dynamic combo fed by attributes shows it; one fed
                // by a data provider hides it.
                case ("ItemValues"):
                    {
                        ControlType_Enum contolType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");

                        if (contolType == ControlType_Enum.Edit)
                            return propertyBag.GetPropertyValue<Suggest_Enum>("Suggest") != Suggest_Enum.None
                                || propertyBag.GetPropertyValue<InputType_Enum>("InputType") == InputType_Enum.Descriptions;
                        if (contolType == ControlType_Enum.DynamicComboBox)
                            return (propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom") != DataSourceFrom_Enum.DataProvider);
                        return false;
                    }
                // Unlike ItemValues, an Edit with suggest but without Descriptions input does not
                // show it.
                case ("ItemDescriptions"):
                    {
                        ControlType_Enum contolType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");

                        if (contolType == ControlType_Enum.Edit)
                            return propertyBag.GetPropertyValue<InputType_Enum>("InputType") == InputType_Enum.Descriptions;
                        if (contolType == ControlType_Enum.DynamicComboBox)
                            return (propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom") != DataSourceFrom_Enum.DataProvider);
                        return false;
                    }
                // For dynamic combos these are the exact complement of ItemValues and
                // ItemDescriptions: one pair is shown, never both.
                case ("DataProviderItemValues"):
                case ("DataProviderItemDescriptions"):
                    {
                        return (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox
                            && propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom") == DataSourceFrom_Enum.DataProvider);
                    }
                #endregion                

                #region Dynamic Combo and List Box input
                // Every dynamic combo shows it; an Edit shows it only with suggest.
                case ("SortDescriptions"):
                {
                    if (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox)
                        return true;
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit
                        && propertyBag.GetPropertyValue<Suggest_Enum>("Suggest") != Suggest_Enum.None;
                }
                // Only the three list-type controls can carry an empty entry.
                case ("EmptyItem"):
                {
                        ControlType_Enum contolType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");

                        return    (
                                    contolType == ControlType_Enum.DynamicComboBox
                                    || contolType == ControlType_Enum.ComboBox
                                    || contolType == ControlType_Enum.RadioButton
                                  );
                }
                // EmptyItem is read from the bag first, so turning it off hides the text even for
                // a list-type control.
                case ("EmptyItemText"):
                {
                        ControlType_Enum contolType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");

                        return (propertyBag.GetPropertyValue<bool>("EmptyItem"))
                            && (contolType == ControlType_Enum.DynamicComboBox
                            || contolType == ControlType_Enum.ComboBox
                            || contolType == ControlType_Enum.RadioButton);
                }

                #endregion

                #region Values
                // Only static combo boxes and radio buttons take fixed values.
                case ("Values"):
                {
                    ControlType_Enum contolType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");

                    return (contolType == ControlType_Enum.ComboBox || contolType == ControlType_Enum.RadioButton);
                }
                #endregion

                #region Control Title

                // ControlType is read twice from the bag; both reads give the same value.
                case ("ControlTitle"):
                {
                    return (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.CheckBox 
                        || propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.RadioButton);
                }
                #endregion
                #region Check Box

                // Check and uncheck values apply to check boxes only.
                case ("CheckedValue"):
                {
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.CheckBox;
                }
                case ("UncheckValue"):
                {
                        return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.CheckBox;
                }

                #endregion

                #region Radio Button
                // Direction applies to radio buttons only.
                case ("RadioDirection"):
                {
                    return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.RadioButton;
                }
                #endregion

                // Any property with a visible resolver but no case here fails with the property
                // name and the node's Path.
                default:
                {
                    throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
                }
            }
        }

        /// <summary>
        /// Returns true whenever a case breaks out, which means the rule does not apply to the
        /// current control kind. Only the listed combinations demand a value, and an unknown
        /// property name throws.
        /// </summary>
        public bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
        {
            switch (propertyName)
            {
                // Example: a dynamic combo fed by attributes with a null value gives false; the
                // same combo fed by a data provider breaks out and gives true.
                case ("ItemValues"):
                    {
                        ControlType_Enum contolType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");

                        DataSourceFrom_Enum dataSourceEnum = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");

                        // For an Edit with neither suggest nor Descriptions input, the inner test
                        // fails and control reaches the break, so any value passes.
                        if (contolType == ControlType_Enum.Edit)
                        {
                            if (propertyBag.GetPropertyValue<Suggest_Enum>("Suggest") != Suggest_Enum.None
                                || propertyBag.GetPropertyValue<InputType_Enum>("InputType") == InputType_Enum.Descriptions)
                                return value != null;
                        }
                        else if (contolType == ControlType_Enum.DynamicComboBox && dataSourceEnum != DataSourceFrom_Enum.DataProvider)
                            return value != null;
                        break;
                    }
                case ("ItemDescriptions"):
                    {
                        ControlType_Enum contolType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");

                        DataSourceFrom_Enum dataSourceEnum = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");

                        // Only Descriptions input makes this required for an Edit; suggest alone
                        // does not.
                        if (contolType == ControlType_Enum.Edit)
                        {
                            if (propertyBag.GetPropertyValue<InputType_Enum>("InputType") == InputType_Enum.Descriptions)
                                return value != null;
                        }
                        else if (contolType == ControlType_Enum.DynamicComboBox && dataSourceEnum != DataSourceFrom_Enum.DataProvider)
                            return value != null;
                        break;
                    }
                // A null value or a source other than DataProvider passes. Otherwise the name must
                // be an item of the data provider's output SDT.
                case ("DataProviderItemValues"):
                    {
                        DataSourceFrom_Enum dataSourceEnum = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");

                        // A null DataProvider reference makes the helper return true, so the name
                        // is only checked once a provider is chosen.
                        if (dataSourceEnum == DataSourceFrom_Enum.DataProvider && value != null)
                            return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, false);
                        
                        return true;
                    }
                case ("DataProviderItemDescriptions"):
                    {
                        DataSourceFrom_Enum dataSourceEnum = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");

                        if (dataSourceEnum == DataSourceFrom_Enum.DataProvider && value != null)
                            return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, true);

                        return true;
                    }
                // The value is cast with as string, so a non-string value becomes null and fails
                // for a check box.
                case ("CheckedValue"):
                {
                    ControlType_Enum contolType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");

                    if (contolType == ControlType_Enum.CheckBox)
                        return !String.IsNullOrEmpty(value as string);
                    break;
                }
                case ("UncheckValue"):
                {
                    ControlType_Enum contolType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");

                    if (contolType == ControlType_Enum.CheckBox)
                        return !String.IsNullOrEmpty(value as string);
                    break;
                }
                default:
                    {
                        throw new SDPanelDesignerException(string.Format(Messages.PELRETECUnableToValidateProperty, propertyName));
                    }
            }

            return true;
        }

        /// <summary>
        /// With no data provider there is nothing to check against, so the value is accepted.
        /// Otherwise the output SDT is loaded from the model and the item is looked up by the
        /// value's string form.
        /// </summary>
        private bool SDTDataProviderContainsItem(DataProvider dataProvider, object value, bool searchOnlyChar)
        {
            if (dataProvider == null)
                return true;

            SDT dpSDT = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model) as SDT;
            // The root's GetItem gives null when no item has that name, which makes the value
            // invalid.
            return dpSDT.SDTStructure.Root.GetItem(value.ToString()) != null;
        }

        /// <summary>
        /// A null reference gives null. The as cast also gives null when the referenced object is
        /// not a Data Provider.
        /// </summary>
        private DataProvider KBObjectReferenceToDataProvider(KBObjectReference objectReference)
        {
            if (objectReference == null)
                return null;
            return objectReference.GetKBObject(FormDesignerPart.Model) as DataProvider;
        }

        /// <summary>
        /// Walks the output SDT root's items in the order GetItems returns them, skips any item
        /// that is not a leaf, and returns the first matching name, or null if none matches.
        /// </summary>
        private object GetFirstSDTItemByType(DataProvider dataProvider, eDBType type)
        {
            object value = null;
            foreach (SDTItem sdtitem in (dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model) as SDT).SDTStructure.Root.GetItems<SDTItem>())
            {
                if (sdtitem.IsLeafItem && (sdtitem.Type == type))
                {
                    value = sdtitem.Name;
                    break;
                }
            }
            return value;
        }

        /// <summary>
        /// Takes the type from the attribute object in the model for an AttributeNode, or from the
        /// BasedOn typed object for a VariableNode. Any other node kind throws.
        /// </summary>
        private eDBType GetDataType(BaseDesignerNode node)
        {
            if (node is AttributeNode)
            {
                Jalnora.Genexus.Common.Objects.Attribute attr = (node as AttributeNode).Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                return attr.Type;
            }
            else if (node is VariableNode)
            {
                ITypedObject varNode = (node as VariableNode).BasedOn.GetTypedObject(FormDesignerPart.Model);
                return varNode.Type;
            }
            else
            {
                throw new SDPanelDesignerException(Messages.PELRETECErrorInGetNodeDataType);
            }
        }
        #endregion

        /// <summary>
        /// First writes ControlType as a display string, then hands the same dictionary to the
        /// writer for that kind. Dictionary.Add throws on a key already present, so the caller must
        /// pass a dictionary without these keys. An unmapped control kind writes only ControlType,
        /// with a null value.
        /// </summary>
        internal void SetControlInfoProperties(Dictionary<string, object> properties)
        {
            properties.Add("ControlType", GetControlTypeValue(ControlType));

            switch (this.ControlType)
            {
                case (ControlType_Enum.Edit):
                    {
                        SetEditControlInfo(ref properties);
                        break;
                    }
                case(ControlType_Enum.CheckBox):
                    {
                        SetCheckBoxControlInfo(ref properties);
                        break;
                    }
                case (ControlType_Enum.ComboBox):
                    {
                        SetComboBoxControlInfo(ref properties);
                        break;
                    }
                case (ControlType_Enum.DynamicComboBox):
                    {
                        SetDynamicComboBoxControlInfo(ref properties);
                        break;
                    }
                case (ControlType_Enum.RadioButton):
                    {
                        SetRadioButtonControlInfo(ref properties);
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
        }

        /// <summary>
        /// Maps each control kind to the display name written under "ControlType"; any other enum
        /// value maps to null.
        /// </summary>
        private string GetControlTypeValue(ControlType_Enum controlType_Enum)
        {
            switch (controlType_Enum)
            {
                case (ControlType_Enum.CheckBox):
                    return "Check Box";
                case (ControlType_Enum.ComboBox):
                    return "Combo Box";
                case (ControlType_Enum.DynamicComboBox):
                    return "Dynamic Combo Box";
                case (ControlType_Enum.Edit):
                    return "Edit";
                case (ControlType_Enum.RadioButton):
                    return "Radio Button";
                default:
                    return null;
            }

        }

        /// <summary>
        /// Writes both attribute-based and data-provider-based fields whenever they are set,
        /// whatever DataSourceFrom says. Reference values are turned into object names by looking
        /// up their keys in the model.
        /// </summary>
        private void SetDynamicComboBoxControlInfo(ref Dictionary<string, object> properties)
        {
            properties.Add("InputType", (int)InputType);

            // A DataSourceFrom value other than these two adds no "DataSourceFrom" key at all.
            if (DataSourceFrom == DataSourceFrom_Enum.Attributes)
            {
                properties.Add("DataSourceFrom", "Attributes");
            }
            else if (DataSourceFrom == DataSourceFrom_Enum.DataProvider)
            {
                properties.Add("DataSourceFrom", "DataProvider");
            }

            // The data provider is written by name, found by its EntityKey in the model.
            if (DataProvider != null)
                properties.Add("DataProvider", KBObject.Get(FormDesignerPart.Model, DataProvider.EntityKey).Name);
            if (Parameters != null)
                properties.Add("DataProviderParameters", Parameters.Data);
            // Unlike the edit writer, ItemValues is written whatever its BasedOn kind, while
            // ItemDescriptions below needs an attribute-based reference.
            if (ItemValues != null)
                properties.Add("ControlItemValues", KBObject.Get(FormDesignerPart.Model, ItemValues.ObjKey).Name);
            if (ItemDescriptions != null && ItemDescriptions.BasedOn == BasedOnType.Attribute)
            {
                properties.Add("ControlItemDescription", KBObject.Get(FormDesignerPart.Model, ItemDescriptions.ObjKey).Name);
            }
            if (DataProviderItemValues != null)
                properties.Add("DPItemValuesFieldSpecifier", DataProviderItemValues);
            if (DataProviderItemDescriptions != null)
            {
                properties.Add("DPItemDescriptionFieldSpecifier", DataProviderItemDescriptions);
            }
            if (Conditions != null)
            {
                properties.Add("ControlWhere", Conditions.Data);
            }
            if (InstantiatedAttributes != null)
            {
                properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data);
            }
            // These four are written unconditionally, so EmptyItemText may be null and
            // FilterOperator appears even though it is shown only for edits.
            properties.Add("FilterOperator", (int)FilterOperator);
            properties.Add("ControlSortDescription", SortDescriptions);
            properties.Add("AddEmptyItem", EmptyItem);
            properties.Add("EmptyItemText", EmptyItemText);
        }

        /// <summary>
        /// Combo boxes write EmptyItemText only when EmptyItem is true, while the dynamic combo
        /// writer always writes it.
        /// </summary>
        private void SetComboBoxControlInfo(ref Dictionary<string, object> properties)
        {
            if (ControlTitle != null)
                properties.Add("ControlTitle", ControlTitle);

            properties.Add("AddEmptyItem", EmptyItem);

            if (EmptyItem)
                properties.Add("EmptyItemText", EmptyItemText);
            if(Values != null)
            {
                // The converter is looked up for the instance, so the text follows whatever
                // converter is registered for its type.
                TypeConverter typeConverter = TypeDescriptor.GetConverter(Values); 
                properties.Add("ControlValues", typeConverter.ConvertToString(Values));
            }
        }

        /// <summary>
        /// The title is optional, but the check and uncheck values are always written, even when
        /// null.
        /// </summary>
        private void SetCheckBoxControlInfo(ref Dictionary<string, object> properties)
        {
            if (ControlTitle != null)
            { 
                properties.Add("ControlTitle", ControlTitle);
            }

            properties.Add("ControlCheckValue", CheckedValue);

            properties.Add("ControlUnCheckValue", UncheckValue);
        }

        /// <summary>
        /// Writes the same empty-item pair as the combo box writer, plus the direction.
        /// </summary>
        private void SetRadioButtonControlInfo(ref Dictionary<string, object> properties)
        {
            if (ControlTitle != null)
                properties.Add("ControlTitle", ControlTitle);
            if (Values != null)
            {
                TypeConverter typeConverter = TypeDescriptor.GetConverter(Values);
                properties.Add("ControlValues", typeConverter.ConvertToString(Values));
            }
            // The direction enum is written as its int value.
            properties.Add("ControlDirection", (int)RadioDirection);

            properties.Add("AddEmptyItem", EmptyItem);

            if (EmptyItem)
                properties.Add("EmptyItemText", EmptyItemText);
        }

        /// <summary>
        /// Suggest and InputType are written as ints; ItemValues and ItemDescriptions are written
        /// only when based on an attribute.
        /// </summary>
        private void SetEditControlInfo(ref Dictionary<string, object> properties)
        {
            // Suggest is written under the key "EditAutocomplete".
            properties.Add("EditAutocomplete", (int)Suggest);
            properties.Add("InputType", (int)InputType);
            #region Common Input
            if (ItemValues != null && ItemValues.BasedOn == BasedOnType.Attribute)
                properties.Add("ControlItemValues", KBObject.Get(FormDesignerPart.Model, ItemValues.ObjKey).Name);
            if (ItemDescriptions != null && ItemDescriptions.BasedOn == BasedOnType.Attribute)
            {
                properties.Add("ControlItemDescription", KBObject.Get(FormDesignerPart.Model, ItemDescriptions.ObjKey).Name);
            }
            // Blank or whitespace-only conditions are left out. The trim is used only for the
            // test, so the text written keeps its original spacing.
            if (Conditions != null && !String.IsNullOrEmpty(Conditions.Data.Trim()))
            {
                properties.Add("ControlWhere", Conditions.Data);
            }
            if(InstantiatedAttributes != null)
                properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data);
            #endregion
            // The suggest settings are written unconditionally, even when Suggest is None.
            properties.Add("FilterOperator", (int)FilterOperator);
            properties.Add("MaxItems", SuggestMaxItems);
            properties.Add("ControlSortDescription", SortDescriptions);
            properties.Add("CaseSensitive", CaseSensitive);
        }

        #region TYPE CONVERTER

        /// <summary>
        /// An attribute parent gives its attribute object, and a variable parent gives the object
        /// found by its BasedOn key. A missing reference gives null, and any other parent kind
        /// throws.
        /// </summary>
        public ITypedObject GetTypedObject()
        {
            if (Parent is AttributeNode)
            {
                if ((Parent as AttributeNode).Attribute != null)
                    return (Parent as AttributeNode).Attribute.GetKBObject(FormDesignerPart.Model) as ITypedObject;
            }
            else if (Parent is VariableNode)
            {
                if ((Parent as VariableNode).BasedOn != null)
                    return KBObject.Get(FormDesignerPart.Model, (Parent as VariableNode).BasedOn.ObjKey) as ITypedObject;
            }
            else
            {
                throw new SDPanelDesignerException(Messages.PELRETECUnableToGetTypeInformationControlInfo);
            }
            
            return null;
        }

        #endregion

        /// <summary>
        /// Returns a fixed help page id for this node.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 20028;
        }
	}

#endregion
}
