/*
 * Decides, one property name at a time, whether the designer shows a property of an SDT variable
 * node. It reads pending values from the supplied property bag, the node's own current flags, the
 * parent node's type and the root web form's generator setting. The class attributes declare the
 * controls, variables and methods tied to the node, each named from a template on {InternalName}.
 * NeedShowGridKey links the node to the data-row key of an enclosing grid.
 */
using Jalnora.SELDAZO.Common.CodeParseHelper;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Jalnora.Core.Hurricane.Semantic;
using Jalnora.Genexus.Common.Layout.Zebra;
using Jalnora.Architecture.Common.Descriptors;
using System;
using Jalnora.Udm.Framework;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common;
using Jalnora.Architecture.Common;
using Jalnora.SELDAZO.Common.InvocationFactory;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Nodes.LayoutGenerator;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Names come from templates on {InternalName}: for a node named Order, the Variable control
    // becomes SDTVar_Order and the SetValues method becomes 'Order_SetValues'.
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
    [ControlDef("Variable", ControlType_Enum.Box, ControlVisibilityType_Enum.ReadOnly, "SDTVar_{InternalName}", true)]
    [ControlDef("Label", ControlType_Enum.Box, ControlVisibilityType_Enum.ReadOnly, "TextBlock_var_{InternalName}", true)]
    [ControlDef("LeftText", ControlType_Enum.Box, ControlVisibilityType_Enum.ReadOnly, "{InternalName}_var_LeftText", true)]
    [ControlDef("RightText", ControlType_Enum.Box, ControlVisibilityType_Enum.ReadOnly, "{InternalName}_var_RightText", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.Box, ControlVisibilityType_Enum.ReadOnly, "{InternalName}_var_ContextHelpImage", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.Box, ControlVisibilityType_Enum.ReadOnly, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("TableContainer", ControlType_Enum.Box, ControlVisibilityType_Enum.ReadOnly, "Table_Container_{InternalName}", true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Box, ControlVisibilityType_Enum.ReadOnly, "RunTimeSelector_TextBlock_{InternalName}", true)]
    [VariableDef("SELDAZODynamicComboCategoryValue", VariableVisibilityType_Enum.ReadOnly, "{InternalName}_DynamicComboCategoryValue", true)]
    [VariableDef("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.ReadOnly, "{InternalName}_SourceDPItem", true)]
    [VariableDef("SELDAZODynamicComboValues", VariableVisibilityType_Enum.ReadOnly, "{InternalName}_DynamicComboValues", true)]
    [VariableDef("SELDAZODynamicComboValue", VariableVisibilityType_Enum.ReadOnly, "{InternalName}_DynamicComboValue", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.ReadOnly, "SelectionSummary_{InternalName}", true)]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.ReadOnly, "IsVisibleSDTVar_{InternalName}", true)]
    [MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.ReadOnly, "'{InternalName}_SetValues'", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.ReadOnly, "S_{InternalName}", true)]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.ReadOnly, "GridKey_{InternalName}", true)]
    [MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.DynamicComboVariable, MethodVisibilityType_Enum.ReadOnly, "&{InternalName}.CreateItem", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.Box, ControlVisibilityType_Enum.ReadOnly, "{InternalName}_GridSettingsContainer", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.Box, ControlVisibilityType_Enum.ReadOnly, "{InternalName}_ColumnsFilterSection", true)]
    public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn, IStandardGridColumn
    {
        // Each supported name has its own case. Any other name throws a WebPanelDesignerException
        // built from the name and this node's ToString, so a newly shown property needs a case
        // added here. Some cases read the bag passed in and others read the node's own properties,
        // so the two sources can disagree while an edit is pending.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                // Both checks read the bag, so hiding the node or making it read-only hides the
                // help value.
                case "ContextualHelpValue":
                    {
                        if (propertyBag.GetPropertyValue<bool>("Visible") == false)
                            return false;

                        return (propertyBag.GetPropertyValue<bool>("ReadOnly") == false);
                    }
                // Visibility here comes from the node itself, while read-only comes from the bag.
                case "Required":
                    {
                        if (this.Visible == false)
                            return false;

                        return (propertyBag.GetPropertyValue<bool>("Readonly") == false);
                    }
                // Offered only on read-only nodes, the opposite of InviteMessage below.
                case "ReturnOnClick":
                    {
                        return Readonly;
                    }
                // Never shown for this node type, whatever the bag holds.
                case "MaxNumbersOfLines":
                    {
                        return false;
                    }
                case "InviteMessage":
                    {
                        return (propertyBag.GetPropertyValue<bool>("Readonly") == false);
                    }
                // All three must hold: the node is required, it is editable, and the root web form
                // uses a generator other than Default. This is the opposite generator test from
                // the ShowIn cases.
                case "RequiredSymbol":
                case "RequiredSymbolTheme":
                    {
                        if (this.Required == false)
                            return false;

                        if (Readonly == true)
                            return false;

                        return (WebFormHelper.GetRootNode(this.KBObject) as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Default;
                    }
                // Follows only the bag's Visible value.
                case "Tooltip":
                    {
                        if (propertyBag.GetPropertyValue<bool>("Visible") == false)
                            return false;

                        return true;
                    }

                // Explicit sizes are hidden while AutoResize is on.
                case "Height":
                case "Width":
                    {
                        if (propertyBag.GetPropertyValue<bool>("AutoResize") == true)
                            return false;

                        return true;
                    }

                // Resolves the SDT item from the bag. The picker shows only for an editable node
                // with a resolved item whose type the KB model treats as a date.
                case "DatePicker":
                    {
                        SDTItem item = PropertyToSDTITem(propertyBag);
                        if (Readonly == true)
                            return false;

                        if (item == null)
                            return false;

                        return IsDateVariable(item.TypeReference, KBObject.Model);
                    }

                // Requires the node's DatePicker flag and then reuses the DatePicker rule. An
                // editable date item is therefore also needed, and a set flag on a read-only node
                // still hides it.
                case "DisplayFlat":
                    {
                        if (true == this.DatePicker)
                            return IsVisibleProperty("DatePicker", propertyBag);
                        else
                            return false;
                    }
                // Uses an exact type comparison. A parent whose type is exactly GridColumnsNode
                // hides the text, but a subclass of it does not, unlike the is checks used
                // elsewhere.
                case "RightText":
                    {
                        if (this.Visible == false)
                            return false;

                        return (this.ParentNode.GetType() != typeof(GridColumnsNode));
                    }
                // Three conditions are checked in turn: this node is a grid column, the GridNode
                // above the columns allows runtime column selection, and this column allows it
                // too. For example, a grid allowing it with this column disallowing it returns
                // false.
                case "SelectedByDefault":
                    {
                        if (!(this.ParentNode is GridColumnsNode))
                            return false;

                        if ((this.ParentNode.ParentNode as GridNode).AllowRuntimeColumnSelection == false)
                            return false;

                        return this.AllowRuntimeColumnSelection;
                    }
                // Inside a grid, this simply mirrors the owning grid's AllowRuntimeColumnSelection
                // value.
                case "AllowRuntimeColumnSelection":
                    {
                        if (!(this.ParentNode is GridColumnsNode))
                            return false;

                        return (this.ParentNode.ParentNode as GridNode).AllowRuntimeColumnSelection;
                    }
                // A description that is empty or only whitespace, such as "  ", hides its theme.
                // Otherwise the theme is shown unless the parent is exactly GridColumnsNode.
                case "DescriptionTheme":
                    {
                        if (StringUtil.IsNullOrEmptyOrWhiteSpace(propertyBag.GetPropertyValue<string>("Description")))
                            return false;

                        return (this.ParentNode.GetType() != typeof(GridColumnsNode));
                    }
                // The responsive ShowIn flags apply only to grid columns, and only when the root
                // web form uses the Default generator.
                case "ShowInLarge":
                case "ShowInExtraSmall":
                case "ShowInMedium":
                case "ShowInSmall":
                    {
                        if (!(this.ParentNode is GridColumnsNode))
                            return false;

                        return (WebFormHelper.GetRootNode(this.KBObject) as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Default;
                    }
                // Conditional cell classes make sense only for a node placed as a grid column.
                case "ConditionalCellClasses":
                    {
                        return this.ParentNode is GridColumnsNode;
                    }
                // Delegates to NeedShowGridKey, so the key selector appears only when an enclosing
                // grid exposes a row key variable.
                case "SelectedKey":
                    {
                        return this.NeedShowGridKey;
                    }
                // Needs a visible node and non-blank right text in the bag.
                case "RightTextTheme":
                    {
                        if (this.Visible == false)
                            return false;

                        return (!StringUtil.IsNullOrEmptyOrWhiteSpace(propertyBag.GetPropertyValue<string>("RightText")));
                    }
                // Applies the same rule as RightText: a visible node whose parent is not exactly
                // GridColumnsNode.
                case "LeftText":
                    {
                        if (this.Visible == false)
                            return false;

                        return (this.ParentNode.GetType() != typeof(GridColumnsNode));
                    }
                // Mirrors RightTextTheme, but checks the bag's LeftText value.
                case "LeftTextTheme":
                    {
                        if (this.Visible == false)
                            return false;

                        return (!StringUtil.IsNullOrEmptyOrWhiteSpace(propertyBag.GetPropertyValue<string>("LeftText")));
                    }
                // Shown only when the bag resolves to an SDT item whose type the KB model treats
                // as an image. Read-only state plays no part here.
                case "AlternateText":
                    {
                        SDTItem item = PropertyToSDTITem(propertyBag);
                        if (item == null)
                            return false;

                        return IsImageVariable(item.TypeReference, this.KBObject.Model);
                    }
                // Reaching here means the property has no rule in this method.
                default:
                    throw new WebPanelDesignerException(String.Format(WebPanelBuilderResources.WebPanelPropertyNoIsVisibleHandlerException, propertyName, this.ToString()));
            }
        }

        // True only when the node sits inside a grid and that grid reports a data-row key variable
        // name. Any non-null name counts, including an empty one.
        internal bool NeedShowGridKey
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // A null result means the node is not inside any grid, which yields false.
                BaseGridNode gridNode = this.GetBaseGridNodeIfInsideGrid();
                return gridNode != null && gridNode.GetDataRowKeyVariableName() != null;
            }
        }

    }
}
