/*
 * Decides which designer properties of an SDT-variable node are shown. The decision depends on the
 * node's own flags, its place in the node tree, the root web form's generator and the type of the
 * SDT item the node refers to. The class attributes declare the controls and variables the node
 * produces, each named from its internal name. IsVisibleProperty is one switch over property
 * names: some cases read the passed property bag and others read the node's own properties.
 * DisplayFlat re-enters the switch through the DatePicker case, and SelectedKey relies on
 * NeedShowGridKey, which first looks for an enclosing grid.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Language.Indexer;
using Artech.Common.Framework.Services;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Interop.Attributes;
using Jalnora.SELDAZO.ObjectDesigner.Serializer;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Udm.Framework;
using Artech.Genexus.Common.Parts.WebPanel;
using Artech.Genexus.Common.Expressions;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Generator.Extensions;
using Jalnora.SELDAZO.Common.Utilities;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.Presenter;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Genexus.Common.Parts.ServerEvent.LangElements;
using Artech.Common.Helpers;
using static Jalnora.Architecture.Common.Objects.KBObjectMap;
using Artech.Common.Properties;
using System;
using Artech.Genexus.Common.Entities;
using Artech.Common.Helpers.Structures;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each ControlDef and VariableDef name is a template in which {InternalName} stands for the
	// node's internal name, so a node named Cust yields the control SDTVar_Cust and the variable
	// GridKey_Cust.
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons),
		InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties="SDT:Field")]
    [ControlDef("RequiredTextBlock", ControlType_Enum.ExplicitRule, ControlVisibilityType_Enum.Yes, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.ExplicitRule, ControlVisibilityType_Enum.Yes, "RunTimeSelector_TextBlock_{InternalName}", true)]
    [ControlDef("TableContainer", ControlType_Enum.ExplicitRule, ControlVisibilityType_Enum.Yes, "Table_Container_{InternalName}", true)]
    [ControlDef("Label", ControlType_Enum.ExplicitRule, ControlVisibilityType_Enum.Yes, "TextBlock_var_{InternalName}", true)]
    [ControlDef("Variable", ControlType_Enum.ExplicitRule, ControlVisibilityType_Enum.Yes, "SDTVar_{InternalName}", true)]
    [ControlDef("LeftText", ControlType_Enum.ExplicitRule, ControlVisibilityType_Enum.Yes, "{InternalName}_var_LeftText", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.ExplicitRule, ControlVisibilityType_Enum.Yes, "{InternalName}_var_ContextHelpImage", true)]
    [ControlDef("RightText", ControlType_Enum.ExplicitRule, ControlVisibilityType_Enum.Yes, "{InternalName}_var_RightText", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Yes, "S_{InternalName}", true)]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Yes, "IsVisibleSDTVar_{InternalName}", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.ExplicitRule, ControlVisibilityType_Enum.Yes, "{InternalName}_GridSettingsContainer", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Yes, "SelectionSummary_{InternalName}", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.ExplicitRule, ControlVisibilityType_Enum.Yes, "{InternalName}_ColumnsFilterSection", true)]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.Yes, "GridKey_{InternalName}", true)]
    public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn
	{
		// Any property name without a case falls to the default branch and throws, so every
		// property this node exposes must be listed here.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Height":
				case "Width":
					// Explicit sizes only matter when AutoResize is off, so they are hidden while
					// it is on.
					return !propertyBag.GetPropertyValue<bool>("AutoResize");

				case "RequiredSymbol":
				case "RequiredSymbolTheme":
					// The required symbol is offered only for fields that are required and
					// editable, and only when the root web form uses a non-default generator.
					return Required && !Readonly && (Instance.Root as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Default;

				case "ShowInSmall":
				case "ShowInMedium":
				case "ShowInLarge":
				case "ShowInExtraSmall":
					// The breakpoint flags apply only to grid columns under the default generator,
					// which is the opposite generator condition from the required-symbol case
					// above.
					return this.Parent is GridColumnsNode && (Instance.Root as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Default;

				case "MaxNumbersOfLines":
					// Hidden in every state.
					return false;

				case "InviteMessage":
					return !propertyBag.GetPropertyValue<bool>("Readonly");

				case "LeftText":
				case "RightText":
					// GetType() equality matches GridColumnsNode exactly and excludes subclasses,
					// unlike the `is` tests used in other cases.
					return Visible && this.Parent.GetType() == typeof(GridColumnsNode);

				case "LeftTextTheme":
					// A theme for the left text is offered only once that text has non-whitespace
					// content.
					return Visible && !String.IsNullOrWhiteSpace(propertyBag.GetPropertyValue<string>("LeftText"));

				case "RightTextTheme":
					return Visible && !String.IsNullOrWhiteSpace(propertyBag.GetPropertyValue<string>("RightText"));

                case "ReturnOnClick":
                    return this.Readonly;

				case "DescriptionTheme":
                    return !String.IsNullOrWhiteSpace(propertyBag.GetPropertyValue<string>("Description")) && this.Parent.GetType() == typeof(GridColumnsNode);

                case "ContextualHelpValue":
                    return propertyBag.GetPropertyValue<bool>("Visible") && !propertyBag.GetPropertyValue<bool>("ReadOnly");

				case "Tooltip":
					return propertyBag.GetPropertyValue<bool>("Visible");

                case "AllowRuntimeColumnSelection":
                    // Parent.Parent is read as the grid that owns the columns node, so the
                    // column-level option appears only if that grid allows runtime column
                    // selection.
                    return this.Parent is GridColumnsNode && (this.Parent.Parent as GridNode).AllowRuntimeColumnSelection;

				case  "SelectedByDefault":
					// Both switches must be on: the grid must allow runtime selection, and this
					// column must opt in through its own AllowRuntimeColumnSelection.
					return this.Parent is GridColumnsNode && (this.Parent.Parent as GridNode).AllowRuntimeColumnSelection && AllowRuntimeColumnSelection;

				case "ConditionalCellClasses":
					return this.Parent is GridColumnsNode;

				case  "NoSkip":
					return this.Parent.GetType() == typeof(GridColumnsNode);

				case "Required":
					return Visible && !propertyBag.GetPropertyValue<bool>("Readonly");

				case  "SelectedKey":
					// Visible only when the node sits inside a grid that needs the key.
					return NeedShowGridKey;

                case "DatePicker":
                    // As in the AlternateText case, a missing SDT item hides the property
                    // instead of failing.
                    var sdtItem2= PropertyToSDTITem(propertyBag);
					return !Readonly && sdtItem2 != null && IsDateVariable((BasedOnReference)sdtItem2.BasedOn, GetModel());

				case "DisplayFlat":
					// For example, DatePicker set on an editable date item shows DisplayFlat,
					// while the same item set to read-only hides both properties.
					return DatePicker && IsVisibleProperty("DatePicker", propertyBag);

				case "AlternateText":
					var sdtItem3 = PropertyToSDTITem(propertyBag);
					// A missing SDT item hides the property, and an item that is not image-based
					// hides it as well.
					return sdtItem3 != null && IsImageVariable((BasedOnReference)sdtItem3.BasedOn, Instance.Model);

				default:
					// The error message is built from the unhandled property name and this node.
					throw new WebPanelDesignerException(PanelBuilderMessages.Node_during_IsVisibleProperty(propertyName, this));
			}
		}

        // False whenever the node is outside any grid; otherwise the enclosing grid decides
        // through the HTML5-mode check.
        internal bool NeedShowGridKey
        {
            get
            {
                BaseGridNode gridParent = GetBaseGridNodeIfInsideGrid();
                return gridParent != null && NeedShowGridKeyInHtml5Mode(gridParent);
            }
        }

	}
}
