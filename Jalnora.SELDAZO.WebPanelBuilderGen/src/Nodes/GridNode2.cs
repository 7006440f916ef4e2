/*
 * Generates source text into StringBuilders for a grid node. The save-settings step loads the
 * grid's stored configuration, writes each hideable column's visibility flag and the freeze-titles
 * setting into it, and then saves it again. ShouldGenerateRuntimeColumnSelection supplies the
 * hideable columns that this step walks over. The load step emits Case branches for conditional
 * row classes. The collection properties gather the grid's column children through path
 * expressions such as "Columns/Variable", and base-class code consumes those collections.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each VariableDef, ControlDef and MethodDef maps a logical name to a generated-name template
	// containing {InternalName}, which keeps names for several grids on one form apart. OrderByUC
	// and ExtendedGridUC share the template "ExtendedGridUC_{InternalName}", so both refer to the
	// same generated name.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	[VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.ChildOwnerVariable, "SelectedColumnOrder_{InternalName}", true)]
	[VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.ChildOwnerVariable, "GridMetadataActionGroup_{InternalName}", true)]
	[VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.ChildOwnerVariable, "GridMetadataColumnGroup_{InternalName}", true)]
	[VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.ChildOwnerVariable, "GridMetadataColumn_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.ChildOwnerVariable, "GridOrders_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.ChildOwnerVariable, "GridOrder_{InternalName}", true)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.ClientBehaviorProperty, ControlVisibilityType_Enum.ChildOwnerVisible, "ColumnFilterSections_{InternalName}", false)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Designer, MethodVisibilityType_Enum.Public, "'ToggleContentView_{InternalName}'", true)]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.ClientBehaviorProperty, ControlVisibilityType_Enum.ChildOwnerVisible, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.ChildOwnerVariable, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridMetadata", VariableVisibilityType_Enum.ChildOwnerVariable, "GridMetadata_{InternalName}", true)]
	[ControlDef("SelectColumns", ControlType_Enum.ClientBehaviorProperty, ControlVisibilityType_Enum.ChildOwnerVisible, "SELDAZOSelectColumns{InternalName}", false)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Cs, MethodVisibilityType_Enum.Private, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Designer, MethodVisibilityType_Enum.ChildBehavior, "{InternalName}.OnLineActivate", true)]
	[ControlDef("ExtendedGridUC", ControlType_Enum.ClientBehaviorProperty, ControlVisibilityType_Enum.ChildOwnerVisible, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef("ExportToCsvControl", ControlType_Enum.ClientBehaviorProperty, ControlVisibilityType_Enum.ChildOwnerVisible, "ExportToCsv_{InternalName}", false)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.ClientBehaviorProperty, ControlVisibilityType_Enum.ChildOwnerVisible, "ImportFromCsvControl_{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.ClientBehaviorProperty, ControlVisibilityType_Enum.ChildOwnerVisible, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef("ExportControl", ControlType_Enum.ClientBehaviorProperty, ControlVisibilityType_Enum.ChildOwnerVisible, "Export_{InternalName}", false)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.ChildOwnerVariable, "ExcelFileName_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.ChildOwnerVariable, "ExcelErr_{InternalName}", true)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Cs, MethodVisibilityType_Enum.ChildBehavior, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Designer, MethodVisibilityType_Enum.ChildBehavior, "'Export_{InternalName}'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Designer, MethodVisibilityType_Enum.ChildBehavior, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("ImportFromCsv", MethodType_Enum.Designer, MethodVisibilityType_Enum.ChildBehavior, "'ImportFromCsv_{InternalName}'", true)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Designer, MethodVisibilityType_Enum.ChildBehavior, "'ExportToCsv_{InternalName}'", true)]
	[MethodDef("ColumnOrderChanged", MethodType_Enum.Designer, MethodVisibilityType_Enum.ChildBehavior, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Cs, MethodVisibilityType_Enum.ChildBehavior, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Cs, MethodVisibilityType_Enum.ChildBehavior, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Designer, MethodVisibilityType_Enum.ChildBehavior, "'E_SelectColumns({InternalName})'", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.ChildOwnerVariable, "FreezeColumnTitles_{InternalName}", true)]
	public partial class GridNode : BaseGridNode, IVariablesGenerator, Common.IGrid, IStandardActionsSecurity, Common.Interop.IGenerateObject, IVariablesDefinitionGenerator
	{
		// Appends grid-specific statements to the generated save-settings routine. The
		// configuration block is emitted only when ShouldGenerateGridConfiguration is true. The
		// order-by assignment at the end is decided independently of that block.
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void AppendSpecificSaveSettingsCode(StringBuilder sb)
		{
			// The base class writes its statements first, so everything below follows them in the
			// generated code.
			base.AppendSpecificSaveSettingsCode(sb);
			if (ShouldGenerateGridConfiguration())
			{
				// The form root supplies the generated names of the shared GridConfiguration and
				// GridColumn variables used in every emitted line below.
				WebFormNode webform = base.FormDesignerPart.RootElement as WebFormNode;
				// Emitting the LoadAvailableColumns call before the configuration load means the
				// available columns are populated first in the generated routine.
				if (ShouldGenerateAllowRuntimeColumnSelection())
				{
					// Load the available columns
					sb.AppendLine(string.Concat("Do ", GetMethodName("LoadAvailableColumns")));
				}

				// load grid configuration from grid
				sb.AppendLine(String.Format("SELDAZOLoadGridConfiguration.Call(&Pgmname, !\"{1}\", &{0})", webform.GetVariableName("GridConfiguration"), this.ControlName));

				IEnumerable<AttributeNode> hideableAtts;
				IEnumerable<VariableNode> hideableVars;
				IEnumerable<SDTVariableNode> hideableSDTVars;
				// Because && short-circuits, ShouldGenerateRuntimeColumnSelection is not called
				// when runtime selection is off, and the out sequences are then left unused. The
				// loop is emitted only when at least one hideable column exists.
				if (GetAllowRuntimeColumnSelectionValue() && ShouldGenerateRuntimeColumnSelection(out hideableAtts, out hideableVars, out hideableSDTVars))
				{
					// The generated loop visits every column in the loaded configuration and
					// copies the matching visibility variable into its ShowAttribute.
					sb.AppendLine(String.Format("For &{0} In &{1}", webform.GetVariableName("GridColumn"), String.Concat(webform.GetVariableName("GridConfiguration"), ".GridColumns")));
					sb.AppendLine("\tDo Case");
					foreach (AttributeNode att in hideableAtts)
					{
						// Each kind of column is matched by a different key form. Attribute
						// "Price" is matched as "Price", variable "Total" as "&Total", and SDT
						// variable "Item" as "SDT:Item", so names shared between kinds do not
						// collide.
						sb.AppendLine(String.Format("\tCase &{1}.AttributeName = !\"{0}\"", att.Name, webform.GetVariableName("GridColumn")));
						sb.AppendLine(String.Format("\t\t&{1}.ShowAttribute = &{0}", att.GetVariableName("IsVisibleVariable"), webform.GetVariableName("GridColumn")));
					}
					foreach (VariableNode var in hideableVars)
					{
						sb.AppendLine(String.Format("\tCase &{1}.AttributeName = !\"&{0}\"", var.Name, webform.GetVariableName("GridColumn")));
						sb.AppendLine(String.Format("\t\t&{1}.ShowAttribute = &{0}", var.GetVariableName("IsVisibleVariable"), webform.GetVariableName("GridColumn")));
					}
					foreach (SDTVariableNode var in hideableSDTVars)
					{
						sb.AppendLine(String.Format("\tCase &{1}.AttributeName = !\"SDT:{0}\"", var.Name, webform.GetVariableName("GridColumn")));
						// SDT columns read the IsVisibleSDTVariable name, while attributes and
						// variables read IsVisibleVariable.
						sb.AppendLine(String.Format("\t\t&{1}.ShowAttribute = &{0}", var.GetVariableName("IsVisibleSDTVariable"), webform.GetVariableName("GridColumn")));
					}
					sb.AppendLine("\t\tEndCase");
					sb.AppendLine("EndFor");
				}

				// Only the TopFixedRow option writes the freeze value into the configuration.
				// Other values leave whatever the loaded configuration held.
				if (FreezeColumnTitles == FreezeColumnTitlesEnum.TopFixedRow)
				{
					sb.AppendLine(String.Concat("&", webform.GetVariableName("GridConfiguration"), ".FreezeColumnTitles = &", GetLiteral<object>("FreezeColumnTitles")));
				}

				// save grid configuration to grid
				sb.AppendLine(String.Format("SELDAZOSaveGridConfiguration.Call(&Pgmname, !\"{1}\",&{0}, True)", webform.GetVariableName("GridConfiguration"), this.ControlName));
			}
			// Copies the grid-settings ordering into the SelectedOrderBy variable, but only when
			// both the order-by user control and its UI are generated.
			if (ShouldGenerateOrderByUserControl() && ShouldGenerateOrderByUI())
			{
				sb.AppendLine(String.Concat("&", GetLiteral<object>("SelectedOrderBy"), " = &", GetLiteral<object>("GridSettingsOrderedBy")));
			}
		}

		// Builds three deferred LINQ sequences over the GridColumnsNode children. They are not
		// materialized, so each IsEmpty check here and each later foreach by the caller runs the
		// filters again. A variable qualifies only if it does not support multiple values. The
		// method returns true when any one of the three sequences has an element.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool ShouldGenerateRuntimeColumnSelection(out IEnumerable<AttributeNode> hideableAtts, out IEnumerable<VariableNode> hideableVars, out IEnumerable<SDTVariableNode> hideableSDTVars)
		{
			hideableAtts = GetChildByType<GridColumnsNode>().GetChildrenByType<AttributeNode>().Where(att => att.ShouldGenerateColumnSelectionOption() && att.SupportsHideShow());
			hideableVars = GetChildByType<GridColumnsNode>().GetChildrenByType<VariableNode>().Where(var => var.ShouldGenerateColumnSelectionOption() && !var.SupportsMultiple() && var.SupportsHideShow());
			hideableSDTVars = GetChildByType<GridColumnsNode>().GetChildrenByType<SDTVariableNode>().Where(var => var.ShouldGenerateColumnSelectionOption() && var.SupportsHideShow());
			return !hideableAtts.IsEmpty() || !hideableVars.IsEmpty() || !hideableSDTVars.IsEmpty();
		}

		// For each ActionGroup under Columns that implements IInitialize, appends its generated
		// Load-event initialization text, in document order.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void LoadComboActions(StringBuilder sb)
		{
			foreach (IInitialize node in SelectElements<ActionGroupNode>("Columns/ActionGroup").OfType<IInitialize>())
			{
				sb.Append(node.Initialize(String.Empty, Event_Type.Load, null));
			}
		}

		// This grid contributes no multirow SDT variables. Each call returns a new empty list, so
		// callers may modify it.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
		{
			return new List<IGridVariableNode>();
		}

		// Builds a new collection on every access, so repeated reads repeat the selection and
		// changes to the result do not affect the node. OfType drops any selected element that is
		// not a VariableNode.
		internal override BaseCollection<IGridVariableNode> GridVariables
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				BaseCollection<IGridVariableNode> result = new BaseCollection<IGridVariableNode>();
				foreach (VariableNode var in SelectElements<VariableNode>("Columns/Variable").OfType<VariableNode>())
				{
					result.Add(var);
				}
				return result;
			}
		}

		// Same construction as GridVariables, for SDTVariable children of Columns.
		internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				BaseCollection<IGridSDTVariableNode> result = new BaseCollection<IGridSDTVariableNode>();
				foreach (SDTVariableNode var in SelectElements<SDTVariableNode>("Columns/SDTVariable"))
				{
					result.Add(var);
				}
				return result;
			}
		}

		// Same construction as GridVariables, for Attribute children of Columns.
		internal override BaseCollection<IGridAttributeNode> GridAttributes
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				BaseCollection<IGridAttributeNode> result = new BaseCollection<IGridAttributeNode>();
				foreach (AttributeNode var in SelectElements<AttributeNode>("Columns/Attribute"))
				{
					result.Add(var);
				}
				return result;
			}
		}

		// Which actions count as in-grid depends on the form's generator.
		internal override BaseCollection<IInitialize> InGridActions
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				BaseCollection<IInitialize> result = new BaseCollection<IInitialize>();
				WebFormNode formPart = FormDesignerPart.RootElement as WebFormNode;
				// With the Primefaces generator, whole ActionGroup nodes are returned next to
				// direct actions. Any other generator gets the individual Action nodes nested
				// inside groups instead.
				if (formPart.WebFormGenerator == WebFormGenerators_Enum.Primefaces)
				{
					result.AddRange(SelectElements<IInitialize>("Columns/Action | Columns/ActionGroup"));
				}
				else
				{
					result.AddRange(SelectElements<IInitialize>("Columns/Action | Columns/ActionGroup/Action"));
				}
				return result;
			}
		}

		// Tells the base class that this grid handles order selection itself.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override bool HandlesOrderSelectionInGrid()
		{
			return true;
		}

		// Emits row-class code into the load routine, and nothing at all when neither rows nor
		// cells have conditional classes.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{
			GridColumnsNode gridColumnsNode = GetChildByType<GridColumnsNode>();
			if (HasConditionalRowOrCellClasses(gridColumnsNode))
			{
				// Each conditional row class becomes one Case branch whose condition text is
				// copied verbatim. The child code for that branch receives the class's control
				// name.
				if (HasConditionalRowClasses())
				{
					sb.AppendLine("Do Case");
					foreach (Jalnora.SELDAZO.Common.Types.ConditionalThemeClass conditionalClass in ConditionalRowClasses.ConditionalClasses)
					{
						sb.AppendLine("Case " + conditionalClass.Condition);
						AppendChildConditionalClassCodeForRowClass(sb, conditionalClass.GetControlName());
					}

					// The Otherwise branch calls the child code with null, which is the same call
					// made without any Do Case when only cells have conditional classes. For
					// example, two row classes yield Case, Case, Otherwise, EndCase with three
					// child-code calls.
					sb.AppendLine("Otherwise");
					AppendChildConditionalClassCodeForRowClass(sb, null);
					sb.AppendLine("EndCase");
				}
				else
				{
					AppendChildConditionalClassCodeForRowClass(sb, null);
				}
			}
		}
	}
}
