/*
 * Declares an abstract base for grid nodes in a panel builder, describing through class attributes
 * the three grid controls, five variables and five methods tied to each grid node. It derives from
 * BaseDesignerNode and implements the method, variable, dynamic-variable, layout and
 * visibility-property generator interfaces, which all share that one attribute-declared set of
 * names.
 */
using System.Drawing.Design;

using Artech.Architecture.BL.Framework.Model;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Services;
using Artech.Common.Collections;
using Artech.Common.Framework;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Selection;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Refactoring;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.DataTypes;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;


using Artech.Genexus.Common.CustomTypes;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	// Each attribute pairs a logical name with a kind, a visibility and a name template built
	// around {InternalName}. For example, the Grid control's template is just "{InternalName}",
	// while GridFilter and GridSummary add a prefix to it. Only the two RefreshEvent methods, Load
	// and DefaultAction, are Public; the other three methods and every control and variable are
	// Private. The final flag is true on every VariableDef and on PrepareDataProvider, and false
	// on the rest.
	[ControlDef("GridSummary", ControlType_Enum.Grid, ControlVisibilityType_Enum.Private, "GridSummary_{InternalName}", false)]
	[VariableDef("ItemSelected", VariableVisibilityType_Enum.Private, "ItemSelected_{InternalName}", true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Private, "{InternalName}_SDT", true)]
	[MethodDef("Load", MethodType_Enum.RefreshEvent, MethodVisibilityType_Enum.Public, "{InternalName}.Load", false)]
	[ControlDef("Grid", ControlType_Enum.Grid, ControlVisibilityType_Enum.Private, "{InternalName}", false)]
	[ControlDef("GridFilter", ControlType_Enum.Grid, ControlVisibilityType_Enum.Private, "GridFilter_{InternalName}", false)]
	[MethodDef("DefaultAction", MethodType_Enum.RefreshEvent, MethodVisibilityType_Enum.Public, "'E_GridDefaultAction{InternalName}'", false)]
	[MethodDef("SubLoadRowVars", MethodType_Enum.NormalMethod, MethodVisibilityType_Enum.Private, "'U_LoadRowVars{InternalName}'", false)]
	[MethodDef("UserDefaultAction", MethodType_Enum.NormalMethod, MethodVisibilityType_Enum.Private, "'U_GridDefaultAction{InternalName}'", false)]
	[VariableDef("LoadRow", VariableVisibilityType_Enum.Private, "LoadRow_{InternalName}", true)]
	[VariableDef("DataProviderSdtItem", VariableVisibilityType_Enum.Private, "DP_SDT_ITEM_{InternalName}", true)]
	[VariableDef("LoadCount", VariableVisibilityType_Enum.Private, "LoadCount_{InternalName}", true)]
	[MethodDef("PrepareDataProvider", MethodType_Enum.NormalMethod, MethodVisibilityType_Enum.Private, "'U_PrepareDataProvider({InternalName})'", true)]
	public abstract class BaseGridNode  : BaseDesignerNode, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, ISDLayoutGenerator, INodeIsVisibleProperty
	{
	}
}
