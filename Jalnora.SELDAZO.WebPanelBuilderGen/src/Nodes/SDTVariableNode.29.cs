/*
 * Declares the property-visibility part of a designer node for a structured-data-type variable.
 * The class attributes give the node its designer entry and a set of control, variable and method
 * name templates, each built around the {InternalName} placeholder. IsVisibleProperty takes a
 * property name and the node's property bag and decides whether that property is shown. Some
 * answers read values from the bag and others read the node's own members. NeedShowGridKey links
 * the SelectedKey property to whether an enclosing grid allows selection.
 */
using System;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Common.Properties;
using Jalnora.Common.Helpers.Structure;
using FabricObjectModel = Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Entities;
using Jalnora.Architecture.Common;
using Jalnora.Common.Helpers;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Common.Framework.Selection;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Common;
using Jalnora.Genexus.Common.Nodes;
using Jalnora.SELDAZO.Common.WorkWithPlusExtensionPoint;
using Jalnora.SELDAZO.Common.WebPanelExtensionPoint.Generator;
using Jalnora.SELDAZO.Common.WorkWithPlusExtensionPoint.Generator;
using Jalnora.SELDAZO.Common.WebPanelExtensionPoint.Generator.Grids;
using Jalnora.SELDAZO.Common.WorkWithPlusExtensionPoint.Generator.Grids;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.Genexus.Common.Parts.Structure;
using Jalnora.SELDAZO.Common.ConditionalStyle;
using Jalnora.Architecture.Common.Diagnostics;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Generator.WorkWithPlusExtensionPoint;
using Jalnora.SELDAZO.ObjectDesigner.Edit;
using Jalnora.Common.Framework.Commands;
using Jalnora.SELDAZO.Tools.Utils.SDT;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Helpers.Grids;
using Jalnora.SELDAZO.Common.WorkWithPlusExtensionPoint.Generator.ContextHelp;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Every ControlDef, VariableDef and MethodDef template includes {InternalName}, so the
	// generated names differ between nodes with different internal names; for example, the
	// variable template yields "SDTVar_" followed by the internal name.
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons),
		InternalNameVisible = false,
		InternalNameDescription = "Name",
		CaptionProperties = "SDT:Field"
	)]
	[ControlDef("Variable", ControlType_Enum.Container, ControlVisibilityType_Enum.NeverVisible, "SDTVar_{InternalName}", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Container, ControlVisibilityType_Enum.NeverVisible, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.Container, ControlVisibilityType_Enum.NeverVisible, "TextBlock_var_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.Container, ControlVisibilityType_Enum.NeverVisible, "{InternalName}_var_LeftText", true)]
	[ControlDef("RightText", ControlType_Enum.Container, ControlVisibilityType_Enum.NeverVisible, "{InternalName}_var_RightText", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.AlwaysVisibleWhenNotEmpty, "SelectionSummary_{InternalName}",true)]
	[ControlDef("TableContainer", ControlType_Enum.Container, ControlVisibilityType_Enum.NeverVisible, "Table_Container_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.AlwaysVisibleWhenNotEmpty, "S_{InternalName}",true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Container, ControlVisibilityType_Enum.NeverVisible, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Container, ControlVisibilityType_Enum.NeverVisible, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Container, ControlVisibilityType_Enum.NeverVisible, "{InternalName}_ColumnsFilterSection", true)]
	[VariableDef("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.AlwaysVisibleWhenNotEmpty, "{InternalName}_SourceDPItem",true)]
	[MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.SubroutineEvent, MethodVisibilityType_Enum.AlwaysVisibleWhenNotEmpty, "'{InternalName}_SetValues'",true)]
	[VariableDef("SELDAZODynamicComboCategoryValue", VariableVisibilityType_Enum.AlwaysVisibleWhenNotEmpty, "{InternalName}_DynamicComboCategoryValue",true)]
	[VariableDef("SELDAZODynamicComboValue", VariableVisibilityType_Enum.AlwaysVisibleWhenNotEmpty, "{InternalName}_DynamicComboValue",true)]
	[VariableDef("SELDAZODynamicComboValues", VariableVisibilityType_Enum.AlwaysVisibleWhenNotEmpty, "{InternalName}_DynamicComboValues",true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.AlwaysVisibleWhenNotEmpty, "GridKey_{InternalName}",true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.AlwaysVisibleWhenNotEmpty, "IsVisibleSDTVar_{InternalName}",true)]
	[MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.ExternalCall, MethodVisibilityType_Enum.AlwaysVisibleWhenNotEmpty, "&{InternalName}.CreateItem", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Container, ControlVisibilityType_Enum.NeverVisible, "{InternalName}_GridSettingsContainer", true)]

	public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn, IStandardGridColumn
	{


		// Returns false for any name without a case, so a newly added property stays hidden until
		// a case is written for it here.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				// Text needs both a visible node and a non-empty value in the bag: Visible true
				// with RightText "" gives false.
				case "RightText":
					return Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText"));
				case "LeftText":
					return Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText"));
				// Themes depend only on the node's Visible member and not on whether the matching
				// text is set.
				case "RightTextTheme":
				case "LeftTextTheme":
					return Visible;
				// These two read Readonly from the bag instead of the node's Readonly member, so
				// they follow the value currently being edited.
				case "InviteMessage":
					return propertyBag.GetPropertyValue<bool>("Readonly");
				case "DisplayFlat":
					return propertyBag.GetPropertyValue<bool>("Readonly");
				// Shown only once the bag holds a description, so a null or empty value hides it.
				case "Description":
					return !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description"));
				// Combines the bag's Visible with the node's own Readonly member. Help is offered
				// only for a visible, editable variable.
				case "ContextualHelpValue":
					return propertyBag.GetPropertyValue<bool>("Visible") && !Readonly;
				case "ReturnOnClick":
					return Readonly;
				// Both the symbol and its theme appear only for a required variable that is not
				// readonly.
				case "RequiredSymbol":
				case "RequiredSymbolTheme":
					return Required && !Readonly;
				case "SelectedKey":
					return NeedShowGridKey;
				// The responsive-size flags, and the column-only settings below, apply only when
				// the node's parent row is a GridColumnsNode.
				case "ShowInLarge":
				case "ShowInMedium":
				case "ShowInSmall":
				case "ShowInExtraSmall":
					return this.ParentRow() is GridColumnsNode;
				case "SelectedByDefault":
					return this.ParentRow() is GridColumnsNode && !Readonly;
				case "ConditionalCellClasses":
					return this.ParentRow() is GridColumnsNode;
				case "AllowRuntimeColumnSelection":
					return this.ParentRow() is GridColumnsNode && Visible;
				// Follows the node's AllowRuntimeColumnSelection member, so the summary variable
				// is offered only when runtime column selection is on.
				case "SelectionSummaryVariable":
					return AllowRuntimeColumnSelection;
				// Shown only when the parent grid uses dynamic sort.
				case "RowSelectionVariable":
					return (this.ParentRow() as GridNode).IsDynamicSort();
				// Hidden for Text context help or a readonly variable.
				case "Required":
					return ContextHelpType != WebFormGenerators_Enum.Text && !Readonly;
				// Explicit size is editable only while AutoResize is off in the bag.
				case "Width":
				case "Height":
					return !propertyBag.GetPropertyValue<bool>("AutoResize");
				case "Tooltip":
					return Visible;
				// The image check resolves the SDT item's type object through KBObject.Get.
				// Short-circuiting means that lookup runs only when the parent is a virtual
				// GridNode.
				case "AlternateText":
					SDTItem sdtITem = PropertyToSDTITem(propertyBag);
					return (this.ParentRow() is GridNode alternateTextGrid && alternateTextGrid.IsGridVirtual()) &&
							!IsImageVariable(sdtITem.Type, KBObject.Get(Model, sdtITem.Type.DBObject));
				// Offered only when the SDT item in the bag resolves to a date type.
				case "DatePicker":
					SDTItem dateITem = PropertyToSDTITem(propertyBag);
					return IsDateVariable(dateITem.Type, KBObject.Get(Model, dateITem.Type.DBObject));
				// Always hidden, the same result as the default branch.
				case "MaxNumbersOfLines":
					return false;
				default:
					return false;
			}
		}


		// True only when the node sits inside a base grid that allows selection. It drives the
		// SelectedKey case above.
		internal bool NeedShowGridKey
		{
			get
			{
				// A null result means the node is not inside a grid. The null test runs first so
				// AllowSelection is never called on null, and the property then yields false.
				BaseGridNode NodeGrid = GetBaseGridNodeIfInsideGrid();
				return NodeGrid != null && NodeGrid.AllowSelection();
			}
		}



	}


}
