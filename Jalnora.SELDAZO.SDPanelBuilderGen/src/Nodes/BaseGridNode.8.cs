/*
 * Declares the abstract grid node type and, through attributes on it, the named methods, variables
 * and controls tied to it, each given a name pattern built around the {InternalName} placeholder.
 * The class body is empty here. It derives from BaseDesignerNode and lists five interfaces
 * covering methods, variables, dynamic variables, layout and visibility.
 */
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.CoordinateHelper;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	#region Definitions

	// Each definition pairs a logical name with a kind, a visibility and a name pattern. The two
	// events are private, while the three subroutines are internal. Some patterns carry their own
	// single quotes inside the string, such as 'U_LoadRowVars{InternalName}', and others do not,
	// such as {InternalName}.Load. PrepareDataProvider and every variable definition pass an extra
	// true argument. All three controls are grids, told apart only by their name prefix.
	[MethodDef("Load", MethodType_Enum.VARYING_EVENT, MethodVisibilityType_Enum.PRIVATE, "{InternalName}.Load")]
	[MethodDef("DefaultAction", MethodType_Enum.VARYING_EVENT, MethodVisibilityType_Enum.PRIVATE, "'E_GridDefaultAction{InternalName}'")]

	[MethodDef("SubLoadRowVars", MethodType_Enum.VARYING_SUBROUTINE, MethodVisibilityType_Enum.INTERNAL, "'U_LoadRowVars{InternalName}'")]
	[MethodDef("UserDefaultAction", MethodType_Enum.VARYING_SUBROUTINE, MethodVisibilityType_Enum.INTERNAL, "'U_GridDefaultAction{InternalName}'")]
	[MethodDef("PrepareDataProvider", MethodType_Enum.VARYING_SUBROUTINE, MethodVisibilityType_Enum.INTERNAL, "'U_PrepareDataProvider({InternalName})'", true)]

	[VariableDef("ItemSelected", VariableVisibilityType_Enum.EXTERNAL, "ItemSelected_{InternalName}", true)]

	[VariableDef("SDTVariable", VariableVisibilityType_Enum.EXTERNAL, "{InternalName}_SDT", true)]
	[VariableDef("DataProviderSdtItem", VariableVisibilityType_Enum.EXTERNAL, "DP_SDT_ITEM_{InternalName}", true)]
	[VariableDef("LoadRow", VariableVisibilityType_Enum.EXTERNAL, "LoadRow_{InternalName}", true)]
	[VariableDef("LoadCount", VariableVisibilityType_Enum.EXTERNAL, "LoadCount_{InternalName}", true)]

	[ControlDef("Grid", ControlType_Enum.GRID, ControlVisibilityType_Enum.EXTERNAL, "{InternalName}")]
	[ControlDef("GridSummary", ControlType_Enum.GRID, ControlVisibilityType_Enum.EXTERNAL, "GridSummary_{InternalName}")]
	[ControlDef("GridFilter", ControlType_Enum.GRID, ControlVisibilityType_Enum.EXTERNAL, "GridFilter_{InternalName}")]

	#endregion Definitions

	public abstract class BaseGridNode : BaseDesignerNode, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, ISDLayoutGenerator, INodeIsVisibleProperty
	{
	}
}
