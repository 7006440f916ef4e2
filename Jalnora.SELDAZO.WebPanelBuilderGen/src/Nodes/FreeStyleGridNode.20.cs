/*
 * Builds the designer node for a free-style grid, whose content sits under a FreeStyleSection
 * child, and turns it into web form markup. The collection getters search that section for
 * variables, SDT variables, attributes and in-row actions. They keep only the items that are not
 * inside a Grid and whose last FreeStyleGrid ancestor is this node. Both render paths, the classic
 * WebForm output and the responsive WebLayoutHelper output, first call
 * GetPropertiesForGridControl. It builds the grid control properties and decides whether a
 * row-selection checkbox is emitted. Several base hooks are overridden to return false, null or
 * empty text, or to do nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Runtime.CompilerServices;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Collections;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.ExtendProperties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.CustomTypes;
using Jalnora.SELDAZO.Common.Helpers.PopOver;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Registers the node under the name FreeStyleGrid, with its internal name shown as "Name" and
	/// used as the caption, and marks it as managing its own children.
	/// </summary>
	[NodeDefinition("FreeStyleGrid", false, "LanviRa.Resources.Icons, FreeStyleGrid", typeof(Icons),
		InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = nameof(InternalName), ManagesChildrenSet = true)]
	public class FreeStyleGridNode : BaseGridNode, INodeGetDefaultValue, INodeIsVisibleProperty
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public FreeStyleGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart) { }

		/// <summary>
		/// The actions container is the child ActionsNode found by GetChildByType, not one of the
		/// section's descendants.
		/// </summary>
		public override ActionsNode IWebFormActionsContainer
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetChildByType<ActionsNode>(); }
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool GenerateStandardActionsSubroutine()
		{
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string StandardActionSubroutineCode()
		{
			return null;
		}

		public override string InternalCaption
		{
			// Falls back to the base caption when InternalName is null or empty, so an unnamed
			// grid still shows a caption.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName; }
		}

		// Theme
		[DefaultValue("FreeStyleGrid_WPB")]
		[Category("Appearance")]
		[BaseClassType(BaseClassTypesEnum.WebStyle)]
		[BaseDesignerNodeVisibleResolver("Scroll")]
		[Description("Class")]
		[NodePropertyDefinition]
		public override ClassType Theme
		{
			// The value is resolved by GetClassType under the property name "Theme". The setter
			// stores under the same name, so the two must stay in step.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return (ClassType)GetClassType(this, "Theme"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("Theme", value); }
		}

		/// <summary>
		/// Adds no special cases: every property name gets the base default-value logic.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			return base.GetDefaultValue(propertyName, properties, out value);
		}

		/// <summary>
		/// Likewise defers every visibility decision to the base class.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			return base.IsVisibleProperty(propertyName, propertyBag);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override IContentPageProperties GetContentPageProperties()
		{
			// The free-style section doubles as the content page properties, so paging settings
			// are read from that child.
			return GetChildByType<FreeStyleSectionNode>();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
		{
			// The summary node is built and returned but not attached here; the caller decides
			// where it goes.
			SelectionSummaryNode selectionSummary = new SelectionSummaryNode(this, (FormDesignerPart)FormDesignerPart);
			// For a grid named Products the candidate is "Products_SelectionSummary";
			// SetNewInternalName then sets the final name from it.
			selectionSummary.CandidateInternalName = InternalName + "_SelectionSummary";
			FormDesignerPart.SetNewInternalName(selectionSummary);
			selectionSummary.GridSummaryRender = SelectionSummaryNode.GridSummaryRender_Enum.Grid;

			// Add new selection summary field
			foreach (IGridItem gridItem in GridItems)
			{
				// One summary field per grid item, linked to that item by its InternalName.
				SelectionSummaryFieldNode selectionSummaryField = new SelectionSummaryFieldNode(selectionSummary, (FormDesignerPart)FormDesignerPart);
				selectionSummaryField.GridFieldName = gridItem.InternalName;
				selectionSummary.Children.Add(selectionSummaryField);
			}

			return selectionSummary;
		}


		#region Overridables Methods
		internal override BaseCollection<IGridVariableNode> GridVariables
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Starts as an empty list so that, with no section, the loop below does nothing
				// and an empty collection is returned rather than null.
				IEnumerable<BaseDesignerNode> vars = new List<BaseDesignerNode>();

				BaseCollection<IGridVariableNode> gridVariables = new BaseCollection<IGridVariableNode>();

				FreeStyleSectionNode section = GetChildByType<FreeStyleSectionNode>();
				if (section != null)
				{
					vars = section.SelectElements(".//Variable");
				}

				// Each element matched by ".//Variable" is cast to VariableNode.
				foreach (VariableNode var in vars)
				{
					// Skips variables inside a Grid, and requires this grid to be the last
					// FreeStyleGrid ancestor returned by the query. The same test appears in the
					// other collection getters and in PertainsToThisFreestyle.
					if (var.SelectSingleElement("ancestor::Grid") == null 
						&& var.SelectElements("ancestor::FreeStyleGrid").Last() == this)
					{
						gridVariables.Add(var);
					}
				}

				return gridVariables;
			}
		}

		internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				IEnumerable<BaseDesignerNode> vars = new List<BaseDesignerNode>();

				BaseCollection<IGridSDTVariableNode> gridVariables = new BaseCollection<IGridSDTVariableNode>();

				FreeStyleSectionNode section = GetChildByType<FreeStyleSectionNode>();
				if (section != null)
				{
					// Same search and ownership filter as GridVariables, applied to SDTVariable
					// elements.
					vars = section.SelectElements(".//SDTVariable");
				}

				foreach (SDTVariableNode var in vars)
				{
					if (var.SelectSingleElement("ancestor::Grid") == null
						&& var.SelectElements("ancestor::FreeStyleGrid").Last() == this)
					{
						gridVariables.Add(var);
					}
				}

				return gridVariables;
			}
		}

		internal override BaseCollection<IGridAttributeNode> GridAttributes
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				IEnumerable<BaseDesignerNode> attributes = new List<BaseDesignerNode>();

				BaseCollection<IGridAttributeNode> gridAttributes = new BaseCollection<IGridAttributeNode>();

				FreeStyleSectionNode section = GetChildByType<FreeStyleSectionNode>();
				if (section != null)
				{
					// Same search and ownership filter, applied to Attribute elements.
					attributes = section.SelectElements(".//Attribute");
				}

				foreach (AttributeNode attribute in attributes)
				{
					if (attribute.SelectSingleElement("ancestor::Grid") == null
						&& attribute.SelectElements("ancestor::FreeStyleGrid").Last() == this)
					{
						gridAttributes.Add(attribute);
					}
				}

				return gridAttributes;
			}
		}		

		internal override BaseCollection<IInitialize> InGridActions
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Unlike the getters above, this one has no ownership XPath test; each action or
				// group reports its owning grid through GetGridIfIsInRowGridAction.
				BaseCollection<IInitialize> inGridActions = new BaseCollection<IInitialize>();

				FreeStyleSectionNode section = GetChildByType<FreeStyleSectionNode>();

				if (section != null)
				{
					// The union query returns both single actions and action groups in one pass.
					foreach (IInitialize commandOrGroup in section.SelectElements(".//Action | .//ActionGroup"))
					{
						if (commandOrGroup is ActionNode)
						{
							// Actions whose parent is an ActionGroupNode are skipped because their
							// group is collected as a single entry instead.
							if (!(commandOrGroup.IParent is ActionGroupNode)) //No es parte de una combo
							{
								var action = commandOrGroup as ActionNode; //Is command

								if (this == action.GetGridIfIsInRowGridAction)
								{
									inGridActions.Add(commandOrGroup);
								}
							}
						}
						else
						{
							// Anything that is not an ActionNode is treated as an ActionGroupNode;
							// the query only matches Action and ActionGroup elements.
							var group = commandOrGroup as ActionGroupNode; //Is group

							if (this == group.GetGridIfIsInRowGridAction)
							{
								inGridActions.Add(commandOrGroup);
							}
						}
					}
				}

				return inGridActions;
			}
		}

		/// <summary>
		/// Order selection is not handled inside this grid.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override bool HandlesOrderSelectionInGrid()
		{
			return false;
		}

		/// <summary>
		/// No load code specific to this grid is added.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{

		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
		{
			// Variable visibility code is appended first, then the free-style refresh code for
			// each attribute, both from the filtered collections above.
			foreach (VariableNode variable in GridVariables)
			{
				variable.AppendVisibilityInitializationCode(sb);
			}

			foreach (AttributeNode attribute in GridAttributes)
			{
				attribute.AppendFreeStyleRefreshCode(sb);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void GenerateDeprecatedCheckAllCode(StringBuilder sb)
		{
			//Intentionally left empty. This code should not be generated. 
		}

		#endregion

		#region Web Form Render
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override string getRuntimeColumnSelectionWebForm(WebFormPart webFormPart)
		{
			// Runtime column selection produces no markup for this grid type.
			return string.Empty;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override string GridWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			// Emits one table row with one cell holding all section content. When a row checkbox
			// is needed, a left/top-aligned cell with the ItemSelected variable comes first and a
			// second cell is opened for the content.
			StringBuilder constructor = new StringBuilder();
			Dictionary<string, object> propertiesForNewGrid;
			bool addCheckVariable;
			GetPropertiesForGridControl(out propertiesForNewGrid, out addCheckVariable);
			FreeStyleSectionNode section = GetChildByType<FreeStyleSectionNode>();

			// The theme passes as an empty string when none is set; the section's Columns value
			// sets the column count.
			constructor.Append(WebForm.BeginFreeStyleGrid(GetControlNameFromId("Grid"), this.Theme != null ? this.Theme.ToString() : string.Empty, maxRows, section.Columns,
											  conditions, orders, 1, 0, propertiesForNewGrid));

			if (addCheckVariable)
			{
				constructor.Append("<TR><TD align=\"left\" valign=\"top\" >");
				constructor.Append(WebForm.Variable(GetVariableNameFromId("ItemSelected")));
				constructor.Append("</TD><TD>");
			}
			else
			{
				constructor.Append("<TR><TD>");
			}

			// Children are rendered in collection order; only those implementing IWebFormGenerator
			// add markup, and the rest are skipped.
			foreach (BaseDesignerNode itemActionOrGroup in ((BaseCollection<BaseDesignerNode>)GetChildByType<FreeStyleSectionNode>().Children))
			{
				if (itemActionOrGroup is IWebFormGenerator)
				{
					constructor.Append(((IWebFormGenerator)itemActionOrGroup).GetWebForm(webFormPart));
				}
			}

			constructor.Append("</TD></TR>");

			// Closes the grid opened by BeginFreeStyleGrid, after the row and cell are closed.
			constructor.Append(WebForm.EndFreeStyleGrid());

			return constructor.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void GetPropertiesForGridControl(out Dictionary<string, object> props, out bool addCheckVariable)
		{
			// Each key is added at most once on every path, so Dictionary.Add cannot meet a
			// duplicate key here.
			props = new Dictionary<string, object>();

			// Multiple-selection drag and drop switches on both AllowDrag and AllowDrop, ignoring
			// the grid's own AllowDrag and AllowDrop flags.
			if (this.HasMultipleSelectionDragAndDrop())
			{
				props.Add("AllowDrag", true);
				props.Add("AllowDrop", true);
			}
			else
			{
				if (this.AllowDrag)
				{
					props.Add("AllowDrag", true);
				}

				if (this.AllowDrop)
				{
					props.Add("AllowDrop", true);
				}
			}

			// ControlBaseTable is added only when a base transaction exists and the grid type is
			// WithBaseTable.
			if (this.BaseTrn != null
					&& this.GridType == GridType_Enum.WithBaseTable)
			{
				props.Add("ControlBaseTable", this.BaseTrn.GetFullQualifiedName(this.FormDesignerPart.Model));
			}

			if (this.GridType == GridType_Enum.SDTGrid)
			{
				// SDT grids get their collection binding instead of a base table.
				props.Add("collection", GetSDTCollection());
			}

			// Whether to add the ItemSelected checkbox comes from ShouldIncludeRowSelection.
			addCheckVariable = ShouldIncludeRowSelection();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override string GetRuntimeColumnSelectionAbstractWebForm(WebFormPart webFormPart)
		{
			// The responsive output also has no runtime column selection.
			return string.Empty;
		}
		#endregion

		#region  Abstract Web Form Render

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			StringBuilder constructor = new StringBuilder();
			Dictionary<string, object> propertiesForNewGrid;
			bool addCheckVariable;
			GetPropertiesForGridControl(out propertiesForNewGrid, out addCheckVariable);
			FreeStyleSectionNode section = GetChildByType<FreeStyleSectionNode>();
			WebPanelDesignerSettings settings;
			Dictionary<string, object> checkVariableProperties;

			// Uses the indexer rather than Add, so these keys overwrite any entry already in the
			// shared dictionary instead of throwing.
			propertiesForNewGrid["RenderingMode"] = "Responsive";
			propertiesForNewGrid["MaxCols"] = section.Columns;
			// Per-breakpoint column counts come from the section, from extra small through large.
			propertiesForNewGrid["multi_columns_xs"] = section.ColumnsExtraSmall;
			propertiesForNewGrid["multi_columns_sm"] = section.ColumnsSmall;
			propertiesForNewGrid["multi_columns_md"] = section.ColumnsMedium;
			propertiesForNewGrid["multi_columns_lg"] = section.ColumnsLarge;

			ContentPagePropertiesBasicFunctions.AddPagingModeProperties(this, propertiesForNewGrid);

			// The Unique property is only considered for base-table grids.
			if (this.GridType == GridType_Enum.WithBaseTable)
			{
				UniqueHelper.AddUniquePropertyIfNeeded(Unique, propertiesForNewGrid);
			}

			// The nesting is grid, container table, one row, an optional checkbox cell, then a
			// content cell holding a responsive table. The End calls below close these in reverse
			// order.
			constructor.Append(WebLayoutHelper.BeginGrid(GetControlNameFromId("Grid"), this.Theme != null ? this.Theme.ToString() : string.Empty, maxRows,
											  conditions, orders, propertiesForNewGrid));

			constructor.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("FreeStyleContainerTable"), "LanviRaTable_FullWidth"));
			constructor.Append(WebLayoutHelper.BeginTableRow());
			if (addCheckVariable)
			{
				// The checkbox cell takes its CSS class from the designer settings, and its label
				// position is set to None.
				settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
				checkVariableProperties = new Dictionary<string, object>();
				checkVariableProperties["labelPosition"] = "None";
				constructor.Append(WebLayoutHelper.BeginTableCell("", settings.CheckBoxCellFreeStyleClass));
				constructor.Append(WebLayoutHelper.Variable(GetVariableNameFromId("ItemSelected"), null, null, null, checkVariableProperties));
				constructor.Append(WebLayoutHelper.EndTableCell());
			}
			constructor.Append(WebLayoutHelper.BeginTableCell());
			constructor.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("MainFreeStyleResponsiveTable"), null));

			// Each child that implements IAbstractWebFormGenerator gets its own row and cell in
			// the responsive table; other children are skipped.
			foreach (BaseDesignerNode itemActionOrGroup in ((BaseCollection<BaseDesignerNode>)GetChildByType<FreeStyleSectionNode>().Children))
			{
				if (itemActionOrGroup is IAbstractWebFormGenerator)
				{
					constructor.Append(WebLayoutHelper.BeginTableRow());
					constructor.Append(WebLayoutHelper.BeginTableCell());
					constructor.Append(((IAbstractWebFormGenerator)itemActionOrGroup).GetAbstractWebForm(webFormPart));
					constructor.Append(WebLayoutHelper.EndTableCell());
					constructor.Append(WebLayoutHelper.EndTableRow());
				}
			}

			constructor.Append(WebLayoutHelper.EndResponsiveTable());
			constructor.Append(WebLayoutHelper.EndTableCell());
			constructor.Append(WebLayoutHelper.EndTableRow());
			// When popover controls are needed, they go into an extra row inside an invisible
			// section, still within the container table.
			if (PopOverHelper.ShouldGeneratePopOverControls(this))
            {
				constructor.Append(WebLayoutHelper.BeginTableRow());
				constructor.Append(WebLayoutHelper.BeginTableCell("", ""));
				constructor.AppendLine(WebLayoutHelper.BeginSection("PopOverControlsContainer", "LanviRaTable_Invisible"));
				constructor.Append(PopOverHelper.GetAbstractPopOverControls(this, this.FormDesignerPart.Model));
				constructor.AppendLine(WebLayoutHelper.EndSection());
				constructor.Append(WebLayoutHelper.EndTableCell());
				constructor.Append(WebLayoutHelper.EndTableRow());
            }
			constructor.Append(WebLayoutHelper.EndTable());
			constructor.Append(WebLayoutHelper.EndGrid());

			return constructor.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool ShouldGenerateNewCheckAll()
		{
			// The newer check-all code is not generated for this grid.
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void LoadComboActions(StringBuilder sb)
		{
			// Only action groups get Load initialization code; single actions from InGridActions
			// are left out.
			foreach (IInitialize item in InGridActions.Where(n => n is ActionGroupNode))
			{
				sb.Append(item.Initialize(string.Empty, Event_Type.Load, null, null));
			}
		}

		#endregion

		#region Overridden select

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
		{
			// A lazy iterator: GridVariables is evaluated again each time the result is
			// enumerated. It yields variables that are the selected key or shown in the selected
			// grid.
			foreach (IGridVariableNode var in GridVariables)
			{
				if (var.IsSelectedKey() || var.ShouldShowInSelectedGrid())
				{
					yield return var;
				}
			}
		}

		internal override bool NeedGenerateGridKey
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// The order matters: a nested grid never gets a key, even when ForceMultirow is
				// set. ForceMultirow wins next, then any conditional-confirm action owned by this
				// grid, and finally the row-selection check.
				if (IsNestedGrid)
					return false;

				if (ForceMultirow)
					return true;

				// This searches from the grid node itself, not just from the section, and keeps
				// only the actions that PertainsToThisFreestyle accepts.
				foreach (ActionNode action in SelectElements(".//Action[@Confirm = \"Conditional\"]"))
				{
					if (PertainsToThisFreestyle(action))
					{
						return true;
					}

				}

				return ShouldGenerateNewRowSelection();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool PertainsToThisFreestyle(BaseDesignerNode node)
		{
			// Same ownership test as the collection getters: the node is not inside a Grid, and
			// the last FreeStyleGrid ancestor returned is this grid.
			if (node.SelectSingleElement("ancestor::Grid") == null
					&& node.SelectElements("ancestor::FreeStyleGrid").Last() == this)
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		#endregion
	}
}
