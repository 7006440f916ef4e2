/*
 * Defines the designer node for a free-style grid: it keeps the grid's column counts and theme as
 * node properties, and it gathers the variables, attributes, actions and combos under its
 * FreeStyleSectionNode that belong to this grid rather than to an inner Grid or another
 * FreeStyleGrid. GridWebForm and GetGridAbstractWebForm both call GetPropertiesForGridControl for
 * the control properties and the row-selection flag. Each then wraps the markup of the section's
 * children in matching begin and end calls. GridVariables, GridAttributes and InGridActions build
 * a new collection by querying the node tree on every read. The refresh, load and multirow code
 * draws on those collections.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.Common.Collections;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using System.Runtime.CompilerServices;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("FreeStyleGrid", false, "LanviRa.Resources.Icons, FreeStyleGrid", typeof(LanviRa.Resources.Icons),
					 InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true )]
	public class FreeStyleGridNode : BaseGridNode, INodeGetDefaultValue, INodeIsVisibleProperty
	{
		public FreeStyleGridNode(BaseDesignerNode parent, ObjectDesigner.FormDesignerPart formDesignerPart) : base(parent, formDesignerPart) {}

		public override ActionsNode IWebFormActionsContainer
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get	{ return GetChildByType<ActionsNode>(); }
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool GenerateStandardActionsSubroutine()
		{
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string StandardActionSubroutineCode()
		{
			// Returns null because GenerateStandardActionsSubroutine returns false, so there is no
			// subroutine body to supply.
			return null;
		}

		public override string InternalCaption
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Falls back to the base caption when InternalName is null or empty, so an unnamed
				// grid still shows a caption.
				if (string.IsNullOrEmpty(InternalName))
					return base.InternalCaption;
				return InternalName;
			}
		}

        #region General

        #region Appearance

        [NodePropertyDefinition()]
		[Category("Appearance")]
		[DefaultValue(1)]
		public int Columns { get { return GetPropertyValue<int>("Columns"); } set { SetPropertyValue("Columns", value); } }

		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("Columns")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Appearance")]
		public int ColumnsExtraSmall { get { return GetPropertyValue<int>("ColumnsExtraSmall"); } set { SetPropertyValue("ColumnsExtraSmall", value); } }

		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("Columns")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Appearance")]
		public int ColumnsSmall { get { return GetPropertyValue<int>("ColumnsSmall"); } set { SetPropertyValue("ColumnsSmall", value); } }


		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("Columns")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Appearance")]
		public int ColumnsMedium { get { return GetPropertyValue<int>("ColumnsMedium"); } set { SetPropertyValue("ColumnsMedium", value); } }

		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("Columns")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Appearance")]
		public int ColumnsLarge { get { return GetPropertyValue<int>("ColumnsLarge"); } set { SetPropertyValue("ColumnsLarge", value); } }

		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("Scroll")]
		[BaseClassType(ObjectDesigner.Types.Options.BaseClassTypesEnum.FreeStyle)]
		[Category("Appearance")]
		[DefaultValue("FreeStyleGrid_WPB")]
		[Description("Class")]
		public override ObjectDesigner.Types.ClassType Theme
		{
			get
			{
				// Read through GetClassType rather than GetPropertyValue, while the setter stores
				// the value directly under "Theme".
				return GetClassType(this, "Theme");
			}
			set { SetPropertyValue("Theme", value); }
		}
		#endregion

		#region INodeGetDefaultValue
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool GetDefaultValue(string propertyName, Common.Properties.IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "ColumnsExtraSmall":
				case "ColumnsSmall":
				case "ColumnsMedium":
				// All four responsive counts share one case: the default is whatever Columns holds
				// now, so with Columns = 3 an unset ColumnsSmall reports 3; the method returns
				// true to mark the value as supplied.
				case "ColumnsLarge": value = GetPropertyValue<int>("Columns"); return true;
				default: return base.GetDefaultValue(propertyName, properties, out value);
			}
		}
		#endregion

		#region INodeIsVisibleProperty
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool IsVisibleProperty(string propertyName, Common.Properties.IPropertyBag propertyBag)
		{
			// The four responsive column properties are shown only when the root element's
			// WebFormGenerator is WebPanel; every other property falls through to the base rule.
			if (propertyName == "ColumnsExtraSmall" || propertyName == "ColumnsSmall" || propertyName == "ColumnsMedium" || propertyName == "ColumnsLarge")
				return ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WebPanel);
			return base.IsVisibleProperty(propertyName, propertyBag);
		}
		#endregion
		#endregion

		#region Grid creation

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
		{
			SelectionSummaryNode summaryNode = new SelectionSummaryNode(this, FormDesignerPart);
			// For a grid named "Grid1" the candidate is "Grid1_SelectionSummary"; the candidate is
			// assigned before the node is passed to SetNewInternalName.
			summaryNode.CandidateInternalName = this.InternalName + "_SelectionSummary";
			FormDesignerPart.SetNewInternalName(summaryNode);
			summaryNode.GridSummaryRender = SelectionSummaryNode.GridSummaryRender_Enum.Grid;

			// Adds one summary field per grid item, linked to it by GridFieldName, so the summary
			// mirrors the grid's current content in the same order.
			foreach (var item in this.GridItems)
			{
				SelectionSummaryFieldNode summaryField = new SelectionSummaryFieldNode(summaryNode, FormDesignerPart);
				summaryField.GridFieldName = item.InternalName;
				summaryNode.Children.Add(summaryField);
			}
			return summaryNode;
		}

		internal override BaseCollection<IGridVariableNode> GridVariables
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Starts as an empty list, so a grid without a FreeStyleSectionNode yields an
				// empty collection instead of failing in the loop.
				IEnumerable<BaseDesignerNode> variablesNodes = new List<BaseDesignerNode>();
				BaseCollection<IGridVariableNode> variables = new BaseCollection<IGridVariableNode>();

				FreeStyleSectionNode sectionNode = GetChildByType<FreeStyleSectionNode>();
				if (sectionNode != null)
				{
					variablesNodes = sectionNode.SelectElements(".//Variable");
				}

				foreach (VariableNode variableNode in variablesNodes)
				{
					// Variables inside a nested Grid are skipped; of the rest, only those whose
					// last FreeStyleGrid ancestor is this node are kept, which leaves out
					// variables owned by another free-style grid. PertainsToThisFreestyle applies
					// the same test.
					if (variableNode.SelectSingleElement("ancestor::Grid") == null)
					{
						var gridAncestors = variableNode.SelectElements("ancestor::FreeStyleGrid");
						if (gridAncestors[gridAncestors.Count - 1] == this)
							variables.Add(variableNode);
					}
				}
				return variables;
			}
		}

		internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				IEnumerable<BaseDesignerNode> variablesNodes = new List<BaseDesignerNode>();
				BaseCollection<IGridSDTVariableNode> variables = new BaseCollection<IGridSDTVariableNode>();

				FreeStyleSectionNode sectionNode = GetChildByType<FreeStyleSectionNode>();
				if (sectionNode != null)
				{
					variablesNodes = sectionNode.SelectElements(".//SDTVariable");
				}

				// Same selection as GridVariables, applied to SDTVariable nodes.
				foreach (SDTVariableNode variableNode in variablesNodes)
				{
					if (variableNode.SelectSingleElement("ancestor::Grid") == null)
					{
						var gridAncestors = variableNode.SelectElements("ancestor::FreeStyleGrid");
						if (gridAncestors[gridAncestors.Count - 1] == this)
							variables.Add(variableNode);
					}
				}
				return variables;
			}
		}

		internal override BaseCollection<IGridAttributeNode> GridAttributes
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				IEnumerable<BaseDesignerNode> variablesNodes = new List<BaseDesignerNode>();
				BaseCollection<IGridAttributeNode> variables = new BaseCollection<IGridAttributeNode>();

				FreeStyleSectionNode sectionNode = GetChildByType<FreeStyleSectionNode>();
				if (sectionNode != null)
				{
					variablesNodes = sectionNode.SelectElements(".//Attribute");
				}

				// Same selection as GridVariables, applied to Attribute nodes.
				foreach (AttributeNode variableNode in variablesNodes)
				{
					if (variableNode.SelectSingleElement("ancestor::Grid") == null)
					{
						var gridAncestors = variableNode.SelectElements("ancestor::FreeStyleGrid");
						if (gridAncestors[gridAncestors.Count - 1] == this)
							variables.Add(variableNode);
					}
				}
				return variables;
			}
		}
		internal override BaseCollection<IInitialize> InGridActions
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				BaseCollection<IInitialize> actions = new BaseCollection<IInitialize>();

				FreeStyleSectionNode sectionNode = GetChildByType<FreeStyleSectionNode>();

				if (sectionNode != null)
				{
					// The query returns Action and Combo nodes in one pass, and each result is
					// cast to IInitialize.
					foreach (IInitialize node in sectionNode.SelectElements(".//Action | .//Combo"))
					{
						if (node is ActionNode)
						{
							// An action whose parent is a ComboNode is skipped because the combo
							// itself is collected. A standalone action or combo is kept only when
							// its GetGridIfIsInRowGridAction is this grid.
							if (!(node.IParent is ComboNode))
							{
								ActionNode actionNode = node as ActionNode;
								if (this == actionNode.GetGridIfIsInRowGridAction)
								{
									actions.Add(node);
								}
							}
						}
						else
						{
							ComboNode comboNode = node as ComboNode;
							if (this == comboNode.GetGridIfIsInRowGridAction)
							{
								actions.Add(node);
							}
						}
					}
				}
				return actions;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override bool HandlesOrderSelectionInGrid()
		{
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
		{

			// Refresh code is built in two passes: visibility initialization for every variable of
			// this grid first, then the free-style refresh code for every attribute. Both
			// collections are recomputed by these property reads.
			foreach (VariableNode variableNode in GridVariables)
			{
				variableNode.AppendVisibilityInitializationCode(sb);
			}

			foreach (AttributeNode attributeNode in GridAttributes)
			{
				attributeNode.AppendFreeStyleRefreshCode(sb);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void GenerateCheckAllCode(StringBuilder sb)
		{
		}

		#endregion

		#region Web Panel

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override string getRuntimeColumnSelectionWebForm(WebFormPart webFormPart)
		{
			return string.Empty;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override string GridWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			StringBuilder model = new StringBuilder();
			Dictionary<string, object> props;
			bool addCheckVariable;
			GetPropertiesForGridControl(out props, out addCheckVariable);

			// The begin call takes the control name, the theme (empty when none is set), the row
			// limit, Columns, the conditions, the orders and the extra properties. It must be
			// balanced by EndFreeStyleGrid below.
			model.Append(WebForm.BeginFreeStyleGrid(GetControlNameFromId("Grid"), Theme?.ToString() ?? string.Empty, maxRows, Columns, conditions, orders, 1, 0, props));

			// With row selection the row has two cells: a left, top-aligned cell holding the
			// ItemSelected variable, then a cell with the section's children. Without it there is
			// a single cell with the children.
			if (addCheckVariable)
			{
				model.Append("<TR><TD align=\"left\" valign=\"top\" >");
				model.Append(WebForm.Variable(GetVariableNameFromId("ItemSelected")));
				model.Append("</TD><TD>");
				// Children that do not implement IWebFormGenerator produce no markup; the rest are
				// appended in child order.
				foreach (var item in base.GetChildByType<FreeStyleSectionNode>().Children)
				{
					if (!(item is IWebFormGenerator))
						continue;
					model.Append((item as IWebFormGenerator).GetWebForm(webFormPart));
				}
				model.Append("</TD></TR>");
			}
			else
			{
				model.Append("<TR><TD>");
				foreach (var item in base.GetChildByType<FreeStyleSectionNode>().Children)
				{
					if (!(item is IWebFormGenerator))
						continue;
					model.Append((item as IWebFormGenerator).GetWebForm(webFormPart));
				}
				model.Append("</TD></TR>");
			}

			model.Append(WebForm.EndFreeStyleGrid());
			return model.ToString();
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void GetPropertiesForGridControl(out Dictionary<string, object> props, out bool addCheckVariable)
		{
			props = new Dictionary<string, object>();
			// Multiple-selection drag and drop turns on both AllowDrag and AllowDrop regardless of
			// the individual flags; otherwise each flag is added only when it is set.
			if (HasMultipleSelectionDragAndDrop())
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
			// ControlBaseTable is added only for a base-table grid that has a base transaction,
			// and "collection" only for an SDT grid; the two cases can't both apply.
			if (BaseTrn != null && GridType == GridType_Enum.WithBaseTable)
				props.Add("ControlBaseTable", BaseTrn.GetFullQualifiedName(FormDesignerPart.Model));
			if (GridType == GridType_Enum.SDTGrid)
				props.Add("collection", this.GetSDTCollection());
			addCheckVariable = ShouldIncludeRowSelection();
		}
		#endregion

		#region Web Componets

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override string GetRuntimeColumnSelectionAbstractWebForm(WebFormPart webFormPart)
		{
			return string.Empty;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			StringBuilder sb = new StringBuilder();
			Dictionary<string, object> props;
			bool addCheckVariable;
			GetPropertiesForGridControl(out props, out addCheckVariable);
			// Indexer assignment adds these keys to the shared properties, switching the control
			// to responsive rendering. MaxCols comes from Columns, and the per-size column counts
			// come from the responsive properties.
			props["RenderingMode"] = "Responsive";
			props["MaxCols"] = Columns;
			props["multi_columns_xs"] = ColumnsExtraSmall;
			props["multi_columns_sm"] = ColumnsSmall;
			props["multi_columns_md"] = ColumnsMedium;
			props["multi_columns_lg"] = ColumnsLarge;
			sb.Append(WebLayoutHelper.BeginGrid(GetControlNameFromId("Grid"), Theme?.ToString() ?? string.Empty, maxRows, conditions, orders, props));
			sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("FreeStyleContainerTable"), "LanviRaTable_FullWidth"));
			sb.Append(WebLayoutHelper.BeginTableRow());
            // With row selection, a cell using the settings' free-style checkbox class comes
            // first, holding the ItemSelected variable with labelPosition "None".
            if (addCheckVariable)
            {
				var settingsNode = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                Dictionary<string, object> sectionProperties = new Dictionary<string, object>();
                sectionProperties["labelPosition"] = "None";
				sb.Append(WebLayoutHelper.BeginTableCell("", settingsNode.CheckBoxCellFreeStyleClass));
                sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId("ItemSelected"), null, null, null, sectionProperties));
				sb.Append(WebLayoutHelper.EndTableCell());
            }

            sb.Append(WebLayoutHelper.BeginTableCell());
			// Inside the content cell, a responsive table gets one row and one cell per child that
			// implements IAbstractWebFormGenerator; other children are skipped.
			sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("MainFreeStyleResponsiveTable"), null));
            foreach (var item in base.GetChildByType<FreeStyleSectionNode>().Children)
			{
				if (item is IAbstractWebFormGenerator)
				{
					sb.Append(WebLayoutHelper.BeginTableRow());
					sb.Append(WebLayoutHelper.BeginTableCell());
					sb.Append((item as IAbstractWebFormGenerator).GetAbstractWebForm(webFormPart));
					sb.Append(WebLayoutHelper.EndTableCell());
					sb.Append(WebLayoutHelper.EndTableRow());
				}
			}
			// Closing calls run in reverse order of the opening ones: responsive table, cell, row.
			// An optional pop-over row follows, then the table and the grid.
			sb.Append(WebLayoutHelper.EndResponsiveTable());
			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());
			
			// The pop-over controls go in their own row, inside a "PopOverControlsContainer"
			// section with the invisible table class. That row is added only when PopOverHelper
			// says this grid needs them.
			if (PopOverHelper.ShouldGeneratePopOverControls(this))
			{
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell("", ""));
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

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool ShouldGenerateNewCheckAll()
		{
			return false;
		}
		#endregion

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void LoadComboActions(StringBuilder sb)
		{
			// Only combos from InGridActions get load code; each is initialized with an empty
			// string argument and the Load event type.
			foreach (IInitialize item in this.InGridActions.Where(n => n is ComboNode))
			{
				sb.Append(item.Initialize(string.Empty, Event_Type.Load));
			}
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
        {
            // A lazy iterator: GridVariables is computed when enumeration starts. A variable is
            // yielded only if it is a selected key and is also shown in the selected grid.
            foreach (IGridVariableNode item in this.GridVariables)
            {
                if (item.IsSelectedKey())
                {
                    if (item.ShouldShowInSelectedGrid())
                        yield return item;
                }
            }
        }

		internal override bool NeedGenerateGridKey
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // The order matters: a nested grid never needs a key, even when ForceMultirow is
                // set. Otherwise ForceMultirow alone is enough.
                if (IsNestedGrid)
                    return false;
                if (ForceMultirow)
                    return true;
                IEnumerable<BaseDesignerNode> confirmActions = this.SelectElements(".//Action[@Confirm = \"Conditional\"]");
                bool validConfirmedAction = false;
                // The loop stops at the first action with conditional confirmation that belongs to
                // this grid. Actions inside an inner Grid or another free-style grid do not count.
                foreach (ActionNode actionNode in confirmActions)
                {
                    if (!PertainsToThisFreestyle(actionNode))
                        continue;
                    validConfirmedAction = true;
                    break;
                }
                // Because || short-circuits, ShouldGenerateNewRowSelection is called only when no
                // matching conditional-confirm action was found.
                return (validConfirmedAction) || (ShouldGenerateNewRowSelection());
            }
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool PertainsToThisFreestyle(BaseDesignerNode node)
        {
            // A node belongs to this grid only when it has no Grid ancestor and the last entry of
            // its FreeStyleGrid ancestor list is this node.
            if (node.SelectSingleElement("ancestor::Grid") == null)
            {
                var gridAncestors = node.SelectElements("ancestor::FreeStyleGrid");
                if (gridAncestors[gridAncestors.Count - 1] == this)
                    return true;
            }
            return false;
        }
    }
}
