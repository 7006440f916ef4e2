/*
 * Defines a designer node that binds a variable to one field of a referenced structured data type,
 * for use on web panels and in grids. Most properties store their values through GetPropertyValue
 * and SetPropertyValue under a key equal to the property name. The class attributes declare the
 * controls, variables and methods tied to the node, each named from a template with an
 * {InternalName} placeholder. Validation checks the name, runs base validation, rejects popover
 * children on editable nodes, and requires that the referenced type resolves and contains
 * FieldSpecifier. The grid members build variable names from those templates and decide whether a
 * row-selection variable is generated.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using LanviRa.Utils;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Location;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The ControlDef, VariableDef and MethodDef attributes below pair a logical key with a name
    // template. Members such as GridKeyVariableName pass that key to
    // constructCompleteVariableName, so renaming a key here breaks those lookups.
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]

   
    [ControlDef("Variable", ControlType_Enum.AsControllerConvention, ControlVisibilityType_Enum.Private, "SDTVar_{InternalName}", true)]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Private, "IsVisibleSDTVar_{InternalName}", true)]

    [ControlDef("Label", ControlType_Enum.AsControllerConvention, ControlVisibilityType_Enum.Private, "TextBlock_var_{InternalName}", true)]

    [ControlDef("LeftText", ControlType_Enum.AsControllerConvention, ControlVisibilityType_Enum.Private, "{InternalName}_var_LeftText", true)]
    [ControlDef("RightText", ControlType_Enum.AsControllerConvention, ControlVisibilityType_Enum.Private, "{InternalName}_var_RightText", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.AsControllerConvention, ControlVisibilityType_Enum.Private, "{InternalName}_var_ContextHelpImage", true)]

    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.AsControllerConvention, ControlVisibilityType_Enum.Private, "RunTimeSelector_TextBlock_{InternalName}", true)]

    [ControlDef("TableContainer", ControlType_Enum.AsControllerConvention, ControlVisibilityType_Enum.Private, "Table_Container_{InternalName}", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.AsControllerConvention, ControlVisibilityType_Enum.Private, "{InternalName}_GridSettingsContainer", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.AsControllerConvention, ControlVisibilityType_Enum.Private, "{InternalName}_ColumnsFilterSection", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.AsControllerConvention, ControlVisibilityType_Enum.Private, "TextBlock_var_Required_{InternalName}", true)]

    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Private, "SelectionSummary_{InternalName}", true)]
    [VariableDef("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.Private, "{InternalName}_SourceDPItem", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Private, "S_{InternalName}", true)]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.Private, "GridKey_{InternalName}", true)]
    [VariableDef("SELDAZODynamicComboValues", VariableVisibilityType_Enum.Private, "{InternalName}_DynamicComboValues", true)]
    [VariableDef("SELDAZODynamicComboValue", VariableVisibilityType_Enum.Private, "{InternalName}_DynamicComboValue", true)]
    [VariableDef("SELDAZODynamicComboCategoryValue", VariableVisibilityType_Enum.Private, "{InternalName}_DynamicComboCategoryValue", true)]

   
    [MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.AfterShow, MethodVisibilityType_Enum.Private, "'{InternalName}_SetValues'", true)]
    [MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Variable, MethodVisibilityType_Enum.Private, "&{InternalName}.CreateItem", true)]
    public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty,
                                     INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem,
                                     IGetAvailableConditionalColumnClasses, ICustomizableColumn,
                                     IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn, IStandardGridColumn
    {
        // Falls back to NameToShow when the type reference does not resolve, its type name is
        // empty, or FieldSpecifier is empty. Otherwise it joins type name and field, so type
        // "Order" with FieldSpecifier "Total" gives "Order.Total". The reference is resolved up to
        // three times per read.
        public override string InternalCaption
        {
            get
            {
                if (GetSDTFromReference(SDT) == null || string.IsNullOrEmpty(GetTypeName(SDT, GetSDTFromReference(SDT))) || string.IsNullOrEmpty(FieldSpecifier))
                    return NameToShow;
                else 
                    return string.Format("{0}.{1}", GetTypeName(SDT, GetSDTFromReference(SDT)), FieldSpecifier);            }
        }

        // Delegates entirely to getDescriptionAttribute; no node property is read here.
        public string DescriptionLayout
        {
            get
            {
                return getDescriptionAttribute();
            }
        }

        // Stored under the key "SDT" and shown read-only in the designer. The
        // KBObjectReferenceSettings attribute names the SDT object type as this reference's
        // target. Every lookup in this class passes this value to GetSDTFromReference before
        // reading type items.
        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeDefaultValueResolver("")]
        [ReadOnly(true)]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT))]
        public KBObjectReference SDT
        {
            get
            {
               
                return GetPropertyValue<KBObjectReference>("SDT");
            }
            set
            {
                SetPropertyValue("SDT", value);
            }
        }

        
        // The field name the user picks. Lookups, captions and validation all use FieldSpecifier
        // instead, whose default is resolved from this property.
        [NodePropertyDefinition(NotNull = true)]
        public string Field
        {
            get
            {
                return GetPropertyValue<string>("Field");
            }
            set
            {
                SetPropertyValue("Field", value);
            }
        }

        // Read-only and defaulted from Field through the resolver argument "Field". It is the key
        // passed to the resolved type's Get, so an empty or stale value makes validation fail and
        // hides the row-selection variable.
        [NodePropertyDefinition(NotNull = true), ReadOnly(true)]
        [BaseDesignerNodeDefaultValueResolver("Field")]
        public string FieldSpecifier
        {
            get
            {
                return GetPropertyValue<string>("FieldSpecifier");
            }
            set
            {
                SetPropertyValue("FieldSpecifier", value);
            }
        }

        // Defaults to false.
        [NodePropertyDefinition, DefaultValue(false), Category("Behaviour"), Description("Include In Selection Key")]
        public bool SelectedKey
        {
            get
            {
                return GetPropertyValue<bool>("SelectedKey");
            }
            set
            {
                SetPropertyValue("SelectedKey", value);
            }
        }

        // Unlike the other properties, reads and writes go through the shared
        // ElementRelativePositionProperty.Instance rather than a named slot on this node.
        [NodePropertyDefinition(Definition = typeof(ElementRelativePositionProperty))]
        public ElementRelativePositionEnum ElementRelativePosition
        {
            get
            {
                return ElementRelativePositionProperty.Instance.GetValue(this);
            }
            set
            {
                ElementRelativePositionProperty.Instance.SetValue(this, value);
            }
        }



        // An empty Description is allowed: GetDescriptionValue then falls back to the resolved
        // type's name.
        [BaseDesignerNodeDefaultValueResolver("InternalName:OnParentChange:FieldSpecifier:SDT")]
        [NodePropertyDefinition()]
        public string Description
        {
            get
            {
                return GetPropertyValue<string>("Description");
            }
            set
            {
                SetPropertyValue("Description", value);
            }
        }

        // Returns Description when it is non-empty. Otherwise it returns GetTypeName for the SDT
        // reference, which is also called when the reference does not resolve.
        public string GetDescriptionValue()
        {
            return !string.IsNullOrEmpty(Description) ? Description : GetTypeName(SDT, GetSDTFromReference(SDT));
        }


        // Built from the "GridKeySDT" declaration, whose template is "GridKey_{InternalName}".
        public string GridKeyVariableName
        {
            get
            {
                return constructCompleteVariableName("GridKeySDT");
            }
        }
        

        // PopOverNode is the only child type offered. InternalValidateData still reports an error
        // for one unless Readonly is true.
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            yield return typeof(PopOverNode);
        }


        // Each check appends its own messages to output, so one pass can report several errors. A
        // later check can only turn the result to false, never back to true.
        protected override bool InternalValidateData(OutputMessages output)
        {

            bool ret;
            // Runs before base validation and its result is not kept; it only adds messages to
            // output.
            checkName(output);
            ret = base.InternalValidateData(output);
            // Popovers are accepted only on read-only nodes. The error message names
            // FieldSpecifier.
            if (!Readonly && (GetChildByType<PopOverNode>() != null))
            {
                output.Add(new OutputError(string.Format(MessageProvider.Popover_Not_Allowed, FieldSpecifier), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
                ret = false;
            }
            // Only the chosen field's existence is checked here; a type that does not resolve, or
            // a FieldSpecifier that names no item in that type, adds an error and fails validation.
            if (GetSDTFromReference(SDT) == null || GetSDTFromReference(SDT).Get(FieldSpecifier) == null)
            {
                // When the type does not resolve, the message still includes whatever GetTypeName
                // returns for the unresolved reference.
                output.Add(new OutputError(string.Format(MessageProvider.Invalid_Field, GetTypeName(SDT, GetSDTFromReference(SDT)), FieldSpecifier), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
                ret = false;
            }
            return ret;
        }

        // Calls the same helper that also computes the variable type, then discards that type and
        // returns only the property map.
        public Dictionary<string, object> GetPropertiesForGridControl()
        {
            Dictionary<string, object> properties;
            string variableType;
            GetPropertiesForGridVariable(out properties, out variableType);
            return properties;
        }

        // Returns true only when three things hold: the node sits inside a grid, that grid has
        // AllowSelection set, and FieldSpecifier names a non-collection item of a resolvable type.
        // A collection field or a node outside any grid yields false.
        public bool GenerateRowSelectionVariable
        {
            get
            {
                BaseGridNode grid = GetBaseGridNodeIfInsideGrid();
                // The field is null when the type reference does not resolve, and the result above
                // is then false.
                Jalnora.Genexus.Common.Parts.SDT.SDTItem field = GetSDTFromReference(SDT) == null ? null : (Jalnora.Genexus.Common.Parts.SDT.SDTItem)GetSDTFromReference(SDT).Get(FieldSpecifier);
                return (grid != null) && grid.AllowSelection && field != null && !field.IsCollection;
              }
        }

        // Built from the "RowSelectionVariable" template "S_{InternalName}". It is meaningful only
        // when GenerateRowSelectionVariable is true.
        public string GridRowSelectionVariableName
        {
            get
            {
                return constructCompleteVariableName("RowSelectionVariable");
            }
        }

        // Built from the "SelectionSummaryVariable" template "SelectionSummary_{InternalName}".
        public string SelectionSummaryVariableName
        {
            get
            {
                return constructCompleteVariableName("SelectionSummaryVariable");
            }
        }
        #region IElementGenerator Members


        // Defaults to true. Several properties below name Visible in their visibility resolver, so
        // clearing it can hide them in the designer.
        [NodePropertyDefinition, DefaultValue(true), Category("Form")]
        public bool Visible
        {
            get { return  GetPropertyValue<bool>("Visible"); }
            set { SetPropertyValue("Visible", value); }
        }

        // Its default comes from a resolver keyed on "OnParentChange". Changing it alters
        // validation, because popover children are rejected while it is false.
        [NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("OnParentChange"), Category("Form")]
        public bool Readonly
        {
            get { return GetPropertyValue<bool>("Readonly"); }
            set { SetPropertyValue("Readonly", value); }
        }

        // Its designer visibility is resolved from "OnParentChange:Readonly", tying it to the
        // Readonly value.
        [NodePropertyDefinition, Category("Form"), BaseDesignerNodeVisibleResolver("OnParentChange:Readonly")]
        public string InviteMessage
        {
            get { return GetPropertyValue<string>("InviteMessage"); }
            set { SetPropertyValue("InviteMessage", value); }
        }

        [NodePropertyDefinition, Category("Form"), BaseDesignerNodeVisibleResolver("OnParentChange:Visible")]
        public string Tooltip
        {
            get { return GetPropertyValue<string>("Tooltip"); }
            set { SetPropertyValue("Tooltip", value); }
        }

        [NodePropertyDefinition, Category("Form"), BaseDesignerNodeVisibleResolver("OnParentChange:Visible")]
        public string LeftText
        {
            get { return GetPropertyValue<string>("LeftText"); }
            set { SetPropertyValue("LeftText", value); }
        }

        [NodePropertyDefinition, Category("Form"), BaseDesignerNodeVisibleResolver("OnParentChange:Visible")]
        public string RightText
        {
            get { return GetPropertyValue<string>("RightText"); }
            set { SetPropertyValue("RightText", value); }
        }

        // Its visibility resolver depends on both Visible and Readonly.
        [NodePropertyDefinition, Category("Form"), BaseDesignerNodeVisibleResolver("Visible:Readonly")]
        public string ContextualHelpValue
        {
            get { return GetPropertyValue<string>("ContextualHelpValue"); }
            set { SetPropertyValue("ContextualHelpValue", value); }
        }


        [NodePropertyDefinition, Category("Form")]
        public Format_Enum Format
        {
            get { return GetPropertyValue<Format_Enum>("Format"); }
            set { SetPropertyValue("Format", value); }
        }

        // Defaults to 0. Its visibility is resolved from "OnParentChange:Readonly".
        [NodePropertyDefinition, Category("Form")]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Readonly")]
        [DefaultValue(0)]
        public int MaxNumbersOfLines
        {
            get { return GetPropertyValue<int>("MaxNumbersOfLines"); }
            set { SetPropertyValue("MaxNumbersOfLines", value); }
        }


        // Its default comes from Description, and its visibility from a resolver keyed on
        // "BasedOn".
        [NodePropertyDefinition, Category("Form")]
        [BaseDesignerNodeDefaultValueResolver("Description")]
        [BaseDesignerNodeVisibleResolver("BasedOn")]
        public string AlternateText
        {
            get
            {
                return GetPropertyValue<string>("AlternateText");
            }
            set
            {
                SetPropertyValue("AlternateText", value);
            }
        }

        // Its visibility is resolved from "OnParentChange", so the parent node affects whether it
        // is offered.
        [NodePropertyDefinition, Category("Form")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ConditionalThemeClasses ConditionalCellClasses
        {
            get { return GetPropertyValue<ConditionalThemeClasses>("ConditionalCellClasses"); }
            set { SetPropertyValue("ConditionalCellClasses", value); }
        }

        // Defaults to false. RequiredSymbol's visibility resolver names this property.
        [NodePropertyDefinition, Category("Behaviour"), DefaultValue(false), BaseDesignerNodeVisibleResolver("Visible:Readonly")]
        public bool Required
        {
            get { return GetPropertyValue<bool>("Required"); }
            set { SetPropertyValue("Required", value); }
        }

        // Its default and its visibility both depend on "OnParentChange"; the visibility also
        // depends on Required. The base class type is marked as String.
        [NodePropertyDefinition, Category("Behaviour"), BaseDesignerNodeVisibleResolver("OnParentChange:Required"), BaseDesignerNodeDefaultValueResolver("OnParentChange"), BaseClassType(BaseClassTypesEnum.String)]
        public string RequiredSymbol
        {
            get { return GetPropertyValue<string>("RequiredSymbol");  }
            set { SetPropertyValue("RequiredSymbol", value); }
        }

        // Defaults to false. Its visibility is resolved from Readonly.
        [NodePropertyDefinition, Category("Behaviour"), BaseDesignerNodeVisibleResolver("Readonly"), DefaultValue(false)]
        public bool ReturnOnClick
        {
            get { return GetPropertyValue<bool>("ReturnOnClick"); }
            set { SetPropertyValue("ReturnOnClick", value); }
        }

        // Defaults to true. Its visibility is resolved from "OnParentChange".
        [NodePropertyDefinition, Category("Behaviour"), BaseDesignerNodeVisibleResolver("OnParentChange"), DefaultValue(true)]
        public bool AllowRuntimeColumnSelection
        {
            get { return GetPropertyValue<bool>("AllowRuntimeColumnSelection"); }
            set { SetPropertyValue("AllowRuntimeColumnSelection", value); }
        }

        #endregion
    }
}
