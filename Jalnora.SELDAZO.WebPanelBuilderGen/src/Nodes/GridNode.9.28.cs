/*
 * Describes a grid node for the web panel builder through attributes: the node definition, plus
 * the controls, variables and methods the node contributes. Each of those carries a key, a
 * visibility and a name pattern containing {InternalName}. The class also exposes the object
 * generators for the node, and in this part of the class that is only ExportGenerator. The rest of
 * the class, including BaseGridNode and the listed interfaces, shares this type. All the code
 * shown is declarative except the Generators iterator.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Helpers.Sections;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Properties = Artech.Genexus.Common.Properties;
using Attribute = Artech.Genexus.Common.Objects.Attribute;
using System;
using Jalnora.SELDAZO.ObjectDesigner.Results;
using Artech.Architecture.Common.Collections;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Impl;
using FilterCondition = Artech.Architecture.Common.Helpers.FilterConditionHelper.FilterCondition;
using Jalnora.SELDAZO.WebPanelBuilderGen;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The node appears as "Grid" with the Grid icon, and its caption comes from the InternalName
	// property, described to the user as "Name". In the declarations that follow, method patterns
	// wrapped in single quotes, such as 'Export_{InternalName}', are plain event names.
	// OrderByUC_{InternalName}.OrderByChanged and {InternalName}.OnLineActivate instead take a
	// control.event form. Every ControlDef is declared with ControlType_Enum.Tabs and a final flag
	// of false, while every VariableDef and MethodDef passes true.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[ControlDef("GridFiltersUC", ControlType_Enum.Tabs, ControlVisibilityType_Enum.Private, "GridFiltersUC_{InternalName}", false)]
	[ControlDef("GridTotalsUC", ControlType_Enum.Tabs, ControlVisibilityType_Enum.Private, "GridTotalsUC_{InternalName}", false)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Private, "ExcelErr_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Private, "ExcelFileName_{InternalName}", true)]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.Private, "GridTotal_{InternalName}", true)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.Tabs, ControlVisibilityType_Enum.Private, "ColumnFilterSections_{InternalName}", false)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns_{InternalName}", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Internal, MethodVisibilityType_Enum.Private, "'Export_{InternalName}'", true)]
	[ControlDef("SelectColumns", ControlType_Enum.Tabs, ControlVisibilityType_Enum.Private, "K2BSelectColumns{InternalName}", false)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.Private, "GridTotals_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn_{InternalName}", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Internal, MethodVisibilityType_Enum.Protected, "'ToggleContentView_{InternalName}'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Internal, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'", true)]
	[ControlDef("OrderByUC", ControlType_Enum.Tabs, ControlVisibilityType_Enum.Private, "OrderByUC_{InternalName}", false)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", true)]
	[ControlDef("ExportControl", ControlType_Enum.Tabs, ControlVisibilityType_Enum.Private, "Export_{InternalName}", false)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Internal, MethodVisibilityType_Enum.Private, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.ControlEvent, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.ControlEvent, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Internal, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate", true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid, IGenerateObject
	{
		// Any code that enumerates this sequence gets exactly one element, ExportGenerator, and no
		// other generator.
		public IEnumerable<IObjectGenerator> Generators
		{
			// As an iterator, the getter does nothing until enumeration begins, and each new
			// enumeration runs it again.
			get
			{
				// ExportGenerator is read at the moment enumeration reaches this line, not when
				// Generators is first accessed. If it changes between enumerations, each
				// enumeration sees its current value, including null.
				yield return ExportGenerator;
			}
		}
	}
}
