/*
 * Generates the runtime grid-configuration code for a grid node. The class attributes declare, per
 * grid instance, the variables, controls and methods that a grid needs, with each name built from
 * a pattern holding {InternalName}. The three methods each return a block of generated source
 * text, or null when their feature is off. ApplyGridConfiguration is the entry routine: it emits
 * Do calls to the LoadAvailableColumns and ApplyFreezeColumnTitles routines around a call that
 * loads the saved configuration, then emits the HideShowColumns call. All three methods write into
 * variables named by the parent WebFormNode (GridColumns, GridColumn, GridConfiguration), so the
 * node must sit under a WebFormNode.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Windows.Forms;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Resources;
using NodeDefinitionAttribute = Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinitionAttribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// ExtendedGridUC and OrderByUC below share the function name ExtendedGridUC_{InternalName},
	// and OrderByUCClick and ColumnOrderChanged both bind to events of that control.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons),
		InternalNameVisible = true,
		InternalNameDescription = "Name",
		CaptionProperties = "InternalName",
		ManagesChildrenSet = true)]

	[VariableDef(Visibility: VariableVisibilityType_Enum.Visible,
		FunctionName: "GridOrder_{InternalName}",
		Generate: true,
		Name: "GridOrder")]
	[VariableDef(Visibility: VariableVisibilityType_Enum.Visible,
		FunctionName: "GridOrders_{InternalName}",
		Generate: true,
		Name: "GridOrders")]
	[VariableDef(Visibility: VariableVisibilityType_Enum.Visible,
		FunctionName: "FreezeColumnTitles_{InternalName}",
		Generate: true,
		Name: "FreezeColumnTitles")]
	[VariableDef(Visibility: VariableVisibilityType_Enum.Visible,
		FunctionName: "GridMetadata_{InternalName}",
		Generate: true,
		Name: "GridMetadata")]
	[VariableDef(Visibility: VariableVisibilityType_Enum.Visible,
		FunctionName: "ExcelFileName_{InternalName}",
		Generate: true,
		Name: "ExcelFileName")]
	[VariableDef(Visibility: VariableVisibilityType_Enum.Visible,
		FunctionName: "ExcelErr_{InternalName}",
		Generate: true,
		Name: "ErrorMesasge")]
	[VariableDef(Visibility: VariableVisibilityType_Enum.Visible,
		FunctionName: "GridMetadataColumnGroup_{InternalName}",
		Generate: true,
		Name: "GridMetadataColumnGroup")]
	[VariableDef(Visibility: VariableVisibilityType_Enum.Visible,
		FunctionName: "SelectedOrderBy_{InternalName}",
		Generate: true,
		Name: "SelectedOrderBy")]
	[VariableDef(Visibility: VariableVisibilityType_Enum.Visible,
		FunctionName: "SelectedColumnOrder_{InternalName}",
		Generate: true,
		Name: "SelectedColumnOrder")]
	[VariableDef(Visibility: VariableVisibilityType_Enum.Visible,
		FunctionName: "GridMetadataColumn_{InternalName}",
		Generate: true,
		Name: "GridMetadataColumn")]
	[VariableDef(Visibility: VariableVisibilityType_Enum.Visible,
		FunctionName: "GridMetadataActionGroup_{InternalName}",
		Generate: true,
		Name: "GridMetadataActionGroup")]

	[ControlDef(ControlType: Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Generic,
		Visibility: ControlVisibilityType_Enum.Visible,
		FunctionName: "ExtendedGridUC_{InternalName}",
		Generate: false,
		ContextName: "ExtendedGridUC")]
	[ControlDef(ControlType: Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Generic,
		Visibility: ControlVisibilityType_Enum.Visible,
		FunctionName: "ExtendedGridUC_{InternalName}",
		Generate: false,
		ContextName: "OrderByUC")]
	[ControlDef(ControlType: Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Generic,
		Visibility: ControlVisibilityType_Enum.Visible,
		FunctionName: "Export_{InternalName}",
		Generate: false,
		ContextName: "ExportControl")]
	[ControlDef(ControlType: Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Generic,
		Visibility: ControlVisibilityType_Enum.Visible,
		FunctionName: "ExportToCsv_{InternalName}",
		Generate: false,
		ContextName: "ExportToCsvControl")]
	[ControlDef(ControlType: Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Generic,
		Visibility: ControlVisibilityType_Enum.Visible,
		FunctionName: "SELDAZOSelectColumns{InternalName}",
		Generate: false,
		ContextName: "SelectColumns")]
	[ControlDef(ControlType: Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Generic,
		Visibility: ControlVisibilityType_Enum.Visible,
		FunctionName: "ColumnFilterSections_{InternalName}",
		Generate: false,
		ContextName: "ColumnFilterSections")]
	[ControlDef(ControlType: Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Generic,
		Visibility: ControlVisibilityType_Enum.Visible,
		FunctionName: "ImportFromCsvControl_{InternalName}",
		Generate: false,
		ContextName: "ImportFromCsvCtl")]
	[ControlDef(ControlType: Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Generic,
		Visibility: ControlVisibilityType_Enum.Visible,
		FunctionName: "FreezeColumnTitlesContainer_{InternalName}",
		Generate: false,
		ContextName: "FreezeColumnTitlesControlContainer")]

	[MethodDef(Name: "ExportEvent",
		MethodType: MethodType_Enum.BuiltIn,
		Visibility: MethodVisibilityType_Enum.Visible,
		ImplementationPattern: "'Export_{InternalName}'", Generate: true)]
	[MethodDef(Name: "OrderByUCClick",
		MethodType: MethodType_Enum.BuiltIn,
		Visibility: MethodVisibilityType_Enum.Visible,
		ImplementationPattern: "ExtendedGridUC_{InternalName}.OrderByChanged", Generate: true)]
	[MethodDef(Name: "ColumnOrderChanged",
		MethodType: MethodType_Enum.BuiltIn,
		Visibility: MethodVisibilityType_Enum.Visible,
		ImplementationPattern: "ExtendedGridUC_{InternalName}.ColumnOrderChanged", Generate: true)]
	[MethodDef(Name: "SelectColumns",
		MethodType: MethodType_Enum.BuiltIn,
		Visibility: MethodVisibilityType_Enum.Visible,
		ImplementationPattern: "'E_SelectColumns({InternalName})'", Generate: true)]
	[MethodDef(Name: "ExportToCsvEvent",
		MethodType: MethodType_Enum.BuiltIn,
		Visibility: MethodVisibilityType_Enum.Visible,
		ImplementationPattern: "'ExportToCsv_{InternalName}'", Generate: true)]
	[MethodDef(Name: "ImportFromCsv",
		MethodType: MethodType_Enum.BuiltIn,
		Visibility: MethodVisibilityType_Enum.Visible,
		ImplementationPattern: "'ImportFromCsv_{InternalName}'", Generate: true)]
	[MethodDef(Name: "SwitchToGridView",
		MethodType: MethodType_Enum.BuiltIn,
		Visibility: MethodVisibilityType_Enum.Hidden,
		ImplementationPattern: "'ToggleContentView_{InternalName}'", Generate: true)]
	[MethodDef(Name: "ApplyGridConfiguration",
		MethodType: MethodType_Enum.Implementation,
		Visibility: MethodVisibilityType_Enum.Visible,
		ImplementationPattern: "'E_ApplyGridConfiguration({InternalName})'", Generate: true)]
	[MethodDef(Name: "HideShowColumns",
		MethodType: MethodType_Enum.Implementation,
		Visibility: MethodVisibilityType_Enum.Visible,
		ImplementationPattern: "'E_HideShowColumns({InternalName})'", Generate: true)]
	[MethodDef(Name: "OnLineActivateEvent",
		MethodType: MethodType_Enum.BuiltIn,
		Visibility: MethodVisibilityType_Enum.Visible,
		ImplementationPattern: "{InternalName}.OnLineActivate", Generate: true)]
	[MethodDef(Name: "OnLineActivateSubroutine",
		MethodType: MethodType_Enum.Implementation,
		Visibility: MethodVisibilityType_Enum.Internal,
		ImplementationPattern: "'U_OnLineActivate({InternalName})'", Generate: true)]
	[MethodDef(Name: "ApplyFreezeColumnTitles",
		MethodType: MethodType_Enum.Implementation,
		Visibility: MethodVisibilityType_Enum.Visible,
		ImplementationPattern: "'E_ApplyFreezeColumnTitles({InternalName})'",
		Generate: true)]

	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject,
		IVariablesDefinitionGenerator
	{
		// Builds the body of the LoadAvailableColumns routine, which ApplyGridConfiguration calls
		// through a Do line. It returns null when runtime column selection is off or there is
		// nothing to generate.
		[BaseDesignerNodeMethodImplementer("LoadAvailableColumns")]
		public string GenerateLoadAvailableColumns()
		{
			// This check comes first, so the three column lists are never gathered for a grid
			// without runtime column selection.
			if (!GetAllowRuntimeColumnSelectionValue())
				return null;

			// The three out lists hold attributes, plain variables and SDT variables, and they
			// become columns in that order.
			if (ShouldGenerateRuntimeColumnSelection(out var attributes, out var variables, out var sdtVariables))
			{
				var sb = new StringBuilder();
				// The as cast yields null for any other parent, and the first interpolation below
				// would then throw a NullReferenceException.
				var webFormNode = this.ParentNode as WebFormNode;

				// The collection is recreated at the start, so the generated code builds the
				// column list from scratch on each run.
				sb.AppendLine($"&{webFormNode.GridColumns} = new()");

				foreach (var att in attributes)
				{
					// Each entry starts from a new() GridColumn, then gets its fields set and is
					// added to the collection.
					sb.AppendLine($"&{webFormNode.GridColumn} = new()");
					// Attributes use the bare display name. Variables get an & prefix and SDT
					// variables an SDT: prefix, so a DisplayName of Total yields !"Total",
					// !"&Total" or !"SDT:Total" depending on the list.
					sb.AppendLine($"&{webFormNode.GridColumn}.AttributeName = !\"{att.DisplayName}\"");
					// Unlike AttributeName, the title is written unquoted, as the Pascal-case
					// identifier form of the description.
					sb.AppendLine($"&{webFormNode.GridColumn}.ColumnTitle = {att.Description.ToPascalCaseIdentifier()}");
					// TrueDefaultValue is inserted as it stands, so it sets whether the column is
					// shown by default.
					sb.AppendLine($"&{webFormNode.GridColumn}.ShowAttribute = {att.TrueDefaultValue}");
					sb.AppendLine($"&{webFormNode.GridColumns}.Add(&{webFormNode.GridColumn})");
				}

				foreach (var var in variables)
				{
					sb.AppendLine($"&{webFormNode.GridColumn} = new()");
					// The & prefix sets variable columns apart from attributes that have the same
					// display name.
					sb.AppendLine($"&{webFormNode.GridColumn}.AttributeName = !\"&{var.DisplayName}\"");
					sb.AppendLine($"&{webFormNode.GridColumn}.ColumnTitle = {var.Description.ToPascalCaseIdentifier()}");
					sb.AppendLine($"&{webFormNode.GridColumn}.ShowAttribute = {var.TrueDefaultValue}");
					sb.AppendLine($"&{webFormNode.GridColumns}.Add(&{webFormNode.GridColumn})");
				}

				foreach (var vble in sdtVariables)
				{
					sb.AppendLine($"&{webFormNode.GridColumn} = new()");
					// The SDT: prefix sets SDT members apart from attributes and plain variables.
					sb.AppendLine($"&{webFormNode.GridColumn}.AttributeName = !\"SDT:{vble.DisplayName}\"");
					sb.AppendLine($"&{webFormNode.GridColumn}.ColumnTitle = {vble.Description.ToPascalCaseIdentifier()}");
					sb.AppendLine($"&{webFormNode.GridColumn}.ShowAttribute = {vble.TrueDefaultValue}");
					sb.AppendLine($"&{webFormNode.GridColumns}.Add(&{webFormNode.GridColumn})");
				}

				// The full list is attached to the configuration only after all three loops have
				// run.
				sb.AppendLine($"&{webFormNode.GridConfiguration}.GridColumns = &{webFormNode.GridColumns}");

				return sb.ToString();
			}

			return null;
		}

		// Emits the ApplyFreezeColumnTitles routine body. It copies the FreezeColumnTitles flag
		// from the loaded configuration into this grid's variable, then appends the class-handling
		// lines.
		[BaseDesignerNodeMethodImplementer("ApplyFreezeColumnTitles")]
		public string ApplyFreezeColumnTitles()
		{
			// The builder and parent are fetched before the check, so they are created even when
			// the method returns null.
			var sb = new StringBuilder();
			var webFormNode = this.ParentNode as WebFormNode;

			if (ShouldGenerateFreezeColumnTitles())
			{
				sb.AppendLine($"&{this.FreezeColumnTitles} = &{webFormNode.GridConfiguration}.FreezeColumnTitles");
				// AppendFreezeColumnTitlesClass writes its lines after the assignment line, using
				// the grid's ClassCollection.
				sb.AppendFreezeColumnTitlesClass(this.FreezeColumnTitles, this.ClassCollection);
				return sb.ToString();
			}

			// ApplyGridConfiguration checks the same ShouldGenerateFreezeColumnTitles condition
			// before it emits the Do call, so the call appears only when this method returns a
			// body.
			return null;
		}

		// Emits the routine that loads and applies a saved grid configuration. The order of the
		// emitted steps matters: the column list is built, the saved configuration is loaded, and
		// then the loaded values are applied.
		[BaseDesignerNodeMethodImplementer("ApplyGridConfiguration")]
		public string ApplyGridConfiguration()
		{
			var webFormNode = this.ParentNode as WebFormNode;

			if (ShouldGenerateGridConfiguration())
			{
				var sb = new StringBuilder();
				// This Do line is guarded by ShouldGenerateAllowRuntimeColumnSelection, while the
				// routine body is guarded by GetAllowRuntimeColumnSelectionValue and
				// ShouldGenerateRuntimeColumnSelection. A change to either side should be checked
				// against the other.
				if (ShouldGenerateAllowRuntimeColumnSelection())
					sb.AppendLine($"Do {GetBaseDesignerImplementationMethodName("LoadAvailableColumns")}");

				// The load call receives the program name and this grid's unique identifier as
				// keys. It gets the configuration variable only after LoadAvailableColumns has
				// filled its GridColumns.
				sb.AppendLine($"SELDAZOLoadGridConfiguration.Call(&Pgmname,!\"{GetGridUniqueIdentifier()}\",&{webFormNode.GridConfiguration})");
				// The freeze step comes after the load, so it reads the FreezeColumnTitles value
				// the load call returned.
				if (ShouldGenerateFreezeColumnTitles())
					sb.AppendLine($"Do {GetBaseDesignerImplementationMethodName("ApplyFreezeColumnTitles")}");

				// The saved column order is copied into SelectedColumnOrder only when runtime
				// reordering is not None; when it is None, SelectedColumnOrder is left unassigned
				// here.
				if (GetAllowRuntimeColumnOrderCustomizationEffectiveValue() != RuntimeColumnReorderValue.None)
					sb.AppendLine($"&{this.SelectedColumnOrder} = &{webFormNode.GridConfiguration}.GridColumnsOrder");

				// Hiding and showing columns comes last, once the configuration holds the loaded
				// column settings.
				if (ShouldGenerateAllowRuntimeColumnSelection())
					sb.AppendLine($"Do {GetBaseDesignerImplementationMethodName("HideShowColumns")}");
				return sb.ToString();
			}

			// Null means the grid has no configuration routine, which happens when
			// ShouldGenerateGridConfiguration is false.
			return null;
		}
	}
}
