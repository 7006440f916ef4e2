/*
 * Decides, for each property name the designer asks about, whether that property of an SDT
 * variable node is shown. Each answer depends on the node's own state, the type of its parent, the
 * web form's generator, and values read from the property bag. The class attributes list the
 * variables, controls and methods tied to the node, each as a role name paired with a name
 * template containing {InternalName}. A property name with no matching case throws instead of
 * being treated as hidden. NeedShowGridKey links SelectedKey visibility to the grid the node sits
 * in.
 */
using System.Collections.Generic;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.ViewModels.Utilities;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Interop.HtmlControlsUtilities;
using Jalnora.SELDAZO.WebPanelBuilderGen.HtmlControlPropertiesViewGenerator;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Converter;
using Artech.Packages.Editors.UI;
using Artech.Packages.Editors.UI.Utilities;
using Jalnora.SELDAZO.ObjectDesigner.UDM.NodeTasks;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Base;
using LanviRa.Resources;
using static Jalnora.SELDAZO.Common.CodeParseHelper.VariableHelper;
using static Jalnora.SELDAZO.ObjectDesigner.Interop.HtmlControlsUtilities.ControlsHelper;
using static Jalnora.SELDAZO.WebPanelBuilderGen.BuilderUtilities.WebFormControlsCommonHelpers;
using static Jalnora.SELDAZO.WebPanelBuilderGen.NodeHelpers;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using ControlProperties = Artech.Genexus.Common.Properties.AxProperty;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Variable entries are declared PRIVATE, while control and method entries are declared
    // VISIBLE. Every entry's name template carries the {InternalName} placeholder.
    [NodeDefinition("SDTVariable",false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameDescription = "Name", CaptionProperties="SDT:Field", InternalNameVisible = false)]
	[VariableDef("K2BDynamicComboCategoryValue", VariableVisibilityType_Enum.PRIVATE, "{InternalName}_DynamicComboCategoryValue", true)]
    [VariableDef("K2BDynamicComboSourceDPItem", VariableVisibilityType_Enum.PRIVATE, "{InternalName}_SourceDPItem", true)]
    [VariableDef("K2BDynamicComboValues", VariableVisibilityType_Enum.PRIVATE, "{InternalName}_DynamicComboValues", true)]
    [VariableDef("K2BDynamicComboValue", VariableVisibilityType_Enum.PRIVATE, "{InternalName}_DynamicComboValue", true)]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.PRIVATE, "GridKey_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.PRIVATE, "SelectionSummary_{InternalName}", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.PRIVATE, "IsVisibleSDTVar_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.PRIVATE, "S_{InternalName}", true)]
    [ControlDef("Variable", ControlType_Enum.LiteralString, ControlVisibilityType_Enum.VISIBLE, "SDTVar_{InternalName}", true)]
    [ControlDef("Label", ControlType_Enum.LiteralString, ControlVisibilityType_Enum.VISIBLE, "TextBlock_var_{InternalName}", true)]
    [ControlDef("RightText", ControlType_Enum.LiteralString, ControlVisibilityType_Enum.VISIBLE, "{InternalName}_var_RightText", true)]
    [ControlDef("LeftText", ControlType_Enum.LiteralString, ControlVisibilityType_Enum.VISIBLE, "{InternalName}_var_LeftText", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.LiteralString, ControlVisibilityType_Enum.VISIBLE, "{InternalName}_var_ContextHelpImage", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.LiteralString, ControlVisibilityType_Enum.VISIBLE, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.LiteralString, ControlVisibilityType_Enum.VISIBLE, "RunTimeSelector_TextBlock_{InternalName}", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.LiteralString, ControlVisibilityType_Enum.VISIBLE, "{InternalName}_ColumnsFilterSection", true)]
    [ControlDef("TableContainer", ControlType_Enum.LiteralString, ControlVisibilityType_Enum.VISIBLE, "Table_Container_{InternalName}", true)]
    [MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.List, MethodVisibilityType_Enum.VISIBLE, "'{InternalName}_SetValues'", true)]
    [MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Web, MethodVisibilityType_Enum.VISIBLE, "&{InternalName}.CreateItem", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.LiteralString, ControlVisibilityType_Enum.VISIBLE, "{InternalName}_GridSettingsContainer", true)]
	public partial class SDTVariableNode : BaseDesignerNode, 
                                   IElementRelativePosition, 
                                   IWebFormGenerator, 
                                   INodeIsVisibleProperty,
                                   INodeGetDefaultValue,
                                   IVariablesGenerator,
                                   IGridSDTVariableNode,
                                   IGetAvailableConditionalColumnClasses,
                                   ICustomizableColumn,
                                   IMethodsGenerator,
                                   IVariablesDefinitionGenerator,
                                   IStandardGridDataColumn
	{
		// Starts from false and sets the result in the matching case. DisplayFlat calls this
		// method again for DatePicker, so those two answers stay consistent. Some cases read node
		// properties such as Visible, Readonly and Required, while others read the same settings
		// from the property bag.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			var result = false;

			switch (propertyName)
			{
				// Hidden unless the node is visible and its parent's exact runtime type is
				// GridColumnsNode. The GetType equality rejects subclasses, unlike the `is` checks
				// used by the ShowIn and ConditionalCellClasses cases.
				case "LeftText":
					result = Visible;
					if(result)
					{
                        result = (Parent.GetType() == typeof(GridColumnsNode));
					}
					break;
				case "RightText":
					// Same rule as LeftText, written as a single expression.
					result = Visible && (Parent.GetType() == typeof(GridColumnsNode));
					break;
                // Height and Width are editable only while AutoResize is off. With AutoResize
                // true, both are hidden.
                case "Height":
                    result = !propertyBag.GetPropertyValue<bool>("AutoResize");							
                    break;
                case "Width":
                    result = !propertyBag.GetPropertyValue<bool>("AutoResize");							
                    break;
                // Uses the bag's Visible value, not the node's Visible property.
                case "Tooltip":
                    result = propertyBag.GetPropertyValue<bool>("Visible");							
                    break;
				case "AlternateText":
					// A null SDT item hides AlternateText. Otherwise it shows only when the item's
					// SDT is an image variable in the web panel's model.
					var sdtItem = PropertyToSDTITem(propertyBag);
					result = sdtItem != null && IsImageVariable(sdtItem.SDT, WebPanel.Model);
					break;
                // The four breakpoint flags need both a grid-column parent and the AbstractLayout
                // generator. Outside a grid they are hidden under any generator.
                case "ShowInSmall":
                case "ShowInMedium":
                case "ShowInLarge":
                case "ShowInExtraSmall":
					result = (Parent is GridColumnsNode) && (WebPanel.WebForm as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.AbstractLayout;
                    break;
                // Required is offered only on a visible node whose bag says it is not read-only.
                case "Required":
                	result = Visible && !propertyBag.GetPropertyValue<bool>("Readonly");
                	break;
                // Shown only when Required is set, the node is editable, and the generator is not
                // AbstractLayout. This is the opposite generator condition from the ShowIn flags.
                case "RequiredSymbol":
                case "RequiredSymbolTheme":
                    result = Required ? !Readonly && (WebPanel.WebForm as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.AbstractLayout : false;
                    break;
                // Each theme property appears only after its matching text has a non-empty value.
                case "RightTextTheme":
                    result = Visible && !AddnewUtilities.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText"));
                    break;
                case "LeftTextTheme":
                    result = Visible && !AddnewUtilities.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText"));
                    break;
                // Requires a grid-column parent, a GridNode grandparent with runtime column
                // selection turned on, and this node's own AllowRuntimeColumnSelection. If any of
                // these fails, the result stays false.
                case "SelectedByDefault":
                    if (Parent is GridColumnsNode && (Parent.Parent as GridNode).AllowRuntimeColumnSelection)
                        result = AllowRuntimeColumnSelection;
                    break;
                case "InviteMessage":
                    result = !propertyBag.GetPropertyValue<bool>("Readonly");
                    break;
				// Delegates to NeedShowGridKey, so SelectedKey is hidden outside a grid.
				case "SelectedKey":
					result = NeedShowGridKey;
					break;
				// Mirrors the grandparent grid's setting. For a node not under GridColumnsNode it
				// stays false.
				case "AllowRuntimeColumnSelection":
					if (Parent is GridColumnsNode)
					{
						result = (Parent.Parent as GridNode).AllowRuntimeColumnSelection;			
					}
					break;
                // Offered only on an editable node whose resolved SDT item is a date variable.
                // This case looks the type up in base.Model, while AlternateText uses
                // WebPanel.Model.
                case "DatePicker":
                    var columnSdtItem = PropertyToSDTITem(propertyBag);
                    result = !Readonly && columnSdtItem != null && IsDateVariable(columnSdtItem.SDT, base.Model);
                    break;
                // Needs DatePicker to be set and also visible. A leftover DatePicker value on a
                // read-only or non-date variable therefore does not expose DisplayFlat.
                case "DisplayFlat":
                    result = DatePicker && IsVisibleProperty("DatePicker", propertyBag);
                    break;
                case "ContextualHelpValue":
                    result = propertyBag.GetPropertyValue<bool>("Visible") && !propertyBag.GetPropertyValue<bool>("ReadOnly");
                    break;
                // The `is` check also accepts subclasses of GridColumnsNode.
                case "ConditionalCellClasses":
                    result = Parent is GridColumnsNode;
                    break;
				// Hidden when Description is empty or when the parent is not exactly a
				// GridColumnsNode.
				case "DescriptionTheme":
                    result =  ! AddnewUtilities.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description")) && (Parent.GetType() == typeof(GridColumnsNode)); 
                    break;
				// Offered only on read-only nodes.
				case "ReturnOnClick":
					result = Readonly;
					break;
				// Always hidden, whatever the node state.
				case "MaxNumbersOfLines":
					result = false;
					break;
                // Every property name the designer queries must have a case above. Any other name
                // raises an error that names both the property and this node.
                default:
                    throw new WebPanelDesignerException(string.Format(Messages.PropertyNameNotExtistError, propertyName, Name));
			}
			return result;
		}
		
		// True only when GetBaseGridNodeIfInsideGrid finds a grid and MustHaveSelectedDpItem holds
		// for that grid. A null grid short-circuits to false.
		internal bool NeedShowGridKey
	    {
	    	get
	    	{
				var gridNode = GetBaseGridNodeIfInsideGrid();
	    		return gridNode != null && MustHaveSelectedDpItem(gridNode);
	    	}
	    }
	}
}
