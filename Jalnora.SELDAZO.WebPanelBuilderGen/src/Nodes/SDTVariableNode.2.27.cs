/*
 * Decides which properties of an SDT variable node in a web form designer are shown, and whether
 * its grid key applies. IsVisibleProperty answers per property name by combining where the node
 * sits (under a GridColumnsNode, inside a GridNode allowing runtime column selection), the
 * generator of the root WebFormNode, and values read from either the passed property bag or the
 * node itself. NeedShowGridKey defers to the enclosing grid node, and the SelectedKey case reads
 * it. The class attributes list the controls and variables the node declares, each with a name
 * template built around {InternalName}.
 */
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UI;
using LanviRa.Resources;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Udm.Framework;
using Artech.Common.Framework.Library;
using Artech.Genexus.Common.CustomTypes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each ControlDef and VariableDef pairs a key with a name template, so names such as
    // SDTVar_{InternalName} or S_{InternalName} differ from node to node only by the internal
    // name.
    [NodeDefinition(
            "SDTVariable",
            false,
            "LanviRa.Resources.Icons, SDT",
            typeof(Icons),
            InternalNameVisible = false,
            InternalNameDescription = "Name",
            CaptionProperties = "SDT:Field")]
    [ControlDef("RequiredTextBlock", ControlType_Enum.Html, ControlVisibilityType_Enum.Visible, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Html, ControlVisibilityType_Enum.Visible, "RunTimeSelector_TextBlock_{InternalName}", true)]
    [ControlDef("TableContainer", ControlType_Enum.Html, ControlVisibilityType_Enum.Visible, "Table_Container_{InternalName}", true)]
    [ControlDef("Label", ControlType_Enum.Html, ControlVisibilityType_Enum.Visible, "TextBlock_var_{InternalName}", true)]
    [ControlDef("Variable", ControlType_Enum.Html, ControlVisibilityType_Enum.Visible, "SDTVar_{InternalName}", true)]
    [ControlDef("LeftText", ControlType_Enum.Html, ControlVisibilityType_Enum.Visible, "{InternalName}_var_LeftText", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.Html, ControlVisibilityType_Enum.Visible, "{InternalName}_var_ContextHelpImage", true)]
    [ControlDef("RightText", ControlType_Enum.Html, ControlVisibilityType_Enum.Visible, "{InternalName}_var_RightText", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Visible, "S_{InternalName}", true)]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Visible, "IsVisibleSDTVar_{InternalName}", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.Html, ControlVisibilityType_Enum.Visible, "{InternalName}_GridSettingsContainer", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Visible, "SelectionSummary_{InternalName}", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.Html, ControlVisibilityType_Enum.Visible, "{InternalName}_ColumnsFilterSection", true)]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.Visible, "GridKey_{InternalName}", true)]
    public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, Jalnora.SELDAZO.Common.CommonGenerationHelpers.ICustomizableColumn
    {
        // Some cases read current values from propertyBag (Readonly, Visible, LeftText,
        // AutoResize) while others read this node's own properties. Any property name without a
        // case throws WebPanelDesignerException, so every property that needs a visibility rule
        // must be listed here.
        public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "ShowInSmall":
                case "ShowInMedium":
                case "ShowInLarge":
                case "ShowInExtraSmall":
                    // Responsive breakpoint settings show only for grid columns and only when the
                    // root's generator is WebForm; the root is expected to be a WebFormNode.
                    return Parent is GridColumnsNode && (Instance.RootNode as WebFormNode).Generator == WebFormGenerators_Enum.WebForm;
                case "NoSkip":
                    // An exact type check, so a parent that subclasses GridColumnsNode hides
                    // NoSkip, unlike the is checks used by other cases.
                    return Parent.GetType() == typeof(GridColumnsNode);
                case "Required":
                    // Required is offered only for visible, editable variables.
                    return Visible && !propertyBag.GetPropertyValue<bool>("Readonly");
                case "RequiredSymbol":
                case "RequiredSymbolTheme":
                    // The inverse generator test of the ShowIn cases: the symbol settings appear
                    // only for non-WebForm generators, and only when the variable is required and
                    // editable.
                    return Required && !Readonly && (Instance.RootNode as WebFormNode).Generator != WebFormGenerators_Enum.WebForm;
                case "ConditionalCellClasses":
                    return Parent is GridColumnsNode;
                case "SelectedByDefault":
                    // Needs runtime column selection enabled on both the grid (the grandparent,
                    // expected to be a GridNode) and this column.
                    return Parent is GridColumnsNode && (Parent.Parent as GridNode).AllowRuntimeColumnSelection && AllowRuntimeColumnSelection;
                case nameof(this.AllowRuntimeColumnSelection):
                    return (Parent is GridColumnsNode) && (Parent.Parent as GridNode).AllowRuntimeColumnSelection;
                case "Width":
                case "Height":
                    // Explicit sizes matter only when AutoResize is off.
                    return !propertyBag.GetPropertyValue<bool>("AutoResize");
                case "DisplayFlat":
                    // Recursing into the DatePicker case means DisplayFlat shows only when
                    // DatePicker is true and the DatePicker setting is itself visible, that is, a
                    // date-based SDT item that is not read-only.
                    return this.DatePicker && IsVisibleProperty("DatePicker", propertyBag);
                case "MaxNumbersOfLines":
                    // Never shown, whatever the context.
                    return false;
                case "SelectedKey":
                    return this.NeedShowGridKey;
                case "LeftText":
                case "RightText":
                    // Side texts are offered only for visible variables whose parent is exactly
                    // GridColumnsNode.
                    return Visible && Parent.GetType() == typeof(GridColumnsNode);
                case "ReturnOnClick":
                    return this.Readonly;
                case "InviteMessage":
                    return !propertyBag.GetPropertyValue<bool>("Readonly");
                case "Tooltip":
                    return propertyBag.GetPropertyValue<bool>("Visible");
                case "LeftTextTheme":
                    {
                        return Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText"));
                    }
                case "RightTextTheme":
                    {
                        return Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText"));
                    }
                case "DescriptionTheme":
                    {
                        return !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description")) && Parent.GetType() == typeof(GridColumnsNode);
                    }
                case "ContextualHelpValue":
                    {
                        return propertyBag.GetPropertyValue<bool>("Visible") && !propertyBag.GetPropertyValue<bool>("ReadOnly");
                    }
                case "DatePicker":
                    {
                        // Like the AlternateText case, a missing sdtItem hides the setting.
                        SDTItem sdtItem = PropertyToSDTITem(propertyBag);
                        // The SDT item resolved from the bag decides the type check; without one,
                        // the date picker is hidden.
                        return sdtItem != null && !Readonly && IsDateVariable(sdtItem.BasedOn, Model);
                    }
                case "AlternateText":
                    {
                        SDTItem sdtItem = PropertyToSDTITem(propertyBag);
                        // Alternate text applies only to image-based SDT items.
                        return sdtItem != null && IsImageVariable(sdtItem.BasedOn, Instance.Model);
                    }
                default:
                    // The message is formatted with the unknown property name and this node's
                    // Name.
                    throw new WebPanelDesignerException(string.Format(Jalnora.SELDAZO.WebPanelBuilderGen.Resources.ExceptionMessages.MissingUserControlParameter, propertyName, Name));
            }
        }
		// False when the node is not inside any grid; otherwise the enclosing grid decides whether
		// a key column is needed.
		internal bool NeedShowGridKey
		{
			get
			{
				BaseGridNode gridNode = this.GetBaseGridNodeIfInsideGrid();
				if (gridNode == null)
				{
					return false;
				}
				return gridNode.NeedShowGridKeyColumn();
			}
		}
    }
}
