/*
 * Declares an abstract base for grid nodes that carries its design metadata as attributes: five
 * procedures, five form variables and three grid controls, each named by a pattern built on
 * {InternalName}. The class body is empty, and it inherits BaseDesignerNode while taking on the
 * method, variable, dynamic-variable, SD layout and visibility-property interfaces.
 */
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.CodeParseHelper;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	// With an internal name of Orders, these patterns read Orders.Load and
	// 'E_GridDefaultActionOrders'. The PrepareDataProvider pattern wraps the name in parentheses
	// instead of appending it. Among the methods, only PrepareDataProvider sets the final flag to
	// true.
	[MethodDef("Load", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Public, "{InternalName}.Load", false)]
	[MethodDef("DefaultAction", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Public, "'E_GridDefaultAction{InternalName}'", false)]
	[MethodDef("SubLoadRowVars", MethodType_Enum.SubProcedure, MethodVisibilityType_Enum.Internal, "'U_LoadRowVars{InternalName}'", false)]
	[MethodDef("UserDefaultAction", MethodType_Enum.SubProcedure, MethodVisibilityType_Enum.Internal, "'U_GridDefaultAction{InternalName}'", false)]
	[MethodDef("PrepareDataProvider", MethodType_Enum.SubProcedure, MethodVisibilityType_Enum.Internal, "'U_PrepareDataProvider({InternalName})'", true)]

	[VariableDef("LoadRow", VariableVisibilityType_Enum.Form, "LoadRow_{InternalName}", true)]
	[VariableDef("LoadCount", VariableVisibilityType_Enum.Form, "LoadCount_{InternalName}", true)]
	[VariableDef("DataProviderSdtItem", VariableVisibilityType_Enum.Form, "DP_SDT_ITEM_{InternalName}", true)]
	[VariableDef("ItemSelected", VariableVisibilityType_Enum.Form, "ItemSelected_{InternalName}", true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Form, "{InternalName}_SDT", true)]

	[ControlDef("Grid", ControlType_Enum.Grid, ControlVisibilityType_Enum.Public, "{InternalName}", false)]
	[ControlDef("GridSummary", ControlType_Enum.Grid, ControlVisibilityType_Enum.Public, "GridSummary_{InternalName}", false)]
	[ControlDef("GridFilter", ControlType_Enum.Grid, ControlVisibilityType_Enum.Public, "GridFilter_{InternalName}", false)]

	public abstract class BaseGridNode : BaseDesignerNode, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, ISDLayoutGenerator, INodeIsVisibleProperty
	{
	}
}
