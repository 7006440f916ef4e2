/*
 * Declares the SDTVariable designer node as a partial class deriving from BaseDesignerNode and
 * implementing a set of generator, grid, visibility and column interfaces. Its attributes list the
 * controls and variables tied to the node. Each of those names is a template built around the
 * node's {InternalName}. The class body is empty here.
 */
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Design;
using Jalnora.Common.Helpers;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Constants;
using Jalnora.SELDAZO.Common.Utilities;
using Jalnora.SELDAZO.ObjectDesigner.Constants;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.ShareComponents;
using Jalnora.Packages.Genexus.BabelManager;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The attributes declare ten named controls and four named variables, all marked NoneVisible,
	// and every control is typed NotAContext. The {InternalName} placeholder in each template is
	// replaced by the node's internal name. For example, a node named Customer would give the
	// Variable control SDTVar_Customer, the Label control TextBlock_var_Customer, the
	// ContextHelpImage control Customer_var_ContextHelpImage and the GridKeySDT variable
	// GridKey_Customer. Renaming a template changes the generated name of that element. The icon
	// is given as a resource name string together with typeof(Icons), and CaptionProperties points
	// the caption at SDT:Field.
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
	[ControlDef("RequiredTextBlock", ControlType_Enum.NotAContext, ControlVisibilityType_Enum.NoneVisible, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.NotAContext, ControlVisibilityType_Enum.NoneVisible, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.NotAContext, ControlVisibilityType_Enum.NoneVisible, "Table_Container_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.NotAContext, ControlVisibilityType_Enum.NoneVisible, "TextBlock_var_{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.NotAContext, ControlVisibilityType_Enum.NoneVisible, "SDTVar_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.NotAContext, ControlVisibilityType_Enum.NoneVisible, "{InternalName}_var_LeftText", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.NotAContext, ControlVisibilityType_Enum.NoneVisible, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("RightText", ControlType_Enum.NotAContext, ControlVisibilityType_Enum.NoneVisible, "{InternalName}_var_RightText", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.NoneVisible, "S_{InternalName}", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.NoneVisible, "IsVisibleSDTVar_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.NotAContext, ControlVisibilityType_Enum.NoneVisible, "{InternalName}_GridSettingsContainer", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.NoneVisible, "SelectionSummary_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.NotAContext, ControlVisibilityType_Enum.NoneVisible, "{InternalName}_ColumnsFilterSection", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.NoneVisible, "GridKey_{InternalName}", true)]
	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn
	{
	}
}
