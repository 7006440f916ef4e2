/*
 * Places one field of a structured data type (SDT) variable on a web panel form as a designer
 * node, and defines the controls, auxiliary variables and methods generated for it. The class
 * attributes pair each logical key with a name template built from InternalName. Members such as
 * GridKeyVariableName and GridRowSelectionVariableName turn those keys into concrete names through
 * GetVariableName. Every designer property is stored through base GetPropertyValue and
 * SetPropertyValue under a string key equal to the property name, so a rename must change both the
 * name and the key. InternalValidateData checks that FieldSpecifier still resolves inside the
 * referenced SDT. The grid members report row-selection and grid-control settings when the node
 * sits inside a grid.
 */
using System;
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Genexus.Common.Parts.SDT;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Genexus.Common.Objects;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each ControlDef, VariableDef and MethodDef pairs a key with a template in which
    // {InternalName} stands for the node's name. For InternalName "Customer",
    // "RowSelectionVariable" would become "S_Customer" and "Variable" would become
    // "SDTVar_Customer". The keys passed to GetVariableName further down must match these
    // declarations.
    [ControlDef("RightText", ControlType_Enum.AllDevices, ControlVisibilityType_Enum.ValidControl, "{InternalName}_var_RightText", true)]
    [ControlDef("LeftText", ControlType_Enum.AllDevices, ControlVisibilityType_Enum.ValidControl, "{InternalName}_var_LeftText", true)]
    [ControlDef("Label", ControlType_Enum.AllDevices, ControlVisibilityType_Enum.ValidControl, "TextBlock_var_{InternalName}", true)]
    [ControlDef("Variable", ControlType_Enum.AllDevices, ControlVisibilityType_Enum.ValidControl, "SDTVar_{InternalName}", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.AllDevices, ControlVisibilityType_Enum.ValidControl, "{InternalName}_ColumnsFilterSection", true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.AllDevices, ControlVisibilityType_Enum.ValidControl, "RunTimeSelector_TextBlock_{InternalName}", true)]
    [ControlDef("TableContainer", ControlType_Enum.AllDevices, ControlVisibilityType_Enum.ValidControl, "Table_Container_{InternalName}", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.AllDevices, ControlVisibilityType_Enum.ValidControl, "{InternalName}_GridSettingsContainer", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.AllDevices, ControlVisibilityType_Enum.ValidControl, "{InternalName}_var_ContextHelpImage", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.AllDevices, ControlVisibilityType_Enum.ValidControl, "TextBlock_var_Required_{InternalName}", true)]
    [VariableDef("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.Auxiliary, "{InternalName}_SourceDPItem", true)]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Auxiliary, "IsVisibleSDTVar_{InternalName}", true)]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.Auxiliary, "GridKey_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Auxiliary, "S_{InternalName}", true)]
    [VariableDef("SELDAZODynamicComboValue", VariableVisibilityType_Enum.Auxiliary, "{InternalName}_DynamicComboValue", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Auxiliary, "SelectionSummary_{InternalName}", true)]
    [MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Receive, MethodVisibilityType_Enum.Auxiliary, "&{InternalName}.CreateItem", true)]
    [VariableDef("SELDAZODynamicComboValues", VariableVisibilityType_Enum.Auxiliary, "{InternalName}_DynamicComboValues", true)]
    [VariableDef("SELDAZODynamicComboCategoryValue", VariableVisibilityType_Enum.Auxiliary, "{InternalName}_DynamicComboCategoryValue", true)]
    [MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Call, MethodVisibilityType_Enum.Auxiliary, "'{InternalName}_SetValues'", true)]
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameDescription = "Name", InternalNameVisible = false, CaptionProperties = "SDT:Field")]
    public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, CommonGenerationHelpers.ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator
    {
        #region Internal Definition

        // The caption joins the SDT name and the field path with a dot, so SDT "Order" with
        // FieldSpecifier "Lines.Amount" gives "Order.Lines.Amount". If Part or its Model is null,
        // or either name is null or empty, the base caption is used instead. The null checks come
        // first because SDT.GetName needs Part.Model.
        public override String InternalCaption
        {
            get
            {
                if (Part != null && Part.Model != null && !String.IsNullOrEmpty(SDT.GetName(Part.Model)) && !String.IsNullOrEmpty(FieldSpecifier))
                {
                    return String.Format("{0}.{1}", SDT.GetName(Part.Model), FieldSpecifier);
                }
                return base.InternalCaption;
            }
        }

        // Returns the stored Description as is, without the translation that GetDescriptionValue
        // applies.
        public string DescriptionLayout
        {
            get
            {
                return Description;
            }
        }

        #endregion

        #region Properties

        // Read-only in the property grid and marked not null, so the SDT is fixed once the node is
        // created. Its default resolver is given an empty string. Validation, the caption and row
        // selection all read the referenced SDT.
        [NodePropertyDefinition(NotNull = true)]
        [System.ComponentModel.ReadOnly(true)]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT))]
        [BaseDesignerNodeDefaultValueResolver("")]
        public KBObjectReference SDT
        {
            get
            {
                return base.GetPropertyValue<KBObjectReference>("SDT");
            }

            set
            {
                base.SetPropertyValue("SDT", value);
            }
        }

        // Stores the field selected for the node. FieldSpecifier takes its default from this value
        // through its resolver.
        [NodePropertyDefinition(NotNull = true)]
        public String Field
        {
            get
            {
                return base.GetPropertyValue<String>("Field");
            }

            set
            {
                base.SetPropertyValue("Field", value);
            }
        }

        // A path into the referenced SDT, resolved with GetByPath by validation and by
        // GenerateRowSelectionVariable. If it no longer matches an item, validation reports an
        // error and no row-selection variable is produced.
        [NodePropertyDefinition(NotNull = true)]
        [System.ComponentModel.ReadOnly(true)]
        [BaseDesignerNodeDefaultValueResolver("Field")]
        public String FieldSpecifier
        {
            get
            {
                return base.GetPropertyValue<String>("FieldSpecifier");
            }
            set
            {
                base.SetPropertyValue("FieldSpecifier", value);
            }
        }

        // Shown in the Behaviour category as "Include In Selection Key" and off by default.
        [System.ComponentModel.Description("Include In Selection Key")]
        [System.ComponentModel.Category("Behaviour")]
        [System.ComponentModel.DefaultValue(false)]
        [NodePropertyDefinition()]
        public bool SelectedKey
        {
            get
            {
                return base.GetPropertyValue<bool>("SelectedKey");
            }
            set
            {
                base.SetPropertyValue("SelectedKey", value);
            }
        }

        // The default value resolver is keyed on InternalName, OnParentChange, FieldSpecifier and
        // SDT. AlternateText in turn takes its own default from Description.
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("InternalName:OnParentChange:FieldSpecifier:SDT")]
        public String Description
        {
            get
            {
                return base.GetPropertyValue<String>("Description");
            }
            set
            {
                base.SetPropertyValue("Description", value);
            }
        }

        // Translates Description against Part.Model, so Part must be set before this is called.
        public string GetDescriptionValue()
        {
            return Description.GetTranslation(Part.Model);
        }

        // Resolves the "GridKeySDT" key declared in the class attributes.
        public String GridKeyVariableName
        {
            get
            {
                return this.GetVariableName("GridKeySDT");
            }
        }

        // PopOverNode is the only child type offered for this node.
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            yield return typeof(PopOverNode);
        }

        // Begins with the base result and only ever turns it to false. Every check still runs, so
        // all errors reach output instead of stopping at the first.
        protected override bool InternalValidateData(OutputMessages output)
        {
            bool isValid = base.InternalValidateData(output);

            // A PopOver child is accepted only when the node is Readonly. An editable node that
            // has one gets an error.
            if (GetChildByType<PopOverNode>() != null && !this.Readonly)
            {
                output.Add(new OutputError(String.Format("Invalid attribute '{0}'", FieldSpecifier), MessageLevel.Error, new FormDesignerPosition(this)));
                isValid = false;
            }

            // A null result means the path in FieldSpecifier does not resolve in the current SDT,
            // for example after a field is removed from it.
            IItem attributeItem = GetSDTFromReference(this.SDT).GetByPath(FieldSpecifier);
            if (attributeItem == null)
            {
                output.Add(new OutputError(String.Format("Attribute '{0}' not found in the SDT '{1}'", this.SDT.GetName(Model), this.FieldSpecifier), MessageLevel.Error, new FormDesignerPosition(this)));
                isValid = false;
            }

            return isValid;
        }
        #endregion

        #region Variables Generation

        // Reuses GetPropertiesForGridVariable for the grid control and throws away the variable
        // name it also returns.
        public Dictionary<string, object> GetPropertiesForGridControl()
        {
            Dictionary<string, object> properties;
            string sdtVarName;
            GetPropertiesForGridVariable(out properties, out sdtVarName);

            return properties;
        }

        // True only when the node is inside a grid, that grid defines row selection, the field
        // resolves, and the field is not part of the parent grid's default key. Outside a grid the
        // result is always false, whatever the field.
        public bool GenerateRowSelectionVariable
        {
            get
            {
                BaseGridNode gridNode = GetBaseGridNodeIfInsideGrid();
                // The cast assumes GetByPath returns an SDTItem. A missing field gives null here,
                // and then no row-selection variable is generated.
                Jalnora.Genexus.Common.Parts.SDT.SDTItem attributeItem = (Jalnora.Genexus.Common.Parts.SDT.SDTItem)GetSDTFromReference(this.SDT).GetByPath(FieldSpecifier);
                // The SDT lookup above runs before this check, so it also runs when the node is
                // outside a grid.
                if ((gridNode != null) && gridNode.IsRowSelectionDefined())
                {
                    return attributeItem != null && !attributeItem.IsPartOfDefaultKeyForParentGrid();
                }
                return false;
            }
        }

        // Resolves the "RowSelectionVariable" key, whose template gives names such as
        // S_{InternalName}. It is meant to be used when GenerateRowSelectionVariable is true.
        public string GridRowSelectionVariableName
        {
            get
            {
                return this.GetVariableName("RowSelectionVariable");
            }
        }

        // Resolves the "SelectionSummaryVariable" key declared in the class attributes.
        public string SelectionSummaryVariableName
        {
            get
            {
                return this.GetVariableName("SelectionSummaryVariable");
            }
        }
        #endregion Variables Generation

        #region Properties

        // Defaults to true. Tooltip, LeftText and RightText depend on it for visibility, and
        // ContextualHelpValue and Required list it in their visibility resolvers.
        [NodePropertyDefinition()]
        [System.ComponentModel.Category("Form")]
        [System.ComponentModel.DefaultValue(true)]
        public bool Visible
        {
            get
            {
                return base.GetPropertyValue<bool>("Visible");
            }

            set
            {
                base.SetPropertyValue("Visible", value);
            }
        }

        // Whether the property is shown is decided again when the node's parent changes.
        [NodePropertyDefinition()]
        [System.ComponentModel.Category("Form")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [System.ComponentModel.DefaultValue(false)]
        public bool NoSkip
        {
            get
            {
                return base.GetPropertyValue<bool>("NoSkip");
            }

            set
            {
                base.SetPropertyValue("NoSkip", value);
            }
        }

        // Has no fixed default. Its default is resolved when the parent changes. It decides
        // whether a PopOver child passes validation, and it appears in the visibility resolvers of
        // InviteMessage, ContextualHelpValue, MaxNumbersOfLines and ReturnOnClick.
        [NodePropertyDefinition()]
        [System.ComponentModel.Category("Form")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public bool Readonly
        {
            get
            {
                return base.GetPropertyValue<bool>("Readonly");
            }
            set
            {
                base.SetPropertyValue("Readonly", value);
            }
        }

        // Visibility is resolved from the parent and from Readonly.
        [NodePropertyDefinition()]
        [System.ComponentModel.Category("Form")]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Readonly")]
        public String InviteMessage
        {
            get
            {
                return base.GetPropertyValue<String>("InviteMessage");
            }
            set
            {
                base.SetPropertyValue("InviteMessage", value);
            }
        }

        // Visibility is resolved from the parent and from Visible.
        [NodePropertyDefinition()]
        [System.ComponentModel.Category("Form")]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Visible")]
        public string Tooltip
        {
            get
            {
                return base.GetPropertyValue<String>("Tooltip");
            }
            set
            {
                base.SetPropertyValue("Tooltip", value);
            }
        }

        // Text for the LeftText control declared in the class attributes. Visibility is resolved
        // from the parent and from Visible.
        [NodePropertyDefinition()]
        [System.ComponentModel.Category("Form")]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Visible")]
        public String LeftText
        {
            get
            {
                return base.GetPropertyValue<String>("LeftText");
            }
            set
            {
                base.SetPropertyValue("LeftText", value);
            }
        }

        // Text for the RightText control declared in the class attributes. Visibility is resolved
        // from the parent and from Visible.
        [NodePropertyDefinition()]
        [System.ComponentModel.Category("Form")]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Visible")]
        public String RightText
        {
            get
            {
                return base.GetPropertyValue<String>("RightText");
            }
            set
            {
                base.SetPropertyValue("RightText", value);
            }
        }

        // Value tied to the ContextHelpImage control. It is shown according to both Visible and
        // Readonly.
        [NodePropertyDefinition()]
        [System.ComponentModel.Category("Form")]
        [BaseDesignerNodeVisibleResolver("Visible:Readonly")]
        public string ContextualHelpValue
        {
            get
            {
                return base.GetPropertyValue<string>("ContextualHelpValue");
            }
            set
            {
                base.SetPropertyValue("ContextualHelpValue", value);
            }
        }

        // Has no DefaultValue attribute, so the designer gives it no declared default.
        [NodePropertyDefinition()]
        [System.ComponentModel.Category("Form")]
        public Format_Enum Format
        {
            get
            {
                return base.GetPropertyValue<Format_Enum>("Format");
            }
            set
            {
                this.SetPropertyValue("Format", value);
            }
        }

        // Defaults to 0. Visibility is resolved from the parent and from Readonly.
        [NodePropertyDefinition()]
        [System.ComponentModel.Category("Form")]
        [System.ComponentModel.DefaultValue(0)]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Readonly")]
        public int MaxNumbersOfLines
        {
            get
            {
                return this.GetPropertyValue<int>("MaxNumbersOfLines");
            }
            set
            {
                this.SetPropertyValue("MaxNumbersOfLines", value);
            }
        }

        // Its default comes from Description. Its visibility resolver is keyed on "BasedOn", a
        // name this class does not declare as a property.
        [NodePropertyDefinition()]
        [System.ComponentModel.Category("Form")]
        [BaseDesignerNodeDefaultValueResolver("Description")]
        [BaseDesignerNodeVisibleResolver("BasedOn")]
        public string AlternateText
        {
            get
            {
                return base.GetPropertyValue<String>("AlternateText");
            }
            set
            {
                base.SetPropertyValue("AlternateText", value);
            }
        }

        // Stores the conditional theme classes applied to the cell. Visibility is resolved on
        // parent change.
        [NodePropertyDefinition()]
        [System.ComponentModel.Category("Form")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ConditionalThemeClasses ConditionalCellClasses
        {
            get
            {
                return base.GetPropertyValue<ConditionalThemeClasses>("ConditionalCellClasses");
            }
            set
            {
                this.SetPropertyValue("ConditionalCellClasses", value);
            }
        }
        
        // Defaults to false. It is shown according to Visible and Readonly, and RequiredSymbol is
        // shown only according to this value.
        [NodePropertyDefinition()]
        [System.ComponentModel.Category("Behaviour")]
        [BaseDesignerNodeVisibleResolver("Visible:Readonly")]
        [System.ComponentModel.DefaultValue(false)]
        public bool Required
        {
            get
            {
                return base.GetPropertyValue<bool>("Required");
            }
            set
            {
                base.SetPropertyValue("Required", value);
            }
        }

        // BaseClassType ties the selectable values to the RequiredSymbols class type. Visibility
        // depends on Required, and the default is resolved on parent change.
        [BaseClassType(BaseClassTypesEnum.RequiredSymbols)]
        [NodePropertyDefinition]
        [System.ComponentModel.Category("Behaviour")]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Required")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public string RequiredSymbol
        {
            get
            {
                return base.GetPropertyValue<string>("RequiredSymbol");
            }
            set
            {
                base.SetPropertyValue("RequiredSymbol", value);
            }
        }

        // Defaults to false. Visibility is resolved from Readonly.
        [NodePropertyDefinition()]
        [System.ComponentModel.Category("Behaviour")]
        [System.ComponentModel.DefaultValue(false)]
        [BaseDesignerNodeVisibleResolver("Readonly")]
        public bool ReturnOnClick
        {
            get
            {
                return base.GetPropertyValue<bool>("ReturnOnClick");
            }
            set
            {
                base.SetPropertyValue("ReturnOnClick", value);
            }
        }
        #endregion

    }
}
