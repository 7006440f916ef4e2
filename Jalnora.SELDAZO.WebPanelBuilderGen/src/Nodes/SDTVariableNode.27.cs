/*
 * Decides, for each property of an SDT variable node in the web panel designer, whether that
 * property is shown. Each decision reads values from the property bag being edited, the node's own
 * flags, the type of its parent node and the web form generator chosen on the root WebFormNode.
 * IsVisibleProperty is the entry point, and it throws for any property name it does not list.
 * NeedShowGridKey tells whether the node sits in a grid whose rows open a children data panel, and
 * it is used only to decide whether SelectedKey appears.
 */
using System;
using System.ComponentModel;
using Artech.Architecture.Common.Properties;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Objects;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Genexus.Common;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // "TextBlock_var_{InternalName}" - es el control que representa la descripcion de la variable
    [ControlDef("Label", ControlType_Enum.Label, ControlVisibilityType_Enum.DoesNotResetVisible, "TextBlock_var_{InternalName}", true)]
	// "SDTVar_{InternalName}"
	[ControlDef("Variable", ControlType_Enum.Label, ControlVisibilityType_Enum.DoesNotResetVisible, "SDTVar_{InternalName}", true)]
	// "{InternalName}_DynamicComboCategoryValue"
	[VariableDef("K2BDynamicComboCategoryValue", VariableVisibilityType_Enum.DoesNotResetVisibleByConditional, "{InternalName}_DynamicComboCategoryValue", true)]
	// "{InternalName}_DynamicComboValue"
	[VariableDef("K2BDynamicComboValue", VariableVisibilityType_Enum.DoesNotResetVisibleByConditional, "{InternalName}_DynamicComboValue", true)]
	// "{InternalName}_DynamicComboValues"
	[VariableDef("K2BDynamicComboValues", VariableVisibilityType_Enum.DoesNotResetVisibleByConditional, "{InternalName}_DynamicComboValues", true)]
	// "{InternalName}_SourceDPItem"
	[VariableDef("K2BDynamicComboSourceDPItem", VariableVisibilityType_Enum.DoesNotResetVisibleByConditional, "{InternalName}_SourceDPItem", true)]
    // TextBlock_var_Required_{InternalName}
    [ControlDef("RequiredTextBlock", ControlType_Enum.Label, ControlVisibilityType_Enum.DoesNotResetVisible, "TextBlock_var_Required_{InternalName}", true)]
    // "RunTimeSelector_TextBlock_{InternalName}" - es el control que representa la descripcion del RunTimeSelector
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Label, ControlVisibilityType_Enum.DoesNotResetVisible, "RunTimeSelector_TextBlock_{InternalName}", true)]
	// "{InternalName}_var_RightText" - es el control que representa el texto de la derecha para la variable
	[ControlDef("RightText", ControlType_Enum.Label, ControlVisibilityType_Enum.DoesNotResetVisible, "{InternalName}_var_RightText", true)]
    // "{InternalName}_var_LeftText" - es el control que representa el texto de la izquierda para la variable
    [ControlDef("LeftText", ControlType_Enum.Label, ControlVisibilityType_Enum.DoesNotResetVisible, "{InternalName}_var_LeftText", true)]
    // "SelectionSummary_{InternalName}"
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.DoesNotResetVisibleByConditional, "SelectionSummary_{InternalName}", true)]
    // "{InternalName}_SetValues" - es el metodo que carga los valores para las combos dinamicas
    [MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Event, MethodVisibilityType_Enum.DoesNotResetVisibleByConditional, "'{InternalName}_SetValues'", true)]
    // "&{InternalName}.CreateItem"
    [MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Control, MethodVisibilityType_Enum.DoesNotResetVisibleByConditional, "&{InternalName}.CreateItem", true)]
    // "{InternalName}_var_ContextHelpImage" - es el control que representa la ayuda contextual de la variable
    [ControlDef("ContextHelpImage", ControlType_Enum.Label, ControlVisibilityType_Enum.DoesNotResetVisible, "{InternalName}_var_ContextHelpImage", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.Label, ControlVisibilityType_Enum.DoesNotResetVisible, "{InternalName}_GridSettingsContainer", true)]
    // "Table_Container_{InternalName}"
    [ControlDef("TableContainer", ControlType_Enum.Label, ControlVisibilityType_Enum.DoesNotResetVisible, "Table_Container_{InternalName}", true)]
    // "S_{InternalName}"
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.DoesNotResetVisibleByConditional, "S_{InternalName}", true)]
    // "IsVisibleSDTVar_{InternalName}"
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.DoesNotResetVisibleByConditional, "IsVisibleSDTVar_{InternalName}", true)]
    // "GridKey_{InternalName}"
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.DoesNotResetVisibleByConditional, "GridKey_{InternalName}", true)]
    // "{InternalName}_ColumnsFilterSection"
    [ControlDef("ColumnsFilterSection", ControlType_Enum.Label, ControlVisibilityType_Enum.DoesNotResetVisible, "{InternalName}_ColumnsFilterSection", true)]
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), CaptionProperties = "SDT:Field", InternalNameVisible = false, InternalNameDescription = "Name")]
    public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn, IStandardGridColumn
    {
        // Each case returns a visibility for one property name, and several cases mix bag values
        // with the node's current state. For example, DisplayFlat depends on this.DatePicker and
        // on the DatePicker rule itself, so a change to one rule can hide properties that depend
        // on it.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "DescriptionTheme":
                    // GetType equality matches only an exact GridColumnsNode parent, not a
                    // subclass. Other cases use "is", which also accepts subclasses.
                    return !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description")) && this.GetParent().GetType() == typeof(GridColumnsNode);
                case "Tooltip":
                    return propertyBag.GetPropertyValue<bool>("Visible");
                case "DatePicker":
                    // The SDT item is resolved from the bag so the date check uses the type of the
                    // field being edited.
                    SDTItem datepickerItem = this.PropertyToSDTITem(propertyBag);
                    // A readonly variable never offers a date picker, whatever its type.
                    if (this.Readonly)
                        return false;
                    return IsDateVariable(datepickerItem.Type, this.KBModel);
                case "DisplayFlat":
                    // Both the node's DatePicker flag and the DatePicker visibility rule must
                    // hold. A readonly node with DatePicker set to true hides DisplayFlat, because
                    // the DatePicker case returns false when the node is readonly.
                    return this.DatePicker && this.IsVisibleProperty("DatePicker", propertyBag);
                case "SelectedKey":
                    return NeedShowGridKey;
                case "RightText":
                case "LeftText":
                    // Left and right texts apply only to visible variables placed directly as grid
                    // columns.
                    return this.Visible && this.GetParent().GetType() == typeof(GridColumnsNode);
                case "RightTextTheme":
                    // A theme for the right text is offered only once that text has a value. For
                    // example, an empty RightText hides RightTextTheme even when the variable is
                    // visible.
                    return this.Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText"));
                case "LeftTextTheme":
                    return this.Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText"));
                case "SelectedByDefault":
                    // The "is" test runs first and short-circuits, so the grandparent is cast to
                    // GridNode only when the parent is a GridColumnsNode. The column must also
                    // allow runtime selection itself, so SelectedByDefault needs both the grid
                    // flag and the column flag.
                    return this.GetParent() is GridColumnsNode && (this.GetParent().GetParent() as GridNode).AllowRuntimeColumnSelection && this.AllowRuntimeColumnSelection;
                case "AllowRuntimeColumnSelection":
                    // Runtime column selection can be set on a column only when its owning grid
                    // enables it.
                    return (this.GetParent() is GridColumnsNode) && (this.GetParent().GetParent() as GridNode).AllowRuntimeColumnSelection;
                case "AlternateText":
                    SDTItem imageSDTItem = PropertyToSDTITem(propertyBag);
                    // With no resolvable SDT item, the alternate text is hidden rather than
                    // checked.
                    if (imageSDTItem == null)
                        return false;
                    // The image check uses the KB model of the object that contains the node.
                    return IsImageVariable(imageSDTItem.Type, this.GetObject().KBModel);
                case "RequiredSymbol":
                case "RequiredSymbolTheme":
                    // This rule uses the node's own Required and Readonly values, not the bag. The
                    // symbol appears only with a non-Default web form generator, the opposite of
                    // the ShowIn rules.
                    return this.Required && !this.Readonly && (this.GetObject().RootNode as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Default;
                case "Required":
                    // Required can be edited only on a visible variable that the bag does not mark
                    // as readonly.
                    return this.Visible && !propertyBag.GetPropertyValue<bool>("Readonly");
                case nameof(Width):
                case nameof(Height):
                    // Width and Height are hidden while AutoResize is true.
                    return !propertyBag.GetPropertyValue<bool>("AutoResize");
                case "InviteMessage":
                    // An invite message is offered only for editable variables.
                    return !propertyBag.GetPropertyValue<bool>("Readonly");
                case "ContextualHelpValue":
                    return propertyBag.GetPropertyValue<bool>("Visible") && !propertyBag.GetPropertyValue<bool>("ReadOnly");
                case "ReturnOnClick":
                    // ReturnOnClick is offered only for readonly variables.
                    return this.Readonly;
                case "MaxNumbersOfLines":
                    // MaxNumbersOfLines is always hidden for this node.
                    return false;
                case "ShowInLarge":
                case "ShowInMedium":
                case "ShowInSmall":
                case "ShowInExtraSmall":
                    // Responsive visibility per screen size applies only to grid columns when the
                    // Default generator is used.
                    return (this.GetParent() is GridColumnsNode) && (this.GetObject().RootNode as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Default;
                case "ConditionalCellClasses":
                {
                    // Conditional cell classes are offered only for variables placed as grid
                    // columns.
                    return this.GetParent() is GridColumnsNode;
                }
            }

            // Any property name not matched above ends here, and the exception message is
            // formatted with the property name and the node's internal name.
            throw new WebPanelDesignerException(string.Format(Constants.NodeHasNoProperty, propertyName, this.InternalName));
        }

        // This property is true only when the node is inside a grid and that grid has
        // EachRowOpensChildrenDataPanel set.
        internal bool NeedShowGridKey
        {
            get
            {
                BaseGridNode parentGrid = GetBaseGridNodeIfInsideGrid();

                // GetBaseGridNodeIfInsideGrid returns null outside a grid, which yields false, so
                // SelectedKey stays hidden there.
                return parentGrid != null && parentGrid.EachRowOpensChildrenDataPanel;
            }
        }
    }
}
