/*
 * Represents a free-style grid in the web panel designer and turns it into web form markup, in
 * both a table-based form (GridWebForm) and a responsive layout form (GetGridAbstractWebForm).
 * Both renderers first call GetPropertiesForGridControl for the shared control properties, then
 * wrap the children of the FreeStyleSectionNode child in the grid's container markup. The
 * variable, SDT variable, attribute and action collections are rebuilt on every access by
 * searching below that section. Each collection keeps only the elements owned by this grid, not
 * those inside a nested Grid or a nested FreeStyleGrid. Refresh, combo-load and grid-key code then
 * work from those collections.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using LanviRa.Resources;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Registered as the "FreeStyleGrid" node type; the node's caption comes from InternalName, and
	/// the node manages its own children.
	/// </summary>
	[NodeDefinition("FreeStyleGrid", false, "LanviRa.Resources.Icons, FreeStyleGrid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	public class FreeStyleGridNode : BaseGridNode, INodeGetDefaultValue, INodeIsVisibleProperty
	{
		public FreeStyleGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
		{
		}

		public override ActionsNode IWebFormActionsContainer
		{
			get { return this.GetChildByType<ActionsNode>(); }
		}

		public override bool GenerateStandardActionsSubroutine()
		{
			return false;
		}

		public override string StandardActionSubroutineCode()
		{
			return null;
		}

		public override string InternalCaption
		{
			// Falls back to the base caption when InternalName is null or empty, so an unnamed
			// grid still shows a caption.
			get
			{
				if (string.IsNullOrEmpty(InternalName))
				{
					return base.InternalCaption;
				}
				return InternalName;
			}
		}

		[NodePropertyDefinition]
		[Description("Class"), Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("Scroll"), Category("Appearance"), DefaultValue("FreeStyleGrid_WPB"), Jalnora.SELDAZO.ObjectDesigner.Types.Options.BaseClassType(Jalnora.SELDAZO.ObjectDesigner.Types.Options.BaseClassTypesEnum.Table)]
		public override Jalnora.SELDAZO.ObjectDesigner.Types.ClassType Theme
		{
			// The getter and setter must both use the key "Theme", or a stored value would not be
			// read back; when nothing is set, the declared default "FreeStyleGrid_WPB" applies.
			get
			{
				return (Jalnora.SELDAZO.ObjectDesigner.Types.ClassType)GetClassType(this, "Theme");
			}
			set
			{
				this.SetPropertyValue("Theme", value);
			}
		}

		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			return base.GetDefaultValue(propertyName, properties, out value);
		}

		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			return base.IsVisibleProperty(propertyName, propertyBag);
		}

		public override IContentPageProperties GetContentPageProperties()
		{
			return GetChildByType<FreeStyleSectionNode>();
		}

		internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
		{
			// Builds a summary that renders as a grid, with one field per entry of GridItems, in
			// the same order.
			SelectionSummaryNode selectionSummary = new SelectionSummaryNode(this, FormDesignerPart);
			// A grid named "Products" gives the candidate "Products_SelectionSummary"; the form
			// designer part then assigns the final internal name from it.
			selectionSummary.CandidateInternalName = this.InternalName + "_SelectionSummary";
			this.FormDesignerPart.SetNewInternalName(selectionSummary);

			selectionSummary.GridSummaryRender = SelectionSummaryNode.GridSummaryRender_Enum.Grid;

			foreach (IGridItem gridItem in this.GridItems)
			{
				SelectionSummaryFieldNode field = new SelectionSummaryFieldNode(selectionSummary, FormDesignerPart);
				field.GridFieldName = gridItem.InternalName;
				selectionSummary.Children.Add(field);
			}
			return selectionSummary;
		}

		internal override BaseCollection<IGridVariableNode> GridVariables
		{
			get
			{
				//we need to check if the variable is inside a grid in the freestyle, there's no other way of doing it
				IEnumerable<BaseDesignerNode> gridVariables = new List<BaseDesignerNode>();

				// If there is no FreeStyleSectionNode child, the empty list stays, the loop does
				// nothing, and an empty collection is returned.
				BaseCollection<IGridVariableNode> resultVariables = new BaseCollection<IGridVariableNode>();
				FreeStyleSectionNode sections = this.GetChildByType<FreeStyleSectionNode>();

				if (sections != null)
				{
					gridVariables = sections.SelectElements(".//Variable");
				}

				foreach (VariableNode item in gridVariables)
				{
					// A variable inside a nested Grid belongs to that grid, so it is skipped.
					if (item.SelectSingleElement("ancestor::Grid") == null) 
					{ 
						// The ancestor list holds at least this grid, since the search starts
						// below this grid's section. The code takes the last FreeStyleGrid
						// ancestor as the nearest enclosing one, so a variable in a nested
						// free-style grid is left to that grid.
						var ancNode = item.SelectElements("ancestor::FreeStyleGrid");
						var lastNode = ancNode[ancNode.Count - 1];
						if (lastNode == this) //only last grid , so we know is inside this freestyle
						{
							resultVariables.Add(item);
						}
					}
				}

				return resultVariables;
			}
		}

		internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables
		{
			get
			{
				//We need to check if the variable is inside a grid in the freestyle, there's no other way of doing it
				IEnumerable<BaseDesignerNode> gridSDTVariables = new List<BaseDesignerNode>();

				// Uses the same ownership test as GridVariables, applied to SDTVariable elements.
				BaseCollection<IGridSDTVariableNode> resultVariables = new BaseCollection<IGridSDTVariableNode>();
				FreeStyleSectionNode sections = this.GetChildByType<FreeStyleSectionNode>();

				if (sections != null)
				{
					gridSDTVariables = sections.SelectElements(".//SDTVariable");
				}

				foreach (SDTVariableNode item in gridSDTVariables)
				{
					if (item.SelectSingleElement("ancestor::Grid") == null)
					{
						var ancNode = item.SelectElements("ancestor::FreeStyleGrid");
						var lastNode = ancNode[ancNode.Count - 1];
						if (lastNode == this) //only last grid , so we know is inside this freestyle
						{
							resultVariables.Add(item);
						}
					}
				}

				return resultVariables;
			}
		}

		internal override BaseCollection<IGridAttributeNode> GridAttributes
		{
			get
			{
				//we need to check if the variable is inside a grid in the freestyle, there's no other way of doing it
				IEnumerable<BaseDesignerNode> gridVariables = new List<BaseDesignerNode>();

				// Uses the same ownership test as GridVariables, applied to Attribute elements.
				BaseCollection<IGridAttributeNode> resultVariables = new BaseCollection<IGridAttributeNode>();
				FreeStyleSectionNode sections = this.GetChildByType<FreeStyleSectionNode>();

				if (sections != null)
				{
					gridVariables = sections.SelectElements(".//Attribute");
				}

				foreach (AttributeNode item in gridVariables)
				{
					if (item.SelectSingleElement("ancestor::Grid") == null)
					{
						var ancNode = item.SelectElements("ancestor::FreeStyleGrid");
						var lastNode = ancNode[ancNode.Count - 1];
						if (lastNode == this) //only last grid , so we know is inside this freestyle
						{
							resultVariables.Add(item);
						}
					}
				}

				return resultVariables;
			}
		}

		internal override BaseCollection<IInitialize> InGridActions
		{
			get
			{
				BaseCollection<IInitialize> inGridActions = new BaseCollection<IInitialize>();
				FreeStyleSectionNode sections = this.GetChildByType<FreeStyleSectionNode>();

				if (sections != null)
				{
					// A selected node that is not an ActionNode is handled as a ComboNode, which
					// relies on this selection returning only Action and Combo elements.
					foreach (IInitialize node in sections.SelectElements(".//Action | .//Combo"))
					{
						if (node is ActionNode)
						{
							if (!(node.IParent is ComboNode))//we exclude the actions on a combo node
							{
								ActionNode act = node as ActionNode;
								// Keeps an action only when it reports this grid as the grid whose
								// rows it acts on.
								if (this == act.GetGridIfIsInRowGridAction)
								{
									inGridActions.Add(node);
								}
							}
						}
						else
						{
							ComboNode com = node as ComboNode;
							// A combo is kept on its own terms, even when actions under it were
							// excluded above.
							if (this == com.GetGridIfIsInRowGridAction)
							{
								inGridActions.Add(node);
							}
						}
					}
				}
				return inGridActions;

			}
		}

		internal override bool HandlesOrderSelectionInGrid()
		{
			return false; // IT WILL NOT HANDLE IT IF ITS FREESTYLE
		}

		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{
		}

		internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
		{
			// Visibility initialization for variables is appended before the attribute refresh
			// code. Each property access searches the section again.
			foreach (VariableNode variable in GridVariables)
			{
				variable.AppendVisibilityInitializationCode(sb);
			}

			foreach (AttributeNode attribute in GridAttributes)
			{
				attribute.AppendFreeStyleRefreshCode(sb);
			}
		}

		internal override void GenerateDeprecatedCheckAllCode(StringBuilder sb)
		{
			return; // doesn't support multirow -> CheckAll control not needed
		}

		/// <summary>
		/// A free-style grid offers no runtime column selection, so this returns empty markup.
		/// </summary>
		protected override string getRuntimeColumnSelectionWebForm(WebFormPart webFormPart)
		{
			return string.Empty;
		}

		protected override string GridWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			StringBuilder sb = new StringBuilder();

			Dictionary<string, object> props;
			bool addCheckVariable;

			// This is called before the null-free use of freeStyleSectionNode below. Both
			// renderers expect a FreeStyleSectionNode child to exist; without one, reading Columns
			// throws.
			GetPropertiesForGridControl(out props, out addCheckVariable);

			FreeStyleSectionNode freeStyleSectionNode = this.GetChildByType<FreeStyleSectionNode>();

			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginFreeStyleGrid(
				this.GetControlNameFromId("Grid"),
				this.Theme != null ? this.Theme.ToString() : string.Empty,
				maxRows,
				freeStyleSectionNode.Columns,
				conditions,
				orders,
				1,
				0,
				props));

			// With row selection, the row has two cells: the ItemSelected checkbox on the left and
			// the content on the right. Without it, all content goes into a single cell.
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

			foreach (var child in this.GetChildByType<FreeStyleSectionNode>().Children)
			{
				// Only children that can produce web form markup are written; other children add
				// nothing.
				if (child is IWebFormGenerator)
				{
					sb.Append(((IWebFormGenerator)child).GetWebForm(webFormPart));
				}
			}

			sb.Append("</TD></TR>");

			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndFreeStyleGrid());

			return sb.ToString();
		}
		/// <summary>
		/// Returns a new dictionary on each call, so each caller can add its own keys without
		/// affecting the other.
		/// </summary>
		private void GetPropertiesForGridControl(out Dictionary<string, object> props, out bool addCheckVariable)
		{
			props = new Dictionary<string, object>();

			// Multiple-selection drag and drop needs both drag and drop, so it overrides the
			// separate AllowDrag and AllowDrop flags.
			if(HasMultipleSelectionDragAndDrop())
			{
				props.Add("AllowDrag", true);
				props.Add("AllowDrop", true);
			}
			else
			{
				if (AllowDrag)
				{
					props.Add("AllowDrag", true);
				}
				if (AllowDrop)
				{
					props.Add("AllowDrop", true);
				}
			}

			// A base table is declared only for grids with a base table, and only when a base
			// transaction is set.
			if (BaseTrn != null && GridType == GridType_Enum.WithBaseTable)
			{
				props.Add("ControlBaseTable", BaseTrn.GetFullQualifiedName(this.FormDesignerPart.Model));
			}

			if (this.GridType == GridType_Enum.SDTGrid)
			{
				props.Add("collection", GetSDTCollection());
			}

			addCheckVariable = this.ShouldIncludeRowSelection();
		}

		protected override string GetRuntimeColumnSelectionAbstractWebForm(WebFormPart webFormPart)
		{
			return string.Empty;
		}

		protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			StringBuilder sb = new StringBuilder();

			Dictionary<string, object> gridProps;
			bool addCheckVariable;

			GetPropertiesForGridControl(out gridProps, out addCheckVariable);

			FreeStyleSectionNode freeStyleSectionNode = this.GetChildByType<FreeStyleSectionNode>();

			// Indexer assignment is used so these keys overwrite an existing entry instead of
			// throwing, as Add would for a duplicate key.
			gridProps["RenderingMode"] = "Responsive";
			gridProps["MaxCols"] = freeStyleSectionNode.Columns;
			gridProps["multi_columns_xs"] = freeStyleSectionNode.ColumnsExtraSmall;
			gridProps["multi_columns_sm"] = freeStyleSectionNode.ColumnsSmall;
			gridProps["multi_columns_md"] = freeStyleSectionNode.ColumnsMedium;
			gridProps["multi_columns_lg"] = freeStyleSectionNode.ColumnsLarge;

			// Paging-mode properties are added after the layout keys and before the grid is
			// opened, since BeginGrid reads the dictionary.
			ContentPagePropertiesBasicFunctions.AddPagingModeProperties(this, gridProps);

			sb.Append(WebLayoutHelper.BeginGrid(GetControlNameFromId("Grid"),
				this.Theme != null ? this.Theme.ToString() : string.Empty,
				maxRows,
				conditions,
				orders,
				gridProps));

			// The nesting is Grid, then container table, then one row, then an optional checkbox
			// cell, then a content cell holding a responsive table. The closing calls at the end
			// must mirror this order.
			sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("FreeStyleContainerTable"), "LanviRaTable_FullWidth"));
			sb.Append(WebLayoutHelper.BeginTableRow());

			if (addCheckVariable)
			{
				// The checkbox cell's CSS class comes from the web panel designer settings, and
				// its label is hidden.
				WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
				Dictionary<string, object> variableProps = new Dictionary<string, object>();
				variableProps["labelPosition"] = "None";
				sb.Append(WebLayoutHelper.BeginTableCell(string.Empty, settings.CheckBoxCellFreeStyleClass));
				sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId("ItemSelected"), null, null, null, variableProps));
				sb.Append(WebLayoutHelper.EndTableCell());
			}

			sb.Append(WebLayoutHelper.BeginTableCell());
			sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("MainFreeStyleResponsiveTable"), null));

			foreach (var child in this.GetChildByType<FreeStyleSectionNode>().Children)
			{
				if (child is IAbstractWebFormGenerator)
				{
					// Each child gets its own row and cell in the responsive table, so children
					// stack vertically inside one grid item.
					sb.Append(WebLayoutHelper.BeginTableRow());
					sb.Append(WebLayoutHelper.BeginTableCell());
					sb.Append((((IAbstractWebFormGenerator)child).GetAbstractWebForm(webFormPart)));
					sb.Append(WebLayoutHelper.EndTableCell());
					sb.Append(WebLayoutHelper.EndTableRow());
				}
			}

			sb.Append(WebLayoutHelper.EndResponsiveTable());
			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());

			// Pop-over controls go in an extra row inside an invisible section, after the content
			// row and before the table closes.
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

		public override bool ShouldGenerateNewCheckAll()
		{
			return false;
		}

		internal override void LoadComboActions(StringBuilder sb)
		{
			// Only the combos among the in-grid actions get load code, which is initialized for
			// the Load event.
			foreach (var act in InGridActions.Where((n) => n is ComboNode))
			{
				sb.Append(act.Initialize(String.Empty, Event_Type.Load, null));
			}
		}

		internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
		{
			// The generator is lazy, so the variables are collected only when the caller
			// enumerates the result.
			foreach (IGridVariableNode variable in GridVariables)
			{
				if (variable.IsSelectedKey() || variable.ShouldShowInSelectedGrid())
				{
					yield return variable;
				}
			}
		}

		internal override bool NeedGenerateGridKey
		{
			get
			{
				// The checks run in order and the first match decides. A nested grid never
				// generates a key, even when ForceMultirow is true.
				if (IsNestedGrid)
				{
					return false;
				}
				if (ForceMultirow)
				{
					return true;
				}
				// A conditional-confirm action makes the key needed only if the action belongs to
				// this free-style grid and not to a nested grid.
				foreach (ActionNode act in this.SelectElements(".//Action[@Confirm = \"Conditional\"]"))
				{
					if (PertainsToThisFreestyle(act))
					{
						return true;
					}
				}
				// If nothing above applies, the new row-selection setting decides.
				return ShouldGenerateNewRowSelection();
			}
		}

		private bool PertainsToThisFreestyle(BaseDesignerNode node)
		{
			// Uses the same ownership test as the collection properties, so the key decision and
			// the collections agree on which nodes belong to this grid.
			if (node.SelectSingleElement("ancestor::Grid") == null)
			{
				var ancNode = node.SelectElements("ancestor::FreeStyleGrid");
				var lastNode = ancNode[ancNode.Count - 1];
				if (lastNode == this) //only last grid , so we know is inside this freestyle
				{
					return true;
				}
			}
			return false;
		}
	}
}
