/*
 * Decides which properties of an SDT variable node the web panel designer shows. The answer
 * depends on the node's parent (a grid column list or not), on the root web form's generator
 * setting, and on other values read from the property bag. The class attributes declare the
 * controls, variables and methods the node generates, each with a name pattern holding an
 * {InternalName} placeholder. IsVisibleProperty is one switch over property names that throws for
 * any name it doesn't list. NeedShowGridKey supplies its SelectedKey answer from the enclosing
 * grid's load type.
 */
using Artech.Architecture.Common.Services;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Encodings;
using Artech.Common.Helpers.Errors;
using Artech.Common.Helpers.Threads;
using Artech.Common.Properties;
using Artech.Core.Resources;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Annotations;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers.Grid;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers.Grid.Conditional_Columns;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers.Grid.Resources;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers.WorkWithProcedures;
using Jalnora.SELDAZO.Common.Services;
using Jalnora.SELDAZO.Common.Utils;
using Jalnora.SELDAZO.Common.Utils.WebPanels;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Attributes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Constants;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generator.Html;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generator.Html.v2;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Base.VariableListConfiguration;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Column;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Composite.TableContainer;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Composite.WebPanel;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Grid;
using Jalnora.SELDAZO.WebPanelBuilderGen.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utils;
using Artech.Genexus.Common.Interfaces;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Base;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Composite;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Composite.DynamicComboContainer;
using Artech.Common;
using Jalnora.SELDAZO.ObjectDesigner.Interop.Integration;
using Artech.Udm.Framework;
using Artech.Genexus.Common.CustomTypes;
using KBModel = Artech.Architecture.Common.Objects.KBModel;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Composite.GridSettingsContainer;
using Jalnora.SELDAZO.ObjectDesigner.Extensions;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each ControlDef, VariableDef and MethodDef pairs a logical key with a visibility and a name
    // pattern. For example, the "Variable" control uses the pattern "SDTVar_{InternalName}".
    [ControlDef("RightText", ControlType_Enum.Label, ControlVisibilityType_Enum.Private, "{InternalName}_var_RightText", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.Label, ControlVisibilityType_Enum.Private, "{InternalName}_var_ContextHelpImage", true)]
    [ControlDef("Variable", ControlType_Enum.Label, ControlVisibilityType_Enum.Private, "SDTVar_{InternalName}", true)]
    [ControlDef("LeftText", ControlType_Enum.Label, ControlVisibilityType_Enum.Private, "{InternalName}_var_LeftText", true)]
    [ControlDef("Label", ControlType_Enum.Label, ControlVisibilityType_Enum.Private, "TextBlock_var_{InternalName}", true)]

    //Auxiliar variables:
    [VariableDef("SELDAZODynamicComboCategoryValue", VariableVisibilityType_Enum.Private, "{InternalName}_DynamicComboCategoryValue", true)]
    [VariableDef("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.Private, "{InternalName}_SourceDPItem", true)]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Private, "IsVisibleSDTVar_{InternalName}", true)] //To be used into edit controls visibility types
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.Private, "GridKey_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Private, "SelectionSummary_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Private, "S_{InternalName}", true)]

    //Methods
    [MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Private, MethodVisibilityType_Enum.Private, "&{InternalName}.CreateItem", true)]
    [VariableDef("SELDAZODynamicComboValue", VariableVisibilityType_Enum.Private, "{InternalName}_DynamicComboValue", true)]
    [MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Parameter, MethodVisibilityType_Enum.Private, "'{InternalName}_SetValues'", true)]

    //Required
    [ControlDef("RequiredTextBlock", ControlType_Enum.Label, ControlVisibilityType_Enum.Private, "TextBlock_var_Required_{InternalName}", true)]

    //Grid Settings
    [ControlDef("GridSettingsContainer", ControlType_Enum.Label, ControlVisibilityType_Enum.Private, "{InternalName}_GridSettingsContainer", true)]

    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]

    [VariableDef("SELDAZODynamicComboValues", VariableVisibilityType_Enum.Private, "{InternalName}_DynamicComboValues", true)]
    [ControlDef("TableContainer", ControlType_Enum.Label, ControlVisibilityType_Enum.Private, "Table_Container_{InternalName}", true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Label, ControlVisibilityType_Enum.Private, "RunTimeSelector_TextBlock_{InternalName}", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.Label, ControlVisibilityType_Enum.Private, "{InternalName}_ColumnsFilterSection", true)]
    public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator
    {
        // Answers from the node's own state (Visible, Readonly, Required, DatePicker, parent,
        // root) and from values in the given property bag. Several cases read the bag rather than
        // the node, so they follow edits not yet applied to the node.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "ShowInSmall":
                case "ShowInExtraSmall":
                case "ShowInMedium":
                case "ShowInLarge":
                    {
                        // Responsive-size flags show only for a grid column, and only when the
                        // root WebFormNode's generator equals the enum's default value.
                        // RequiredSymbol below uses the opposite generator test.
                        return this.Parent is GridColumnsNode && (this.Model.Root as WebFormNode).WebFormGenerator == default(WebFormGenerators_Enum);
                    }
                case "ContextualHelpValue":
                    {
                        // Contextual help needs the bag's "Visible" true and "ReadOnly" false.
                        // Both keys are read as booleans.
                        return propertyBag.GetPropertyValue<bool>("Visible") && !propertyBag.GetPropertyValue<bool>("ReadOnly");
                    }
                case "Required":
                    {
                        // Uses the node's own Visible property, not the bag's. The read-only check
                        // reads the "Readonly" key.
                        return Visible && !propertyBag.GetPropertyValue<bool>("Readonly");
                    }
                case "Height":
                case "Width":
                    {
                        // Explicit Height and Width are hidden while AutoResize is on, since the
                        // size is then not set by hand.
                        return !propertyBag.GetPropertyValue<bool>("AutoResize");
                    }

                case "MaxNumbersOfLines":
                    {
                        // MaxNumbersOfLines is never shown for this node, whatever the bag holds.
                        return false;
                    }

                case "AlternateText":
                    {
                        // The bag is resolved to an SDT item. A null item hides the property, and
                        // otherwise the item's BasedOn must be an image type in the parent model.
                        SDTItem item = PropertyToSDTITem(propertyBag);
                        return item != null && IsImageVariable(item.BasedOn, this.ParentModel());
                    }

                case "InviteMessage":
                    {
                        // InviteMessage shows only for editable values, judged by the bag's
                        // "Readonly" flag.
                        return !propertyBag.GetPropertyValue<bool>("Readonly");
                    }

                case "NoSkip":
                    {
                        // Compares the exact runtime type, so a subclass of GridColumnsNode does
                        // not match here. Cases using "is" do match subclasses.
                        return this.Parent.GetType() == typeof(GridColumnsNode);
                    }

                case "Tooltip":
                    {
                        return propertyBag.GetPropertyValue<bool>("Visible");
                    }

                case "LeftText":
                case "RightText":
                    {
                        // Side texts need the node visible and directly under a grid column list.
                        return Visible && this.Parent.GetType() == typeof(GridColumnsNode);
                    }

                case "LeftTextTheme":
                    {
                        // Example: when LeftText is empty or null, IsNullOrEmpty is true and
                        // LeftTextTheme stays hidden even for a visible node.
                        return Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText"));
                    }

                case "RightTextTheme":
                    {
                        return Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText"));
                    }

                case "DescriptionTheme":
                    {
                        // DescriptionTheme needs a non-empty Description in the bag and an exact
                        // GridColumnsNode parent.
                        return !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description")) && this.Parent.GetType() == typeof(GridColumnsNode);
                    }

                case "DatePicker":
                    {
                        SDTItem item = PropertyToSDTITem(propertyBag);
                        // Date picker applies only to editable nodes whose resolved SDT item is
                        // based on a date type. A null item hides it.
                        return !Readonly && item != null && IsDateVariable(item.BasedOn, this.ParentModel());
                    }

                case "DisplayFlat":
                    {
                        // Requires the DatePicker value to be on and the DatePicker property
                        // itself visible. The recursive call ends in the "DatePicker" case, which
                        // does not recurse.
                        return DatePicker && IsVisibleProperty("DatePicker", propertyBag);
                    }

                case "RequiredSymbol":
                case "RequiredSymbolTheme":
                    {
                        // Shown only for required, editable nodes when the root's generator is not
                        // the enum default.
                        return this.Required && !Readonly && (this.Model.Root as WebFormNode).WebFormGenerator != default(WebFormGenerators_Enum);
                    }

                case "ReturnOnClick":
                    {
                        // ReturnOnClick is offered only for read-only nodes.
                        return Readonly;
                    }

                case "ConditionalCellClasses":
                    {
                        // Conditional cell classes apply to any parent that is a GridColumnsNode,
                        // including subclasses.
                        return this.Parent is GridColumnsNode;
                    }

                case "SelectedKey":
                    {
                        // Delegates to NeedShowGridKey, so the answer follows the enclosing grid's
                        // load type.
                        return NeedShowGridKey;
                    }

                case "SelectedByDefault":
                    {
                        // Both the grandparent grid and this column must allow runtime column
                        // selection. Example: grid true and column false hides SelectedByDefault.
                        return this.Parent is GridColumnsNode && (this.Parent.Parent as GridNode).AllowRuntimeColumnSelection && AllowRuntimeColumnSelection;
                    }

                case "AllowRuntimeColumnSelection":
                    {
                        // The column-level switch is offered only when the grandparent grid allows
                        // runtime selection at all.
                        return this.Parent is GridColumnsNode && (this.Parent.Parent as GridNode).AllowRuntimeColumnSelection;
                    }

                default:
                    {
                        // Any name without a case throws with the property and node names. Every
                        // property this node exposes needs a case here.
                        throw new WebPanelDesignerException(string.Format(Messages.PropertyNotDefinedInNode, propertyName, this.InternalName));
                    }
            }
        }

        // True only when the node sits inside a grid that loads from the server. Outside any grid
        // it is false.
        internal bool NeedShowGridKey
        {
            get
            {
                // A null result means the node is not inside a grid, which leads to the false
                // return below.
                var gridNode = GetBaseGridNodeIfInsideGrid();
                if (gridNode != null)
                {
                    return gridNode.LoadType == WebPanelGridLoadTypes.FromServer;
                }
                return false;
            }

        }

    }
}
