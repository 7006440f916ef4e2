/*
 * Declares, only through attributes, the designer node for a structured-data-type variable, as the
 * class body is empty. The node definition draws the caption from the SDT and Field properties and
 * picks the image from ElementRelativePosition, Visible and Required, which fits the icon set for
 * required, same-row, required-same-row and invisible items. Control definitions name the label,
 * left and right text, variable, required marker, context-help image and several containers.
 * Variable definitions cover dynamic combo values, row selection, selection summary, iteration and
 * match counting, grid key and visibility. The implemented interfaces let the node take part in
 * web-form, variable, method, grid-column and conditional-class generation.
 */
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.WebFormGenerator;
using Jalnora.SELDAZO.InternalResources;
using System.Resources;
using Jalnora.Genexus.Common.UDM;
using Jalnora.SELDAZO.ObjectDesigner.FormGenerator.Content;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Properties;
using Jalnora.SELDAZO.ObjectDesigner.FormGenerator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.StyleManager;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Controls;
using Jalnora.SELDAZO.ObjectDesigner.EventCommands;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Controls;
using Jalnora.SELDAZO.Common.ParseStrategy;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Control = Jalnora.SELDAZO.Common.Control;
using Jalnora.SELDAZO.Common;
using Jalnora.GXplorer.Common;
using Jalnora.SELDAZO.Common.ConditionalFormatting;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Architecture.Common.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.Udm.Framework;
using Jalnora.Genexus.Common.Objects.Attributes;
using Jalnora.SELDAZO.Common.Structure;
using Jalnora.SELDAZO.WebPanelBuilderGen.Providers;
using Jalnora.SELDAZO.Common.Structure.OnPromptProperties;
using Jalnora.SELDAZO.Common.Controls.Structure.LayoutItems;
using Jalnora.Common.Helpers.Structure;
using Jalnora.SELDAZO.Common.Controls.Structure;
using Jalnora.SELDAZO.Common.CommonProperties;
using System.ComponentModel.Design;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers.DynamicCombo;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each definition attribute here pairs a key with a kind, KBNodeInternal visibility and a name
	// template built around the {InternalName} placeholder, so two nodes with different internal
	// names get different generated names. For a node named Total, the "Variable" control template
	// "SDTVar_{InternalName}" gives SDTVar_Total, and "RowSelectionVariable" gives S_Total. The
	// two dynamic-combo method templates differ in shape. The SetValues template is a quoted name,
	// '{InternalName}_SetValues'. The CreateItem template is an expression on the node's own name,
	// &{InternalName}.CreateItem.
	[VariableDefAttribute("GridKeySDT", VariableVisibilityType_Enum.KBNodeInternal, "GridKey_{InternalName}", true)]
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field", ImageProperties = "ElementRelativePosition:Visible:Required")]
	[IconDef("SDTItemRequired", "LanviRa.Resources.Icons, SDTItemRequired", typeof(LanviRa.Resources.Icons))]
	[ControlDefAttribute("ContextHelpImage", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.KBNodeInternal, "{InternalName}_var_ContextHelpImage", true)]
	[VariableDefAttribute("IsVisibleSDTVariable", VariableVisibilityType_Enum.KBNodeInternal, "IsVisibleSDTVar_{InternalName}", true)]
	[MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.SET_DYNAMICCOMBO_VALUES, MethodVisibilityType_Enum.KBNodeInternal, "'{InternalName}_SetValues'", true)]
	[MethodDefAttribute("LanviRaDynamicComboCreateItem", MethodType_Enum.CREATE_DYNAMICCOMBO_ITEM, MethodVisibilityType_Enum.KBNodeInternal, "&{InternalName}.CreateItem", true)]
	[ControlDefAttribute("RunTimeSelectorTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.KBNodeInternal, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDefAttribute("TableContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.KBNodeInternal, "Table_Container_{InternalName}", true)]
	[ControlDefAttribute("GridSettingsContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.KBNodeInternal, "{InternalName}_GridSettingsContainer", true)]
	[ControlDefAttribute("ColumnsFilterSection", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.KBNodeInternal, "{InternalName}_ColumnsFilterSection", true)]
	[IconDef("InvisibleSDTItem", "LanviRa.Resources.Icons, InvisibleSDTItem", typeof(LanviRa.Resources.Icons))]
	[IconDef("SDTItemSameRowRequired", "LanviRa.Resources.Icons, SDTItemSameRowRequired", typeof(LanviRa.Resources.Icons))]
	[ControlDefAttribute("RequiredTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.KBNodeInternal, "TextBlock_var_Required_{InternalName}", true)]
	[IconDef("SDTItemSameRow", "LanviRa.Resources.Icons, SDTItemSameRow", typeof(LanviRa.Resources.Icons))]
	[VariableDefAttribute("SELDAZODynamicComboValues", VariableVisibilityType_Enum.KBNodeInternal, "{InternalName}_DynamicComboValues", true)]
	[VariableDefAttribute("SELDAZODynamicComboCategoryValue", VariableVisibilityType_Enum.KBNodeInternal, "{InternalName}_DynamicComboCategoryValue", true)]
	[VariableDefAttribute("SELDAZODynamicComboValue", VariableVisibilityType_Enum.KBNodeInternal, "{InternalName}_DynamicComboValue", true)]
	[VariableDefAttribute("RowSelectionVariable", VariableVisibilityType_Enum.KBNodeInternal, "S_{InternalName}", true)]
	[VariableDefAttribute("SelectionSummaryVariable", VariableVisibilityType_Enum.KBNodeInternal, "SelectionSummary_{InternalName}", true)]
	[VariableDefAttribute("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.KBNodeInternal, "{InternalName}_SourceDPItem", true)]
	[ControlDefAttribute("Label", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.KBNodeInternal, "TextBlock_var_{InternalName}", true)]
	[ControlDefAttribute("LeftText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.KBNodeInternal, "{InternalName}_var_LeftText", true)]
	[ControlDefAttribute("Variable", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.KBNodeInternal, "SDTVar_{InternalName}", true)]
	[VariableDefAttribute("Iterator", VariableVisibilityType_Enum.KBNodeInternal, "{InternalName}_Iterator", true)]
	[VariableDefAttribute("MatchCount", VariableVisibilityType_Enum.KBNodeInternal, "{InternalName}_MatchCount", true)]
	[ControlDefAttribute("RightText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.KBNodeInternal, "{InternalName}_var_RightText", true)]
	[IconDef("SDT", "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons))]
	public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn, IStandardGridColumn
	{
	}
}
