/*
 * Static helpers for BaseGridNode that take and return plain object values and forward each call
 * to one member of a concrete type. They cover designer node lookups, string concatenation and
 * formatting, data provider parameter checks, SDT lookups, resource messages and SDLayoutHelper
 * grid-data writers. Most of them cast their arguments first, so an object of the wrong type
 * raises InvalidCastException, and a null node makes the forwarded instance call throw
 * NullReferenceException. The class attributes declare the generated methods, variables and
 * controls, whose names are templates built around {InternalName}.
 */
using System;
using System.Collections;
using System.Text;

using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Artech.Udm.Framework;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	// -------------------------------------------------------------------------------------
	// Summary:     Class BaseGridNode
	// 
	// Description: The Base Node for Grid
	// -------------------------------------------------------------------------------------
	[MethodDef("SubLoadRowVars", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_LoadRowVars{InternalName}'", false)]
	[VariableDef("LoadCount", VariableVisibilityType_Enum.Private, "LoadCount_{InternalName}", true)]
	[MethodDef("UserDefaultAction", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_GridDefaultAction{InternalName}'", false)]
	[MethodDef("Load", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "{InternalName}.Load", false)]
	[VariableDef("DataProviderSdtItem", VariableVisibilityType_Enum.Private, "DP_SDT_ITEM_{InternalName}", true)]
	[ControlDef("Grid", ControlType_Enum.Generic, ControlVisibilityType_Enum.Private, "{InternalName}", false)]
	[ControlDef("GridFilter", ControlType_Enum.Generic, ControlVisibilityType_Enum.Private, "GridFilter_{InternalName}", false)]
	[MethodDef("DefaultAction", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_GridDefaultAction{InternalName}'", false)]
	[MethodDef("PrepareDataProvider", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_PrepareDataProvider({InternalName})'", true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Private, "{InternalName}_SDT", true)]
	[VariableDef("LoadRow", VariableVisibilityType_Enum.Private, "LoadRow_{InternalName}", true)]
	[ControlDef("GridSummary", ControlType_Enum.Generic, ControlVisibilityType_Enum.Private, "GridSummary_{InternalName}", false)]
	[VariableDef("ItemSelected", VariableVisibilityType_Enum.Private, "ItemSelected_{InternalName}", true)]
	public	abstract partial class BaseGridNode : BaseDesignerNode, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, ISDLayoutGenerator, INodeIsVisibleProperty
	{
		// Resolves an id to a variable name through the given designer node, which must derive
		// from BaseDesignerNode.
		internal static object VariableNameFromId(object node, object id)
		{
			return ((BaseDesignerNode)node).GetVariableNameFromId((string)id);
		}
		internal static object ConcatFour(object first, object second, object third, object fourth)
		{
			// string.Concat treats null arguments as empty strings, so a null piece drops out
			// instead of throwing: "A", null, "B", "C" gives "ABC".
			return string.Concat((string)first, (string)second, (string)third, (string)fourth);
		}
		internal static object EventNameFromId(object node, object id)
		{
			// Event-name counterpart of VariableNameFromId, resolved through the same node.
			return ((BaseDesignerNode)node).GetEventNameFromId((string)id);
		}
		internal static object EntityName(object entity)
		{
			return ((Entity)entity).Name;
		}
		internal static object ConcatAll(object values)
		{
			// Unlike ConcatFour, a null array makes string.Concat throw ArgumentNullException,
			// while null elements inside the array are skipped.
			return string.Concat((string[])values);
		}
		// Nothing is returned: the grid node writes its own load code into the caller's
		// StringBuilder, so the caller keeps using that same builder afterwards.
		internal static void InvokeAppendSpecificLoadCode(object gridNode, object builder)
		{
			((BaseGridNode)gridNode).AppendSpecificLoadCode((StringBuilder)builder);
		}
		// Start and end markers come from the same helper instance, so both calls should use one
		// helper.
		internal static object UserSectionStart(object helper)
		{
			return ((UserMethodGeneratorHelper)helper).GetUserSectionStart();
		}
		internal static object UserSectionEnd(object helper)
		{
			return ((UserMethodGeneratorHelper)helper).GetUserSectionEnd();
		}
		// The result is whatever ParametersHelper reports for the data provider's parameters,
		// returned unchanged.
		internal static bool HasPagingParameters(object dataProvider)
		{
			return ParametersHelper.ContainsPagingParameters((DataProvider)dataProvider);
		}
		internal static object GetCandidateParameterName(object parameter)
		{
			return ParametersHelper.CandidateParameterName((Parameter)parameter);
		}
		internal static object ParameterInternalId(object parameter)
		{
			// Uses the fully qualified Common.Helpers path to reach DataProviders.GetInternalId.
			return Jalnora.SELDAZO.Common.Helpers.Parameters.DataProviders.GetInternalId((Parameter)parameter);
		}
		internal static object FilterLoadEventVariableName(object filter)
		{
			return ((FilterNode)filter).GetVariableNameForLoadEvent();
		}
		// The grid type is already a typed enum and is passed through uncast; only the variable
		// node and grid node are cast.
		internal static object InvokeInitializeGridVariable(object variableNode, GridType_Enum gridType, object gridNode)
		{
			return ((IGridVariableNode)variableNode).InitializeGridVariable(gridType, (BaseGridNode)gridNode);
		}
		internal static bool EnumeratorMoveNext(object enumerator)
		{
			// Steps a non-generic enumerator and returns false once the sequence is exhausted.
			return ((IEnumerator)enumerator).MoveNext();
		}
		internal static void DisposeObject(object disposable)
		{
			((IDisposable)disposable).Dispose();
		}
		internal static object FormatOne(object format, object arg0)
		{
			// string.Format throws ArgumentNullException for a null format and FormatException
			// when a placeholder index exceeds the arguments, for example "{1}" with only arg0.
			return string.Format((string)format, arg0);
		}
		internal static object FormatTwo(object format, object arg0, object arg1)
		{
			return string.Format((string)format, arg0, arg1);
		}
		internal static bool ReferencesDiffer(object left, object right)
		{
			// Casting both sides makes the comparison use KBObjectReference as the static type, so
			// any inequality operator that type declares applies instead of plain object reference
			// comparison.
			return (KBObjectReference)left != (KBObjectReference)right;
		}
		internal static object ReferenceFullQualifiedName(object reference, object model)
		{
			// The model argument decides the context in which the reference's full qualified name
			// is resolved.
			return ((KBObjectReference)reference).GetFullQualifiedName((KBModel)model);
		}
		internal static object ParseableData(object value)
		{
			return ((ParseableString)value).Data;
		}
		internal static object AppendFormatOne(object builder, object format, object arg0)
		{
			// Returns the same StringBuilder it appended to, so a caller can chain further appends
			// on the result.
			return ((StringBuilder)builder).AppendFormat((string)format, arg0);
		}
		internal static object FormatThree(object format, object arg0, object arg1, object arg2)
		{
			return string.Format((string)format, arg0, arg1, arg2);
		}
		internal static object FilterCondition(object filter)
		{
			return ((FilterNode)filter).Condition;
		}
		// The first two arguments go to SDLayoutHelper uncast, and only the refresh time is typed.
		internal static object LayoutBeginGridData(object first, object second, int autoRefreshTime)
		{
			return SDLayoutHelper.BeginGridData(first, second, autoRefreshTime);
		}
		// The Begin and End layout wrappers below come in pairs (grid data, orders, each order,
		// search), and each returns SDLayoutHelper's value without casting it.
		internal static object LayoutBeginGridDataOrders()
		{
			return SDLayoutHelper.BeginGridDataOrders();
		}
		internal static object OrderDescription(object order)
		{
			return ((OrderOption)order).Description;
		}
		internal static object LayoutBeginGridDataOrder(object description)
		{
			return SDLayoutHelper.BeginGridDataOrder((string)description);
		}
		internal static object LayoutGridDataOrderAttribute(object attribute, bool ascending)
		{
			// The attribute object is passed uncast, and the ascending flag picks the sort
			// direction written for it.
			return SDLayoutHelper.GridDataOrderAttribute(attribute, ascending);
		}
		internal static object LayoutEndGridDataOrder()
		{
			return SDLayoutHelper.EndGridDataOrder();
		}
		internal static object LayoutEndGridDataOrders()
		{
			return SDLayoutHelper.EndGridDataOrders();
		}
		internal static object LayoutBeginGridDataSearch()
		{
			return SDLayoutHelper.BeginGridDataSearch();
		}
		internal static object DesignerNodeName(object node)
		{
			return ((BaseDesignerNode)node).Name;
		}
		internal static object LayoutGridDataAttribute(object name, object value)
		{
			// Both name and value are cast to string before being written as a grid-data
			// attribute.
			return SDLayoutHelper.GridDataAttribute((string)name, (string)value);
		}
		internal static object LayoutEndGridDataSearch()
		{
			return SDLayoutHelper.EndGridDataSearch();
		}
		internal static object LayoutEndGridData()
		{
			return SDLayoutHelper.EndGridData();
		}
		internal static object FindSDTDefinerNode(object node)
		{
			// The node is handed to SDTHandlingHelper uncast, so the accepted node types are
			// decided there.
			return SDTHandlingHelper.GetSDTDefinerNode(node);
		}
		internal static object GridMainSDT(object gridNode)
		{
			// The grid node supplies its main SDT, and AttributesLevelSDT gives the SDT of one
			// attributes level for comparison.
			return ((BaseGridNode)gridNode).GetMainSDT();
		}
		internal static object AttributesLevelSDT(object attributesNode)
		{
			return ((AttributesNode)attributesNode).GetLevelSDT();
		}
		internal	static	object	CannotFindFreeStyleGridMessage()
		{
			return	LanviRa.Resources.Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT;
		}
		internal	static	object	StructureItemTypeText(object kbObject, object itemName)
		{
			return	LanviRa.Utils.KBObjectUtils.StructureItem.GetTypeText((KBObject)kbObject, (string)itemName);
		}
		internal	static	Type	TypeFromHandle(RuntimeTypeHandle handle)
		{
			// Converts a runtime type handle into a Type so that HasChildOfType can test a node
			// for a child of that type.
			return	Type.GetTypeFromHandle(handle);
		}
		internal	static	bool	HasChildOfType(object node, Type childType)
		{
			return	((BaseDesignerNode)node).HasChildNodeType(childType);
		}
		internal	static	object	OrdersRequireBaseTableMessage()
		{
			return	LanviRa.Resources.Messages.OnlyGridsWithBaseTableCanContainOrdersInSD;
		}
		internal	static	void	AddOutputMessage(object messages, object message)
		{
			((OutputMessages)messages).Add((BaseMessage)message);
		}
		internal	static	bool	VariableLoadsFromDataProvider(object variableNode)
		{
			// Reads the variable node's LoadFromDataProvider flag through the IGridVariableNode
			// interface.
			return	((IGridVariableNode)variableNode).LoadFromDataProvider;
		}
		internal	static	object	VariableInternalName(object variableNode)
		{
			return	((IGridVariableNode)variableNode).InternalName;
		}
		internal	static	object	VariableMismatchMessage()
		{
			// Message text comes from the resource class and is returned uncast, like the other
			// message helpers here.
			return	LanviRa.Resources.Messages.VariableDoesNotMatchSDTMember;
		}
	}
}
