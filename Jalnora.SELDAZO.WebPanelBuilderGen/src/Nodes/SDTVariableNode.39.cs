/*
 * Decides, by property name, which design-time properties of an SDT variable node the property
 * editor shows. It weighs the node's own current values (Visible, Readonly, Required) against the
 * values being edited in the supplied property bag. It also checks where the node sits: inside a
 * grid, as a grid column, or under a web form with a responsive generator. NeedShowGridKey feeds
 * the SelectedKey case by reading the enclosing grid's EnhancedGridKey flag.
 */
using Jalnora.SELDAZO.Common.Messages;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.Common.Extensions;
using Jalnora.SELDAZO.ObjectDesigner.NodePublicPropertiesModel;
using Jalnora.SELDAZO.WebPanelBuilderGen.BasedOnGenerators.Model.Grid.Layout;
using Jalnora.SELDAZO.WebPanelBuilderGen.NodePublicPropertiesModel.Grid;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.GridSupport;
using Jalnora.SELDAZO.ObjectDesigner.Generator.BasedOnGenerators;
using Jalnora.SELDAZO.ObjectDesigner.Generator.BasedOnGenerators.Model;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Common.Properties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The ControlDef and VariableDef attributes declare the controls and variables tied to this
    // node, each named by a template containing the {InternalName} placeholder.
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
    [ControlDef("RequiredTextBlock", ControlType_Enum.Web, ControlVisibilityType_Enum.StandAlone, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Web, ControlVisibilityType_Enum.StandAlone, "RunTimeSelector_TextBlock_{InternalName}", true)]
    [ControlDef("TableContainer", ControlType_Enum.Web, ControlVisibilityType_Enum.StandAlone, "Table_Container_{InternalName}", true)]
    [ControlDef("Label", ControlType_Enum.Web, ControlVisibilityType_Enum.StandAlone, "TextBlock_var_{InternalName}", true)]
    [ControlDef("Variable", ControlType_Enum.Web, ControlVisibilityType_Enum.StandAlone, "SDTVar_{InternalName}", true)]
    [ControlDef("LeftText", ControlType_Enum.Web, ControlVisibilityType_Enum.StandAlone, "{InternalName}_var_LeftText", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.Web, ControlVisibilityType_Enum.StandAlone, "{InternalName}_var_ContextHelpImage", true)]
    [ControlDef("RightText", ControlType_Enum.Web, ControlVisibilityType_Enum.StandAlone, "{InternalName}_var_RightText", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.StandAlone, "S_{InternalName}", true)]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.StandAlone, "IsVisibleSDTVar_{InternalName}", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.Web, ControlVisibilityType_Enum.StandAlone, "{InternalName}_GridSettingsContainer", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.StandAlone, "SelectionSummary_{InternalName}", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.Web, ControlVisibilityType_Enum.StandAlone, "{InternalName}_ColumnsFilterSection", true)]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.StandAlone, "GridKey_{InternalName}", true)]
    public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IGridSDTVariableNode, IGetAvailableConditionalColumnClasses, ICustomizableColumn
    {
        // Returns whether propertyName is shown for this node, with one case per known property.
        // Any name without a case throws, so every new property needs a case here.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "Visible":
                    return true;
                case "LeftText":
                    // The text must be present in the bag, not merely set on the node: an empty or
                    // null LeftText hides the field even while the node is visible.
                    return this.Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText"));
                case "LeftTextTheme":
                    return this.Visible;
                case "RightText":
                    return this.Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText"));
                case "RightTextTheme":
                    return this.Visible;
                case "Height":
                case "Width":
                    // Size fields are offered only when the bag has AutoResize off. With
                    // AutoResize true, Height and Width are both hidden.
                    return !propertyBag.GetPropertyValue<bool>("AutoResize");



                case "ReturnOnClick":
                    return Readonly;
                case "NoSkip":
                    // NoSkip, AllowRuntimeColumnSelection, SelectedByDefault and DisplayFlat share
                    // this test, so they appear only when the node's runtime type is compatible
                    // with GridColumnsNode.
                    return this.GetType().IsCompatibleWith(typeof(GridColumnsNode));
                case "Readonly":
                    // Readonly is offered only while the field is visible, both in the node's
                    // current state and in the value being edited in the property bag.
                    return Visible && propertyBag.GetPropertyValue<bool>("Visible");
                case "AlternateText":
                    // The SDT item is resolved from the bag. When none is found, AlternateText is
                    // hidden rather than tested against a null BasedOn.
                    var sdtItem = PropertyToSDTITem(propertyBag);
                    if (sdtItem == null)
                        return false;
                    return IsImageVariable(sdtItem.BasedOn, NodeModel);
                case "Required":
                    // Required uses the node's own Visible flag but the bag's Readonly value, so
                    // marking the field read-only in the editor hides Required at once.
                    return Visible && !propertyBag.GetPropertyValue<bool>("Readonly");
                case "RequiredSymbol":
                case "RequiredSymbolTheme":
                    // Both symbol properties follow the node's current Required value, not the
                    // bag's.
                    return Required;
                case "AutoResize":
                    // AutoResize and the ShowIn* cases are complements. Outside any grid, or
                    // inside a base grid that is not a GridNode, AutoResize shows and the four
                    // ShowIn* properties hide.
                    return !(this.GetBaseGridNodeIfInsideGrid() is GridNode);
                case "ShowInLarge":
                case "ShowInMedium":
                case "ShowInSmall":
                case "ShowInExtraSmall":
                    return this.GetBaseGridNodeIfInsideGrid() is GridNode;
                case "AllowRuntimeColumnSelection":
                    return this.GetType().IsCompatibleWith(typeof(GridColumnsNode));
                case "DatePicker":
                    var datePickerItem = PropertyToSDTITem(propertyBag);
                    // As with AlternateText, the property is hidden when no item is resolved.
                    if (datePickerItem == null)
                        return false;
                    return IsDateVariable(datePickerItem.BasedOn, NodeModel);
                case "WebFormNameInternal":
                    // Shown only when the topmost WebFormNode ancestor uses a responsive generator
                    // other than None.
                    return TopUpParent<WebFormNode>().ResponsiveGenerator != WebFormGenerators_Enum.None;
                case "SelectedByDefault":
                    return this.GetType().IsCompatibleWith(typeof(GridColumnsNode));
                //Flat Description
                case "Description":
                    // Description and DescriptionTheme both depend on the bag's Description text,
                    // so clearing that text hides the theme as well.
                    return !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description"));


                case "DescriptionTheme":
                    return !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description"));
                case "DisplayFlat":
                    return this.GetType().IsCompatibleWith(typeof(GridColumnsNode));
                case "SelectedKey":
                    return NeedShowGridKey;
                case "InviteMessage":
                    return !this.Readonly;
                case "MaxNumbersOfLines":
                    // MaxNumbersOfLines is hidden in every state.
                    return false;
                case "Tooltip":
                    return Visible;
                case "ContextualHelpValue":
                    return !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("ContextualHelpValue"));
                case "ConditionalCellClasses":
                    // The null check runs first so TopUpParent is never called on a missing grid
                    // ancestor. Outside a grid the result is false whatever the theme.
                    return this.GetGridBaseAncestorNode() != null && this.GetGridBaseAncestorNode().TopUpParent<WebPanelFullNode>().IsFlatTheme;

                default:
                    // The exception message carries the property name and this node.
                    throw new WebPanelDesignerException(WebPanelMessages.ErrorInPropertyVisibilityChange(propertyName, this));
            }
        }

        // True only when the node sits inside a grid whose EnhancedGridKey flag is set. Outside
        // any grid it is false, which hides SelectedKey.
        internal bool NeedShowGridKey
        {
            get
            {
                BaseGridNode baseGridNode = this.GetBaseGridNodeIfInsideGrid();
                if (baseGridNode != null)
                    return baseGridNode.EnhancedGridKey;
                return false;
            }
        }
    }

}
