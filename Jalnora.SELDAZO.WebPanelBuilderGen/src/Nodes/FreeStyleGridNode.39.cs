/*
 * Represents a free-style grid in the web panel designer and turns it into generated markup and
 * grid code. The node owns a FreeStyleSection child. Its GridVariables, GridSDTVariables,
 * GridAttributes and InGridActions walk that section and keep only the nodes that belong to this
 * grid, leaving out those under a plain Grid or another free-style grid. GridWebForm emits classic
 * table markup and GetGridAbstractWebForm emits responsive layout markup. Both start from the same
 * property dictionary built by GetPropertiesForGridControl and then wrap each generator child of
 * the section. The per-breakpoint column counts fall back to Columns and are shown only when the
 * root form uses the FlatExtender generator.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.Types;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.ObjectDesigner.Dialogs;
	using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
	using Jalnora.SELDAZO.ObjectDesigner.Interop.FlatExtender;
	using System.Windows.Forms;
	using Jalnora.Common.Collections;
	using System.Collections.Generic;
	using LanviRa.Resources;
	using Jalnora.Common.Helpers.UI;
	using Jalnora.Genexus.Common;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
	using Jalnora.Genexus.Common.Helpers;
	using System.Linq;
	using Jalnora.SELDAZO.ObjectDesigner;
	using System.Text;
	using Jalnora.SELDAZO.Common.Helpers.Grids;
	using Jalnora.SELDAZO.Common.Helpers;
	using System.ComponentModel;
	using Jalnora.Genexus.Common.Parts;
	using Jalnora.Genexus.Common.CustomTypes;
	using Jalnora.Architecture.Common.Objects;
	using Jalnora.SELDAZO.Common.Helpers.PopOver;

	[NodeDefinition("FreeStyleGrid", false, "LanviRa.Resources.Icons, FreeStyleGrid", typeof(Icons), CaptionProperties = "InternalName", InternalNameVisible = true, InternalNameDescription = "Name", ManagesChildrenSet = true)]
	public class FreeStyleGridNode : BaseGridNode, INodeGetDefaultValue, INodeIsVisibleProperty
	{
		public FreeStyleGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
		  : base(parent, formDesignerPart)
		{
		}

		#region Overrides

		public override ActionsNode IWebFormActionsContainer
		{
			// Looked up among the children on each access rather than cached.
			get { return GetChildByType<ActionsNode>(); }
		}

		public override bool GenerateStandardActionsSubroutine()
		{
			// No standard actions subroutine is produced for a free-style grid, so
			// StandardActionSubroutineCode has no code to return either.
			return false;
		}

		public override string StandardActionSubroutineCode()
		{
			return null;
		}

		#endregion

		#region Properties

		#region Base overrides

		public override string InternalCaption
		{
			get
			{
				// The caption is the internal name when one is set; a null or empty name falls
				// back to the base caption.
				if (!string.IsNullOrEmpty(this.InternalName))
					return this.InternalName;

				return base.InternalCaption;
			}
		}

		#endregion
		#region Appearance

		[Category("Appearance")]
		[NodePropertyDefinition]
		[DefaultValue(1)]
		public int Columns
		{
			get { return GetPropertyValue<int>("Columns"); }
			set { SetPropertyValue("Columns", value); }
		}

		/// <summary>
		/// Each breakpoint count names Columns as its default source, which matches the cases in
		/// GetDefaultValue below.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Appearance")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("Columns")]
		public int ColumnsExtraSmall
		{
			get { return GetPropertyValue<int>("ColumnsExtraSmall"); }
			set { SetPropertyValue("ColumnsExtraSmall", value); }
		}

		[Category("Appearance")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("Columns")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public int ColumnsSmall
		{
			get { return GetPropertyValue<int>("ColumnsSmall"); }
			set { SetPropertyValue("ColumnsSmall", value); }
		}

		[Category("Appearance")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("Columns")]
		public int ColumnsMedium
		{
			get { return GetPropertyValue<int>("ColumnsMedium"); }
			set { SetPropertyValue("ColumnsMedium", value); }
		}

		[Category("Appearance")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("Columns")]
		public int ColumnsLarge
		{
			get { return GetPropertyValue<int>("ColumnsLarge"); }
			set { SetPropertyValue("ColumnsLarge", value); }
		}

		[BaseClassType(BaseClassTypesEnum.FreeStyleGrid)]
		[DefaultValue("FreeStyleGrid_WPB")]
		[Category("Appearance")]
		[Description("Class")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Scroll")]
		public override ClassType Theme
		{
			// The stored value is read through GetClassType rather than GetPropertyValue, while
			// the setter stores it directly.
			get { return (ClassType)GetClassType(this, "Theme"); }
			set { SetPropertyValue("Theme", value); }
		}
		#endregion
		#endregion Properties

		#region Overriden methods

		public override bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			value = null;

			// All four breakpoint counts take their default from the current Columns value: with
			// Columns at 3, the default reported for ColumnsSmall is 3. Any other property goes to
			// the base class.
			switch (propertyName)
			{
				case "ColumnsExtraSmall":
					value = GetPropertyValue<int>("Columns");
					return true;
				case "ColumnsSmall":
					value = GetPropertyValue<int>("Columns");
					return true;
				case "ColumnsMedium":
					value = GetPropertyValue<int>("Columns");
					return true;
				case "ColumnsLarge":
					value = GetPropertyValue<int>("Columns");
					return true;
			}

			return base.GetDefaultValue(propertyName, properties, out value);
		}

		public override bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			// The four breakpoint counts are only used by the abstract responsive output, so they
			// are visible only when the root web form's generator is FlatExtender. Every other
			// property defers to the base rule.
			switch (propertyName)
			{
				case "ColumnsExtraSmall":
				case "ColumnsSmall":
				case "ColumnsMedium":
				case "ColumnsLarge":
					return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.FlatExtender;
			}
			return base.IsVisibleProperty(propertyName, propertyBag);
		}

		internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
		{
			// The summary is seeded with one field per grid item, each linked by the item's
			// internal name, and rendered as a grid. For a grid named Grid1, the proposed summary
			// name is Grid1_SelectionSummary before SetNewInternalName is applied.
			SelectionSummaryNode summary = new SelectionSummaryNode(this, (FormDesignerPart)this.FormDesignerPart);
			summary.CandidateInternalName = this.InternalName + "_SelectionSummary";
			((FormDesignerPart)this.FormDesignerPart).SetNewInternalName(summary);
			summary.GridSummaryRender = SelectionSummaryNode.GridSummaryRender_Enum.Grid;

			foreach (IGridItem item in this.GridItems)
			{
				SelectionSummaryFieldNode field = new SelectionSummaryFieldNode(summary, (FormDesignerPart)this.FormDesignerPart);
				field.GridFieldName = item.InternalName;
				summary.Children.Add(field);
			}
			return summary;
		}

		internal override BaseCollection<IGridVariableNode> GridVariables
		{
			get
			{
				// Starts as an empty list so a grid without a FreeStyleSection yields an empty
				// collection. The collection is rebuilt on every access, so each call walks the
				// section again.
				IEnumerable<BaseDesignerNode> variablesToProcess = new List<BaseDesignerNode>();
				BaseCollection<IGridVariableNode> variables = new BaseCollection<IGridVariableNode>();

				var section = GetChildByType<FreeStyleSectionNode>();
				if (section != null)
					variablesToProcess = section.SelectElements(".//Variable");

				foreach (VariableNode varNode in variablesToProcess)
				{
					// A variable inside a plain Grid belongs to that grid. Otherwise it is kept
					// only when the last entry of its free-style grid ancestors is this node, so
					// variables of an inner free-style grid are left to that grid. The list always
					// holds this node at least, because the search starts under this node's own
					// section.
					if (varNode.SelectSingleElement("ancestor::Grid") == null)
					{
						var ancestors = varNode.SelectElements("ancestor::FreeStyleGrid");
						if (ancestors[ancestors.Count - 1] == this)
							variables.Add(varNode);
					}
				}
				return variables;
			}
		}

		internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables
		{
			get
			{
				// Same selection rule as GridVariables, applied to SDT variables.
				IEnumerable<BaseDesignerNode> variablesToProcess = new List<BaseDesignerNode>();
				BaseCollection<IGridSDTVariableNode> variables = new BaseCollection<IGridSDTVariableNode>();

				var section = GetChildByType<FreeStyleSectionNode>();
				if (section != null)
					variablesToProcess = section.SelectElements(".//SDTVariable");

				foreach (SDTVariableNode varNode in variablesToProcess)
				{
					if ((varNode.SelectSingleElement("ancestor::Grid") == null))
					{
						var ancestors = varNode.SelectElements("ancestor::FreeStyleGrid");
						if (ancestors[ancestors.Count - 1] == this)
							variables.Add(varNode);
					}
				}

				return variables;
			}
		}

		internal override BaseCollection<IGridAttributeNode> GridAttributes
		{
			get
			{
				// Same selection rule as GridVariables, applied to attributes.
				IEnumerable<BaseDesignerNode> attributesToProcess = new List<BaseDesignerNode>();
				BaseCollection<IGridAttributeNode> attributes = new BaseCollection<IGridAttributeNode>();

				var section = GetChildByType<FreeStyleSectionNode>();
				if (section != null)
					attributesToProcess = section.SelectElements(".//Attribute");


				foreach (AttributeNode attNode in attributesToProcess)
				{
					if (attNode.SelectSingleElement("ancestor::Grid") == null)
					{
						var ancestors = attNode.SelectElements("ancestor::FreeStyleGrid");
						if (ancestors[ancestors.Count - 1] == this)
							attributes.Add(attNode);
					}
				}
				return attributes;
			}
		}

		internal override BaseCollection<IInitialize> InGridActions
		{
			get
			{
				BaseCollection<IInitialize> actionsWithSameGridTable = new BaseCollection<IInitialize>();

				var section = GetChildByType<FreeStyleSectionNode>();
				if (section != null)
				{
					// Actions and combos are collected together. An action whose parent is a combo
					// is skipped and only the combo itself is considered. Either kind is kept only
					// when its in-row grid resolves to this node.
					var initializeNodes = section.SelectElements(".//Action | .//Combo");
					foreach (IInitialize initialize in initializeNodes)
					{
						if (initialize is ActionNode)
						{
							if (!(initialize.IParent is ComboNode))
							{
								ActionNode action = initialize as ActionNode;
								if (this == action.GetGridIfIsInRowGridAction)
									actionsWithSameGridTable.Add(initialize);
							}
						}
						else
						{
							ComboNode combo = initialize as ComboNode;
							if (this == combo.GetGridIfIsInRowGridAction)
								actionsWithSameGridTable.Add(initialize);
						}
					}
				}

				return actionsWithSameGridTable;
			}
		}
		internal override bool HandlesOrderSelectionInGrid()
		{
			return false;
		}

		/// <summary>
		/// A free-style grid adds no load code of its own, takes no part in order selection, and
		/// has no check-all code.
		/// </summary>
		internal override void AppendSpecificLoadCode(StringBuilder sb) { }

		internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
		{
			// Each access to GridVariables and GridAttributes rebuilds the collections. Variables
			// emit visibility initialization, and attributes emit free-style refresh code.
			foreach (VariableNode variable in GridVariables)
				variable.AppendVisibilityInitializationCode(sb);

			foreach (AttributeNode attribute in GridAttributes)
				attribute.AppendFreeStyleRefreshCode(sb);
		}

		internal override void GenerateCheckAllCode(StringBuilder sb) { }

		/// <summary>
		/// Runtime column selection has no meaning for a free-style layout, so both the classic and
		/// the abstract variants return an empty string.
		/// </summary>
		protected override string getRuntimeColumnSelectionWebForm(WebFormPart webFormPart)
		{
			return String.Empty;
		}

		protected override string GridWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			StringBuilder sb = new StringBuilder();
			Dictionary<string, object> props;
			bool addCheckVariable;
			// The markup forms one row. With row selection, the first cell holds the ItemSelected
			// variable and a second cell holds the content. Without it, a single cell holds
			// everything. The closing tags after the loop close whichever cell is open last.
			GetPropertiesForGridControl(out props, out addCheckVariable);

			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginFreeStyleGrid(this.GetControlNameFromId("Grid"), (this.Theme != null ? this.Theme.ToString() : string.Empty), maxRows, this.Columns, conditions, orders, 1, 0, props));
			if (addCheckVariable)
			{
				sb.Append("<TR><TD align=\"left\" valign=\"top\" >");
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(GetVariableNameFromId("ItemSelected")));
				sb.Append("</TD><TD>");
			}
			else
			{
				sb.Append("<TR><TD>");
			}

			foreach (var child in ((FreeStyleSectionNode)GetChildByType<FreeStyleSectionNode>()).Children)
			{
				// Children that cannot generate classic web-form markup are skipped silently.
				if (child is IWebFormGenerator)
					sb.Append((child as IWebFormGenerator).GetWebForm(webFormPart));
			}
			sb.Append("</TD></TR>");
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndFreeStyleGrid());

			return sb.ToString();
		}

		private void GetPropertiesForGridControl(out Dictionary<string, object> props, out bool addCheckVariable)
		{
			props = new Dictionary<string, object>();

			// Multiple-selection drag and drop turns on both flags together. Otherwise each flag
			// follows its own property, so only one of the two may be added. Each key is added at
			// most once on any path, so Add never meets a duplicate.
			if (this.HasMultipleSelectionDragAndDrop())
			{
				props.Add("AllowDrag", true);
				props.Add("AllowDrop", true);
			}
			else
			{
				if (AllowDrag)
					props.Add("AllowDrag", true);
				if (AllowDrop)
					props.Add("AllowDrop", true);
			}

			// The base table is named only for a base-table grid that actually has a base
			// transaction. The collection is named only for an SDT grid.
			if (BaseTrn != null && this.GridType == Nodes.BaseGridNode.GridType_Enum.WithBaseTable)
				props.Add("ControlBaseTable", BaseTrn.GetFullQualifiedName(this.FormDesignerPart.Model));

			if (this.GridType == Nodes.BaseGridNode.GridType_Enum.SDTGrid)
				props.Add("collection", GetSDTCollection());

			addCheckVariable = this.ShouldIncludeRowSelection();
		}
		#region Abstract
		protected override string GetRuntimeColumnSelectionAbstractWebForm(WebFormPart webFormPart)
		{
			return string.Empty;
		}

		protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			StringBuilder sb = new StringBuilder();
			Dictionary<string, object> props;
			bool addCheckVariable;
			GetPropertiesForGridControl(out props, out addCheckVariable);

			// The indexer is used here so these entries are set regardless of what
			// GetPropertiesForGridControl already added. MaxCols takes Columns and each
			// multi_columns_* key takes the matching breakpoint count, which defaults to Columns.
			props["RenderingMode"] = "Responsive";
			props["MaxCols"] = this.Columns;
			props["multi_columns_xs"] = this.ColumnsExtraSmall;
			props["multi_columns_sm"] = this.ColumnsSmall;
			props["multi_columns_md"] = this.ColumnsMedium;
			props["multi_columns_lg"] = this.ColumnsLarge;

			sb.Append(WebLayoutHelper.BeginGrid(this.GetControlNameFromId("Grid"), (this.Theme != null ? this.Theme.ToString() : string.Empty), maxRows, conditions, orders, props));
			// Layout nests as grid, then a full-width container table, then a row. The row holds
			// an optional checkbox cell and a content cell that wraps a responsive table. Each End
			// call must close these in the reverse order of the Begin calls.
			sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("FreeStyleContainerTable"), "LanviRaTable_FullWidth"));
			sb.Append(WebLayoutHelper.BeginTableRow());

			if (addCheckVariable)
			{
				WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
				Dictionary<string, object> attributes = new Dictionary<string, object>();
				// The selection checkbox is rendered without a label, inside a cell whose class
				// comes from the designer's web panel settings.
				attributes["labelPosition"] = "None";

				sb.Append(WebLayoutHelper.BeginTableCell(string.Empty, settings.CheckBoxCellFreeStyleClass));
				sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId("ItemSelected"), null, null, null, attributes));
				sb.Append(WebLayoutHelper.EndTableCell());
			}

			sb.Append(WebLayoutHelper.BeginTableCell());
			sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("MainFreeStyleResponsiveTable"), null));

			foreach (var child in ((FreeStyleSectionNode)GetChildByType<FreeStyleSectionNode>()).Children)
			{
				// Each abstract-capable child gets its own row and cell in the responsive table.
				// Children without abstract generation are skipped.
				if (child is IAbstractWebFormGenerator)
				{
					sb.Append(WebLayoutHelper.BeginTableRow());
					sb.Append(WebLayoutHelper.BeginTableCell());
					sb.Append((child as IAbstractWebFormGenerator).GetAbstractWebForm(webFormPart));
					sb.Append(WebLayoutHelper.EndTableCell());
					sb.Append(WebLayoutHelper.EndTableRow());
				}
			}
			sb.Append(WebLayoutHelper.EndResponsiveTable());

			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());

			// Pop-over controls go in a separate trailing row inside a section classed as
			// invisible, so they are emitted but kept apart from the grid content.
			if (PopOverHelper.ShouldGeneratePopOverControls(this))
			{
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell(string.Empty, string.Empty));
				sb.AppendLine(WebLayoutHelper.BeginSection("PopOverControlsContainer", "LanviRaTable_Invisible"));
				sb.Append(PopOverHelper.GetAbstractPopOverControls(this, this.FormDesignerPart.Model));
				sb.AppendLine(WebLayoutHelper.EndSection());
				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.EndTableRow());
			}

			sb.Append(WebLayoutHelper.EndTable());
			sb.Append(WebLayoutHelper.EndGrid());

			return sb.ToString();
		}
		#endregion
		#endregion

		#region CheckAll/UnCheckAll
		/// <summary>
		/// The Free Style grid does not support the CheckAll/UnCheckAll functionality.
		/// </summary>
		public override bool ShouldGenerateNewCheckAll()
		{
			return false;
		}
		#endregion
		internal override void LoadComboActions(StringBuilder sb)
		{
			// Only combos from InGridActions are initialized here, each with an empty name
			// argument for the Load event.
			foreach (IInitialize initialize in from n in InGridActions where (n as ComboNode) != null select n)
				sb.Append(initialize.Initialize(String.Empty, Event_Type.Load));
		}

		internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
		{
			// The variables are yielded lazily, so the filter runs when the caller enumerates. A
			// variable qualifies if it is a selected key or is shown in the selected grid.
			foreach (IGridVariableNode variable in GridVariables)
			{
				if (variable.IsSelectedKey() || variable.ShouldShowInSelectedGrid())
					yield return variable;
			}
		}

		internal override bool NeedGenerateGridKey
		{
			get
			{
				// A nested grid never needs a key. Otherwise a key is needed when multirow is
				// forced, when any action belonging to this grid has Confirm set to Conditional,
				// or when new row selection is generated, checked in that order.
				if (!IsNestedGrid)
				{
					if (ForceMultirow)
						return true;

					IEnumerable<BaseDesignerNode> actionConfirmChildren = this.SelectElements(".//Action[@Confirm = \"Conditional\"]");
					foreach (ActionNode action in actionConfirmChildren)
					{
						if (PertainsToThisFreestyle(action))
							return true;
					}

					return ShouldGenerateNewRowSelection();
				}

				return false;
			}
		}

		private bool PertainsToThisFreestyle(BaseDesignerNode node)
		{
			// Applies the ownership rule used by GridVariables to a single node. Outside any plain
			// Grid, the node belongs here only if this is the last entry among its free-style grid
			// ancestors.
			if (node.SelectSingleElement("ancestor::Grid") == null)
			{
				IBaseCollection<BaseDesignerNode> ancestors = node.SelectElements("ancestor::FreeStyleGrid");
				if (ancestors[ancestors.Count - 1] == this)
					return true;
			}

			return false;
		}
	}
}
