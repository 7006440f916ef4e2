/*
 * Generates the code text for one grid control in a web panel designer. The class attributes
 * declare, per grid, the events, subroutines, controls and variables whose names are built from
 * the grid's InternalName. The generator methods below turn node flags into code text, or into
 * null when that piece is not needed. Runtime column selection is driven by GetHideableColumns:
 * the select-columns popup and the save-settings column loop each emit code only when it finds at
 * least one hideable column. The collection properties read the grid's children from the Columns
 * element path and rebuild their results on each access.
 */
using System;
using System.Linq;
using Jalnora.Common.Helpers.Structure;
using System.Text;
using System.Collections.Generic;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Common.Collections;
using Jalnora.Common.Framework.Properties;
using Jalnora.Common.Helpers;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Nodes;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Extensions;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Event;
using Jalnora.Common.Collections.Generic;
using Jalnora.Genexus.Common.Types;
using Jalnora.Common.Extensions;
using Jalnora.Udm.Framework.Types;
using Jalnora.Udm.Framework;
using SELDAZO.Methodologies.Decorator;
using Jalnora.SELDAZO.ObjectDesigner.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes {
	// The first argument of each MethodDef is the key used elsewhere in this class, as in the
	// BaseDesignerNodeMethodImplementer attributes and the GetMethod("OnLineActivateSubroutine")
	// call. The quoted pattern builds the generated name by substituting the grid's InternalName.
	[MethodDef("ExportEvent", MethodType_Enum.Event_Handling, MethodVisibilityType_Enum.Friendly, "'Export_{InternalName}'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event_Handling, MethodVisibilityType_Enum.Public, "'ToggleContentView_{InternalName}'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event_Handling, MethodVisibilityType_Enum.Friendly, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event_Handling, MethodVisibilityType_Enum.Friendly, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[ControlDef("GridFiltersUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Friendly, "GridFiltersUC_{InternalName}", false)]
	[ControlDef("GridTotalsUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Friendly, "GridTotalsUC_{InternalName}", false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Friendly, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Friendly, "SELDAZOSelectColumns{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Friendly, "OrderByUC_{InternalName}", false)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Friendly, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Friendly, "GridOrder_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Friendly, "ExcelErr_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Friendly, "ExcelFileName_{InternalName}", true)]
	[ControlDef("ExportControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Friendly, "Export_{InternalName}", false)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Friendly, "'E_HideShowColumns({InternalName})'", true)]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.Friendly, "GridTotal_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Friendly, "GridColumns_{InternalName}", true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.Friendly, "GridTotals_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Friendly, "GridColumn_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Friendly, "GridOrders_{InternalName}", true)]
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event_Handling, MethodVisibilityType_Enum.Friendly, "{InternalName}.OnLineActivate", true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid, IGenerateObject {
		
		[BaseDesignerNodeMethodImplementer("SelectColumns")]
		public string GenerateSelectColumnsMethod() {
			if (this.AllowRuntimeColumnSelection) {
				// When the dynamic grid is shown as an SDT, no select-columns code is produced at
				// all, even if runtime column selection is allowed.
				if (!this.ShowDynamicGridAsSDT) {
					StringBuilder sb = new StringBuilder();
					GetHideableColumns(out IEnumerable<AttributeNode> hideableAtts, out IEnumerable<VariableNode> hideableVars, out IEnumerable<SDTVariableNode> hideableSDTVars);
					// The popup is only worth emitting if some column can be hidden; three empty
					// sequences fall through to the null return.
					if (!Jalnora.Common.Collections.Enumerable.IsEmpty<AttributeNode>(hideableAtts) || !Jalnora.Common.Collections.Enumerable.IsEmpty<VariableNode>(hideableVars) || !Jalnora.Common.Collections.Enumerable.IsEmpty<SDTVariableNode>(hideableSDTVars)) {
						sb.AppendFormat("SELDAZOSelectColumns.Popup(&Pgmname,\"{0}\")\n", this.InternalName);
						sb.Append("refresh\n");
						return sb.ToString();
					}
				}
			}
			return null;
		}
		
		[BaseDesignerNodeMethodImplementer("OnLineActivateSubroutine")]
		public string GenerateOnLineActivateEventSubroutine() {
			if (this.AllowSelection && this.GenerateOnLineActivateEvent) {
				return string.Empty;
			}
			return null;
		}
		
		[BaseDesignerNodeMethodImplementer("OnLineActivateEvent")]
		public string GenerateOnLineActivateEventCode() {
			if (this.AllowSelection && this.GenerateOnLineActivateEvent) {
				return string.Format("Do {0}", this.GetMethod("OnLineActivateSubroutine"));
			}
			return null;
		}
		
		// Handles SwitchToGridView here so the AllowContentViewSwitch flag can suppress it with
		// null. Every other method definition goes to the base implementation.
		public override string GetMethod(MethodDefAttribute method) {
			if (method.Name == "SwitchToGridView") {
				if (!this.AllowContentViewSwitch) {
					return null;
				}
				return GenerateSwitchGridViewCode();
			}
			return base.GetMethod(method);
		}

		// Produces no code when the grid has no GridColumnsNode child. Otherwise
		// Grid.AddSwitchGridViewCode writes into the builder, using the content view options
		// available for this grid.
		public string GenerateSwitchGridViewCode() {
			GridColumnsNode gridColumnsNode = base.GetChildByType<GridColumnsNode>();
			if (gridColumnsNode != null)
			{
				StringBuilder sb = new StringBuilder();
				Grid.AddSwitchGridViewCode(gridColumnsNode, this.InternalName, Grid.GetAvailableContentViewOptions(this), sb);
				return sb.ToString();
			}
			return null;
		}

		// The base settings code is appended first. The column-visibility section and the order-by
		// assignment follow it, in that order.
		protected override void AppendSpecificSaveSettingsCode(StringBuilder sb) {
			base.AppendSpecificSaveSettingsCode(sb);
			
			if (this.AllowRuntimeColumnSelection)
			{
				// The parent form supplies the names of the GridColumns and GridColumn variables
				// used in the loop below.
				WebFormNode webFormNode = BaseDesignerNode.CopyNode(this.Parent) as WebFormNode;
				
				System.Collections.Generic.IEnumerable<AttributeNode> enumerable;
				System.Collections.Generic.IEnumerable<VariableNode> enumerable2;
				System.Collections.Generic.IEnumerable<SDTVariableNode> enumerable3;
				this.GetHideableColumns(out enumerable, out enumerable2, out enumerable3);
				
				if (!Jalnora.Common.Collections.Enumerable.IsEmpty<AttributeNode>(enumerable) || !Jalnora.Common.Collections.Enumerable.IsEmpty<VariableNode>(enumerable2) || !Jalnora.Common.Collections.Enumerable.IsEmpty<SDTVariableNode>(enumerable3)) {
					sb.AppendLine("Do " + this.GetMethod("LoadAvailableColumns"));
					// Loads the stored column list for this program and grid into the collection
					// variable. The Do Case loop below then overwrites each column's ShowAttribute
					// from the current visibility variables before saving.
					sb.AppendLine(string.Format("SELDAZOLoadGridColumns.Call(&Pgmname, !\"{1}\", &{0})", webFormNode.GetPropertyValue("GridColumns"), this.InternalName));
					sb.AppendLine(string.Format("For &{0} In &{1}", webFormNode.GetPropertyValue("GridColumn"), webFormNode.GetPropertyValue("GridColumns")));
					sb.AppendLine("\tDo Case");

					// Each hideable column becomes one Case branch, matched by the column name
					// stored in the collection. Attributes match on their plain control literal,
					// variables on the literal prefixed with &, and SDT variables on the literal
					// prefixed with SDT:. For example, a variable column with literal Qty is
					// matched as !"&Qty".
					foreach (AttributeNode attNode in enumerable)
					{
						sb.AppendLine(string.Format("\tCase &{1}.AttributeName = !\"{0}\"", GetControlLiteral(attNode), webFormNode.GetPropertyValue("GridColumn")));
						sb.AppendLine(string.Format("\t\t&{1}.ShowAttribute = &{0}", attNode.GetPropertyValue("IsVisibleVariable"), webFormNode.GetPropertyValue("GridColumn")));
					}

					foreach (VariableNode item3 in enumerable2)
					{
						sb.AppendLine(string.Format("\tCase &{1}.AttributeName = !\"&{0}\"", GetControlLiteral(item3), webFormNode.GetPropertyValue("GridColumn")));
						sb.AppendLine(string.Format("\t\t&{1}.ShowAttribute = &{0}", item3.GetPropertyValue("IsVisibleVariable"), webFormNode.GetPropertyValue("GridColumn")));
					}

					foreach (SDTVariableNode item4 in enumerable3)
					{
						// SDT columns read their visibility from the IsVisibleSDTVariable
						// property, while attributes and variables use IsVisibleVariable.
						sb.AppendLine(string.Format("\tCase &{1}.AttributeName = !\"SDT:{0}\"", GetControlLiteral(item4), webFormNode.GetPropertyValue("GridColumn")));
						sb.AppendLine(string.Format("\t\t&{1}.ShowAttribute = &{0}", item4.GetPropertyValue("IsVisibleSDTVariable"), webFormNode.GetPropertyValue("GridColumn")));
					}

					sb.AppendLine("\t\tEndCase");
					sb.AppendLine("EndFor");
					// Saves the updated list with True as the last argument, then runs the
					// HideShowColumns subroutine.
					sb.AppendLine(string.Format("SELDAZOSaveGridColumns.Call(&Pgmname, !\"{1}\",&{0}, True)", webFormNode.GetPropertyValue("GridColumns"), this.InternalName));
					sb.AppendLine(string.Format("Do {0}", this.GetMethod("HideShowColumns")));
				}
			}

			// Emits one assignment that copies the saved GridSettingsOrderedBy value into the
			// SelectedOrderBy variable, but only when both order-by checks pass.
			if (ShouldGenerateOrderByUserControl() && ShouldGenerateOrderByUI())
			{
				sb.AppendFormat("&{0} = &{1}", this.GetPropertyValueString("SelectedOrderBy"), this.GetPropertyValueString("GridSettingsOrderedBy"));
				sb.AppendLine();
			}
		}

		// Expects a GridColumnsNode child. The three outputs are lazy Where queries, so the
		// filters run again each time a caller enumerates them. Variables must be attribute-based,
		// not grid paging variables, and visible. Attributes and SDT variables must be hideable
		// and visible.
		public void GetHideableColumns(out IEnumerable<AttributeNode> hideableAtts, out IEnumerable<VariableNode> hideableVars, out IEnumerable<SDTVariableNode> hideableSDTVars) {
			GridColumnsNode gridColumnsNode = base.GetChildByType<GridColumnsNode>();
			hideableVars = gridColumnsNode.GetChildrenByType<VariableNode>().Where(delegate(VariableNode @var) {
				return Variable.IsAttributeBasedVariable(@var) && !Variable.IsGridPagingVariable(@var) && Variable.IsVisible(@var);
			});
			hideableAtts = gridColumnsNode.GetChildrenByType<AttributeNode>().Where(delegate(AttributeNode att) {
				return Attribute.IsHideable(att) && Attribute.IsVisible(att);
			});
			hideableSDTVars = gridColumnsNode.GetChildrenByType<SDTVariableNode>().Where(delegate(SDTVariableNode @var) {
				return Variable.IsHideable(@var) && Variable.IsVisible(@var);
			});
		}

		// Emits one line per Combo under Columns: the text that its Initialize returns for a Load
		// event, with an empty string and two null arguments.
		internal override void LoadComboActions(StringBuilder sb) {
			foreach (BaseDesignerNode baseDesignerNode in base.SelectElements("Columns/Combo"))
			{
				IInitialize initialize = (IInitialize)baseDesignerNode;
				sb.AppendFormat(@"{0}" + Environment.NewLine, initialize.Initialize(string.Empty, Event_Type.Load, null, null));
			}
		}

		// Is an iterator that yields nothing unless the grid is dynamic and should be generated.
		// It then makes three passes, in order. The first takes Columns/Variable nodes that are
		// not multirow and have a generic Type. The second takes grid variables of UDT or output
		// type that are not attribute-based. The third takes SDT variables that are multirow.
		internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables() {
			IGrid gridNode = this;
			if (Grid.IsDynamicGrid(gridNode) && Grid.ShouldGenerate(gridNode))
			{
				foreach (VariableNode item in this.SelectElements("Columns/Variable").Where(delegate(BaseDesignerNode node)
				{
					if (!Variable.IsMultirow(node))
					{
						VariableNode variableNode = node as VariableNode;
						return variableNode != null && Variable.IsGeneric(variableNode.GetPropertyValueString("Type"));
					}
					return false;
				}
				))
				{
					yield return item;
				}
				foreach (IGridVariableNode igridVariableNode in GridVariables)
				{
					if (Jalnora.Genexus.Common.Types.VariableType.IsUDTOrOutputType(igridVariableNode.Type) && !Variable.IsAttributeBasedVariable(igridVariableNode))
					{
						yield return igridVariableNode;
					}
				}
				foreach (IGridSDTVariableNode igridSDTVariableNode in GridSDTVariables)
				{
					if (igridSDTVariableNode.IsMultirow())
					{
						yield return igridSDTVariableNode;
					}
				}
			}
		}
		
		// Every read builds a new collection from the Columns/Variable children, so adding to or
		// removing from the result does not change the node's children.
		internal override Jalnora.Common.Collections.BaseCollection<IGridVariableNode> GridVariables
		{
			get
			{
				Jalnora.Common.Collections.BaseCollection<IGridVariableNode> baseCollection = new Jalnora.Common.Collections.BaseCollection<IGridVariableNode>();
				foreach (VariableNode item in base.SelectElements("Columns/Variable"))
				{
					baseCollection.Add(item);
				}
				return baseCollection;
			}
		}
		
		// Built the same way from Columns/SDTVariable children, freshly on each access.
		internal override Jalnora.Common.Collections.BaseCollection<IGridSDTVariableNode> GridSDTVariables
		{
			get
			{
				Jalnora.Common.Collections.BaseCollection<IGridSDTVariableNode> baseCollection = new Jalnora.Common.Collections.BaseCollection<IGridSDTVariableNode>();
				foreach (SDTVariableNode item in base.SelectElements("Columns/SDTVariable"))
				{
					baseCollection.Add(item);
				}
				return baseCollection;
			}
		}

		// Built the same way from Columns/Attribute children, freshly on each access.
		internal override Jalnora.Common.Collections.BaseCollection<IGridAttributeNode> GridAttributes
		{
			get
			{
				Jalnora.Common.Collections.BaseCollection<IGridAttributeNode> baseCollection = new Jalnora.Common.Collections.BaseCollection<IGridAttributeNode>();
				foreach (AttributeNode item in base.SelectElements("Columns/Attribute"))
				{
					baseCollection.Add(item);
				}
				return baseCollection;
			}
		}

		// Uses a union path, so Action and Combo children both come back in one collection. Each
		// selected node is cast to IInitialize.
		internal override Jalnora.Common.Collections.BaseCollection<IInitialize> InGridActions
		{
			get
			{
				Jalnora.Common.Collections.BaseCollection<IInitialize> baseCollection = new Jalnora.Common.Collections.BaseCollection<IInitialize>();
				foreach (IInitialize item in base.SelectElements("Columns/Action | Columns/Combo"))
				{
					baseCollection.Add(item);
				}
				return baseCollection;
			}
		}

		// This grid type always reports that it handles order selection itself.
		internal override bool HandlesOrderSelectionInGrid()
		{
			return true;
		}
	}
}
