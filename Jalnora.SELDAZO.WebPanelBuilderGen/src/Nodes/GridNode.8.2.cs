/*
 * Lets a web panel grid node take part in code generation by supplying form variables, columns the
 * user can customize at runtime, export generators and pieces of generated event code. The
 * attributes on the class register variables, controls and methods whose names come from templates
 * that contain "{InternalName}". GetVariables(VariablesPart) first passes through the base class
 * variables. It then adds error variables for base-table grids, then variables that apply only to
 * the framework layout. AppendSpecificGridRefreshCode writes the grid's refresh lines into a
 * shared StringBuilder in a fixed order. The conditional class helpers walk the GridColumnsNode
 * child and hand each column node the same builder, so their output lands in child order by node
 * type.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using Artech.Common.Collections;
using Artech.Common.Helpers;
using Artech.Common.Xml.Serialization;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.WebForm;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.Types.KBExpression;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.LanguageConversion;
using Artech.Genexus.Common.Interop;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.FormDesignerPartAnalysis;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers.Grid;
using Jalnora.SELDAZO.Common.CodeGeneration;
using Jalnora.SELDAZO.Common.Interop.ServiceMetadataRepositories;
using Jalnora.SELDAZO.Common.Interop.MultiGenerator;
using Jalnora.SELDAZO.Common.Properties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each template puts the grid's internal name into the generated name, so a grid named Orders
	// gets a variable named "GridOrders_Orders". The ExtendedGridUC and OrderByUC controls share
	// the template "ExtendedGridUC_{InternalName}", and the ColumnOrderChanged and OrderByUCClick
	// events both point at that same control.
	[VariableDef("GridOrders", VariableVisibilityType_Enum.ResourceGenerator, "GridOrders_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.ResourceGenerator, "GridOrder_{InternalName}", true)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.Button, ControlVisibilityType_Enum.ResourceGenerator, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.Button, ControlVisibilityType_Enum.ResourceGenerator, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.UserRepositoryCall, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
	[NodeDefinition("Grid", false, "Grid", ManagesChildrenSet = true, InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName:GridSDT:LevelGridSDT")]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.UserRepositoryCall, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.UserRepositoryCall, "'Export_{InternalName}'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.UserRepositoryCall, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.UserRepositoryCall, "'ImportFromCsv_{InternalName}'", true)]
	[ControlDef("SelectColumns", ControlType_Enum.Button, ControlVisibilityType_Enum.ResourceGenerator, "K2BSelectColumns{InternalName}", false)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.UserRepositoryCall, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
	[VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.ResourceGenerator, "GridMetadataColumnGroup_{InternalName}", true)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.UserRepositoryCall, "'ExportToCsv_{InternalName}'", true)]
	[VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.ResourceGenerator, "SelectedColumnOrder_{InternalName}", true)]
	[ControlDef("ExtendedGridUC", ControlType_Enum.Button, ControlVisibilityType_Enum.ResourceGenerator, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef("ExportToCsvControl", ControlType_Enum.Button, ControlVisibilityType_Enum.ResourceGenerator, "ExportToCsv_{InternalName}", false)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.Button, ControlVisibilityType_Enum.ResourceGenerator, "ImportFromCsvControl_{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.Button, ControlVisibilityType_Enum.ResourceGenerator, "ExtendedGridUC_{InternalName}", false)]
	[VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.ResourceGenerator, "GridMetadataActionGroup_{InternalName}", true)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.UserRepositoryCall, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[ControlDef("ExportControl", ControlType_Enum.Button, ControlVisibilityType_Enum.ResourceGenerator, "Export_{InternalName}", false)]
	[VariableDef("GridMetadata", VariableVisibilityType_Enum.ResourceGenerator, "GridMetadata_{InternalName}", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.UserRepositoryCall, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.ResourceGenerator, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.ResourceGenerator, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.ResourceGenerator, "GridMetadataColumn_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.ResourceGenerator, "ExcelFileName_{InternalName}", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.UserRepositoryCall, "{InternalName}.OnLineActivate", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.UserQualifiedCall, "'U_OnLineActivate({InternalName})'", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.ResourceGenerator, "ExcelErr_{InternalName}", true)]
	public class GridNode : BaseGridNode, IGrid, IStandardActionsSecurity, IFilterContext, ICollectionView, IGenerateObject, IVariablesDefinitionGenerator, IVariablesGenerator
	{
		// Hands this node and its model to GridExtensionsHelper, which builds the grid metadata
		// variable definitions; this overload does no filtering of its own.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<LanviRa.Utils.VariableDefinition> GetVariables()
		{
			return GridExtensionsHelper.DefineGridMetadataVariables(this,this.Model);
		}

		// Runs as a lazy iterator, so none of the checks below run until a caller enumerates the
		// result. The base variables always come first, then the error variables, then the
		// framework layout variables.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			foreach (var item in base.GetVariables(varPart))
			{
				FormVariable variable = item;
				yield return variable;
			}
			// Only grids of type WithBaseTable add error variables. The GridErrors variable and
			// the object named by the ErrorVariableDefiner property must both be found, or nothing
			// is added here.
			if (GridType == BaseGridNode.GridType_Enum.WithBaseTable)
			{
				Variable theVariable = Model.Variables.Get("GridErrors");
				KBObject vKBObject = Model.KBModel.DesignModel.Objects.Get(new KBObjectDescriptor((Guid)GetProperty("ErrorVariableDefiner")));
				if ((vKBObject != null) && (theVariable != null))
				{
					string baseKBObjectName = vKBObject.Name;
					foreach (FormVariable variable2 in GenerationUtilities.GetFormVariablesFromVariable(theVariable, varPart.Settings, this))
					{
						// Each form variable expanded from GridErrors is tagged with the defining
						// object's name and descriptor, so it is treated as based on that object
						// rather than on this panel.
						variable2.BaseKBObjectName = baseKBObjectName;
						variable2.KBObjectDescriptor = Model.KBModel.DesignModel.Objects.GetDescriptor(vKBObject);
						yield return variable2;
					}
				}
			}
			// Every remaining variable depends on the grid framework layout; without it the method
			// ends after the error variables.
			if (HasGridFrameWorkLayout())
			{
				if (ShouldGenerateOrderByUserControl())
				{
					yield return new FormVariable(GetVariableName("OrderedBy"));
					yield return new FormVariable(GetVariableName("SelectedOrderBy"));
				}

				if (ShouldGenerateGridConfiguration())
				{
					yield return new FormVariable(GetVariableName("GridMetadataColumn"));
					yield return new FormVariable(GetVariableName("GridMetadataActionGroup"));
					yield return new FormVariable(GetVariableName("GridMetadata"));
					yield return new FormVariable(GetVariableName("GridMetadataColumnGroup"));
				}

				// With conditional row classes, three ColumnClass entries are added for the
				// alternate, condition and otherwise values. Without them, a single entry carries
				// the designer's StyleClass with the prefix "StyleClass:".
				if (ApplyConditionalRowClasses())
				{
					if (HasConditionalRowClasses())
					{
						yield return new FormVariable("&" + GetVariableName("ItemSelected") + ".ColumnClass", "&DSCBasic_ALTERNATE", false);
						yield return new FormVariable("&" + GetVariableName("ItemSelected") + ".ColumnClass", "&ConditionalRowClassCondition", false);
						yield return new FormVariable("&" + GetVariableName("ItemSelected") + ".ColumnClass", "&ConditionalRowClassOtherwise", false);
					} else {
						yield return new FormVariable("&" + GetVariableName("ItemSelected") + ".ColumnClass", "StyleClass:" + ((WebPanelDesignerSettings)((FormDesignerPart)PartOf).GetSettingsProperties<WebPanelDesignerSettings>()).StyleClass, false);
					}
				}

				// Row selection needs SelectedColumnOrder in addition to the ItemSelected column
				// class entries above.
				if (ShouldIncludeRowSelection())
				{
					yield return new FormVariable(GetVariableName("SelectedColumnOrder"));
				}
			}
		}

		// Returns true at the first match found. Row classes are checked first, then cell classes
		// on attribute, visible variable and SDT variable columns. Hidden variables are skipped,
		// and action columns are not checked, so a grid whose only conditional classes sit on
		// actions returns false.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool HasConditionalRowOrCellClasses(GridColumnsNode cols)
		{
			if (HasConditionalRowClasses())
			{
				return true;
			}
			foreach (var item in cols.Children)
			{
				var colOrAct = item;
				if (colOrAct is AttributeNode attr && attr.ConditionalCellClasses != null && !attr.ConditionalCellClasses.ConditionalClasses.IsEmpty())
				{
					return true;
				}
				if (colOrAct is VariableNode var && !var.IsHidden && var.ConditionalCellClasses != null && !var.ConditionalCellClasses.ConditionalClasses.IsEmpty())
				{
					return true;
				}
				if (colOrAct is SDTVariableNode sdtVar && sdtVar.ConditionalCellClasses != null && !sdtVar.ConditionalCellClasses.ConditionalClasses.IsEmpty())
				{
					return true;
				}
			}
			return false;
		}

		// Each link in the chain is checked for null, so a missing ConditionalRowClasses object
		// and an empty class list both count as having no row classes.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool HasConditionalRowClasses()
		{
			return ConditionalRowClasses != null && ConditionalRowClasses.ConditionalClasses != null && !ConditionalRowClasses.ConditionalClasses.IsEmpty();
		}

		// Yields candidates in a fixed order: attributes, variables, SDT variables, action groups,
		// then actions. The SDT variables come from GridSDTVariables rather than from GridColumns.
		// A node that does not implement ICustomizableColumn is skipped without an error.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override IEnumerable<CommonGenerationHelpers.ICustomizableColumn> GetRuntimeColumnSelectionColumns()
		{
			foreach (var item in GridColumns.GetChildrenByType<AttributeNode>())
			{
				AttributeNode attNode = item;
				KBAttribute kBAttribute = attNode.GetKBAttribute();
				// Foreign key attributes are left out of the columns the user can select at
				// runtime.
				if ((kBAttribute != null) && kBAttribute.IsForeignKey)
				{
					continue;
				}
				// The comparison is an exact, case-sensitive string match, so only the value
				// "False" hides the attribute; "false", an empty string and null all keep it.
				if (attNode.GetPropertyValueStr("IsOutputWebControl") == "False")
				{
					continue;
				}
				var itemGeneric = attNode as CommonGenerationHelpers.ICustomizableColumn;
				if (itemGeneric != null)
				{
					yield return itemGeneric;
				}
			}
			foreach (var item in GridColumns.GetChildrenByType<VariableNode>())
			{
				VariableNode variable = item;
				CommonGenerationHelpers.ICustomizableColumn itemGeneric = variable as CommonGenerationHelpers.ICustomizableColumn;
				if (itemGeneric != null)
				{
					yield return itemGeneric;
				}
			}
			foreach (var item in GridSDTVariables.OfType<SDTVariableNode>())
			{
				SDTVariableNode variable = item;
				CommonGenerationHelpers.ICustomizableColumn itemGeneric = variable as CommonGenerationHelpers.ICustomizableColumn;
				if (itemGeneric != null)
				{
					yield return itemGeneric;
				}
			}
			foreach (var item in GridColumns.GetChildrenByType<ActionGroupNode>())
			{
				ActionGroupNode variable = item;
				CommonGenerationHelpers.ICustomizableColumn itemGeneric = variable as CommonGenerationHelpers.ICustomizableColumn;
				if (itemGeneric != null)
				{
					yield return itemGeneric;
				}
			}
			foreach (var item in GridColumns.GetChildrenByType<ActionNode>())
			{
				ActionNode variable = item;
				CommonGenerationHelpers.ICustomizableColumn itemGeneric = variable as CommonGenerationHelpers.ICustomizableColumn;
				if (itemGeneric != null)
				{
					yield return itemGeneric;
				}
			}
		}

		// Uses the FreezeColumnTitlesControlContainer key from the ControlDef above, whose
		// template is "FreezeColumnTitlesContainer_{InternalName}".
		public override string FreezeGridColumnTitles
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetControlName("FreezeColumnTitlesControlContainer");
			}
		}

		public override string FreezeGridColumnTitleVariableName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetVariableName("FreezeColumnTitles");
			}
		}

		// Both conditions must hold: the web form must use the design-time generator, and the grid
		// must be WithBaseTable or WithoutBaseTableForEachInfered. For example, a WithoutBaseTable
		// grid on a design-time form is not exportable.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsExportSupported()
		{
			return WebFormHelper.GetWebFormGenerationMode(this.WebForm()) == WebFormGenerators_Enum.DesignTimeGenerator
				&& (this.GridType == BaseGridNode.GridType_Enum.WithBaseTable || this.GridType == BaseGridNode.GridType_Enum.WithoutBaseTableForEachInfered);
		}

		// Flattens the objects generated by every registered export generator into one sequence,
		// keeping the order of ExportGenerators.List.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<IObjectGenerator> GetObjectGenerators()
		{
			return ExportGenerators.List.SelectMany(ie => ie.GetGeneratedObjects());
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public IBaseReportHelper GetReportHelper(Jalnora.SELDAZO.Common.Report.ReportTypes exportAction)
		{
			ImportExportGenerator exporter = ExportGenerators[exportAction];
			return exporter == null ? null : exporter.BaseReportHelper;
		}

		// The lines are written in this order: the order-by assignment, the call to the grid
		// configuration subroutine, the conditional class setup, then the freeze titles code. Any
		// of them can be absent, depending on its own check.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
		{
			if (ShouldGenerateOrderByUserControl())
			{
				// Copies the current OrderedBy value into SelectedOrderBy, so the order-by control
				// shows the ordering in effect when the grid refreshes.
				sb.AppendLine("&" + GetVariableName("SelectedOrderBy") + " = &" + GetVariableName("OrderedBy"));
			}
			if (ShouldGenerateGridConfiguration())
			{
				sb.AppendLine("Do " + GetMethodName("ApplyGridConfiguration"));
			}
			AppendConditionalRowClassesInitializationCode(sb);

			AppendFreezeGridColumnTitlesCode(sb);
		}

		// Writes nothing at all unless the grid has row classes or some attribute, visible
		// variable or SDT variable column has cell classes. After that test passes, action and
		// action group columns also get their setup code.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendConditionalRowClassesInitializationCode(StringBuilder sb)
		{
			GridColumnsNode cols = GetChildByType<GridColumnsNode>();

			if (!HasConditionalRowOrCellClasses(cols))
			{
				return;
			}

			// With row selection, the ItemSelected column header takes the designer StyleClass,
			// while its cell classes are set elsewhere.
			if (ShouldIncludeRowSelection())
			{
				sb.AppendLine("&" + GetVariableName("ItemSelected") + ".ColumnHeaderClass = StyleClass:" + ((WebPanelDesignerSettings)((FormDesignerPart)PartOf).GetSettingsProperties<WebPanelDesignerSettings>()).StyleClass);
			}

			// Row and cell class for columns
			foreach (var item in cols.GetChildrenByType<AttributeNode>())
			{
				AttributeNode colattr = item;
				colattr.AppendConditionalClassesInitializationCode(sb);
			}
			foreach (var item in cols.GetChildrenByType<VariableNode>())
			{
				VariableNode varcol = item;
				varcol.AppendConditionalClassesInitializationCode(sb);
			}
			foreach (var item in cols.GetChildrenByType<SDTVariableNode>())
			{
				SDTVariableNode sdtvarcol = item;
				sdtvarcol.AppendConditionalClassesInitializationCode(sb);
			}
			foreach (var item in cols.GetChildrenByType<ActionNode>())
			{
				ActionNode actcol = item;
				actcol.AppendConditionalClassesInitializationCode(sb);
			}
			foreach (var item in cols.GetChildrenByType<ActionGroupNode>())
			{
				ActionGroupNode actgrpcol = item;
				actgrpcol.AppendConditionalClassesInitializationCode(sb);
			}
		}

		// Builds a generated expression for the ItemSelected column class from the designer
		// StyleClass and an optional rowClass. For example, StyleClass "Grid" with rowClass "Odd"
		// gives ToLiteral("Grid") + !" " + ToLiteral("Odd"). With an empty rowClass only the
		// StyleClass literal remains and no separator is added.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendChildConditionalClassCodeForRowClass(StringBuilder sb, string rowClass)
		{
			// row selection
			if (ShouldIncludeRowSelection())
			{
				List<string> selectedRowClasses = new List<string>();
				selectedRowClasses.Add(((WebPanelDesignerSettings)((FormDesignerPart)PartOf).GetSettingsProperties<WebPanelDesignerSettings>()).StyleClass);
				if (!string.IsNullOrEmpty(rowClass))
				{
					selectedRowClasses.Add(rowClass);
				}
				// Each class becomes a literal through StringExpressions.ToLiteral, and the
				// literals are joined with a concatenation of a space literal, so the generated
				// code separates the class names with a space.
				string selectedRowClass = string.Join(" + !\" \" + ", selectedRowClasses.Select(i => StringExpressions.ToLiteral(i)).ToArray());
				sb.AppendLine("&" + GetVariableName("ItemSelected") + ".ColumnClass = " + selectedRowClass);
			}

			// Unlike the setup method, this takes action groups before actions. It reads
			// attributes, variables and SDT variables from the GridAttributes, GridVariables and
			// GridSDTVariables collections rather than from the columns node.
			GridColumnsNode cols = GetChildByType<GridColumnsNode>();
			foreach (var item in cols.GetChildrenByType<ActionGroupNode>())
			{
				ActionGroupNode actgrpcol = item;
				actgrpcol.AppendConditionalClassCodeForRowClass(sb, rowClass);
			}
			foreach (var item in cols.GetChildrenByType<ActionNode>())
			{
				ActionNode actcol = item;
				actcol.AppendConditionalClassCodeForRowClass(sb, rowClass);
			}
			foreach (var item in GridAttributes.OfType<AttributeNode>())
			{
				AttributeNode colattr = item;
				colattr.AppendConditionalClassCodeForRowClass(sb, rowClass);
			}
			foreach (var item in GridVariables.OfType<VariableNode>())
			{
				VariableNode varcol = item;
				varcol.AppendConditionalClassCodeForRowClass(sb, rowClass);
			}
			foreach (var item in GridSDTVariables.OfType<SDTVariableNode>())
			{
				SDTVariableNode sdtvarcol = item;
				sdtvarcol.AppendConditionalClassCodeForRowClass(sb, rowClass);
			}
		}

		// Writes two lines for the ItemSelected column: TitleFormat first, then a Title holding an
		// HTML checkbox named allbox. The checkbox's onClick calls checkallgrid with the event and
		// the quoted variable name.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void GenerateDeprecatedCheckAllCode(StringBuilder sb)
		{
			sb.AppendLine(string.Format("&{0}.TitleFormat = 1", GetVariableName("ItemSelected")));
			// {0} is the ItemSelected variable name, quoted as !"'name'" inside the generated
			// string concatenation. {1} always receives an empty string, so the checkbox's class
			// attribute is written empty.
			sb.AppendLine(string.Format("&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'", GetVariableName("ItemSelected"), ""));
		}
	}
}
