/*
 * Acts as the designer node for a free-style grid, whose content is held by a FreeStyleSectionNode
 * child rather than by columns. The variable, SDT variable, attribute and in-row action
 * collections are gathered by querying that section and keeping only elements that belong to this
 * grid and not to a nested Grid or FreeStyleGrid. Those collections drive the generated refresh,
 * load and grid-key code. Two markup forms are produced: a classic table through WebForm and a
 * responsive layout through WebLayoutHelper. Both get their control properties from
 * GetPropertiesForGridControl.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Common.Collections;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.CustomTypes;
using ExtendProperties = Jalnora.SELDAZO.Common.ExtendProperties;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Udm.Framework;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
   
		/// <summary>
		/// Child types the designer accepts under this node; the AttributesNode child is registered
		/// under the name "Summary", and the caption is built from InternalName, GridSDT and
		/// LevelGridSDT.
		/// </summary>
		[ChildDefinition(typeof(FreeStyleSectionNode), false, false)]
		[ChildDefinition(typeof(CalendarViewNode))]
		[ChildDefinition(typeof(BusinessAnalysisViewNode))]
		[ChildDefinition(typeof(FiltersNode))]
		[ChildDefinition(typeof(OrdersNode))]
		[ChildDefinition(typeof(ActionsNode))]
		[ChildDefinition("Summary", typeof(AttributesNode))]
		[ChildDefinition(typeof(SelectionSummaryNode))]
		[NodeDefinition("FreeStyleGrid", false, "FreeStyleGrid", InternalNameVisible = true, InternalNameDescription = "Name",
		       ManagesChildrenSet = true, CaptionProperties = "InternalName:GridSDT:LevelGridSDT")]
		public class FreeStyleGridNode : BaseGridNode
		{
			/// <summary>
			/// All setup is done by the base node; the free-style grid adds no state of its own.
			/// </summary>
			public FreeStyleGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base (parent, formDesignerPart)
			{
			}
			
			/// <summary>
			/// Actions are read from a direct ActionsNode child, not from actions placed inside the
			/// section.
			/// </summary>
			public override ActionsNode ActionsNode
			{
				get { return GetChildByType<ActionsNode>(); }
			}
			
			#region Overrides of BaseGridNode
		
			/// <summary>
			/// Free-style grids produce no standard actions subroutine, so the matching code
			/// accessor below returns null.
			/// </summary>
			public override bool GenerateStandardActionsSubroutine()
			{
				return false;
			}
		
			public override string StandardActionSubroutineCode()
			{
				return null;
			}

			/// <summary>
			/// The section child supplies both the main grid view and the content page properties.
			/// </summary>
			protected override Jalnora.SELDAZO.Common.IGridElementContent GetMainGridView()
			{
				return GetChildByType<FreeStyleSectionNode>();
			}
		
			/// <summary>
			/// Stored under the "Theme" property key; markup generation writes an empty class when
			/// it is null.
			/// </summary>
			[Category("Appearance")]
			[DefaultValue("FreeStyleGrid_WPB")]
			[BaseClassType(BaseClassTypesEnum.Panel)]
			[NodePropertyDefinition]
			[Description("Class")]
			[BaseDesignerNodeVisibleResolver("Scroll")]
			public override ClassType Theme
			{
				get { return GetClassType(this, "Theme"); }
				set { SetPropertyValue("Theme", value); }
			}
        
			#endregion

			public override IContentPageProperties GetContentPageProperties()
			{
				return GetChildByType<FreeStyleSectionNode>();
			}
        
			/// <summary>
			/// Builds a grid-rendered summary with one field per grid item. A grid named "Orders"
			/// proposes "Orders_SelectionSummary", which SetNewInternalName may change to keep
			/// names unique.
			/// </summary>
			internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
			{
				SelectionSummaryNode retVal = new SelectionSummaryNode(this, this.FormDesignerPart);
				retVal.CandidateInternalName = this.InternalName + "_SelectionSummary";
				FormDesignerPart.SetNewInternalName(retVal);
				retVal.GridSummaryRender = SelectionSummaryNode.GridSummaryRender_Enum.Grid;
				foreach (IGridItem item in GridItems)
				{
					SelectionSummaryFieldNode field = new SelectionSummaryFieldNode(retVal, this.FormDesignerPart);
					// Each summary field links back to its grid item only by internal name.
					field.GridFieldName = item.InternalName;
					retVal.Children.Add(field);
				}
            
				return retVal;
			}

			public override BaseCollection<IGridVariableNode> GridVariables
			{
				get
				{
					// Starting from an empty list lets the loop below run zero times when there is
					// no section.
					IEnumerable<BaseDesignerNode> variables = new List<BaseDesignerNode>();
					BaseCollection<IGridVariableNode> retVal = new BaseCollection<IGridVariableNode>();
					FreeStyleSectionNode section = this.GetChildByType<FreeStyleSectionNode>();
					if (section != null)
						variables = section.SelectElements<VariableNode>(".//Variable"); 
					
					foreach (VariableNode variable in variables)
					{
						// Keeps a variable only if no Grid encloses it and the last FreeStyleGrid
						// ancestor the query returns is this node, so variables of nested
						// free-style grids are excluded.
						if (variable.SelectSingleElement("ancestor::Grid") == null && (variable.SelectElements<FreeStyleGridNode>("ancestor::FreeStyleGrid").Last() == this))
							retVal.Add(variable);
					}
					return retVal;
				}
			}

			/// <summary>
			/// Same filtering as GridVariables, applied to SDTVariable elements.
			/// </summary>
			public override BaseCollection<IGridSDTVariableNode> GridSDTVariables
			{
				get
				{
					IEnumerable<BaseDesignerNode> variables = new List<BaseDesignerNode>();
					BaseCollection<IGridSDTVariableNode> retVal = new BaseCollection<IGridSDTVariableNode>();
					FreeStyleSectionNode section = this.GetChildByType<FreeStyleSectionNode>();
					if (section != null)
						variables = section.SelectElements<SDTVariableNode>(".//SDTVariable"); 
					
					foreach (SDTVariableNode variable in variables)
					{
						if (variable.SelectSingleElement("ancestor::Grid") == null && (variable.SelectElements<FreeStyleGridNode>("ancestor::FreeStyleGrid").Last() == this))
							retVal.Add(variable);
					}
					return retVal;
				}
			}

			/// <summary>
			/// Same filtering as GridVariables, applied to Attribute elements.
			/// </summary>
			public override BaseCollection<IGridAttributeNode> GridAttributes
			{
				get
				{
					IEnumerable<BaseDesignerNode> attributes = new List<BaseDesignerNode>();
					BaseCollection<IGridAttributeNode> retVal = new BaseCollection<IGridAttributeNode>();
					FreeStyleSectionNode section = this.GetChildByType<FreeStyleSectionNode>();
					if (section != null)
						attributes = section.SelectElements<AttributeNode>(".//Attribute"); 
					
					foreach (AttributeNode attribute in attributes)
					{
						if (attribute.SelectSingleElement("ancestor::Grid") == null && (attribute.SelectElements<FreeStyleGridNode>("ancestor::FreeStyleGrid").Last() == this))
							retVal.Add(attribute);
					}
					return retVal;
				}
			}

			/// <summary>
			/// Collects in-row actions and action groups whose owning grid is this node.
			/// </summary>
			internal override BaseCollection<IInitialize> InGridActions
			{
				get
				{
					BaseCollection<IInitialize> retVal = new BaseCollection<IInitialize>();
					FreeStyleSectionNode section = this.GetChildByType<FreeStyleSectionNode>();
					if (section != null)
					{
						foreach (IInitialize m in section.SelectElements<IInitialize>(".//Action | .//ActionGroup"))
						{
							if (m is ActionNode)
							{
								// An action inside a group is skipped, so only its group is
								// returned and it is not counted twice.
								if (!(m.IParent is ActionGroupNode))
								{
									ActionNode action = m as ActionNode;
									
									if (this == action.GetGridIfIsInRowGridAction)
										retVal.Add(m);
								}
							}
							else
							{
								ActionGroupNode actionGrp = m as ActionGroupNode;
								if (this == actionGrp.GetGridIfIsInRowGridAction)
									retVal.Add(m);
							}
						}
					}
					return retVal;
				}
			}
			internal override bool HandlesOrderSelectionInGrid()
			{
				return false;
			}

			/// <summary>
			/// Every successor implementing IDataItemWithPills gets its post-pill-load code
			/// appended to the Load event.
			/// </summary>
			internal override void AppendSpecificLoadCode(StringBuilder sb)
			{
				foreach (IDataItemWithPills pillItem in GetSuccesorsOfType<IDataItemWithPills>(this))
				{
					DataItemWithPillsHelper.AppendLoadEventAfterAttributePillLoad(pillItem, sb);						
				}
			}
		
			/// <summary>
			/// Variables get visibility initialization first, then attributes get their free-style
			/// refresh code. The casts hold because the getters only add VariableNode and
			/// AttributeNode instances.
			/// </summary>
			internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
			{
				foreach (IGridVariableNode variable in this.GridVariables)
				{
					((VariableNode)variable).AppendVisibilityInitializationCode(sb);
				}
				
				foreach (IGridAttributeNode attribute in this.GridAttributes)
				{
					((AttributeNode)attribute).AppendFreeStyleRefreshCode(sb);
				}
			}
		
			internal override void GenerateDeprecatedCheckAllCode(StringBuilder sb)
			{
			}
		
			protected override string GetRuntimeColumnSelectionWebForm(WebFormPart webFormPart)
			{
				return string.Empty;
			}
		
			/// <summary>
			/// Classic markup: a single row inside the free-style grid. With row selection, the
			/// ItemSelected variable fills the first cell and the section children share the
			/// second. Otherwise, all children share one cell. Children that are not
			/// IWebFormGenerator add nothing.
			/// </summary>
			protected override string GridWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
			{
				StringBuilder grid = new StringBuilder();
				Dictionary<string, object> props;
				bool addCheckVariable;
				GetPropertiesForGridControl(out props, out addCheckVariable);
				FreeStyleSectionNode section = this.GetChildByType<FreeStyleSectionNode>();
			
				// The section's Columns value sets how many items render per row.
				grid.Append(WebForm.BeginFreeStyleGrid(GetControlNameFromId("Grid"), Theme != null ? Theme.ToString() : string.Empty, maxRows, section.Columns, conditions, orders, 1, 0, props));
				
				if (addCheckVariable)
				{
					grid.Append("<TR><TD align=\"left\" valign=\"top\" >");
					grid.Append(WebForm.Variable(GetVariableNameFromId("ItemSelected")));
					grid.Append("</TD><TD>");
					foreach (BaseDesignerNode child in GetChildByType<FreeStyleSectionNode>().Children)
					{
						if (child is IWebFormGenerator)
							grid.Append(((IWebFormGenerator)child).GetWebForm(webFormPart));
					}
					grid.Append("</TD></TR>");
				}
				else
				{
					grid.Append("<TR><TD>");
					foreach (BaseDesignerNode child in GetChildByType<FreeStyleSectionNode>().Children)
					{
						if (child is IWebFormGenerator)
							grid.Append(((IWebFormGenerator)child).GetWebForm(webFormPart));
					}
					grid.Append("</TD></TR>");
				}

				grid.Append(WebForm.EndFreeStyleGrid());
				return grid.ToString();
			}

			/// <summary>
			/// Shared by both markup forms. When multiple-selection drag and drop applies, both
			/// AllowDrag and AllowDrop are set. Otherwise each follows its own flag.
			/// </summary>
			private void GetPropertiesForGridControl(out Dictionary<string, object> props, out bool addCheckVariable)
			{
				props = new Dictionary<string, object>();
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
				// The base table name is passed only when there is a base transaction and the grid
				// type is WithBaseTable.
				if (BaseTrn != null && GridType == BaseGridNode.GridType_Enum.WithBaseTable)
				{
					props.Add("ControlBaseTable", BaseTrn.GetFullQualifiedName(FormDesignerPart.Model));
				}
				if (GridType == BaseGridNode.GridType_Enum.SDTGrid)
				{
					props.Add("collection", GetSDTCollection());
				}
				// Row selection decides whether the ItemSelected checkbox cell is emitted.
				addCheckVariable = ShouldIncludeRowSelection();
			}

			protected override string GetRuntimeColumnSelectionAbstractWebForm(WebFormPart webFormPart)
			{
				return string.Empty;
			}

			/// <summary>
			/// Responsive markup nests grid, container table and one row. That row holds an
			/// optional checkbox cell, then a cell with a responsive table giving each child its
			/// own row. An optional popover row follows.
			/// </summary>
			protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
			{
				StringBuilder grid = new StringBuilder();
				
				
				Dictionary<string, object> props;
				bool addCheckVariable;
				GetPropertiesForGridControl(out props, out addCheckVariable);

				FreeStyleSectionNode section = this.GetChildByType<FreeStyleSectionNode>();
				// Indexer assignment overwrites an existing key, where Add would throw on a
				// duplicate.
				props["RenderingMode"] = "Responsive";
				props["MaxCols"] = section.Columns;
				// Column counts per screen size: extra small, small, medium and large.
				props["multi_columns_xs"] = section.ColumnsExtraSmall;
				props["multi_columns_sm"] = section.ColumnsSmall;
				props["multi_columns_md"] = section.ColumnsMedium;
				props["multi_columns_lg"] = section.ColumnsLarge;

				ContentPagePropertiesBasicFunctions.AddPagingModeProperties(this, props);

				if (GridType == BaseGridNode.GridType_Enum.WithBaseTable)
				{
					// The unique property is considered only for grids with a base table.
					Jalnora.SELDAZO.Common.ExtendProperties.UniqueHelper.AddUniquePropertyIfNeeded(Unique, props);
				}

				grid.Append(WebLayoutHelper.BeginGrid(GetControlNameFromId("Grid"), Theme != null ? Theme.ToString() : string.Empty, maxRows, conditions, orders, props));
				
				grid.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("FreeStyleContainerTable"), "LanviRaTable_FullWidth"));
				grid.Append(WebLayoutHelper.BeginTableRow());

				if (addCheckVariable)
				{
					// The checkbox cell's class comes from the web panel designer settings.
					WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
					Dictionary<string, object> varProps = new Dictionary<string, object>();
					varProps["labelPosition"] = "None";
					grid.Append(WebLayoutHelper.BeginTableCell("", settings.CheckBoxCellFreeStyleClass));
					grid.Append(WebLayoutHelper.Variable(GetVariableNameFromId("ItemSelected"), null, null, null, varProps));
					grid.Append(WebLayoutHelper.EndTableCell());
				}

				grid.Append(WebLayoutHelper.BeginTableCell());
				grid.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("MainFreeStyleResponsiveTable")));

				BaseCollection<BaseDesignerNode> childs = GetChildByType<FreeStyleSectionNode>().Children;

				// Children without IAbstractWebFormGenerator are skipped and leave no empty row.
				foreach (BaseDesignerNode child in childs)
				{
					if (child is IAbstractWebFormGenerator)
					{
						grid.Append(WebLayoutHelper.BeginTableRow());
						grid.Append(WebLayoutHelper.BeginTableCell());
						grid.Append(((IAbstractWebFormGenerator)child).GetAbstractWebForm(webFormPart));
						grid.Append(WebLayoutHelper.EndTableCell());
						grid.Append(WebLayoutHelper.EndTableRow());
					}
				}

				grid.Append(WebLayoutHelper.EndResponsiveTable());
				grid.Append(WebLayoutHelper.EndTableCell());
				grid.Append(WebLayoutHelper.EndTableRow());
				// Popover controls go in their own row, inside a section styled as an invisible
				// table.
				if(Jalnora.SELDAZO.Common.Helpers.PopOver.PopOverHelper.ShouldGeneratePopOverControls(this))
				{
					grid.Append(WebLayoutHelper.BeginTableRow());
					grid.Append(WebLayoutHelper.BeginTableCell("", ""));
					grid.AppendLine(WebLayoutHelper.BeginSection("PopOverControlsContainer", "LanviRaTable_Invisible"));
					grid.Append(Jalnora.SELDAZO.Common.Helpers.PopOver.PopOverHelper.GetAbstractPopOverControls(this, FormDesignerPart.Model));
					grid.AppendLine(WebLayoutHelper.EndSection());
					grid.Append(WebLayoutHelper.EndTableCell());
					grid.Append(WebLayoutHelper.EndTableRow());
				}

				// The table is closed before the grid, mirroring the order in which they were
				// opened.
				grid.Append(WebLayoutHelper.EndTable());		
				
				grid.Append(WebLayoutHelper.EndGrid());

				return grid.ToString();
			}
			
			public override bool ShouldGenerateNewCheckAll()
			{
				return false;
			}
			
			/// <summary>
			/// Only action groups among the in-row actions are initialized for the Load event.
			/// </summary>
			internal override void LoadComboActions(StringBuilder sb)
			{
				foreach (IInitialize action in this.InGridActions.Where(n => n is ActionGroupNode))
				{
					sb.Append(action.Initialize(string.Empty, Event_Type.Load, null, null));
				}
			}

			/// <summary>
			/// Evaluated lazily. Yields grid variables that are a selected key or shown in the
			/// selected grid.
			/// </summary>
			internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
			{
				foreach (IGridVariableNode variable in this.GridVariables)
				{
					if (variable.IsSelectedKey() || variable.ShouldShowInSelectedGrid())
						yield return variable;
				}
			}

			/// <summary>
			/// Check order matters: a nested grid never needs a key, even with ForceMultirow set.
			/// Otherwise, ForceMultirow or a conditionally confirmed action of this grid forces a
			/// key. Failing those, new row selection decides.
			/// </summary>
			internal override bool NeedGenerateGridKey
			{
				get
				{
					if (IsNestedGrid)
						return false;
					if (ForceMultirow)
						return true;
					// The query also reaches actions of nested grids, so each match is checked for
					// ownership.
					foreach (ActionNode action in this.SelectElements<ActionNode>(".//Action[@Confirm = \"Conditional\"]"))
					{
						if (this.PertainsToThisFreestyle(action))
							return true;
					}
					return this.ShouldGenerateNewRowSelection();
				}
			}
        
			/// <summary>
			/// Applies the same ownership test as the collection getters: no enclosing Grid, and
			/// this node is the last FreeStyleGrid ancestor returned.
			/// </summary>
			private bool PertainsToThisFreestyle(BaseDesignerNode node)
			{
				if (node.SelectSingleElement("ancestor::Grid") == null &&
				    (node.SelectElements<FreeStyleGridNode>("ancestor::FreeStyleGrid").Last() == this))
				{
					return true;
				}
				else
				{
					return false;	
				}
			}	
		}
}
