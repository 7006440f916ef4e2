/*
 * Generates code text for a grid control on a web panel. The attributes declare per-grid controls,
 * variables and methods, and the overrides return the code for each one as a string, or null when
 * a feature is off. Save-settings code writes column-visibility persistence and the order-by
 * restore. Load code writes conditional row-class selection. The collection properties gather the
 * grid's column children by element path for the base class to use.
 */
using Jalnora.Common.Collections;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The first argument of each definition is the Id that lookups such as
	// GetMethod("OnLineActivateSubroutine") use. The "{InternalName}" placeholder in each name
	// gives every grid its own controls, variables and methods.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons),
					InternalNameVisible = true,
					InternalNameDescription = "Name",
					CaptionProperties = "InternalName")]
	[ControlDef("GridTotalsUC", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "GridTotalsUC_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "SELDAZOSelectColumns{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "OrderByUC_{InternalName}", false)]
	[ControlDef("ExportControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Export_{InternalName}", false)]

	[VariableDef("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Private, "ExcelErr_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Private, "ExcelFileName_{InternalName}", true)]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.Private, "GridTotal_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.Private, "GridTotals_{InternalName}", true)]

	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Export_{InternalName}'", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'ToggleContentView_{InternalName}'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid, IGenerateObject
	{
		// Tests the same two flags as GenerateOnLineActivateEventCode, so the subroutine is
		// produced exactly when the event calls it. Its body is empty rather than null.
		[BaseDesignerNodeMethodImplementer("OnLineActivateSubroutine")]
		public string GenerateOnLineActivateEventSubroutine()
		{
			//Do the same as GenerateOnLineActivateEventCode
			if (this.AllowSelection && this.GenerateOnLineActivateEvent)
			{
				return string.Empty;
			}
			else
				return null;
		}
		[BaseDesignerNodeMethodImplementer("OnLineActivateEvent")]
		public string GenerateOnLineActivateEventCode()
		{
			// When either flag is off, null is returned and no event code is generated.
			if (this.AllowSelection && this.GenerateOnLineActivateEvent)
			{
				// The event body only invokes the subroutine through "Do", using the name resolved
				// for its method definition.
				return string.Format("Do {0}", this.GetMethod("OnLineActivateSubroutine"));
			}
			else
				return null;
		}
		public override string GetMethod(MethodDefAttribute method)
		{
			// SwitchToGridView is handled here so it can be suppressed. When
			// AllowContentViewSelector is false it yields null. Every other definition falls
			// through to the base class.
			if (method.Id == "SwitchToGridView")
			{
				if (!this.AllowContentViewSelector)
					return null;

				return this.GenerateSwitchGridViewCode();
			}
			return base.GetMethod(method);
		}
		public string GenerateSwitchGridViewCode()
		{
			GridColumnsNode gridColumns = base.GetChildByType<GridColumnsNode>();
			// A grid without a GridColumnsNode child produces no switch-view code.
			if (gridColumns == null)
			{
				return null;
			}

			StringBuilder sb = new StringBuilder();
			// The helper writes into sb, using the grid's unique control name and the content-view
			// options available for this node.
			Grid.AddSwitchGridViewCode(gridColumns, this.GetPlatformAttributeName(UNIQUE_CONTROL_NAME), Grid.GetAvailableContentViewOptions(this), sb);
			return sb.ToString();
		}
		protected override void AppendSpecificSaveSettingsCode(StringBuilder sb)
		{
			// Base save code is appended first, so the column and order-by statements follow it.
			base.AppendSpecificSaveSettingsCode(sb);

			if (this.AllowRuntimeColumnSelection == true)
			{
				// The names of the GridColumns collection and its item variable come from the
				// enclosing WebFormNode, not from the grid.
				WebFormNode form = base.GetParent(typeof(WebFormNode)) as WebFormNode;
				IEnumerable<VariableNode> hideableVars;
				IEnumerable<AttributeNode> hideableAtts;
				IEnumerable<SDTVariableNode> hideableSDTVars;
				this.GetHideableColumns(out hideableAtts, out hideableVars, out hideableSDTVars);

				// Nothing is emitted when no column is hideable, even if runtime column selection
				// is on.
				if (!hideableAtts.IsEmpty() || !hideableVars.IsEmpty() || !hideableSDTVars.IsEmpty())
				{
					// The generated sequence loads the available columns, then loads the saved
					// column list for this program and grid. It copies each hideable column's
					// visibility variable into ShowAttribute, saves the list, and finally calls
					// HideShowColumns to apply it.
					sb.AppendLine("Do " + this.GetMethod("LoadAvailableColumns"));

					sb.AppendLine(String.Format("SELDAZOLoadGridColumns.Call(&Pgmname, !\"{1}\", &{0})",
												form.GetAttributeName("GridColumns"),
												this.GetPlatformAttributeName(UNIQUE_CONTROL_NAME)));

					sb.AppendLine(String.Format("For &{0} In &{1}",
												form.GetAttributeName("GridColumn"),
												form.GetAttributeName("GridColumns")));
					sb.AppendLine("\tDo Case");

					foreach (AttributeNode att in hideableAtts)
					{
						// Attribute columns match on their bare name.
						sb.AppendLine(String.Format("\tCase &{1}.AttributeName = !\"{0}\"", att.Name, form.GetAttributeName("GridColumn")));
						sb.AppendLine(String.Format("\t\t&{1}.ShowAttribute = &{0}", att.GetAttributeName("IsVisibleVariable"), form.GetAttributeName("GridColumn")));
					}

					foreach (VariableNode var in hideableVars)
					{
						// Variable columns match on the name prefixed with "&". A variable named
						// Total matches AttributeName "&Total".
						sb.AppendLine(String.Format("\tCase &{1}.AttributeName = !\"&{0}\"", var.Name, form.GetAttributeName("GridColumn")));
						sb.AppendLine(String.Format("\t\t&{1}.ShowAttribute = &{0}", var.GetAttributeName("IsVisibleVariable"), form.GetAttributeName("GridColumn")));
					}

					foreach (SDTVariableNode var in hideableSDTVars)
					{
						// SDT variable columns match with an "SDT:" prefix, and their visibility
						// comes from the IsVisibleSDTVariable attribute.
						sb.AppendLine(String.Format("\tCase &{1}.AttributeName = !\"SDT:{0}\"", var.Name, form.GetAttributeName("GridColumn")));
						sb.AppendLine(String.Format("\t\t&{1}.ShowAttribute = &{0}", var.GetAttributeName("IsVisibleSDTVariable"), form.GetAttributeName("GridColumn")));
					}

					sb.AppendLine("\t\tEndCase");
					sb.AppendLine("EndFor");

					sb.AppendLine(String.Format("SELDAZOSaveGridColumns.Call(&Pgmname, !\"{1}\",&{0}, True)",
												form.GetAttributeName("GridColumns"),
												this.GetPlatformAttributeName(UNIQUE_CONTROL_NAME)));

					sb.AppendLine(String.Format("Do {0}", this.GetMethod("HideShowColumns")));
				}
			}

			if (this.ShouldGenerateOrderByUserControl() && this.ShouldGenerateOrderByUI())
			{
				// Restores the saved ordering into the order-by control's selected value, but only
				// when both order-by checks pass.
				sb.AppendLine(String.Format("&{0} = &{1}", this.GetVariableName("SelectedOrderBy"), this.GetVariableName("GridSettingsOrderedBy")));
			}
		}
		// The three results are deferred LINQ queries, so the children are filtered each time the
		// caller enumerates them.
		public void GetHideableColumns(out IEnumerable<AttributeNode> hideableAtts, out IEnumerable<VariableNode> hideableVars, out IEnumerable<SDTVariableNode> hideableSDTVars)
		{
			hideableVars = base.GetChildByType<GridColumnsNode>()
							.GetChildrenByType<VariableNode>()
							.Where(var => var.IsHideableColumn());

			hideableSDTVars = base.GetChildByType<GridColumnsNode>()
								.GetChildrenByType<SDTVariableNode>()
								.Where(var => var.IsHideableColumn());

			hideableAtts = base.GetChildByType<GridColumnsNode>()
							.GetChildrenByType<AttributeNode>()
							.Where(att => att.IsHideableColumn());
		}

		internal override void LoadComboActions(StringBuilder sb)
		{
			// Each Combo under Columns contributes its Load-event initialization, in document
			// order.
			foreach (IInitialize combo in this.SelectElements("Columns/Combo"))
			{
				sb.Append(combo.Initialize(String.Empty, Event_Type.Load, null));
			}
		}
		// Yields only repeated occurrences of an InternalName. The first occurrence is recorded
		// with 0 and skipped, and later ones are yielded. For names A, A, B, A it yields the
		// second and fourth A. Base-collection-item SDTs and SDT variables without an SDT are
		// ignored.
		internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
		{
			//  Internal name is not unique, search for multiple occurrences for each element of the grid.
			Dictionary<string, int> columnsFound = new Dictionary<string, int>();
			//  order of processing must be respected for proper Control ID to Role mapping.
			foreach (IGridSDTVariableNode sdt in this.GridSDTVariables)
			{
				if (!sdt.GridVariable.IsBaseCollectionItemSDT && sdt.GridVariable.SDT != null)
				{
					if (columnsFound.ContainsKey(sdt.InternalName))
					{
						columnsFound[sdt.InternalName]++;
						yield return sdt;
					}
					else
					{
						columnsFound[sdt.InternalName] = 0;
					}
				}
			}
		}
		#region IGridContainer Members
		// Each get builds a new collection from the Columns children, in element order. The
		// sibling properties below do the same for SDT variables and attributes.
		internal override BaseCollection<IGridVariableNode> GridVariables
		{
			get
			{
				BaseCollection<IGridVariableNode> list = new BaseCollection<IGridVariableNode>();
				foreach (VariableNode v in this.SelectElements("Columns/Variable"))
				{
					list.Add(v);
				}
				return list;
			}
		}
		internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables
		{
			get
			{
				BaseCollection<IGridSDTVariableNode> list = new BaseCollection<IGridSDTVariableNode>();
				foreach (SDTVariableNode v in this.SelectElements("Columns/SDTVariable"))
				{
					list.Add(v);
				}
				return list;
			}
		}
		internal override BaseCollection<IGridAttributeNode> GridAttributes
		{
			get
			{
				BaseCollection<IGridAttributeNode> list = new BaseCollection<IGridAttributeNode>();
				foreach (AttributeNode a in this.SelectElements("Columns/Attribute"))
				{
					list.Add(a);
				}
				return list;
			}
		}
		internal override BaseCollection<IInitialize> InGridActions
		{
			get
			{
				BaseCollection<IInitialize> list = new BaseCollection<IInitialize>();
				// Actions and combos are merged into one collection by the union path.
				foreach (IInitialize child in this.SelectElements("Columns/Action | Columns/Combo"))
				{
					list.Add(child);
				}
				return list;
			}
		}
		#endregion //IGridContainer Members
		internal override bool HandlesOrderSelectionInGrid()
		{
			// This grid type handles order selection itself.
			return true;
		}

		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{
			GridColumnsNode gridColumns = this.GetChildByType<GridColumnsNode>();
			// Stops early when neither row nor cell conditional classes exist.
			if (!HasConditionalRowOrCellClasses(gridColumns))
			{
				return;
			}
			if (!HasConditionalRowClasses())
			{
				// With only cell-level classes, child code is emitted once with a null row class.
				AppendChildConditionalClassCodeForRowClass(sb, null);
				return;
			}

			// Each row-class criterion becomes a Case that emits the child code for that class.
			// Otherwise passes null. With row classes Red and Blue, the output is Case
			// Red-criteria, Case Blue-criteria, Otherwise, EndCase.
			sb.AppendLine("Do Case");

			foreach (ConditionalThemeClass conditionalClass in this.ConditionalRowClasses.ConditionalClasses)
			{
				sb.AppendLine(string.Format("Case {0}", conditionalClass.Criteria));
				AppendChildConditionalClassCodeForRowClass(sb, conditionalClass.Name);
			}
			sb.AppendLine("Otherwise");
			AppendChildConditionalClassCodeForRowClass(sb, null);
			sb.AppendLine("EndCase");
		}

	}
}
