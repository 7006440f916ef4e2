/*
 * Represents a free-style grid in the web panel designer and turns it into web form markup.
 * Variables, SDT variables, attributes and actions are collected from beneath its
 * FreeStyleSectionNode child, keeping only those that belong to this grid and not to an inner Grid
 * or a nested FreeStyleGrid. GridWebForm writes a table-based form through WebForm, and
 * GetGridAbstractWebForm writes a responsive layout through WebLayoutHelper. Both share
 * GetPropertiesForGridControl and walk the section's children in order. Several base hooks are
 * overridden to emit nothing or to return false, null or an empty string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Collections;
using Jalnora.Common.Helpers;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.ExtendProperties;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common.Helpers.PopOver;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Node type: FreeStyleGrid
    /// </summary>
    [NodeDefinition("FreeStyleGrid", false, "FreeStyleGrid", InternalNameVisible = true, InternalNameDescription = "Name", ManagesChildrenSet = true, CaptionProperties = "InternalName:GridSDT:LevelGridSDT")]
    public class FreeStyleGridNode : BaseGridNode
    {
		/// <summary>
		/// Passes the parent and the designer part to the base node and adds no setup of its own.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft::Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "object"), System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
		public FreeStyleGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart) // Description: Initializes a new instance of FreeStyleGridNode
		{
		}
		
		/// <summary>
		/// Looked up among the children on each access, not cached.
		/// </summary>
		public override ActionsNode ActionsNode => GetChildByType<ActionsNode>();
		
		/// <summary>
		/// Free-style grids generate no standard actions subroutine, so the matching code body
		/// below is null.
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
		/// The FreeStyleSectionNode child is the main view and also supplies the content page
		/// properties below.
		/// </summary>
		protected override IGridElementContent GetMainGridView()
		{
		    return GetChildByType<FreeStyleSectionNode>();
		}

		/// <summary>
		/// Read with GetClassType and stored with SetPropertyValue, both under the "Theme" key, so
		/// a value that is set is the one returned.
		/// </summary>
		[BaseClassTypeAttribute(BaseClassTypesEnum.UserControlsEventExecFreeStyle)]
		[BaseDesignerNodeVisibleResolverAttribute("Scroll")]
		[System.ComponentModel.Description("Class")]
		[System.ComponentModel.Category("Appearance")]
		[System.ComponentModel.DefaultValue("FreeStyleGrid_WPB")]
		[NodePropertyDefinition]
		public override ClassType Theme
		{
			get
			{
				return (ClassType)GetClassType(this, "Theme");
			}

			set
			{
				SetPropertyValue("Theme", value);
			}
		}

		public override IContentPageProperties GetContentPageProperties()
		{
			return GetChildByType<FreeStyleSectionNode>();
		}

		/// <summary>
		/// Builds a new summary rather than finding an existing one; a grid named "Products" asks
		/// for "Products_SelectionSummary", which SetNewInternalName may then adjust to keep it
		/// unique.
		/// </summary>
		internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
		{
			SelectionSummaryNode selectionSummaryNode = new SelectionSummaryNode(this, this.FormDesignerPart);
			selectionSummaryNode.CandidateInternalName = this.InternalName + "_SelectionSummary";
			this.FormDesignerPart.SetNewInternalName(selectionSummaryNode);
			selectionSummaryNode.GridSummaryRender = SelectionSummaryNode.GridSummaryRender_Enum.Grid;
			// Adds one summary field per grid item, in GridItems order, each referring to the item
			// by InternalName.
			foreach (IGridItem gridItem in GridItems)
			{
				SelectionSummaryFieldNode selectionSummaryFieldNode = new SelectionSummaryFieldNode(selectionSummaryNode, this.FormDesignerPart);
				selectionSummaryFieldNode.GridFieldName = gridItem.InternalName;
				selectionSummaryNode.Children.Add(selectionSummaryFieldNode);
			}
			return selectionSummaryNode;
		}

		public override BaseCollection<IGridVariableNode> GridVariables
		{
			get
			{
				// Starts empty so that, without a section child, the loop runs zero times and an
				// empty collection is returned.
				IEnumerable<BaseDesignerNode> variableNodes = new List<BaseDesignerNode>();

				BaseCollection<IGridVariableNode> result = new BaseCollection<IGridVariableNode>();

				FreeStyleSectionNode content = GetChildByType<FreeStyleSectionNode>();
				if (content != null)
				{
					// The ".//" query returns every descendant Variable, including those inside
					// inner grids, which is why the loop below filters them.
					variableNodes = content.SelectElements<VariableNode>(".//Variable");
				}
				//We will only add the variables that do not belong to a grid
				foreach (VariableNode variableNode in variableNodes)
				{
					// Kept only when no Grid ancestor exists and the last FreeStyleGrid ancestor
					// the query returns is this grid; the query should always include this grid
					// because the node was found beneath it, and Last() would throw on an empty
					// result.
					if (variableNode.SelectSingleElement("ancestor::Grid") == null &&
					    variableNode.SelectElements<FreeStyleGridNode>("ancestor::FreeStyleGrid").Last() ==
					    this)
					{
						result.Add(variableNode);
					}
				}

				return result;
			}
		}

		public override BaseCollection<IGridSDTVariableNode> GridSDTVariables
		{
			get
			{
				IEnumerable<BaseDesignerNode> variableNodes = new List<BaseDesignerNode>();

				BaseCollection<IGridSDTVariableNode> result = new BaseCollection<IGridSDTVariableNode>();

				FreeStyleSectionNode content = GetChildByType<FreeStyleSectionNode>();
				if (content != null)
				{
					// Same descendant search as for plain variables, limited to SDTVariable
					// elements.
					variableNodes = content.SelectElements<SDTVariableNode>(".//SDTVariable");
				}

				//We will only add the variables that do not belong to a grid
				foreach (SDTVariableNode variableNode in variableNodes)
				{
					// Same ownership test as in GridVariables, so an SDT variable inside a nested
					// free-style grid is left to that grid.
					if (variableNode.SelectSingleElement("ancestor::Grid") == null &&
					    variableNode.SelectElements<FreeStyleGridNode>("ancestor::FreeStyleGrid").Last() ==
					    this)
					{
						result.Add(variableNode);
					}
				}

				return result;
			}
		}
		
		public override BaseCollection<IGridAttributeNode> GridAttributes
		{
			get
			{
				IEnumerable<BaseDesignerNode> attributeNodes = new List<BaseDesignerNode>();

				BaseCollection<IGridAttributeNode> result = new BaseCollection<IGridAttributeNode>();

				FreeStyleSectionNode content = GetChildByType<FreeStyleSectionNode>();
				if (content != null)
				{
					// Attributes go through the same descendant search and ownership filter as
					// variables.
					attributeNodes = content.SelectElements<AttributeNode>(".//Attribute");

				}
				//We will only add the attributes that do not belong to a grid
				foreach (AttributeNode attributeNode in attributeNodes)
				{
					if (attributeNode.SelectSingleElement("ancestor::Grid") == null &&
					    attributeNode.SelectElements<FreeStyleGridNode>("ancestor::FreeStyleGrid").Last() ==
					    this)
					{
						result.Add(attributeNode);
					}
				}

				return result;
			}
		}
		
		/// <summary>
		/// Gathers actions and action groups beneath the section that report this grid through
		/// GetGridIfIsInRowGridAction.
		/// </summary>
		internal override BaseCollection<IInitialize> InGridActions
		{
			get
			{
				BaseCollection<IInitialize> result = new BaseCollection<IInitialize>();
				FreeStyleSectionNode content = GetChildByType<FreeStyleSectionNode>();
				if (content != null)
				{
					foreach (IInitialize element in content.SelectElements<IInitialize>(".//Action | .//ActionGroup"))
					{
						if (element is ActionNode)
						{
							// An action inside a group is skipped; only the group itself is added,
							// so the group stands for its actions.
							if (!(element.IParent is ActionGroupNode))
							{
								ActionNode actionNode = element as ActionNode;
								if (this == actionNode.GetGridIfIsInRowGridAction)
								{
									result.Add(element);
								}
							}
						}
						else
						{
							ActionGroupNode actionGroupNode = element as ActionGroupNode;
							if (this == actionGroupNode.GetGridIfIsInRowGridAction)
							{
								result.Add(element);
							}
						}

					}
				}

				return result;
			}
		}

		internal override bool HandlesOrderSelectionInGrid()
		{
			return false;
		}

		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{
		}

		/// <summary>
		/// Casts are valid because the getters in this class add only VariableNode and
		/// AttributeNode instances.
		/// </summary>
		internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
		{
			foreach (IGridVariableNode vnode in GridVariables)
			{
				((VariableNode)vnode).AppendVisibilityInitializationCode(sb);
			}
			foreach (IGridAttributeNode vnode in GridAttributes)
			{
				((AttributeNode)vnode).AppendFreeStyleRefreshCode(sb);
			}
		}
		
		internal override void GenerateDeprecatedCheckAllCode(StringBuilder sb)
		{
		}

		protected override string GetRuntimeColumnSelectionWebForm(WebFormPart webFormPart)
		{
			return String.Empty;
		}

	    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods, MessageId = 0")]
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
		protected override string GridWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			// Expects the section child to exist, since content.Columns is read without a null
			// check.
			StringBuilder result = new StringBuilder();

			GetPropertiesForGridControl(out Dictionary<string, object> props, out bool addCheckVariable);

			FreeStyleSectionNode content = GetChildByType<FreeStyleSectionNode>();

			// A null Theme becomes an empty class name.
			result.Append(WebForm.BeginFreeStyleGrid(GetControlNameFromId("Grid"), Theme != null ? Theme.ToString() : string.Empty, maxRows, content.Columns, conditions, orders, 1, 0, props));

			// With row selection, the first cell holds the ItemSelected checkbox and the items
			// share a second cell; otherwise the items share a single cell.
			if (addCheckVariable)
			{
				result.Append("<TR><TD align=\"left\" valign=\"top\" >");
				result.Append(WebForm.Variable(GetVariableNameFromId("ItemSelected")));
				result.Append("</TD><TD>");
			}
			else
			{
				result.Append("<TR><TD>");
			}
			
			// Only children that implement IWebFormGenerator add markup, in child order; any other
			// child is skipped.
			foreach (BaseDesignerNode item in GetChildByType<FreeStyleSectionNode>().Children)
			{
				if (!(item is IWebFormGenerator))
					continue;

				result.Append(((IWebFormGenerator)item).GetWebForm(webFormPart));
			}
			result.Append("</TD></TR>");

			result.Append(WebForm.EndFreeStyleGrid());
			return result.ToString();
		}

		/// <summary>
		/// Collects control properties shared by both web form generators.
		/// </summary>
		private void GetPropertiesForGridControl(out Dictionary<string, object> props, out bool addCheckVariable)
		{
			props = new Dictionary<string, object>();
		    addCheckVariable = ShouldIncludeRowSelection();
			// With multiple-selection drag and drop, both drag and drop are enabled whatever
			// AllowDrag and AllowDrop say.
			if (HasMultipleSelectionDragAndDrop())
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
			
			// The base table is written only for WithBaseTable grids that have a base transaction;
			// SDT grids get their collection instead.
			if (BaseTrn != null && GridType == GridType_Enum.WithBaseTable)
			{
				props.Add("ControlBaseTable", BaseTrn.GetFullQualifiedName(FormDesignerPart.Model));
			}
			if (GridType == GridType_Enum.SDTGrid)
			{
				props.Add("collection", GetSDTCollection());
			}
		}

		protected override string GetRuntimeColumnSelectionAbstractWebForm(WebFormPart webFormPart)
		{
			return String.Empty;
		}

		protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			StringBuilder result = new StringBuilder();

			Dictionary<string, object> props;
			bool addCheckVariable;
			GetPropertiesForGridControl(out props, out addCheckVariable);
			FreeStyleSectionNode content = GetChildByType<FreeStyleSectionNode>();
			// Indexer assignment adds the responsive keys and would overwrite any existing entry,
			// where Add in the shared method would throw on a duplicate.
			props["RenderingMode"] = "Responsive";
			props["MaxCols"] = content.Columns;
			props["multi_columns_xs"] = content.ColumnsExtraSmall;
			props["multi_columns_sm"] = content.ColumnsSmall;
			props["multi_columns_md"] = content.ColumnsMedium;
			props["multi_columns_lg"] = content.ColumnsLarge;
			// Paging mode properties are added to the same dictionary before it is passed to
			// BeginGrid.
			ContentPagePropertiesBasicFunctions.AddPagingModeProperties(this, props);
			if (GridType == GridType_Enum.WithBaseTable)
			{
				// A unique property is considered only for grids with a base table.
				UniqueHelper.AddUniquePropertyIfNeeded(Unique, props);
			}

			// Nesting is grid, then container table, then one row holding an optional checkbox
			// cell and a cell with the responsive table; each Begin call is closed by its End call
			// in reverse order further down.
			result.Append(WebLayoutHelper.BeginGrid(GetControlNameFromId("Grid"), Theme != null ? Theme.ToString() : string.Empty, maxRows, conditions, orders, props));
            result.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("FreeStyleContainerTable"), "LanviRaTable_FullWidth"));               
            result.Append(WebLayoutHelper.BeginTableRow());
		    if (addCheckVariable)
		    {
				WebPanelDesignerSettings webPanelDesignerSettings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

			    // These properties exist only to hide the checkbox label.
			    Dictionary<string, object> fakeProps = new Dictionary<string, object>();
				fakeProps["labelPosition"] = "None";

			    result.Append(WebLayoutHelper.BeginTableCell(string.Empty, webPanelDesignerSettings.CheckBoxCellFreeStyleClass));
				result.Append(WebLayoutHelper.Variable(GetVariableNameFromId("ItemSelected"), null, null, null, fakeProps));
			    result.Append(WebLayoutHelper.EndTableCell());
            }

            result.Append(WebLayoutHelper.BeginTableCell());
			result.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("MainFreeStyleResponsiveTable"), null));

			// Each IAbstractWebFormGenerator child gets its own row and cell in the responsive
			// table; other children are skipped.
			foreach (BaseDesignerNode item in GetChildByType<FreeStyleSectionNode>().Children)
			{
				if (!(item is IAbstractWebFormGenerator))
					continue;

				result.Append(WebLayoutHelper.BeginTableRow());
				result.Append(WebLayoutHelper.BeginTableCell());
				result.Append(((IAbstractWebFormGenerator)item).GetAbstractWebForm(webFormPart));
				result.Append(WebLayoutHelper.EndTableCell());
				result.Append(WebLayoutHelper.EndTableRow());
			}
			
			result.Append(WebLayoutHelper.EndResponsiveTable());
			result.Append(WebLayoutHelper.EndTableCell());
			result.Append(WebLayoutHelper.EndTableRow());

			// The pop-over controls go in an extra row of the container table, after the main row,
			// inside an invisible section.
			if (PopOverHelper.ShouldGeneratePopOverControls(this))
			{
				result.Append(WebLayoutHelper.BeginTableRow());
				result.Append(WebLayoutHelper.BeginTableCell(string.Empty, string.Empty));
				result.AppendLine(WebLayoutHelper.BeginSection("PopOverControlsContainer", "LanviRaTable_Invisible"));
				result.Append(PopOverHelper.GetAbstractPopOverControls(this, this.FormDesignerPart.Model));
				result.AppendLine(WebLayoutHelper.EndSection());
				result.Append(WebLayoutHelper.EndTableCell());
				result.Append(WebLayoutHelper.EndTableRow());
			}

			result.Append(WebLayoutHelper.EndTable());
			result.Append(WebLayoutHelper.EndGrid());
			return result.ToString();
		}
		
		public override bool ShouldGenerateNewCheckAll()
		{
			return false;
		}

		/// <summary>
		/// Only action groups get load initialization; plain in-grid actions are left out here.
		/// </summary>
		internal override void LoadComboActions(StringBuilder sb)
		{
			foreach (IInitialize item in InGridActions.Where(n => n is ActionGroupNode))
			{
				sb.Append(item.Initialize(String.Empty, Event_Type.Load));
			}
		}

		/// <summary>
		/// Deferred: GridVariables is evaluated only when the result is enumerated, and a variable
		/// is yielded when it is a selected key or is shown in the selected grid.
		/// </summary>
		internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
		{
			foreach (IGridVariableNode variableNode in GridVariables)
			{
                if (variableNode.IsSelectedKey() || variableNode.ShouldShowInSelectedGrid())
				{
					yield return variableNode;
				}
			}
		}

		/// <summary>
		/// Checked in order: a nested grid never needs a key, even with ForceMultirow; otherwise
		/// ForceMultirow forces it.
		/// </summary>
		internal override bool NeedGenerateGridKey
        {
			get
	        {
                if (IsNestedGrid)
                {
                    return false;
                }
	            if (ForceMultirow)
	            {
		            return true;
                }
	            // Searches from this node, so actions in nested grids are found too and must pass
	            // PertainsToThisFreestyle; the first match returns true.
	            foreach (ActionNode action in SelectElements<ActionNode>(".//Action[@Confirm = \"Conditional\"]"))
	            {
		            if (PertainsToThisFreestyle(action))
                    {
			            return true;
		            }
	            }

	            // With no forcing and no conditional-confirm action of its own, the row selection
	            // setting decides.
	            return ShouldGenerateNewRowSelection();
            }
        }

		/// <summary>
		/// Same ownership test as the collection getters: no Grid ancestor, and this grid is the
		/// last FreeStyleGrid ancestor returned.
		/// </summary>
		private bool PertainsToThisFreestyle(BaseDesignerNode node)
		{
			if (node.SelectSingleElement("ancestor::Grid") == null &&
			    node.SelectElements<FreeStyleGridNode>("ancestor::FreeStyleGrid").Last() ==
			    this)
			{
				return true;
			}

			return false;
		}
	}
}
