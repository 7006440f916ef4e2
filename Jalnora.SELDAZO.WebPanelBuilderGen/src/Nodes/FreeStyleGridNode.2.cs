/*
 * Models a free-style grid in the web panel designer. Its content lives in a FreeStyleSectionNode
 * child. Variables, SDT variables, attributes and in-row actions found under that section are
 * claimed by this grid only when no Grid is above them and the last FreeStyleGrid ancestor
 * returned for them is this node. Those collections drive the refresh, combo-loading and grid-key
 * logic. Two markup outputs are built: a classic web form through WebForm and a responsive
 * abstract form through WebLayoutHelper, and both take their control properties from
 * GetPropertiesForGridControl. Several base-class hooks are overridden to return nothing, false or
 * empty strings.
 */
#region Imports

using System;
using System.Collections.Generic;
using System.Text;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Common.Collections;
using Artech.Common.Framework.Commands;
using Artech.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.Helpers;

using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common.ExtendProperties;
using Artech.Genexus.Common.Types;

using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common.Helpers.PopOver;

using Artech.Genexus.Common.Parts;

using System.Linq;

#endregion

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    #region FreeStyleGrid Node

    /// <summary>
    /// Definition of the FreeStyleGrid node
    /// </summary>
    [NodeDefinition("FreeStyleGrid", false, "FreeStyleGrid", InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName:GridSDT:LevelGridSDT", ManagesChildrenSet = true)]
    public class FreeStyleGridNode : BaseGridNode
    {
        /// <summary>
        /// Passes the parent node and the designer part to BaseGridNode without adding any state of
        /// its own.
        /// </summary>
        public FreeStyleGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
            : base(parent, formDesignerPart)
        {
        }

        /// <summary>
        /// Resolves the actions node from the children on each read, so it reflects the current
        /// tree rather than a cached value.
        /// </summary>
        public override ActionsNode ActionsNode
        {
            get
            {
                return this.GetChildByType<ActionsNode>();
            }
        }

        /// <summary>
        /// Returning false tells the base generator to skip the standard actions subroutine. This
        /// matches StandardActionSubroutineCode below, which returns null.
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
        /// The FreeStyleSectionNode child acts as the main grid view, the same child that supplies
        /// the content page properties and the markup content.
        /// </summary>
        protected override IGridElementContent GetMainGridView()
        {
            return this.GetChildByType<FreeStyleSectionNode>();
        }

        /// <summary>
        /// Stored under the "Theme" property key, with "FreeStyleGrid_WPB" as the declared default.
        /// The class is resolved through GetClassType, and the attributes restrict the choice to
        /// free-style container classes.
        /// </summary>
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolverAttribute("Scroll")]
        [System.ComponentModel.Description("Class")]
        [BaseClassType(BaseClassTypesEnum.FreeStyleContainer)]
        [System.ComponentModel.Category("Appearance")]
        [NodePropertyDefinition]
        [System.ComponentModel.DefaultValue("FreeStyleGrid_WPB")]
        public override Jalnora.SELDAZO.ObjectDesigner.Types.ClassType Theme
        {
            get
            {
                return (ClassType)GetClassType(this, "Theme");
            }
            set
            {
                this.SetPropertyValue("Theme", value);
            }
        }

        /// <summary>
        /// Delegates paging and content settings to the section child, so a grid without that child
        /// returns null here.
        /// </summary>
        public override IContentPageProperties GetContentPageProperties()
		{
			return GetChildByType<FreeStyleSectionNode>();
		}

        /// <summary>
        /// Builds a new summary node that is not attached to this grid, with one field per grid
        /// item. Each field links back to its item through GridFieldName, which is set to the
        /// item's InternalName.
        /// </summary>
        internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
		{
			SelectionSummaryNode parent = new SelectionSummaryNode(this, (FormDesignerPart)FormDesignerPart);
			// For a grid named "Orders" the candidate is "Orders_SelectionSummary".
			// SetNewInternalName runs afterwards so that it can turn the candidate into the final
			// name.
			parent.CandidateInternalName = this.InternalName + "_SelectionSummary";
			((FormDesignerPart)FormDesignerPart).SetNewInternalName(parent);
			parent.GridSummaryRender = SelectionSummaryNode.GridSummaryRender_Enum.Grid;
			foreach (IGridItem item in GridItems)
			{
				SelectionSummaryFieldNode selectionSummaryFieldNode = new SelectionSummaryFieldNode(parent, (FormDesignerPart)FormDesignerPart);
				selectionSummaryFieldNode.GridFieldName = item.InternalName;
				parent.Children.Add(selectionSummaryFieldNode);
			}
			return parent;
		}

        /// <summary>
        /// Collects Variable nodes at any depth under the section that belong to this grid rather
        /// than to a nested grid.
        /// </summary>
        public override Jalnora.Common.Collections.BaseCollection<IGridVariableNode> GridVariables
        {
            get
            {
                // Starts as an empty list, so when there is no section child the loop below adds
                // nothing and an empty collection comes back.
                IEnumerable<BaseDesignerNode> gridItemsNodes = new List<BaseDesignerNode>();
                BaseCollection<IGridVariableNode> gridVariables = new BaseCollection<IGridVariableNode>();

                FreeStyleSectionNode freeStyleSection = this.GetChildByType<FreeStyleSectionNode>();
                if (freeStyleSection != null)
                {
                    gridItemsNodes = freeStyleSection.SelectElements<VariableNode>(".//Variable");
                }
                
                foreach (VariableNode node in gridItemsNodes)
                {
                    // The first test drops variables that sit inside a regular Grid. The second
                    // drops those whose last returned FreeStyleGrid ancestor is a different,
                    // nested free-style grid.
                    if ((node.SelectSingleElement("ancestor::Grid") == null) && (node.SelectElements<FreeStyleGridNode>("ancestor::FreeStyleGrid").Last() == this))
                    {
                        gridVariables.Add(node);
                    }
                }

                return gridVariables;
            }
        }

        /// <summary>
        /// Uses the same selection and ownership filter as GridVariables, applied to SDTVariable
        /// elements.
        /// </summary>
        public override Jalnora.Common.Collections.BaseCollection<IGridSDTVariableNode> GridSDTVariables
        {
            get
            {
                IEnumerable<BaseDesignerNode> gridItemsNodes = new List<BaseDesignerNode>();
                BaseCollection<IGridSDTVariableNode> gridVariables = new BaseCollection<IGridSDTVariableNode>();

                FreeStyleSectionNode freeStyleSection = this.GetChildByType<FreeStyleSectionNode>();
                if (freeStyleSection != null)
                {
                    gridItemsNodes = freeStyleSection.SelectElements<SDTVariableNode>(".//SDTVariable");
                }

                foreach (SDTVariableNode node in gridItemsNodes)
                {
                    if ((node.SelectSingleElement("ancestor::Grid") == null) && (node.SelectElements<FreeStyleGridNode>("ancestor::FreeStyleGrid").Last() == this))
                    {
                        gridVariables.Add(node);
                    }
                }

                return gridVariables;
            }
        }

        /// <summary>
        /// Uses the same ownership filter for Attribute elements. The local collection holds
        /// attribute nodes despite its name.
        /// </summary>
        public override Jalnora.Common.Collections.BaseCollection<IGridAttributeNode> GridAttributes
        {
            get
            {
                IEnumerable<BaseDesignerNode> gridItemsNodes = new List<BaseDesignerNode>();
                BaseCollection<IGridAttributeNode> gridVariables = new BaseCollection<IGridAttributeNode>();

                FreeStyleSectionNode freeStyleSection = this.GetChildByType<FreeStyleSectionNode>();
                if (freeStyleSection != null)
                {
                    gridItemsNodes = freeStyleSection.SelectElements<AttributeNode>(".//Attribute");
                }

                foreach (AttributeNode node in gridItemsNodes)
                {
                    if ((node.SelectSingleElement("ancestor::Grid") == null) && (node.SelectElements<FreeStyleGridNode>("ancestor::FreeStyleGrid").Last() == this))
                    {
                        gridVariables.Add(node);
                    }
                }

                return gridVariables;
            }
        }

        /// <summary>
        /// Gathers the Action and ActionGroup elements under the section that are rendered in this
        /// grid's rows, according to GetGridIfIsInRowGridAction.
        /// </summary>
        internal override BaseCollection<IInitialize> InGridActions
        {
            get
            {
                BaseCollection<IInitialize> result = new BaseCollection<IInitialize>();

                FreeStyleSectionNode freeStyleSection = this.GetChildByType<FreeStyleSectionNode>();
                if (freeStyleSection != null)
                {
                    foreach (IInitialize act in freeStyleSection.SelectElements<IInitialize>(".//Action | .//ActionGroup"))
                    {
                        if(act is ActionNode)
                        {
                            // An action inside an action group is skipped, so only the enclosing
                            // group is listed. This keeps the same action from being initialized
                            // twice.
                            if(!(act.IParent is ActionGroupNode))
                            {
                                ActionNode actNode = act as ActionNode;
                                if(this == actNode.GetGridIfIsInRowGridAction)
                                {
                                    result.Add(act);
                                }
                            }
                        }
                        else
                        {
                            // The XPath selects only Action and ActionGroup elements, so every
                            // non-ActionNode match is handled here as a group.
                            ActionGroupNode actGroupNode = act as ActionGroupNode;
                            if (this == actGroupNode.GetGridIfIsInRowGridAction)
                            {
                                result.Add(act);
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

        /// <summary>
        /// A free-style grid adds nothing to the load code on top of what the base class emits.
        /// </summary>
        internal override void AppendSpecificLoadCode(StringBuilder sb)
        {
        }

        /// <summary>
        /// Emits visibility initialization for each owned variable first, then free-style refresh
        /// code for each owned attribute. Both lists are rebuilt from the tree on every call.
        /// </summary>
        internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
        {
            foreach (VariableNode varNode in GridVariables)
            {
                varNode.AppendVisibilityInitializationCode(sb);
            }
            foreach (AttributeNode attNode in GridAttributes)
            {
                attNode.AppendFreeStyleRefreshCode(sb);
            }
        }

        internal override void GenerateDeprecatedCheckAllCode(StringBuilder sb)
        {
        }

        /// <summary>
        /// The free-style grid offers no runtime column selection, so it contributes an empty
        /// fragment.
        /// </summary>
        protected override string GetRuntimeColumnSelectionWebForm(WebFormPart webFormPart)
        {
            return string.Empty;
        }

        /// <summary>
        /// Produces one grid row. The row holds an optional selection checkbox cell and then a cell
        /// that concatenates the web form of every section child implementing IWebFormGenerator;
        /// all other children are left out.
        /// </summary>
        protected override string GridWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
        {
            StringBuilder sb;
            Dictionary<string, object> props;
            bool addCheckVariable;

            sb = new StringBuilder();
            this.GetPropertiesForGridControl(out props, out addCheckVariable);
          
            // The section's Columns value sets how many items the free-style grid lays out per
            // row.
            FreeStyleSectionNode mainGridView = this.GetChildByType<FreeStyleSectionNode>();
            sb.Append(WebForm.BeginFreeStyleGrid(this.GetControlNameFromId("Grid"), this.Theme != null ? this.Theme.ToString(): string.Empty, maxRows, mainGridView.Columns, conditions, orders, 1, 0, props));
            // When row selection is on, the row opens with a top-left cell holding the
            // "ItemSelected" variable, followed by the content cell. Both paths end with the same
            // closing "</TD></TR>".
            if (addCheckVariable)
            {
                sb.Append("<TR><TD align=\"left\" valign=\"top\" >");
                sb.Append(WebForm.Variable(this.GetVariableNameFromId("ItemSelected")));
                sb.Append("</TD><TD>");
            }
            else
            {
                sb.Append("<TR><TD>");
            }
            foreach (var node in this.GetChildByType<FreeStyleSectionNode>().Children)
            {
                if (node is IWebFormGenerator)
                {
                    sb.Append(((IWebFormGenerator)node).GetWebForm(webFormPart));
                }
            }
            sb.Append("</TD></TR>");
            sb.Append(WebForm.EndFreeStyleGrid());
            return sb.ToString();
        }

        /// <summary>
        /// When multiple-selection drag and drop applies, both AllowDrag and AllowDrop are set
        /// regardless of the individual flags. ControlBaseTable is added only for base-table grids
        /// that have a base transaction, and collection only for SDT grids.
        /// </summary>
        private void GetPropertiesForGridControl(out Dictionary<string, object> props, out bool addCheckVariable)
        {
            props = new Dictionary<string, object>();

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
            if ((this.GridType == GridType_Enum.WithBaseTable) && (this.BaseTrn != null))
            {
                props.Add("ControlBaseTable", this.BaseTrn.GetFullQualifiedName(this.FormDesignerPart.Model));
            }
            if (this.GridType == GridType_Enum.SDTGrid)
            {
                props.Add("collection", this.GetSDTCollection());
            }

            // Whether the selection checkbox is emitted depends only on ShouldIncludeRowSelection,
            // not on the drag or drop settings above.
            addCheckVariable = this.ShouldIncludeRowSelection();
        }

        /// <summary>
        /// As with the classic form, the abstract form has no runtime column selection fragment.
        /// </summary>
        protected override string GetRuntimeColumnSelectionAbstractWebForm(WebFormPart webFormPart)
        {
            return string.Empty;
        }

        /// <summary>
        /// Builds the responsive layout. Grid, then a table, then a row holding an optional
        /// checkbox cell and a content cell, which wraps a responsive table with one row and cell
        /// per child that implements IAbstractWebFormGenerator. An optional pop-over row follows,
        /// and every element closes in reverse order.
        /// </summary>
        protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
        {
            StringBuilder sb;
            Dictionary<string, object> props;
            bool addCheckVariable;

            sb = new StringBuilder();

            this.GetPropertiesForGridControl(out props, out addCheckVariable);
            FreeStyleSectionNode mainGridView = this.GetChildByType<FreeStyleSectionNode>();
            // The indexer is used instead of Add, so these keys replace any values already in the
            // dictionary rather than throwing on a duplicate key.
            props["RenderingMode"] = "Responsive";
            // MaxCols and the four breakpoint counts (xs, sm, md, lg) are copied from the section
            // child's column settings.
            props["MaxCols"] = mainGridView.Columns;
            props["multi_columns_xs"] = mainGridView.ColumnsExtraSmall;
            props["multi_columns_sm"] = mainGridView.ColumnsSmall;
            props["multi_columns_md"] = mainGridView.ColumnsMedium;
            props["multi_columns_lg"] = mainGridView.ColumnsLarge;
            ContentPagePropertiesBasicFunctions.AddPagingModeProperties(this, props);
            // The unique property is considered only for base-table grids, and
            // AddUniquePropertyIfNeeded decides from this.Unique whether to add it.
            if (this.GridType == GridType_Enum.WithBaseTable)
            {
                UniqueHelper.AddUniquePropertyIfNeeded(this.Unique, props);
            }

            sb.Append(WebLayoutHelper.BeginGrid(this.GetControlNameFromId("Grid"), this.Theme != null ? this.Theme.ToString() : string.Empty, maxRows, conditions, orders, props));
            sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId("FreeStyleContainerTable"), "LanviRaTable_FullWidth"));

            sb.Append(WebLayoutHelper.BeginTableRow());
            if (addCheckVariable)
            {
                // The checkbox cell class comes from the designer settings, and labelPosition
                // "None" hides the variable's label inside the cell.
                WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
                Dictionary<string, object> variableProps = new Dictionary<string, object>();
                variableProps["labelPosition"] = "None";
                sb.Append(WebLayoutHelper.BeginTableCell("", settings.CheckBoxCellFreeStyleClass));
                sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId("ItemSelected"), null, null, null, variableProps));
                sb.Append(WebLayoutHelper.EndTableCell());
            }
            sb.Append(WebLayoutHelper.BeginTableCell());
            sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("MainFreeStyleResponsiveTable"), null));
            foreach (var node in this.GetChildByType<FreeStyleSectionNode>().Children)
            {
                if (node is IAbstractWebFormGenerator)
                {
                    sb.Append(WebLayoutHelper.BeginTableRow());
                    sb.Append(WebLayoutHelper.BeginTableCell());
                    sb.Append(((IAbstractWebFormGenerator)node).GetAbstractWebForm(webFormPart));
                    sb.Append(WebLayoutHelper.EndTableCell());
                    sb.Append(WebLayoutHelper.EndTableRow());
                }
            }
            sb.Append(WebLayoutHelper.EndResponsiveTable());
            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());
            // The pop-over controls go into a hidden section in their own row, after the content
            // row and before the table closes.
            if (PopOverHelper.ShouldGeneratePopOverControls(this))
            {
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell("", ""));
                sb.AppendLine(WebLayoutHelper.BeginSection("PopOverControlsContainer", "LanviRaTable_Invisible"));
                sb.Append(PopOverHelper.GetAbstractPopOverControls(this, FormDesignerPart.Model));
                sb.AppendLine(WebLayoutHelper.EndSection());
                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.EndTableRow());
            }
            sb.Append(WebLayoutHelper.EndTable());
            sb.Append(WebLayoutHelper.EndGrid());

            return sb.ToString();
        }

        /// <summary>
        /// Returning false keeps the base class from generating the newer check-all code for this
        /// grid.
        /// </summary>
        public override bool ShouldGenerateNewCheckAll()
        {
            return false;
        }

        /// <summary>
        /// This method generates the Conditional Combo Code.
        /// </summary>
        /// <param name="sb">The StringBuilder to append the code to.</param>
        internal override void LoadComboActions(StringBuilder sb)
        {
            // Only action groups are initialized here, with Event_Type.Load and an empty prefix,
            // because LoadComboActions emits the conditional combo code that the groups provide.
            foreach (var actionGroup in InGridActions.Where(n => n is ActionGroupNode))
            {
                sb.Append(actionGroup.Initialize(string.Empty, Event_Type.Load, null, null));
            }
        }

        /// <summary>
        /// This is an iterator, so GridVariables is read only when the result is enumerated. A
        /// variable is yielded when it is a selected key or is shown in the selected grid.
        /// </summary>
        internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
        {
            foreach (IGridVariableNode node in GridVariables)
            {
                if (node.IsSelectedKey() || node.ShouldShowInSelectedGrid())
                    yield return node;
            }
        }

        /// <summary>
        /// Checks are ordered by precedence. A nested grid never needs a key, even when
        /// ForceMultirow is true. Otherwise ForceMultirow or an owned action with Confirm set to
        /// "Conditional" is enough, and ShouldGenerateNewRowSelection decides the rest.
        /// </summary>
        internal override bool NeedGenerateGridKey
        {
            get
            {
                if (IsNestedGrid)
                    return false;

                if (ForceMultirow)
                    return true;

                // The search starts at this node rather than at the section, so
                // PertainsToThisFreestyle is what excludes actions that belong to a Grid or to a
                // nested free-style grid.
                foreach (ActionNode actNode in SelectElements<ActionNode>(".//Action[@Confirm = \"Conditional\"]"))
                {
                    if (PertainsToThisFreestyle(actNode))
                        return true;
                }

                return ShouldGenerateNewRowSelection();
            }
		}

		/// <summary>
		/// Applies the same ownership rule as the grid item collections. The node must have no Grid
		/// ancestor, and its last returned FreeStyleGrid ancestor must be this node.
		/// </summary>
		private bool PertainsToThisFreestyle(BaseDesignerNode node)
		{
            if ((node.SelectSingleElement("ancestor::Grid") == null) && (node.SelectElements<FreeStyleGridNode>("ancestor::FreeStyleGrid").Last() == this))
            {
                return true;
            }

            return false;
		}
    }

    #endregion

}
