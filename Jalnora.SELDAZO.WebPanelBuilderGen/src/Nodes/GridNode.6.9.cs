/*
 * GridNode describes a grid node and writes the text of generated code for it into StringBuilder
 * buffers passed in by its BaseGridNode overrides. The class attributes declare the variables,
 * controls, events and subroutines that each grid instance needs. AppendSpecificSaveSettingsCode
 * writes a load, adjust and save sequence for the grid configuration, with a per-column visibility
 * block and the chosen order. The collection properties read the attributes, variables, SDT
 * variables and actions found under the grid's "Columns" child. AppendSpecificLoadCode writes
 * per-row code that picks a theme class for each row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Descriptors;
using Artech.Common.Collections;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers.UI;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common.Layout;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;
using LanviRa;
using System.Drawing.Design;
using LanviRa.Resources;




namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Every name template in these VariableDef, ControlDef and MethodDef attributes contains
	// {InternalName}, so each declared variable, control, event and subroutine name carries the
	// grid's internal name.
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Protected, "SelectedOrderBy_{InternalName}", true)]

	[ControlDef("ImportFromCsvCtl", ControlType_Enum.UC, ControlVisibilityType_Enum.Protected, "ImportFromCsvControl_{InternalName}", false)]
	[ControlDef("ExportToCsvControl", ControlType_Enum.UC, ControlVisibilityType_Enum.Protected, "ExportToCsv_{InternalName}", false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.UC, ControlVisibilityType_Enum.Protected, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.UC, ControlVisibilityType_Enum.Protected, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.UC, ControlVisibilityType_Enum.Protected, "ExtendedGridUC_{InternalName}", false)]



	[VariableDef("GridOrder", VariableVisibilityType_Enum.Protected, "GridOrder_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Protected, "GridOrders_{InternalName}", true)]
	[ControlDef("ExportControl", ControlType_Enum.UC, ControlVisibilityType_Enum.Protected, "Export_{InternalName}", false)]
	[NodeDefinition("Grid", false, @"LanviRa.Resources.Icons, Grid", typeof(Icons),
		InternalNameVisible = true,
		InternalNameDescription = @"Name",
		CaptionProperties = "InternalName",
		ManagesChildrenSet = true
	)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Protected, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDef("GridMetadata", VariableVisibilityType_Enum.Protected, "GridMetadata_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Protected, "ExcelFileName_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Protected, "ExcelErr_{InternalName}", true)]

	[VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Protected, "GridMetadataColumnGroup_{InternalName}", true)]
	[VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Protected, "SelectedColumnOrder_{InternalName}", true)]
	[VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Protected, "GridMetadataColumn_{InternalName}", true)]
	[VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Protected, "GridMetadataActionGroup_{InternalName}", true)]


	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'Export_{InternalName}'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'ExportToCsv_{InternalName}'", true)]
	[ControlDef("SelectColumns", ControlType_Enum.UC, ControlVisibilityType_Enum.Protected, "K2BSelectColumns{InternalName}", false)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ToggleContentView_{InternalName}'", true)]
	[MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'ImportFromCsv_{InternalName}'", true)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, @"{InternalName}.OnLineActivate",true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'E_HideShowColumns({InternalName})'", true)]
	[ControlDef("ExtendedGridUC", ControlType_Enum.UC, ControlVisibilityType_Enum.Protected, "ExtendedGridUC_{InternalName}", false)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
	{

		protected override void AppendSpecificSaveSettingsCode(StringBuilder sb)
		{
			// The base save-settings code is written first, so everything appended below comes
			// after it in the output.
			base.AppendSpecificSaveSettingsCode(sb);
			if (ShouldGenerateGridConfiguration())
			{
				// The form root is cast with as, and its GridConfiguration and GridColumn property
				// values supply the variable names used in the emitted statements.
				WebFormNode webForm = base.FormDesignerPart.RootElement as WebFormNode;
				if (ShouldGenerateAllowRuntimeColumnSelection())
				{
					// When it is emitted, this call comes before the configuration load that
					// follows.
					sb.AppendLine("Do " + this.GetMethodName("LoadAvailableColumns"));
				}
				// The configuration is loaded into the form's configuration variable first, then
				// the statements below change it, and the save call at the end writes it back
				// under the same key from GetSavedSettingsKey.
				sb.AppendLine(String.Format("K2BLoadGridConfiguration.Call(&Pgmname, !\"{1}\", &{0})", 
					webForm.GetPropertyValueOrDefault("GridConfiguration"), this.GetSavedSettingsKey()));
				IEnumerable<AttributeNode> hideableAtts;
				IEnumerable<VariableNode> hideableVars;
				IEnumerable<SDTVariableNode> hideableSDTVars;
				// The visibility loop is emitted only when runtime column selection is allowed and
				// at least one column qualifies; the out sequences are filled by the call on the
				// right side of the && even if they are later unused.
				if (this.GetAllowRuntimeColumnSelectionValue() && ShouldGenerateRuntimeColumnSelection(out hideableAtts, out hideableVars, out hideableSDTVars))
				{
					// Each Case arm tests the column's AttributeName, whose form depends on the
					// kind of column. If GridColumn is Col, attribute CustomerId gives Case
					// &Col.AttributeName = !"CustomerId", variable Qty gives !"&Qty", and SDT
					// variable Items gives !"SDT:Items". Each arm then copies that node's
					// visibility variable into ShowAttribute.
					sb.AppendLine(String.Format("For &{0} In &{1}", webForm.GetPropertyValueOrDefault("GridColumn"), webForm.GetPropertyValueOrDefault("GridConfiguration") + ".GridColumns"));
					sb.AppendLine("\tDo Case");
					using (IEnumerator<AttributeNode> enumerator = hideableAtts.GetEnumerator())
					{
						while (enumerator.MoveNext())
						{
							AttributeNode att = enumerator.Current;
							sb.AppendLine(String.Format("\tCase &{1}.AttributeName = !\"{0}\"", att.Name, webForm.GetPropertyValueOrDefault("GridColumn")));
							sb.AppendLine(String.Format("\t\t&{1}.ShowAttribute = &{0}", att.GetPropertyValueOrDefault("IsVisibleVariable"), webForm.GetPropertyValueOrDefault("GridColumn")));
						}
					}
					foreach (VariableNode var in hideableVars)
					{
						sb.AppendLine(String.Format("\tCase &{1}.AttributeName = !\"&{0}\"", var.Name, webForm.GetPropertyValueOrDefault("GridColumn")));
						sb.AppendLine(String.Format("\t\t&{1}.ShowAttribute = &{0}", var.GetPropertyValueOrDefault("IsVisibleVariable"), webForm.GetPropertyValueOrDefault("GridColumn")));
					}
					using (IEnumerator<SDTVariableNode> enumerator = hideableSDTVars.GetEnumerator())
					{
						while (enumerator.MoveNext())
						{
							SDTVariableNode var = enumerator.Current;
							sb.AppendLine(String.Format("\tCase &{1}.AttributeName = !\"SDT:{0}\"", var.Name, webForm.GetPropertyValueOrDefault("GridColumn")));
							// SDT variables read their variable name from the IsVisibleSDTVariable
							// property, not IsVisibleVariable.
							sb.AppendLine(String.Format("\t\t&{1}.ShowAttribute = &{0}", var.GetPropertyValueOrDefault("IsVisibleSDTVariable"), webForm.GetPropertyValueOrDefault("GridColumn")));
						}
					}
					sb.AppendLine("\t\tEndCase");
					sb.AppendLine("EndFor");
				}
				if (this.FreezeColumnTitles == FreezeColumnTitlesEnum.Yes)
				{
					// The freeze setting is copied into the configuration before the save, so the
					// saved configuration includes it.
					sb.AppendLine(String.Concat("&", webForm.GetPropertyValueOrDefault("GridConfiguration"), ".FreezeColumnTitles = &", this.GetObjectNameFromRefOrrInternalName("FreezeColumnTitles")));
				}
				// The trailing True is passed as the last argument of the emitted save call.
				sb.AppendLine(String.Format("K2BSaveGridConfiguration.Call(&Pgmname, !\"{1}\",&{0}, True)",
					webForm.GetPropertyValueOrDefault("GridConfiguration"), this.GetSavedSettingsKey()));
			}
			if (ShouldGenerateOrderByUserControl())
			{
				if (ShouldGenerateOrderByUI())
				{
					// The order chosen through the user control is copied into the SelectedOrderBy
					// variable. This happens only when both the order-by user control and the
					// order-by UI are generated.
					sb.AppendLine(String.Concat("&", this.GetObjectNameFromRefOrrInternalName("SelectedOrderBy"), " = &", this.GetObjectNameFromRefOrrInternalName("GridSettingsOrderedBy")));
				}
			}
		}

		// Builds three filters over the GridColumnsNode child: hideable attributes, hideable
		// non-image variables, and hideable SDT variables, each kept only if its own runtime
		// column selection flag is set. The result is true if any of the three has a member. The
		// sequences are deferred LINQ queries, so callers enumerating them later re-run the
		// filters against the current children.
		public bool ShouldGenerateRuntimeColumnSelection(out IEnumerable<AttributeNode> hideableAtts,
														out IEnumerable<VariableNode> hideableVars,
														out IEnumerable<SDTVariableNode> hideableSDTVars)
		{
			hideableAtts = base.GetChildByType<GridColumnsNode>().GetChildrenByType<AttributeNode>().Where(att => att.IsHideable() && att.GetAllowRuntimeColumnSelection());
			hideableVars = base.GetChildByType<GridColumnsNode>().GetChildrenByType<VariableNode>().Where(var => (var.IsHideable() && !var.IsImage() && var.GetAllowRuntimeColumnSelection()));
			hideableSDTVars = base.GetChildByType<GridColumnsNode>().GetChildrenByType<SDTVariableNode>().Where(var => var.IsHideable() && var.GetAllowRuntimeColumnSelection());
			return (!hideableAtts.IsEmpty() || !hideableVars.IsEmpty() || !hideableSDTVars.IsEmpty());
		}

		internal override void LoadComboActions(StringBuilder sb)
		{
			// Only action groups under Columns that implement IInitialize contribute. Each one
			// appends its Initialize output for the Load event, with an empty first argument and
			// null for the last two.
			foreach (IInitialize actionGroup in this.SelectElements<ActionGroupNode>("Columns/ActionGroup").OfType<IInitialize>())
			{
				sb.Append(actionGroup.Initialize(string.Empty, Event_Type.Load, null, null));
			}
		}
		internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
		{
			// Keeps the children of the Columns element whose Collection property is true, and
			// casts each of them directly to IGridVariableNode.
			return from sdtVar
				   in this.GetChildElementChildrenByName("Columns")
				   where sdtVar.GetPropertyValue<bool>("Collection")
				   select (IGridVariableNode)sdtVar;
		}

		internal override BaseCollection<IGridVariableNode> GridVariables
		{
			get
			{
				// A new collection is built on every read, so changes made to it do not reach the
				// node's children.
				BaseCollection<IGridVariableNode> aux = new BaseCollection<IGridVariableNode>();
				foreach (VariableNode var in this.SelectElements<VariableNode>("Columns/Variable").OfType<VariableNode>())
				{
					aux.Add(var);
				}
				return aux;
			}
		}
		internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables
		{
			get
			{
				BaseCollection<IGridSDTVariableNode> aux = new BaseCollection<IGridSDTVariableNode>();
				foreach (SDTVariableNode var in this.SelectElements<SDTVariableNode>("Columns/SDTVariable"))
				{
					aux.Add(var);
				}
				return aux;
			}
		}
		internal override BaseCollection<IGridAttributeNode> GridAttributes
		{
			get
			{
				BaseCollection<IGridAttributeNode> aux = new BaseCollection<IGridAttributeNode>();
				foreach (AttributeNode att in this.SelectElements<AttributeNode>("Columns/Attribute"))
				{
					aux.Add(att);
				}
				return aux;
			}
		}

		internal override BaseCollection<IInitialize> InGridActions
		{
			get
			{
				BaseCollection<IInitialize> aux = new BaseCollection<IInitialize>();
				// With the Transform_native generator, whole ActionGroup nodes are returned as
				// initializers. With any other generator, the Action nodes inside each group are
				// returned instead, together with the actions placed directly under Columns.
				if ((base.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Transform_native)
				{
					aux.AddRange(this.SelectElements<IInitialize>("Columns/Action | Columns/ActionGroup"));
				}
				else
				{
					aux.AddRange(this.SelectElements<IInitialize>("Columns/Action | Columns/ActionGroup/Action"));
				}
				return aux;
			}
		}

		internal override bool HandlesOrderSelectionInGrid()
		{
			// This override always returns true, so this grid always reports that it handles order
			// selection itself.
			return true;
		}

		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{
			GridColumnsNode col = base.GetChildByType<GridColumnsNode>();
			// Nothing is emitted unless some row or cell conditional class applies to the columns.
			bool hasConditionalRowOrCellClasses = HasConditionalRowOrCellClasses(col);
			if (!hasConditionalRowOrCellClasses)
			{
				return;
			}
			if (HasConditionalRowClasses())
			{
				// Each conditional row class becomes one Case arm on its expression, passing its
				// theme class name down. The Otherwise arm passes null, so rows matching no
				// expression still get the child code.
				sb.AppendLine("Do Case");
				foreach (Jalnora.SELDAZO.Common.Types.ConditionalThemeClass conditionalClass in ConditionalRowClasses.ConditionalClasses)
				{
					sb.AppendLine("Case " + conditionalClass.Expression);
					AppendChildConditionalClassCodeForRowClass(sb, conditionalClass.ThemeClassName);
				}
				sb.AppendLine("Otherwise");
				AppendChildConditionalClassCodeForRowClass(sb, null);
				sb.AppendLine("EndCase");
				return;
			}
			// Without row classes, only cell-level classes remain, so the child code is emitted
			// once with a null row class and no Do Case around it.
			AppendChildConditionalClassCodeForRowClass(sb, null);
		}
	}
}
