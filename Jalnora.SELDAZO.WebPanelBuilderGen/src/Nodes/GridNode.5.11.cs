/*
 * Describes the designer's grid node entirely through attributes. NodeDefinition sets how the node
 * shows and behaves in the designer tree. The VariableDef, ControlDef and MethodDef entries
 * declare the private variables, HTML controls, events and subroutines that each grid adds to the
 * generated form. Each generated name comes from a ValueFormat template that embeds the grid's
 * InternalName, so grids with different internal names get different names. The MethodDef names
 * are the keys that BaseDesignerNodeMethodImplementerAttribute methods, such as
 * ApplyGridConfiguration and ApplyFreezeColumnTitles, bind to when they supply code.
 */
using System;
using System.Windows.Forms;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.PropertyDefinitions;

using Artech.Common.Helpers;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Descriptors;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using System.Xml.XPath;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.Infrastructure;

using DataType = Artech.Genexus.Common.DataType;
using Attribute = Artech.Genexus.Common.Objects.Attribute;
using ArtechConvert = Jalnora.SELDAZO.Common.Tools.Convert;
using Artech.Common.Framework.SE;
using Artech.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.Common.CodeParseHelper.SetProperty;
using Artech.Genexus.Common.ExtensibilityPoint;
using static Jalnora.SELDAZO.Common.Constants;
using Artech.Common.Services;
using System.Drawing.Design;
using Artech.Architecture.UI.Framework.StandardToolTip;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// For a grid whose InternalName is Orders, GridOrder becomes GridOrder_Orders, ErrorMesasge
	// becomes ExcelErr_Orders, ExportEvent becomes 'Export_Orders', and ApplyGridConfiguration
	// becomes 'E_ApplyGridConfiguration(Orders)'. Events and subroutines use quoted names, except
	// OrderByUCClick, ColumnOrderChanged and OnLineActivateEvent, which take the form
	// Control.Event. OrderByUC and ExtendedGridUC share the format ExtendedGridUC_{InternalName},
	// which is the control those first two events attach to. Every MethodDef sets AllowMultiple.
	// SwitchToGridView is the only public one, and OnLineActivateSubroutine is the only protected
	// one.
	[NodeDefinition(
			Name = "Grid",
			IsRemovable = false,
			Icon = typeof(LanviRa.Resources.Icons),
			IconName = "Grid",
			InternalNameVisible = true,
			InternalNameDescription = "Name",
			CaptionProperties = "InternalName",
			ManagesChildrenSet = true
		)]

	[VariableDef(
			Name = "SelectedOrderBy",
			Visibility = VariableVisibilityType_Enum.Private,
			ValueFormat = "SelectedOrderBy_{InternalName}",
			HasInitialization = true
		)]
	[ControlDef(
			Name = "ImportFromCsvCtl",
			Type = ControlType_Enum.HtmlControl,
			Visibility = ControlVisibilityType_Enum.Private,
			ValueFormat = "ImportFromCsvControl_{InternalName}"
		)]
	[ControlDef(
			Name = "ExportToCsvControl",
			Type = ControlType_Enum.HtmlControl,
			Visibility = ControlVisibilityType_Enum.Private,
			ValueFormat = "ExportToCsv_{InternalName}"
		)]
	[ControlDef(
			Name = "ColumnFilterSections",
			Type = ControlType_Enum.HtmlControl,
			Visibility = ControlVisibilityType_Enum.Private,
			ValueFormat = "ColumnFilterSections_{InternalName}"
		)]
	[ControlDef(
			Name = "FreezeColumnTitlesControlContainer",
			Type = ControlType_Enum.HtmlControl,
			Visibility = ControlVisibilityType_Enum.Private,
			ValueFormat = "FreezeColumnTitlesContainer_{InternalName}"
		)]
	[ControlDef(
			Name = "OrderByUC",
			Type = ControlType_Enum.HtmlControl,
			Visibility = ControlVisibilityType_Enum.Private,
			ValueFormat = "ExtendedGridUC_{InternalName}"
		)]
	[VariableDef(
			Name = "GridOrder",
			Visibility = VariableVisibilityType_Enum.Private,
			ValueFormat = "GridOrder_{InternalName}",
			HasInitialization = true
		)]
	[VariableDef(
			Name = "GridOrders",
			Visibility = VariableVisibilityType_Enum.Private,
			ValueFormat = "GridOrders_{InternalName}",
			HasInitialization = true
		)]
	[ControlDef(
			Name = "ExportControl",
			Type = ControlType_Enum.HtmlControl,
			Visibility = ControlVisibilityType_Enum.Private,
			ValueFormat = "Export_{InternalName}"
		)]
	[VariableDef(
		Name = "FreezeColumnTitles",
		Visibility = VariableVisibilityType_Enum.Private,
		ValueFormat = "FreezeColumnTitles_{InternalName}",
		HasInitialization = true
		)]
	[VariableDef(
		Name = "GridMetadata",
		Visibility = VariableVisibilityType_Enum.Private,
		ValueFormat = "GridMetadata_{InternalName}",
		HasInitialization = true
		)]
	[VariableDef(
		Name = "ExcelFileName",
		Visibility = VariableVisibilityType_Enum.Private,
		ValueFormat = "ExcelFileName_{InternalName}",
		HasInitialization = true
		)]
	[VariableDef(
		Name = "ErrorMesasge",
		Visibility = VariableVisibilityType_Enum.Private,
		ValueFormat = "ExcelErr_{InternalName}",
		HasInitialization = true
		)]
	[VariableDef(
		Name = "GridMetadataColumnGroup",
		Visibility = VariableVisibilityType_Enum.Private,
		ValueFormat = "GridMetadataColumnGroup_{InternalName}",
		HasInitialization = true
		)]
	[VariableDef(
		Name = "SelectedColumnOrder",
		Visibility = VariableVisibilityType_Enum.Private,
		ValueFormat = "SelectedColumnOrder_{InternalName}",
		HasInitialization = true
		)]
	[VariableDef(
		Name = "GridMetadataColumn",
		Visibility = VariableVisibilityType_Enum.Private,
		ValueFormat = "GridMetadataColumn_{InternalName}",
		HasInitialization = true
		)]
	[VariableDef(
		Name = "GridMetadataActionGroup",
		Visibility = VariableVisibilityType_Enum.Private,
		ValueFormat = "GridMetadataActionGroup_{InternalName}",
		HasInitialization = true
		)]
	[MethodDef(
			Name = "ExportEvent",
			Type = MethodType_Enum.Event,
			Visibility = MethodVisibilityType_Enum.Private,
			ValueFormat = "'Export_{InternalName}'",
			AllowMultiple = true
		)]
	[MethodDef(
			Name = "OrderByUCClick",
			Type = MethodType_Enum.Event,
			Visibility = MethodVisibilityType_Enum.Private,
			ValueFormat = "ExtendedGridUC_{InternalName}.OrderByChanged",
			AllowMultiple = true
		)]
	[MethodDef(
			Name = "ColumnOrderChanged",
			Type = MethodType_Enum.Event,
			Visibility = MethodVisibilityType_Enum.Private,
			ValueFormat = "ExtendedGridUC_{InternalName}.ColumnOrderChanged",
			AllowMultiple = true
		)]
	[MethodDef(
			Name = "ExportToCsvEvent",
			Type = MethodType_Enum.Event,
			Visibility = MethodVisibilityType_Enum.Private,
			ValueFormat = "'ExportToCsv_{InternalName}'",
			AllowMultiple = true
		)]
	[ControlDef(
			Name = "SelectColumns",
			Type = ControlType_Enum.HtmlControl,
			Visibility = ControlVisibilityType_Enum.Private,
			ValueFormat = "SELDAZOSelectColumns{InternalName}"
		)]
	[MethodDef(
			Name = "SwitchToGridView",
			Type = MethodType_Enum.Event,
			Visibility = MethodVisibilityType_Enum.Public,
			ValueFormat = "'ToggleContentView_{InternalName}'",
			AllowMultiple = true
		)]
	[MethodDef(
			Name = "ImportFromCsv",
			Type = MethodType_Enum.Event,
			Visibility = MethodVisibilityType_Enum.Private,
			ValueFormat = "'ImportFromCsv_{InternalName}'",
			AllowMultiple = true
		)]
	[MethodDef(
			Name = "ApplyGridConfiguration",
			Type = MethodType_Enum.Subroutine,
			Visibility = MethodVisibilityType_Enum.Private,
			ValueFormat = "'E_ApplyGridConfiguration({InternalName})'",
			AllowMultiple = true
		)]
	[MethodDef(
			Name = "OnLineActivateSubroutine",
			Type = MethodType_Enum.Subroutine,
			Visibility = MethodVisibilityType_Enum.Protected,
			ValueFormat = "'U_OnLineActivate({InternalName})'",
			AllowMultiple = true
		)]
	[MethodDef(
			Name = "OnLineActivateEvent",
			Type = MethodType_Enum.Event,
			Visibility = MethodVisibilityType_Enum.Private,
			ValueFormat = "{InternalName}.OnLineActivate",
			AllowMultiple = true
		)]
	[MethodDef(
			Name = "ApplyFreezeColumnTitles",
			Type = MethodType_Enum.Subroutine,
			Visibility = MethodVisibilityType_Enum.Private,
			ValueFormat = "'E_ApplyFreezeColumnTitles({InternalName})'",
			AllowMultiple = true
		)]
	[MethodDef(
			Name = "SelectColumns",
			Type = MethodType_Enum.Event,
			Visibility = MethodVisibilityType_Enum.Private,
			ValueFormat = "'E_SelectColumns({InternalName})'",
			AllowMultiple = true
		)]
	[MethodDef(
			Name = "HideShowColumns",
			Type = MethodType_Enum.Subroutine,
			Visibility = MethodVisibilityType_Enum.Private,
			ValueFormat = "'E_HideShowColumns({InternalName})'",
			AllowMultiple = true
		)]
	[ControlDef(
		Name = "ExtendedGridUC",
		Type = ControlType_Enum.HtmlControl,
		Visibility = ControlVisibilityType_Enum.Private,
		ValueFormat = "ExtendedGridUC_{InternalName}"
		)]
	public partial class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
	{
	}
}
