/*
 * Builds the designer node for a web panel grid and writes generated procedural code for it into
 * StringBuilder buffers. When settings are saved, the grid's configuration is loaded, each
 * hideable column's visibility flag is copied into the configuration's column list, and the
 * configuration is saved again. The hideable columns are the grid's attribute, variable and SDT
 * variable children that pass the filters in ShouldGenerateRuntimeColumnSelection. Several
 * properties expose children found by paths under Columns, and the load code emits Case blocks for
 * conditional row classes.
 */
using System.Collections.Generic;
using System.Linq;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Collections;
using Jalnora.Common.Helpers;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.GXPatterns.Model;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using System.Text;
using Jalnora.Common.Helpers.Structure;
using System;
using Jalnora.Architecture.Common.Events;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each MethodDef, ControlDef and VariableDef pairs a definition key with a name template in
	// which {InternalName} is replaced by the grid's name. The keys match those passed to
	// GetVariableNameByDefinition and GetMethodNameByDefinition below, such as FreezeColumnTitles
	// and SelectedOrderBy.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof (Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ToggleContentView_{InternalName}'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "{InternalName}.OnLineActivate", true)]
	[ControlDef("SelectColumns", ControlType_Enum.Declaration, ControlVisibilityType_Enum.Public, "SELDAZOSelectColumns{InternalName}", false)]
	[ControlDef("ExtendedGridUC", ControlType_Enum.Declaration, ControlVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef("ExportToCsvControl", ControlType_Enum.Declaration, ControlVisibilityType_Enum.Public, "ExportToCsv_{InternalName}", false)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.Declaration, ControlVisibilityType_Enum.Public, "ImportFromCsvControl_{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.Declaration, ControlVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef("ExportControl", ControlType_Enum.Declaration, ControlVisibilityType_Enum.Public, "Export_{InternalName}", false)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'Export_{InternalName}'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ImportFromCsv_{InternalName}'", true)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ExportToCsv_{InternalName}'", true)]
	[MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_SelectColumns({InternalName})'", true)]
	[VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Public, "SelectedColumnOrder_{InternalName}", true)]
	[VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Public, "GridMetadataActionGroup_{InternalName}", true)]
	[VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Public, "GridMetadataColumnGroup_{InternalName}", true)]
	[VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Public, "GridMetadataColumn_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Public, "GridOrders_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Public, "GridOrder_{InternalName}", true)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.Declaration, ControlVisibilityType_Enum.Public, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.Declaration, ControlVisibilityType_Enum.Public, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Public, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridMetadata", VariableVisibilityType_Enum.Public, "GridMetadata_{InternalName}", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Public, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Public, "ExcelFileName_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Public, "ExcelErr_{InternalName}", true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, Common.Interop.IGenerateObject, IVariablesDefinitionGenerator
	{
		/// <summary>
		/// Saves grid configuration
		/// </summary>
		/// <param name="sb">Destination code</param>
		protected override void AppendSpecificSaveSettingsCode(StringBuilder sb)
		{
			// The base code is written first, so every line below comes after it in the generated
			// routine.
			base.AppendSpecificSaveSettingsCode(sb);

			// The configuration and column variables belong to the root form rather than to the
			// grid. The `as` cast gives null if the root is not a WebFormNode.
			WebFormNode rootElement = FormDesignerPart.RootElement as WebFormNode;

			// The emitted order matters: the configuration is loaded, its columns and freeze flag
			// are updated, and only then is it saved.
			if (this.ShouldGenerateGridConfiguration())
			{
				if (this.ShouldGenerateAllowRuntimeColumnSelection())
				{
					// The available-columns routine is called before the configuration is loaded.
					sb.AppendLine(string.Format("Do {0}", this.GetMethodNameByDefinition("LoadAvailableColumns")));
				}
				// {1} becomes a string literal with the grid's name and {0} the root's
				// configuration variable. For a grid named Orders and a variable resolving to
				// GridConfig, the output is SELDAZOLoadGridConfiguration.Call(&Pgmname, !"Orders",
				// &GridConfig).
				sb.AppendLine(string.Format("SELDAZOLoadGridConfiguration.Call(&Pgmname, !\"{1}\", &{0})", rootElement.GetVariableNameByDefinition("GridConfiguration"), this.InternalName));

				if (this.GetAllowRuntimeColumnSelectionValue())
				{
					IEnumerable<AttributeNode> hideableAtts;
					IEnumerable<VariableNode> hideableVars;
					IEnumerable<SDTVariableNode> hideableSDTVars;
					// The loop is emitted only when at least one of the three filtered sequences
					// has an item, so a grid without hideable columns gets no empty For block.
					if (this.ShouldGenerateRuntimeColumnSelection(out hideableAtts, out hideableVars, out hideableSDTVars))
					{
						// Each stored column is visited once, and the Do Case chooses whose
						// visibility variable to copy into it.
						sb.AppendLine(string.Format("For &{1} In &{0}.GridColumns", rootElement.GetVariableNameByDefinition("GridConfiguration"), rootElement.GetVariableNameByDefinition("GridColumn")));
						sb.AppendLine("\tDo Case");

						foreach (AttributeNode att in hideableAtts)
						{
							// The column kinds are told apart by the key format. An attribute
							// CustomerName matches "CustomerName".
							sb.AppendLine(string.Format("\tCase &{1}.AttributeName = !\"{0}\"", att.Name, rootElement.GetVariableNameByDefinition("GridColumn")));
							sb.AppendLine(string.Format("\t\t&{1}.ShowAttribute = &{0}", att.GetVariableNameByDefinition("IsVisibleVariable"), rootElement.GetVariableNameByDefinition("GridColumn")));
						}

						foreach (VariableNode var in hideableVars)
						{
							// A variable Total matches "&Total", with the ampersand inside the
							// literal.
							sb.AppendLine(string.Format("\tCase &{1}.AttributeName = !\"&{0}\"", var.Name, rootElement.GetVariableNameByDefinition("GridColumn")));
							sb.AppendLine(string.Format("\t\t&{1}.ShowAttribute = &{0}", var.GetVariableNameByDefinition("IsVisibleVariable"), rootElement.GetVariableNameByDefinition("GridColumn")));
						}

						foreach (SDTVariableNode sdtvar in hideableSDTVars)
						{
							// An SDT variable Items matches "SDT:Items", and its flag comes from
							// the IsVisibleSDTVariable definition rather than IsVisibleVariable.
							sb.AppendLine(string.Format("\tCase &{1}.AttributeName = !\"SDT:{0}\"", sdtvar.Name, rootElement.GetVariableNameByDefinition("GridColumn")));
							sb.AppendLine(string.Format("\t\t&{1}.ShowAttribute = &{0}", sdtvar.GetVariableNameByDefinition("IsVisibleSDTVariable"), rootElement.GetVariableNameByDefinition("GridColumn")));
						}

						sb.AppendLine("\t\tEndCase");
						sb.AppendLine("EndFor");
					}
				}

				// The freeze setting is written into the configuration only when the grid enables
				// it. Otherwise the configuration keeps whatever was loaded.
				if (FreezeColumnTitles == Common.FreezeColumnTitlesEnum.Enabled)
					sb.AppendLine(string.Format("&{0}.FreezeColumnTitles = &{1}", rootElement.GetVariableNameByDefinition("GridConfiguration"), this.GetVariableNameByDefinition("FreezeColumnTitles")));

				// The configuration is saved under the same program name and grid-name key that
				// were used to load it.
				sb.AppendLine(string.Format("SELDAZOSaveGridConfiguration.Call(&Pgmname, !\"{1}\",&{0}, True)", rootElement.GetVariableNameByDefinition("GridConfiguration"), this.InternalName));
			}

			if (this.ShouldGenerateOrderByUserControl())
			{
				if (this.ShouldGenerateOrderByUI())
				{
					// The order chosen in the grid settings is copied into the variable that holds
					// the selected order.
					sb.AppendLine(string.Format("&{0} = &{1}", this.GetVariableNameByDefinition("SelectedOrderBy"), this.GetVariableNameByDefinition("GridSettingsOrderedBy")));
				}
			}
		}

		// Returns whether any column can be hidden at run time, and hands the three filtered
		// sequences back through the out parameters. The queries are deferred, so their filters
		// run again each time a caller enumerates them, as AppendSpecificSaveSettingsCode does
		// after this check.
		public bool ShouldGenerateRuntimeColumnSelection(out IEnumerable<AttributeNode> hideableAtts, out IEnumerable<VariableNode> hideableVars, out IEnumerable<SDTVariableNode> hideableSDTVars)
		{
			// When RuntimeColumnSelection is All, log-responsible columns qualify along with the
			// others. Otherwise only columns that are not log-responsible qualify.
			bool hideLogColumns = this.RuntimeColumnSelection == Common.RuntimeColumnSelectionEnum.All;

			// Mandatory attributes never qualify. Log-responsible attributes qualify only when
			// RuntimeColumnSelection is All.
			hideableAtts = from att in GetChildByType<GridColumnsNode>().GetChildrenByType<AttributeNode>()
						   where (hideLogColumns || Utilities.GetAttributeIsLogResponsible(att) == false) &&
						   Utilities.GetAttributeIsMandatory(att) == false
						   select att;

			// Variables have the same rules as attributes, and standard variables are also
			// excluded.
			hideableVars = from var in GetChildByType<GridColumnsNode>().GetChildrenByType<VariableNode>()
						   where Utilities.GetVariableIsStandard(var) == false &&
						   (hideLogColumns || Utilities.GetVariableIsLogResponsible(var) == false) &&
						   Utilities.GetVariableIsMandatory(var) == false
						   select var;

			// For SDT variables only the standard and mandatory checks apply, and log
			// responsibility is not considered.
			hideableSDTVars = from var in GetChildByType<GridColumnsNode>().GetChildrenByType<SDTVariableNode>()
							  where Utilities.GetSDTVariableIsStandard(var) == false &&
							  Utilities.GetSDTVariableIsMandatory(var) == false
							  select var;

			// The || short-circuits, so the later sequences are not enumerated once an earlier one
			// is found to be non-empty.
			return !Jalnora.Common.Collections.Enumerable.IsEmpty<SDTVariableNode>(hideableSDTVars) || !Jalnora.Common.Collections.Enumerable.IsEmpty<VariableNode>(hideableVars) || !Jalnora.Common.Collections.Enumerable.IsEmpty<AttributeNode>(hideableAtts);
		}
		/// <summary>
		/// Generates the combo's actions
		/// </summary>
		/// <param name="sb">Destination code</param>
		internal override void LoadComboActions(StringBuilder sb)
		{
			// Only action groups under Columns that implement IInitialize contribute. Each one is
			// initialized for the Load event with an empty string argument.
			foreach (IInitialize action in SelectElements<ActionGroupNode> ("Columns/ActionGroup").OfType<IInitialize> () )
			{
				// Each group's initialization text becomes its own line in the output.
				sb.AppendLine (action.Initialize (string.Empty, Event_Type.Load));
			}
		}

		/// <summary>
		/// Gets Multirow SDT variables
		/// </summary>
		/// <returns>Collection of Multirow SDT variables</returns>
		internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
		{
			// The iterator is lazy. A variable is yielded only when its data type node is an
			// SDTVariableNode that reports itself as multirow, and any other variable is skipped.
			foreach (VariableNode gridVariable in this.GridVariables)
			{
				SDTVariableNode sdtVariable = gridVariable.GetVariableDataTypeNode() as SDTVariableNode;
				if (sdtVariable != null && sdtVariable.IsMultirow())
				{
					yield return gridVariable;
				}
			}
		}

		// Each access runs the path selection again and returns a newly created collection. Adding
		// to the result does not change the grid's children.
		internal override BaseCollection<IGridVariableNode> GridVariables
		{
			get
			{
				BaseCollection<IGridVariableNode> variables = new BaseCollection<IGridVariableNode>();

				// OfType keeps only the VariableNode items that the selection returns.
				foreach (VariableNode var in SelectElements<VariableNode>("Columns/Variable").OfType<VariableNode>())
				{
					variables.Add(var);
				}

				return variables;
			}
		}

		internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables
		{
			get
			{
				BaseCollection<IGridSDTVariableNode> variables = new BaseCollection<IGridSDTVariableNode>();

				foreach (SDTVariableNode var in SelectElements<SDTVariableNode>("Columns/SDTVariable"))
				{
					variables.Add(var);
				}

				return variables;
			}
		}

		internal override BaseCollection<IGridAttributeNode> GridAttributes
		{
			get
			{
				BaseCollection<IGridAttributeNode> atts = new BaseCollection<IGridAttributeNode>();

				foreach (AttributeNode att in SelectElements<AttributeNode>("Columns/Attribute"))
				{
					atts.Add(att);
				}

				return atts;
			}
		}

		internal override BaseCollection<IInitialize> InGridActions
		{
			get
			{
				BaseCollection<IInitialize> initializables = new BaseCollection<IInitialize>();
				// With the KB_Default generator, an action group counts as one item. With any
				// other generator, the individual actions inside each group are taken instead.
				if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.KB_Default)
				{
					initializables.AddRange(SelectElements<IInitialize>("Columns/Action | Columns/ActionGroup"));
				}
				else
				{
					initializables.AddRange(SelectElements<IInitialize>("Columns/Action | Columns/ActionGroup/Action"));
				}
				return initializables;
			}
		}


		/// <summary>
		/// Indicates if the grid handles the order selection
		/// </summary>
		internal override bool HandlesOrderSelectionInGrid()
		{
			// This grid always reports that it handles order selection itself.
			return true;
		}

		/// <summary>
		/// Appends the specific code for row painting
		/// </summary>
		/// <param name="sb">Destination code</param>
		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{
			GridColumnsNode columns = GetChildByType<GridColumnsNode>();
			// Nothing is emitted unless the row or any column has conditional classes.
			if (HasConditionalRowOrCellClasses(columns))
			{
				// With row conditions, the output is a Case for each condition, then an Otherwise,
				// then EndCase.
				if (HasConditionalRowClasses())
				{
					// CASE for row classes
					sb.AppendLine("Do Case");
					foreach (ConditionalThemeClass conditionalClass in ConditionalRowClasses.ConditionalClasses)
					{
						// The condition's raw text is used verbatim as the Case expression.
						sb.AppendLine("Case " + conditionalClass.RawString);
						AppendChildConditionalClassCodeForRowClass(sb, conditionalClass.RawString);
					}
					sb.AppendLine("Otherwise");
					// Passing null stands for "no row condition", both in the Otherwise branch and
					// when there are no row conditions at all.
					AppendChildConditionalClassCodeForRowClass(sb, null);
					sb.AppendLine("EndCase");
				}
				else
				{
					// No conditional rows
					AppendChildConditionalClassCodeForRowClass(sb, null);
				}
			}
		}
	}

}
