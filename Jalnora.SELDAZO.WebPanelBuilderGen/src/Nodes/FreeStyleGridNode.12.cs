/*
 * Builds the designer node for a free-style grid, whose free-style section content is repeated as
 * a block per row in generated web forms. The node collects the variables, SDT variables,
 * attributes and in-row actions found under its FreeStyleSectionNode. It keeps only those with no
 * Grid ancestor and whose last ancestor FreeStyleGrid match is this node, then feeds them to
 * refresh, load, selection-summary and grid-key code. GridWebForm and GetGridAbstractWebForm both
 * call GetPropertiesForGridControl to get control properties and to decide whether a row-selection
 * cell comes before the content. Several base-grid hooks (standard actions subroutine, runtime
 * column selection, deprecated check-all, order handling) are turned off by returning false, null
 * or empty output.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.WebForm;
using Jalnora.SELDAZO.Common.ExtendProperties;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The node's caption comes from InternalName, shown as Name in the designer, and the node
    /// manages its own set of children.
    /// </summary>
    [NodeDefinition("FreeStyleGrid", false, "LanviRa.Resources.Icons, FreeStyleGrid", typeof(LanviRa.Resources.Icons),
        InternalNameDescription = "Name", InternalNameVisible = true, CaptionProperties = "InternalName", ManagesChildrenSet = true)]
    public class FreeStyleGridNode : BaseGridNode

        #region constructor

    {
        /// <summary>
        /// All setup is passed to BaseGridNode; this class declares no fields of its own.
        /// </summary>
        public FreeStyleGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart)
        {
        }
        #endregion

        #region Implements IWebFormActionsContainer

        /// <summary>
        /// Exposes the grid's ActionsNode child as its actions container.
        /// </summary>
        public override ActionsNode IWebFormActionsContainer
        {
            get { return GetChildByType<ActionsNode>(); }
        }
        #endregion

        #region Columns
        /// <summary>
        /// This method and StandardActionSubroutineCode together opt out of the standard actions
        /// subroutine: this one reports that none is needed, and the other supplies no code.
        /// </summary>
        public override bool GenerateStandardActionsSubroutine()
        {
            return false;
        }

        public override string StandardActionSubroutineCode()
        {
            return null;
        }
        #endregion

        #region Override methods / properties

        /// <summary>
        /// Uses the base caption only when InternalName is null or empty; an InternalName of
        /// "Products" gives the caption "Products".
        /// </summary>
        public override string InternalCaption
        {
            get

            {
                if (string.IsNullOrEmpty(InternalName))
                {
                    return base.InternalCaption;
                }
                return InternalName;
            }
        }

        /// <summary>
        /// The value is stored under the "Theme" key and read back through GetClassType. Both form
        /// builders pass its string form as the grid class, or an empty string when it is null.
        /// </summary>
        [
        Description("Class"),
        BaseDesignerNodeVisibleResolver("Scroll"),
        NodePropertyDefinition,
        BaseClassType(BaseClassTypesEnum.FreeStyleGrid),
        DefaultValue("FreeStyleGrid_WPB"),
        Category("Appearance")
        ]
        public override ClassType Theme
        {
            get { return (ClassType)GetClassType(this, "Theme"); }
            set { SetPropertyValue("Theme", value); }
        }

        /// <summary>
        /// Gets content page properties 
        /// </summary>
        /// <returns></returns>
        public override IContentPageProperties GetContentPageProperties()
        {
            // The free-style section child, not the grid itself, supplies the content page
            // properties.
            return GetChildByType<FreeStyleSectionNode>();
        }

        internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
        {
            // The summary is rendered as a grid. Its name starts as the candidate InternalName +
            // "_SelectionSummary", for example "Products_SelectionSummary", and
            // FormDesignerPart.SetNewInternalName then sets the actual name.
            SelectionSummaryNode summaryNode = new SelectionSummaryNode(this, FormDesignerPart);
            summaryNode.CandidateInternalName = this.InternalName + "_SelectionSummary";
            FormDesignerPart.SetNewInternalName(summaryNode);
            summaryNode.GridSummaryRender = SelectionSummaryNode.GridSummaryRender_Enum.Grid;

            // Adds one summary field per grid item, in GridItems order, each one pointing to the
            // item by its internal name.
            foreach (IGridItem surrogate in GridItems)
            {
                SelectionSummaryFieldNode ssfn = new SelectionSummaryFieldNode(summaryNode, FormDesignerPart);
                ssfn.GridFieldName = surrogate.InternalName;
                summaryNode.Children.Add(ssfn);
            }
            return summaryNode;
        }
        /// <summary>
        /// Recomputed on every read. With no FreeStyleSectionNode child the result is empty.
        /// Otherwise a Variable under the section is kept only if it has no Grid ancestor and the
        /// last element returned by its ancestor::FreeStyleGrid selection is this node. This is the
        /// same test PertainsToThisFreestyle applies.
        /// </summary>
        internal override BaseCollection<IGridVariableNode> GridVariables
        {
            get
            {
                IEnumerable<BaseDesignerNode> candidateVarNodes = new List<BaseDesignerNode>();
                BaseCollection<IGridVariableNode> varNodes = new BaseCollection<IGridVariableNode>();

                FreeStyleSectionNode fssn = GetChildByType<FreeStyleSectionNode>();
                if (fssn != null)
                {
                    candidateVarNodes = fssn.SelectElements<VariableNode>(".//Variable");
                }

                foreach (VariableNode varnode in candidateVarNodes)
                {
                    if (varnode.SelectSingleElement("ancestor::Grid") == null && varnode.SelectElements<FreeStyleGridNode>("ancestor::FreeStyleGrid").Last() == this)
                    {
                        varNodes.Add(varnode);
                    }
                }

                return varNodes;
            }
        }


        /// <summary>
        /// Uses the same section scope and ownership test as GridVariables, applied to SDTVariable
        /// elements.
        /// </summary>
        internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables
        {
            get
            {
                IEnumerable<BaseDesignerNode> candidateVarNodes = new List<BaseDesignerNode>();
                BaseCollection<IGridSDTVariableNode> varNodes = new BaseCollection<IGridSDTVariableNode>();

                FreeStyleSectionNode fssn = GetChildByType<FreeStyleSectionNode>();
                if (fssn != null)
                {
                    candidateVarNodes = fssn.SelectElements<SDTVariableNode>(".//SDTVariable");
                }

                foreach (SDTVariableNode varnode in candidateVarNodes)
                {
                    if (varnode.SelectSingleElement("ancestor::Grid") == null && varnode.SelectElements<FreeStyleGridNode>("ancestor::FreeStyleGrid").Last() == this)
                    {
                        varNodes.Add(varnode);
                    }
                }

                return varNodes;
            }
        }

        /// <summary>
        /// Uses the same section scope and ownership test as GridVariables, applied to Attribute
        /// elements.
        /// </summary>
        internal override BaseCollection<IGridAttributeNode> GridAttributes
        {
            get
            {
                IEnumerable<BaseDesignerNode> candidateAttNodes = new List<BaseDesignerNode>();
                BaseCollection<IGridAttributeNode> attNodes = new BaseCollection<IGridAttributeNode>();

                FreeStyleSectionNode fssn = GetChildByType<FreeStyleSectionNode>();
                if (fssn != null)
                {
                    candidateAttNodes = fssn.SelectElements<AttributeNode>(".//Attribute");
                }

                foreach (AttributeNode attnode in candidateAttNodes)
                {
                    if (attnode.SelectSingleElement("ancestor::Grid") == null && attnode.SelectElements<FreeStyleGridNode>("ancestor::FreeStyleGrid").Last() == this)
                    {
                        attNodes.Add(attnode);
                    }
                }

                return attNodes;
            }
        }

        /// <summary>
        /// Selects both actions and action groups under the section, and keeps an item only when
        /// its GetGridIfIsInRowGridAction returns this grid. With no section child the collection
        /// is empty.
        /// </summary>
        internal override BaseCollection<IInitialize> InGridActions
        {
            get
            {
                BaseCollection<IInitialize> inGridActions = new BaseCollection<IInitialize>();
                FreeStyleSectionNode fssn = GetChildByType<FreeStyleSectionNode>();
                if (fssn != null)
                {
                    foreach (IInitialize action in fssn.SelectElements<IInitialize>(".//Action | .//ActionGroup"))
                    { //Select Actions And ActionGroups Inside Grid
                        if (action is ActionNode)
                        {
                            // An action whose parent is an ActionGroupNode is skipped so that it
                            // is not added a second time; its group is checked separately.
                            if (!(action.IParent is ActionGroupNode))
                            { //Check if it is already here when iterating its ActionGroup.
                                ActionNode innermostAction = action as ActionNode;
                                if (this == innermostAction.GetGridIfIsInRowGridAction)
                                { //If is inside a FreeStyleGrid
                                    inGridActions.Add(action);
                                }
                            }
                        }
                        else
                        {
                            // Any selected item that is not an ActionNode is handled here as an
                            // action group.
                            ActionGroupNode innermostActionGroup = action as ActionGroupNode;
                            if (this == innermostActionGroup.GetGridIfIsInRowGridAction)
                            { //If is inside a FreeStyleGrid
                                inGridActions.Add(action);
                            }
                        }
                    }
                }
                return inGridActions;
            }

        }
        /// <summary>
        /// Normally, when the GridAutomaticOrder property is true, the Grid controller takes care of the order, except
        /// for default format controllers (popover), that handle it manually. The way around for the popovers is to return false
        /// in this function (to HandlesOrderInGrid) so that the Grid controller does not handle the order.
        /// </summary>
        /// <returns></returns>
        internal override bool HandlesOrderSelectionInGrid()
        {
            return false;
        }
        /// <summary>
        /// This grid adds no grid-specific code to the load event.
        /// </summary>
        internal override void AppendSpecificLoadCode(StringBuilder sb)
        {
        }

        /// <summary>
        /// Emits visibility initialization for every owned variable, followed by free-style refresh
        /// code for every owned attribute. Both lists are recomputed through the GridVariables and
        /// GridAttributes getters.
        /// </summary>
        internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
        {

            foreach (VariableNode variable in GridVariables)
            {
                variable.AppendVisibilityInitializationCode(sb);
            }

            foreach (AttributeNode attribute in GridAttributes)
            {
                attribute.AppendFreeStyleRefreshCode(sb);
            }

        }


        /// <summary>
        /// No deprecated check-all code is generated for this grid.
        /// </summary>
        internal override void GenerateDeprecatedCheckAllCode(StringBuilder sb)
        {
            return;
        }


        /// <summary>
        /// Runtime column selection is not offered, so this returns empty markup; the abstract form
        /// variant does the same.
        /// </summary>
        protected override string getRuntimeColumnSelectionWebForm(WebFormPart webFormPart)
        {
            return string.Empty;
        }

        /// <summary>
        /// Wraps everything in one free-style grid block whose column count comes from the section,
        /// with a minimum count of 1 and an additional count of 0. Inside it is a single table row,
        /// because all free-style content shares one cell. The FreeStyleSectionNode child is
        /// dereferenced here, so the grid must have one.
        /// </summary>
        protected override string GridWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
        {
            StringBuilder sb = new StringBuilder();
            Dictionary<string, object> propsControl;


            bool addCheckVariable;
            GetPropertiesForGridControl(out propsControl, out addCheckVariable);


            //El freestyleGrid es como un row, todos lo que pertenezcan al freestyle deben ir dentro de una unica table cell
            sb.Append(WebForm.BeginFreeStyleGrid(
                GetControlNameFromId("Grid"), //gridName
                this.Theme != null ? this.Theme.ToString() : string.Empty, //class
                maxRows, //pagesize                    
                this.GetChildByType<FreeStyleSectionNode>().Columns,// columnCount
                conditions, //conditions
                orders, //orders          
                1, //gridMinimumCount
                0, //gridAdditionalCount                    
                propsControl //othersProps
            ));

            // When row selection is included, the first cell holds the ItemSelected variable that
            // keeps the row's selection, and the content moves to a second cell.
            if (addCheckVariable)
            {
                sb.Append("<TR><TD align=\"left\" valign=\"top\" >");
                sb.Append(WebForm.Variable(GetVariableNameFromId("ItemSelected"))); //To maintain the selected item
                sb.Append("</TD><TD>");
            }
            else
            {
                sb.Append("<TR><TD>");
            }

            // Children that do not implement IWebFormGenerator add nothing; the others are
            // appended in child order into the same cell.
            foreach (BaseDesignerNode child in this.GetChildByType<FreeStyleSectionNode>().Children)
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
        /// When HasMultipleSelectionDragAndDrop is true, both AllowDrag and AllowDrop are set
        /// whatever their own values are. Otherwise each key is added only when its own flag is
        /// true, and false values are left out. ControlBaseTable is added only for a WithBaseTable
        /// grid that has a BaseTrn. The collection key is added only for an SDTGrid.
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
                {
                    props.Add("AllowDrag", true);
                }
                if (AllowDrop)
                {
                    props.Add("AllowDrop", true);
                }
            }
            if (BaseTrn != null)
            {
                if (GridType == GridType_Enum.WithBaseTable)
                {
                    props.Add("ControlBaseTable", this.BaseTrn.GetFullQualifiedName(this.FormDesignerPart.Model));
                }
            }
            if (GridType == GridType_Enum.SDTGrid)
            {
                props.Add("collection", GetSDTCollection());
            }

            addCheckVariable = this.ShouldIncludeRowSelection();
        }

        protected override string GetRuntimeColumnSelectionAbstractWebForm(WebFormPart webFormPart)
        {
            return string.Empty;
        }

        /// <summary>
        /// Builds the responsive layout: the grid holds a full-width container table with one
        /// content row. That row has an optional checkbox cell, then a cell containing a responsive
        /// table with one row per child. An optional pop-over row follows, and the tags close in
        /// reverse order.
        /// </summary>
        protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
        {
            StringBuilder sb = new StringBuilder();
            Dictionary<string, object> dictParameters;
            bool addCheckVariable;
            GetPropertiesForGridControl(out dictParameters, out addCheckVariable);

            FreeStyleSectionNode freestyleSection = GetChildByType<FreeStyleSectionNode>();

            // These use indexer assignment, so a key that GetPropertiesForGridControl already set
            // would be replaced rather than throwing as Add would. The column counts come from the
            // section's per-screen-size settings.
            dictParameters["RenderingMode"] = "Responsive";
            dictParameters["MaxCols"] = freestyleSection.Columns;
            dictParameters["multi_columns_xs"] = freestyleSection.ColumnsExtraSmall;
            dictParameters["multi_columns_sm"] = freestyleSection.ColumnsSmall;
            dictParameters["multi_columns_md"] = freestyleSection.ColumnsMedium;
            dictParameters["multi_columns_lg"] = freestyleSection.ColumnsLarge;
            ContentPagePropertiesBasicFunctions.AddPagingModeProperties(this, dictParameters);

            // The Unique property is considered only for grids with a base table.
            if (GridType == BaseGridNode.GridType_Enum.WithBaseTable)
            {
                UniqueHelper.AddUniquePropertyIfNeeded(Unique, dictParameters);
            }

            //El freestyleGrid es como un row, todos lo que pertenezcan al freestyle deben ir dentro de una unica table cell
            sb.Append(WebLayoutHelper.BeginGrid(this.GetControlNameFromId("Grid"), this.Theme != null ? this.Theme.ToString() : string.Empty, maxRows, conditions, orders, dictParameters));
            sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId("FreeStyleContainerTable"), "LanviRaTable_FullWidth"));
            sb.Append(WebLayoutHelper.BeginTableRow());

            // The selection checkbox gets its own cell, styled by CheckBoxCellFreeStyleClass from
            // the designer settings. Its label position is set to "None" so no caption appears
            // next to it.
            if (addCheckVariable)
            {
                WebPanelDesignerSettings winformPackageSettings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                Dictionary<string, object> checkProperties = new Dictionary<string, object>();
                checkProperties["labelPosition"] = "None";
                sb.Append(WebLayoutHelper.BeginTableCell(string.Empty, winformPackageSettings.CheckBoxCellFreeStyleClass));
                sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId("ItemSelected"), null, null, null, checkProperties));
                sb.Append(WebLayoutHelper.EndTableCell());
            }

            sb.Append(WebLayoutHelper.BeginTableCell());
            sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("MainFreeStyleResponsiveTable"), null));
            // Each IAbstractWebFormGenerator child gets a separate row and cell in the responsive
            // table. Other children are skipped.
            foreach (BaseDesignerNode child in freestyleSection.Children)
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

            // Pop-over controls go in a second row of the container table, wrapped in a section
            // named PopOverControlsContainer with the invisible table class.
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

            // Closes the container table before the grid, the reverse of the order they were
            // opened.
            sb.Append(WebLayoutHelper.EndTable());
            sb.Append(WebLayoutHelper.EndGrid());
            return sb.ToString();
        }

        /// <summary>
        /// Shouldn't generate new checkall as it is already there for default grids
        /// </summary>
        /// <returns></returns>
        public override bool ShouldGenerateNewCheckAll()
        {
            return false;
        }


        /// <summary>
        /// Only action groups among InGridActions get Load-event initialization code; plain actions
        /// are skipped here.
        /// </summary>
        internal override void LoadComboActions(StringBuilder sb)
        {
            foreach (IInitialize inGridAction in this.InGridActions.Where(n => n is ActionGroupNode))
            {
                sb.Append(inGridAction.Initialize(string.Empty, Event_Type.Load, null, null));
            }
        }

        /// <summary>
        /// Lazily yields the owned grid variables that are either the selected key or shown in the
        /// selected grid. GridVariables is recomputed each time the result is enumerated.
        /// </summary>
        internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
        {
            foreach (IGridVariableNode sdtVariableNode in this.GridVariables)
            {
                if (sdtVariableNode.IsSelectedKey() || sdtVariableNode.ShouldShowInSelectedGrid())
                {
                    yield return sdtVariableNode;
                }
            }
        }

        /// <summary>
        /// The checks are ordered. A nested grid always returns false, even when ForceMultirow is
        /// set. Otherwise ForceMultirow returns true. Next, any Action with Confirm "Conditional"
        /// that belongs to this grid returns true. In every other case the result of
        /// ShouldGenerateNewRowSelection decides.
        /// </summary>
        internal override bool NeedGenerateGridKey
        {
            get
            {
                if (IsNestedGrid)
                    return false;

                if (this.ForceMultirow)
                    return true;

                // Conditional-confirm actions that sit in a Grid, or whose last FreeStyleGrid
                // ancestor is another node, are skipped. The first one that belongs to this grid
                // ends the search.
                foreach (ActionNode action in this.SelectElements<ActionNode>(".//Action[@Confirm = \"Conditional\"]"))
                {
                    if (!this.PertainsToThisFreestyle(action))
                    {
                        continue;
                    }
                    else
                    {
                        return true;
                    }
                }

                return this.ShouldGenerateNewRowSelection();
            }
        }

        /// <summary>
        /// Applies the same ownership test used by GridVariables, GridSDTVariables and
        /// GridAttributes. Last() throws on an empty sequence, so the node must have at least one
        /// FreeStyleGrid ancestor.
        /// </summary>
        private bool PertainsToThisFreestyle(BaseDesignerNode node)
        {
            if (node.SelectSingleElement("ancestor::Grid") == null && node.SelectElements<FreeStyleGridNode>("ancestor::FreeStyleGrid").Last() == this)
            {
                return true;
            }
            return false;
        }
        #endregion
    }
}
