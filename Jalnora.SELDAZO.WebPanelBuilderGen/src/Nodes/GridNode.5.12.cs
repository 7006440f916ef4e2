/*
 * Builds the text of generated procedural code for a grid node in the designer, one routine body
 * per method. GenerateLoadAvailableColumns fills a column collection from the attributes,
 * variables and SDT variables the node exposes. ApplyFreezeColumnTitles copies the freeze flag out
 * of the loaded configuration, and ApplyGridConfiguration emits the sequence that ties them
 * together by calling the other routines with Do. Every method returns null instead of text when
 * its gating check reports the feature is off. Variable names come from two sources: the node's
 * own GetVariableName for per-grid names, and the base WebFormNode's GetVariableName for the
 * shared GridColumns, GridColumn and GridConfiguration variables.
 */
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.Mixers;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Resources;
using System;
using System.Collections;
using System.Text;
using System.Collections.Generic;
using Artech.Common.Diagnostics;
using Artech.Core.UI;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region ControlDefAttributes

	// Each name template declared in these attributes embeds the {InternalName} placeholder. The
	// per-grid names looked up below through GetVariableName, such as FreezeColumnTitles and
	// SelectedColumnOrder, are declared here. The routines that ApplyGridConfiguration calls with
	// Do, ApplyFreezeColumnTitles and HideShowColumns, appear among the method definitions.
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("SelectedOrderBy", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Code, "SelectedOrderBy_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("ImportFromCsvCtl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.DEFINITION, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Code, "ImportFromCsvControl_{InternalName}", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("ExportToCsvControl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.DEFINITION, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Code, "ExportToCsv_{InternalName}", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("ColumnFilterSections", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.DEFINITION, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Code, "ColumnFilterSections_{InternalName}", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("FreezeColumnTitlesControlContainer", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.DEFINITION, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Code, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("OrderByUC", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.DEFINITION, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Code, "ExtendedGridUC_{InternalName}", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridOrder", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Code, "GridOrder_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridOrders", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Code, "GridOrders_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("ExportControl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.DEFINITION, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Code, "Export_{InternalName}", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("ExtendedGridUC", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.DEFINITION, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Code, "ExtendedGridUC_{InternalName}", false)]
	#endregion //ControlDefAttributes
	#region MethodDefAttributes

	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("ExportEvent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.BodyCode, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Code, "'Export_{InternalName}'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("OrderByUCClick", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.BodyCode, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Code, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("ColumnOrderChanged", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.BodyCode, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Code, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("ExportToCsvEvent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.BodyCode, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Code, "'ExportToCsv_{InternalName}'", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("SelectColumns", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.DEFINITION, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Code, "K2BSelectColumns{InternalName}", false)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("SwitchToGridView", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.BodyCode, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.CodeExplorer, "'ToggleContentView_{InternalName}'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("ImportFromCsv", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.BodyCode, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Code, "'ImportFromCsv_{InternalName}'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("ApplyGridConfiguration", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Subroutine, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Code, "'E_ApplyGridConfiguration({InternalName})'", true)]

	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("OnLineActivateSubroutine", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Subroutine, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.ExplorerOnly, "'U_OnLineActivate({InternalName})'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("OnLineActivateEvent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.BodyCode, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Code, "{InternalName}.OnLineActivate", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("ApplyFreezeColumnTitles", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Subroutine, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Code, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("SelectColumns", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.BodyCode, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Code, "'E_SelectColumns({InternalName})'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("HideShowColumns", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Subroutine, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Code, "'E_HideShowColumns({InternalName})'", true)]
	#endregion //MethodDefAttributes
	#region VariableDefAttributes

	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("FreezeColumnTitles", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Code, "FreezeColumnTitles_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridMetadata", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Code, "GridMetadata_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ExcelFileName", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Code, "ExcelFileName_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ErrorMesasge", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Code, "ExcelErr_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridMetadataColumnGroup", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Code, "GridMetadataColumnGroup_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("SelectedColumnOrder", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Code, "SelectedColumnOrder_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridMetadataColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Code, "GridMetadataColumn_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridMetadataActionGroup", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Code, "GridMetadataActionGroup_{InternalName}", true)]
	#endregion //VariableDefAttributes

	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinitionAttribute("Grid", false, "LanviRa.Resources.Icons, Grid", typeof (LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	public partial class GridNode : BaseGridNode
		, Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesGenerator
		, Jalnora.SELDAZO.Common.IGrid
		, Jalnora.SELDAZO.Common.IStandardActionsSecurity
		, Jalnora.SELDAZO.Common.Interop.IGenerateObject
		, Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesDefinitionGenerator
	{

		// Produces the body of the LoadAvailableColumns routine, whose name ApplyGridConfiguration
		// emits through GetMethodName("LoadAvailableColumns"); NoInlining keeps the method as its
		// own stack frame.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("LoadAvailableColumns")]
		public string GenerateLoadAvailableColumns()
		{
			StringBuilder methodBodyCode_Localizable = default(StringBuilder);
			WebFormNode webFormBaseType = default(WebFormNode);
			// Two gates must both pass: the node's allow-runtime-column-selection value must be
			// true, and ShouldGenerateRuntimeColumnSelection must return true. Failing either
			// falls through to the null return, and the three out sequences are used only when the
			// second gate succeeds.
			if(GetAllowRuntimeColumnSelectionValue())
			{
				if(ShouldGenerateRuntimeColumnSelection(out IEnumerable<AttributeNode> availableAttributes, out IEnumerable<VariableNode> availableVariables,
					   out IEnumerable<SDTVariableNode> availableSDTVariables))
				{
					methodBodyCode_Localizable = new StringBuilder();
					// The base type must be a WebFormNode; otherwise the as-cast yields null and
					// the first GetVariableName call below throws.
					webFormBaseType = this.GetBaseType() as WebFormNode;
					// The generated code starts from a fresh collection, so running the routine
					// again replaces earlier columns instead of appending to them.
					methodBodyCode_Localizable.AppendLine("&" + webFormBaseType.GetVariableName("GridColumns") + " = new()");
					// Columns are emitted in a fixed order: all attributes, then plain variables,
					// then SDT variables, each in the order its sequence yields them.
					foreach(AttributeNode attribute in availableAttributes)
					{
						// A new GridColumn object is created for every entry, so each Add in the
						// generated code stores a distinct item rather than the same object
						// repeatedly.
						methodBodyCode_Localizable.AppendLine("&" + webFormBaseType.GetVariableName("GridColumn") + " = new()");
						// The column kind is encoded in the AttributeName text. An attribute named
						// CustomerId gives !"CustomerId", while the variable loop below prefixes &
						// and the SDT loop prefixes SDT:.
						methodBodyCode_Localizable.AppendLine("&" + webFormBaseType.GetVariableName("GridColumn") + ".AttributeName = !\"" + attribute.Name + "\"");
						// The title goes through GetColumnTitle and then GetLocalizableTitle, and
						// the result is inserted verbatim as the right-hand expression.
						methodBodyCode_Localizable.AppendLine("&" + webFormBaseType.GetVariableName("GridColumn") + ".ColumnTitle = " + GetLocalizableTitle(GetColumnTitle(attribute)));
						// GetShowAttribute's result is formatted in unquoted, so it must already
						// be a valid expression in the generated language.
						methodBodyCode_Localizable.AppendLine(String.Format("&{0}.ShowAttribute = {1}", webFormBaseType.GetVariableName("GridColumn"), GetShowAttribute(attribute)));
						methodBodyCode_Localizable.AppendLine("&" + webFormBaseType.GetVariableName("GridColumns") + ".Add(&" + webFormBaseType.GetVariableName("GridColumn") + ")");
					}
					foreach(VariableNode variable in availableVariables)
					{
						methodBodyCode_Localizable.AppendLine("&" + webFormBaseType.GetVariableName("GridColumn") + " = new()");
						// Example: a variable named Total gives AttributeName = !"&Total", which
						// keeps it distinct from an attribute that is also named Total.
						methodBodyCode_Localizable.AppendLine("&" + webFormBaseType.GetVariableName("GridColumn") + ".AttributeName = !\"&" + variable.Name + "\"");
						methodBodyCode_Localizable.AppendLine("&" + webFormBaseType.GetVariableName("GridColumn") + ".ColumnTitle = " + GetLocalizableTitle(GetColumnTitle(variable)));
						methodBodyCode_Localizable.AppendLine(String.Format("&{0}.ShowAttribute = {1}", webFormBaseType.GetVariableName("GridColumn"), GetShowAttribute(variable)));
						methodBodyCode_Localizable.AppendLine("&" + webFormBaseType.GetVariableName("GridColumns") + ".Add(&" + webFormBaseType.GetVariableName("GridColumn") + ")");
					}
					foreach(SDTVariableNode sdtVariable in availableSDTVariables)
					{
						methodBodyCode_Localizable.AppendLine("&" + webFormBaseType.GetVariableName("GridColumn") + " = new()");
						// Example: an SDT variable named Items gives AttributeName = !"SDT:Items".
						methodBodyCode_Localizable.AppendLine("&" + webFormBaseType.GetVariableName("GridColumn") + ".AttributeName = !\"SDT:" + sdtVariable.Name + "\"");
						methodBodyCode_Localizable.AppendLine("&" + webFormBaseType.GetVariableName("GridColumn") + ".ColumnTitle = " + GetLocalizableTitle(GetColumnTitle(sdtVariable)));
						methodBodyCode_Localizable.AppendLine(String.Format("&{0}.ShowAttribute = {1}", webFormBaseType.GetVariableName("GridColumn"), GetShowAttribute(sdtVariable)));
						methodBodyCode_Localizable.AppendLine("&" + webFormBaseType.GetVariableName("GridColumns") + ".Add(&" + webFormBaseType.GetVariableName("GridColumn") + ")");
					}
					// Only after all three loops is the filled collection stored into the
					// form-level GridConfiguration, which ApplyGridConfiguration later passes to
					// the load call.
					methodBodyCode_Localizable.AppendLine("&" + webFormBaseType.GetVariableName("GridConfiguration") + ".GridColumns = &" + webFormBaseType.GetVariableName("GridColumns"));
					return methodBodyCode_Localizable.ToString();
				}
			}
			// Reached when either gate fails; the caller receives null rather than an empty body.
			return null;
		}

		// Produces the ApplyFreezeColumnTitles routine body. It reads from the GridConfiguration
		// variable, so it only makes sense after the configuration has been loaded, which
		// ApplyGridConfiguration arranges.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("ApplyFreezeColumnTitles")]
		public string ApplyFreezeColumnTitles()
		{
			StringBuilder methodBodyCode_Localizable = default(StringBuilder);
			WebFormNode webFormBaseType = default(WebFormNode);
			// When ShouldGenerateFreezeColumnTitles is false no body is produced;
			// ApplyGridConfiguration makes the same check before emitting its Do line.
			if(!ShouldGenerateFreezeColumnTitles())
			{
				return null;
			}
			methodBodyCode_Localizable = new StringBuilder();
			// Same WebFormNode precondition as in GenerateLoadAvailableColumns.
			webFormBaseType = this.GetBaseType() as WebFormNode;
			// The left side uses this grid's own variable and the right side the form-level
			// configuration variable, so a per-grid value is copied out of shared state.
			methodBodyCode_Localizable.AppendLine("&" + GetVariableName("FreezeColumnTitles") + " = &" + webFormBaseType.GetVariableName("GridConfiguration") + ".FreezeColumnTitles");
			// AppendFreezeColumnTitlesClass writes into the same builder after the assignment. It
			// receives the per-grid names of the freeze flag and the ClassCollection variable, so
			// its output can refer to the flag just set.
			AppendFreezeColumnTitlesClass(methodBodyCode_Localizable, GetVariableName("FreezeColumnTitles"), GetVariableName("ClassCollection"));
			return methodBodyCode_Localizable.ToString();
		}

		// Produces the ApplyGridConfiguration subroutine body; the order of the emitted lines
		// matters because later lines read what earlier ones set.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("ApplyGridConfiguration")]
		public string ApplyGridConfiguration()
		{
			WebFormNode webFormBaseType = default(WebFormNode);
			StringBuilder methodBodyCode_Localizable = default(StringBuilder);
			// Returns null, with nothing else checked, when ShouldGenerateGridConfiguration is
			// false.
			if(!ShouldGenerateGridConfiguration())
			{
				return null;
			}
			webFormBaseType = this.GetBaseType() as WebFormNode;
			methodBodyCode_Localizable = new StringBuilder();
			// Column defaults are emitted first, so the GridConfiguration variable already holds
			// the available columns when it is passed to the load call on the next line.
			if(ShouldGenerateAllowRuntimeColumnSelection())
			{
				methodBodyCode_Localizable.AppendLine("Do " + GetMethodName("LoadAvailableColumns"));
			}
			// The call receives &Pgmname, this grid's InternalName as a literal, and the form's
			// GridConfiguration variable. For a grid named Grid1 the line begins
			// K2BLoadGridConfiguration.Call(&Pgmname,!"Grid1", followed by that variable.
			methodBodyCode_Localizable.AppendLine("K2BLoadGridConfiguration.Call(&Pgmname,!\"" + this.InternalName + "\",&" + webFormBaseType.GetVariableName("GridConfiguration") + ")");
			// Placed after the load call because the emitted ApplyFreezeColumnTitles body reads
			// GridConfiguration.FreezeColumnTitles.
			if(ShouldGenerateFreezeColumnTitles())
			{
				methodBodyCode_Localizable.AppendLine("Do " + GetMethodName("ApplyFreezeColumnTitles"));
			}
			// The selected column order is copied out of the loaded configuration only when the
			// effective reorder setting equals the default value of RuntimeColumnReorderValue; for
			// any other value no line is emitted.
			if(GetAllowRuntimeColumnOrderCustomizationEffectiveValue() == default(RuntimeColumnReorderValue))
			{
				methodBodyCode_Localizable.AppendLine("&" + GetVariableName("SelectedColumnOrder") + " = &" + webFormBaseType.GetVariableName("GridConfiguration") + ".GridColumnsOrder");
			}
			// HideShowColumns is emitted last, after every other value has been read from the
			// configuration, under the same check as the LoadAvailableColumns line.
			if(ShouldGenerateAllowRuntimeColumnSelection())
			{
				methodBodyCode_Localizable.AppendLine("Do " + GetMethodName("HideShowColumns"));
			}
			// Once the gate passes the result is never empty, because the load call line is always
			// included.
			return methodBodyCode_Localizable.ToString();
		}
	}
}
