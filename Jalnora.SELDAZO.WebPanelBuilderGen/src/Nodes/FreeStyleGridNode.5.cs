/*
 * Defines the designer node for a free-style grid and produces its web form markup in two layouts:
 * a classic table form and a responsive abstract form. The variables, SDT variables, attributes
 * and in-row actions that belong to the grid are found by querying descendants of its
 * FreeStyleSectionNode child. Each such property builds a new collection on every read, so callers
 * that enumerate twice run the queries twice. Both form builders take their shared control
 * properties and the row-selection decision from GetPropertiesForGridControl, then wrap each child
 * generator's output. Several overrides return false, null or an empty string, so this grid has no
 * standard actions, runtime column selection, order selection or check-all code.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Text;
using Artech.Architecture.UI.Framework.Expressions;
using Artech.Common.Collections;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Expressions;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.UI;
using Artech.Genexus.Common.Strategies;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.Expressions;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Managers;
using Jalnora.SELDAZO.LanviRa.UI.Forms.Editors;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Forms;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Strategies;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Packages.Editors.Expressions;
using Jalnora.SELDAZO.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Expressions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Template.Controls;
using Jalnora.SELDAZO.WebPanelBuilderGen.Template.Controls.Attributes;
using Artech.Udm.Framework;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("FreeStyleGrid", false, 
                    "LanviRa.Resources.Icons, FreeStyleGrid",
                    typeof(LanviRa.Resources.Icons),
                    InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName",
                    ManagesChildrenSet = true)]
    public class FreeStyleGridNode : BaseGridNode
    {
        public FreeStyleGridNode(Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode parent, Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart formDesignerPart):base(parent, formDesignerPart)
        {

        }

        /// <summary>
        /// Resolves the actions container on each read as the child of type ActionsNode, so it
        /// reflects the current children rather than a cached reference.
        /// </summary>
        public override ActionsNode IWebFormActionsContainer { get { return GetChildByType<ActionsNode>(); } }

        public override bool GenerateStandardActionsSubroutine()
        {
            return false; //FreeStyle does not generate standard actions.
        }

        /// <summary>
        /// Returns null rather than an empty string, matching GenerateStandardActionsSubroutine
        /// returning false.
        /// </summary>
        public override string StandardActionSubroutineCode()
        {
            return null;
        }

        /// <summary>
        /// Uses the base caption only when InternalName is null or empty; otherwise the grid's own
        /// name is shown.
        /// </summary>
        public override string InternalCaption
        {
            get { return string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName; }
        }

        /// <summary>
        /// Getter and setter both use the key "Theme", so the two strings must stay identical or a
        /// value set here will not be read back.
        /// </summary>
        [DefaultValue("FreeStyleGrid_WPB")]
        [Jalnora.SELDAZO.ObjectDesigner.Types.Options.BaseClassTypeAttribute(BaseClassTypesEnum.WebFreeStyleGrid)]
        [Category("Appearance")]
        [Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
        [Description("Class")]
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("Scroll")]
        public override Jalnora.SELDAZO.ObjectDesigner.Types.ClassType Theme
        {
            get
            {
                return Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode.GetClassType(this, "Theme");
            }
            set
            {
                this.SetPropertyValue("Theme", value);
            }
        }

        /// <summary>
        /// Paging and other content page settings live on the FreeStyleSectionNode child; if that
        /// child is absent the result is whatever GetChildByType returns for a missing child.
        /// </summary>
        public override IContentPageProperties GetContentPageProperties()
        {
            return GetChildByType<FreeStyleSectionNode>();
        }

        /// <summary>
        /// The summary gets the candidate name InternalName plus "_SelectionSummary", so a grid
        /// named "Products" proposes "Products_SelectionSummary", which SetNewInternalName may then
        /// adjust. One summary field is added per entry of GridItems, in that order, each pointing
        /// at the item by its InternalName.
        /// </summary>
        internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
        {
            SelectionSummaryNode SelectionSummaryNode = new SelectionSummaryNode(this, this.FormDesignerPart);
            SelectionSummaryNode.CandidateInternalName = InternalName + "_SelectionSummary";
            (this.FormDesignerPart).SetNewInternalName(SelectionSummaryNode);
            SelectionSummaryNode.GridSummaryRender = SelectionSummaryNode.GridSummaryRender_Enum.Grid;
            foreach (var item in GridItems)
            {
                SelectionSummaryFieldNode SelectionSummaryFieldNode = new SelectionSummaryFieldNode(SelectionSummaryNode, this.FormDesignerPart);
                SelectionSummaryFieldNode.GridFieldName = item.InternalName;
                SelectionSummaryNode.Children.Add(SelectionSummaryFieldNode);
            }
            return SelectionSummaryNode;
        }

        internal override BaseCollection<IGridVariableNode> GridVariables
        {
            get
            {
                // Starts as an empty list so the loop below adds nothing and an empty collection
                // is returned when there is no FreeStyleSectionNode child.
                IEnumerable<BaseDesignerNode> nodeList = new List<BaseDesignerNode>();
                Jalnora.Common.Collections.BaseCollection<IGridVariableNode> gridVariables = new Jalnora.Common.Collections.BaseCollection<IGridVariableNode>();

                var fsNode = GetChildByType<FreeStyleSectionNode>();
                if (fsNode != null)
                    nodeList = fsNode.SelectElements<VariableNode>(".//Variable");
                
                foreach (var currentNode in nodeList)
                {
                    // Skips variables placed inside a nested Grid, and keeps a variable only when
                    // the last FreeStyleGrid ancestor returned by the query is this node. A
                    // variable inside a free-style grid nested in this one is therefore left to
                    // that inner grid.
                    if (currentNode.SelectSingleElement("ancestor::Grid") == null && currentNode.SelectElements<FreeStyleGridNode>("ancestor::FreeStyleGrid").Last() == this)
                        gridVariables.Add((IGridVariableNode)currentNode);
                }

                return gridVariables;

            }
        }

        /// <summary>
        /// Same search and ownership filter as GridVariables, applied to SDTVariable elements.
        /// </summary>
        internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables
        {
            get
            {
                IEnumerable<BaseDesignerNode> nodeList = new List<BaseDesignerNode>();
                Jalnora.Common.Collections.BaseCollection<IGridSDTVariableNode> gridVariables = new Jalnora.Common.Collections.BaseCollection<IGridSDTVariableNode>();

                var fsNode = GetChildByType<FreeStyleSectionNode>();
                if (fsNode != null)
                    nodeList = fsNode.SelectElements<SDTVariableNode>(".//SDTVariable");

                foreach (var currentNode in nodeList)
                {
                    if (currentNode.SelectSingleElement("ancestor::Grid") == null && currentNode.SelectElements<FreeStyleGridNode>("ancestor::FreeStyleGrid").Last() == this)
                        gridVariables.Add((IGridSDTVariableNode)currentNode);
                }

                return gridVariables;
            }
        }
        /// <summary>
        /// Same search and ownership filter as GridVariables, applied to Attribute elements.
        /// </summary>
        internal override BaseCollection<IGridAttributeNode> GridAttributes
        {
            get
            {
                IEnumerable<BaseDesignerNode> nodeList = new List<BaseDesignerNode>();
                Jalnora.Common.Collections.BaseCollection<IGridAttributeNode> gridAttributes = new Jalnora.Common.Collections.BaseCollection<IGridAttributeNode>();

                var fsNode = GetChildByType<FreeStyleSectionNode>();
                if (fsNode != null)
                    nodeList = fsNode.SelectElements<AttributeNode>(".//Attribute");
                
                foreach (var currentNode in nodeList)
                {
                    if (currentNode.SelectSingleElement("ancestor::Grid") == null && currentNode.SelectElements<FreeStyleGridNode>("ancestor::FreeStyleGrid").Last() == this)
                        gridAttributes.Add((IGridAttributeNode)currentNode);
                }

                return gridAttributes;

            }
        }

        internal override BaseCollection<IInitialize> InGridActions
        {
            get
            {
                var gridActions = new BaseCollection<IInitialize>();

                FreeStyleSectionNode freeStyleSectionNode = this.GetChildByType<FreeStyleSectionNode>();
                if (freeStyleSectionNode != null)
                {
                    // The query returns both single actions and action groups, so each branch
                    // below handles one of the two kinds.
                    foreach (IInitialize action in freeStyleSectionNode.SelectElements<IInitialize>(".//Action | .//ActionGroup")) //check the 2 node types
                    {
                        if (action is ActionNode)
                        {
                            // Actions that sit inside a group are skipped here; the group itself
                            // is collected instead, so grouped actions are not counted twice.
                            if (!(action.IParent is ActionGroupNode))
                            {
                                ActionNode actionNode = action as ActionNode;
                                // Added only when the action resolves its in-row grid to this
                                // exact node, which leaves out actions belonging to other grids.
                                if (this == actionNode.GetGridIfIsInRowGridAction)
                                {
                                    gridActions.Add(action);
                                }
                            }
                        }
                        else // must be a group
                        {
                            // Any result that is not an ActionNode is treated as a group, which
                            // holds because the query selects only Action and ActionGroup
                            // elements.
                            ActionGroupNode actionGroupNode = action as ActionGroupNode;
                            if (this == actionGroupNode.GetGridIfIsInRowGridAction)
                            {
                                gridActions.Add(action);
                            }
                        }
                    }
                }

                return gridActions;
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
        /// Appends visibility initialization for every grid variable first, then free-style refresh
        /// code for every grid attribute; each loop re-runs the descendant queries behind those
        /// properties.
        /// </summary>
        internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
        {
            foreach(VariableNode variable in GridVariables)
            {
                variable.AppendVisibilityInitializationCode(sb);
            }

            foreach (AttributeNode attr in GridAttributes)
            {
                attr.AppendFreeStyleRefreshCode(sb);
            }
        }

        internal override void GenerateDeprecatedCheckAllCode(StringBuilder sb)
        {
        }

        protected override string getRuntimeColumnSelectionWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
        {
            return string.Empty;
        }


        /// <summary>
        /// Classic layout: one table row whose last cell receives, in child order, the markup of
        /// every section child implementing IWebFormGenerator; children without that interface add
        /// nothing. The FreeStyleSectionNode child must exist, because its Columns and Children are
        /// read without a null check.
        /// </summary>
        protected override string GridWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart, string orders, string conditions, int maxRows)
        {
            StringBuilder sb = new StringBuilder();

            Dictionary<string, object> props = null;
            bool addCheckVariable = false;
            GetPropertiesForGridControl(out props, out addCheckVariable);
            
            var fsNode = base.GetChildByType<FreeStyleSectionNode>();

            // The grid control is named from the id "Grid", and the theme becomes an empty string
            // when none is set.
            sb.Append(WebForm.BeginFreeStyleGrid(GetControlNameFromId("Grid"), Theme != null ? Theme.ToString() : string.Empty, maxRows, fsNode.Columns, conditions, orders, 1, 0, props));
            // With row selection on, the first cell holds the ItemSelected checkbox variable and
            // the children go into a second cell; otherwise there is a single cell.
            if (addCheckVariable)
            {
                sb.Append("<TR><TD align=\"left\" valign=\"top\" >");
                sb.Append(WebForm.Variable(GetVariableNameFromId("ItemSelected")));
                sb.Append("</TD><TD>");
            }
            else
            {
                sb.Append("<TR><TD>");
            }

            foreach (BaseDesignerNode child in base.GetChildByType<FreeStyleSectionNode>().Children)
            {
                if (child is IWebFormGenerator)
                {
                    sb.Append(((IWebFormGenerator)child).GetWebForm(webFormPart));
                }
            }

            sb.Append("</TD></TR>");
            sb.Append(WebForm.EndFreeStyleGrid());

            return sb.ToString();
        }


        /// <summary>
        /// Shared by both form builders so that drag-and-drop, base table, SDT collection and
        /// row-selection choices stay identical in the two layouts.
        /// </summary>
        private void GetPropertiesForGridControl(out Dictionary<string, object> props, out bool addCheckVariable)
        {
            props = new Dictionary<string, object>();
            // Multiple-selection drag-and-drop forces both flags on; otherwise each flag is added
            // only when set. With AllowDrag true and AllowDrop false the dictionary holds just
            // AllowDrag, and a missing key means the feature is off.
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

            // A base table name is written only when BaseTrn is set and the grid type is
            // WithBaseTable; an SDT grid gets its collection instead, and any other type gets
            // neither.
            if (BaseTrn != null && GridType == GridType_Enum.WithBaseTable)
            {
                props.Add("ControlBaseTable", this.BaseTrn.GetFullQualifiedName(this.FormDesignerPart.Model));
            }
            else if (GridType == GridType_Enum.SDTGrid)
            {
                props.Add("collection", GetSDTCollection());
            }
            addCheckVariable = ShouldIncludeRowSelection();
        }

        protected override string GetRuntimeColumnSelectionAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
        {
            return string.Empty;
        }

        /// <summary>
        /// Responsive layout, nested as grid, container table, main row, optional checkbox cell,
        /// content cell, responsive table, with one row and cell per child implementing
        /// IAbstractWebFormGenerator. Every Begin call has a matching End call in reverse order, so
        /// added markup must keep them balanced.
        /// </summary>
        protected override string GetGridAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart, string orders, string conditions, int maxRows)
        {
            StringBuilder sb = new StringBuilder();

            Dictionary<string, object> props;
            bool addCheckVariable;
            GetPropertiesForGridControl(out props, out addCheckVariable);

            FreeStyleSectionNode fsNode = this.GetChildByType<FreeStyleSectionNode>();

            // Indexer assignment overwrites any value already set for these keys by
            // GetPropertiesForGridControl instead of throwing on a duplicate.
            props["RenderingMode"] = "Responsive";
            // MaxCols takes the section's general column count, and the four multi_columns keys
            // carry its per-size counts from extra small to large.
            props["MaxCols"] = fsNode.Columns;
            props["multi_columns_xs"] = fsNode.ColumnsExtraSmall;
            props["multi_columns_sm"] = fsNode.ColumnsSmall;
            props["multi_columns_md"] = fsNode.ColumnsMedium;
            props["multi_columns_lg"] = fsNode.ColumnsLarge;

            ContentPagePropertiesBasicFunctions.AddPagingModeProperties(this, props);

            // Unlike the base table property, this check depends only on GridType, not on BaseTrn
            // being set.
            if (GridType == GridType_Enum.WithBaseTable)
            {
                Jalnora.SELDAZO.Common.ExtendProperties.UniqueHelper.AddUniquePropertyIfNeeded(Unique, props);
            }

            sb.Append(WebLayoutHelper.BeginGrid(GetControlNameFromId("Grid"), Theme != null ? Theme.ToString() : string.Empty, maxRows, conditions, orders, props));
            sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("FreeStyleContainerTable"), "LanviRaTable_FullWidth"));
            sb.Append(WebLayoutHelper.BeginTableRow());

            // The checkbox cell takes its CSS class from the designer settings, and its label
            // position is set to "None".
            if (addCheckVariable)
            {
                WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                Dictionary<string, object> layoutProps = new Dictionary<string, object>();
                layoutProps["labelPosition"] = "None";
                sb.Append(WebLayoutHelper.BeginTableCell(string.Empty, settings.CheckBoxCellFreeStyleClass));
                sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId("ItemSelected"), null, null, null, layoutProps));
                sb.Append(WebLayoutHelper.EndTableCell());
            }

            sb.Append(WebLayoutHelper.BeginTableCell());
            sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("MainFreeStyleResponsiveTable"), null));

            foreach (BaseDesignerNode child in base.GetChildByType<FreeStyleSectionNode>().Children)
            {
                if (child is IAbstractWebFormGenerator)
                {
                    sb.Append(WebLayoutHelper.BeginTableRow());
                    sb.Append(WebLayoutHelper.BeginTableCell());
                    sb.Append(((IAbstractWebFormGenerator)child).GetAbstractWebForm(webFormPart));
                    sb.Append(WebLayoutHelper.EndTableCell());
                    sb.Append(WebLayoutHelper.EndTableRow());
                }
            }

            sb.Append(WebLayoutHelper.EndResponsiveTable());
            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());

            // When pop-over controls are needed they go into an extra row of the same container
            // table, wrapped in a section with the class "LanviRaTable_Invisible".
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

        /// <summary>
        /// Only action groups found among the in-row actions receive Load initialization here;
        /// individual actions are filtered out.
        /// </summary>
        internal override void LoadComboActions(StringBuilder sb)
        {
            foreach (IInitialize actionGroupInGrid in InGridActions.Where(n => n is ActionGroupNode))
            {
                sb.Append(actionGroupInGrid.Initialize(string.Empty, Event_Type.Load, null));
            }
        }

        /// <summary>
        /// Runs lazily, so GridVariables is queried and filtered again each time the result is
        /// enumerated. A variable is returned when it is a selected key or should show in the
        /// selected grid.
        /// </summary>
        internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
        {
            foreach (IGridVariableNode var in this.GridVariables)
            {
                if (var.IsSelectedKey() || var.ShouldShowInSelectedGrid())
                {
                    yield return var;
                }
            }
        }

        /// <summary>
        /// Checked in order: a nested grid never needs a key, even with ForceMultirow set;
        /// otherwise ForceMultirow, then any conditionally confirmed action belonging to this grid,
        /// and finally the row-selection check.
        /// </summary>
        internal override bool NeedGenerateGridKey
        {
            get
            {
                if (IsNestedGrid)
                    return false;
                if (ForceMultirow)
                    return true;

                bool needed = false;
                // The search starts from this node rather than the section, so conditionally
                // confirmed actions anywhere below the grid are considered, then filtered by
                // ownership.
                foreach (ActionNode actionNode in this.SelectElements<ActionNode>(".//Action[@Confirm = \"Conditional\"]"))
                {
                    if (PertainsToThisFreestyle(actionNode))
                    {
                        needed = true;
                        break;
                    }
                }

                if (needed)
                    return true;

                return ShouldGenerateNewRowSelection();
            }
        }

        /// <summary>
        /// Applies the same rule as the grid collection properties: outside any Grid, and owned by
        /// this node as the last FreeStyleGrid ancestor returned.
        /// </summary>
        private bool PertainsToThisFreestyle(BaseDesignerNode node)
        {
            //it does pertain if it is not inside a grid -> it is loose and belongs to the freestyle.
            if (node.SelectSingleElement("ancestor::Grid") == null && node.SelectElements<FreeStyleGridNode>("ancestor::FreeStyleGrid").Last() == this)
                return true;

            return false;
        }
    }

}
