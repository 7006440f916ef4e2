/*
 * Builds the designer node for a free-style grid: it produces the grid's classic and responsive
 * web form markup, the properties for the grid control, and the variables, SDT variables,
 * attributes and in-row actions that belong to the grid. The grid's content lives in a
 * FreeStyleSectionNode child; every collection and markup method starts from that child and walks
 * its descendants or direct children. Both markup methods first call GetPropertiesForGridControl
 * for the control properties and the row-selection flag, then wrap each child's own markup.
 * Several base hooks are overridden to return false, null or empty, which turns off standard-grid
 * features such as ordering, runtime column selection and the check-all code.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Artech.Architecture.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Architecture.Common.Services;
using Artech.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Artech.Genexus.Common.Parts;
using Artech.Common.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Architecture.Common.UDM;
using LanviRa.Utils;
using System.Linq;
using LanviRa.Resources;
using Artech.Genexus.Common.Parts.VW;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.Commands;
using Artech.Genexus.Common.Interfaces;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Objects;
using ABuildContext = Artech.Architecture.Common.Services.BuildContext;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Artech.Architecture.Common.Objects;
using Helpers = Artech.Genexus.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The caption comes from InternalName, and ManagesChildrenSet marks that this node manages its
    /// own set of children.
    /// </summary>
    [NodeDefinition("FreeStyleGrid", false, @"LanviRa.Resources.Icons, FreeStyleGrid", typeof(Icons),
        InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName",
        ManagesChildrenSet = true)]
    public class FreeStyleGridNode : BaseGridNode, INodeGetDefaultValue, INodeIsVisibleProperty
    {

        public FreeStyleGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart)
        {
        }

        /// <summary>
        /// Actions for the form come from the ActionsNode child, not from the free-style section.
        /// </summary>
        public override ActionsNode IWebFormActionsContainer
        {
            get
            {
                return this.GetChildByType<ActionsNode>();
            }
        }

        /// <summary>
        /// Returns false together with the null code below, so no standard actions subroutine is
        /// produced for this grid.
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
        /// Falls back to the base caption only when InternalName is null or empty; otherwise the
        /// internal name itself is shown.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                if (String.IsNullOrEmpty(InternalName))
                    return base.InternalCaption;
                return InternalName;
            }
        }

        [System.ComponentModel.Description("Class")]
        [BaseDesignerNodeVisibleResolver("Scroll")]
        [System.ComponentModel.DefaultValue("FreeStyleGrid_WPB")]
        [BaseClassType(BaseClassTypesEnum.GridTheme)]
        [NodePropertyDefinition]
        [System.ComponentModel.Category("Appearance")]
        public override ClassType Theme
        {
            get
            {
                return GetClassType(this, "Theme");
            }

            set
            {
                SetPropertyValue("Theme", value);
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

        /// <summary>
        /// The free-style section child supplies the content page properties, such as paging, so
        /// the result is null when there is no section.
        /// </summary>
        public override IContentPageProperties GetContentPageProperties()
        {
            return GetChildByType<FreeStyleSectionNode>();
        }

        /// <summary>
        /// Builds a grid-rendered selection summary with one field per grid item, linked to the
        /// item by internal name and added in GridItems order. For a grid named "Grid1" the
        /// candidate name is "Grid1_SelectionSummary", which is passed to SetNewInternalName before
        /// any fields are added.
        /// </summary>
        internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
        {
            SelectionSummaryNode selectionSummary = new SelectionSummaryNode(this, FormDesignerPart);
            selectionSummary.CandidateInternalName = InternalName + "_SelectionSummary";
            FormDesignerPart.SetNewInternalName(selectionSummary);
            selectionSummary.GridSummaryRender = SelectionSummaryNode.GridSummaryRender_Enum.Grid;

            foreach (IGridItem gridItem in GridItems)
            {
                SelectionSummaryFieldNode selectionSummaryField = new SelectionSummaryFieldNode(selectionSummary, FormDesignerPart);
                selectionSummaryField.GridFieldName = gridItem.InternalName;
                selectionSummary.Children.Add(selectionSummaryField);
            }
            return selectionSummary;
        }

        /// <summary>
        /// Collects variables anywhere under the free-style section that belong to this grid and
        /// not to an inner standard grid.
        /// </summary>
        internal override BaseCollection<IGridVariableNode> GridVariables
        {
            get
            {
                // Starts as an empty list, so the loop adds nothing when the grid has no
                // free-style section.
                IEnumerable<BaseDesignerNode> gridVariables = new List<BaseDesignerNode>();
                BaseCollection<IGridVariableNode> filteredNodes = new BaseCollection<IGridVariableNode>();
                var freeStyleSectionNode = GetChildByType<FreeStyleSectionNode>();

                if (freeStyleSectionNode != null)
                {
                    gridVariables = freeStyleSectionNode.SelectElements(".//Variable");
                }

                foreach (VariableNode gridVariable in gridVariables)
                {
                    // An element is kept only when it has no Grid ancestor and the last
                    // FreeStyleGrid ancestor returned is this node. Because Last() picks a single
                    // grid, each element is claimed by at most one free-style grid.
                    if (gridVariable.SelectSingleElement(@"ancestor::Grid") == null &&  gridVariable.SelectElements("ancestor::FreeStyleGrid").Last() == this)
                    {
                        filteredNodes.Add(gridVariable);
                    }
                }

                return filteredNodes;
            }
        }

        /// <summary>
        /// Applies the same section and ancestor filtering as GridVariables, but to SDT variables.
        /// </summary>
        internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables
        {
            get
            {
                IEnumerable<BaseDesignerNode> gridSDTVariables = new List<BaseDesignerNode>();
                BaseCollection<IGridSDTVariableNode> filteredNodes = new BaseCollection<IGridSDTVariableNode>();
                var freeStyleSectionNode = GetChildByType<FreeStyleSectionNode>();
                if (freeStyleSectionNode != null)
                {
                    gridSDTVariables = freeStyleSectionNode.SelectElements(".//SDTVariable");
                }

                foreach (SDTVariableNode gridSDTVariable in gridSDTVariables)
                {
                    if (gridSDTVariable.SelectSingleElement(@"ancestor::Grid") == null && gridSDTVariable.SelectElements("ancestor::FreeStyleGrid").Last() == this)
                    {
                        filteredNodes.Add(gridSDTVariable);
                    }
                }
                return filteredNodes;
            }
        }

        /// <summary>
        /// Applies the same section and ancestor filtering as GridVariables, but to attributes.
        /// </summary>
        internal override BaseCollection<IGridAttributeNode> GridAttributes
        {
            get
            {
                IEnumerable<BaseDesignerNode> gridAttributes = new List<BaseDesignerNode>();
                BaseCollection<IGridAttributeNode> filteredNodes = new BaseCollection<IGridAttributeNode>();
                var freeStyleSectionNode = GetChildByType<FreeStyleSectionNode>();

                if (freeStyleSectionNode != null)
                {
                    gridAttributes = freeStyleSectionNode.SelectElements(".//Attribute");
                }

                foreach (AttributeNode gridAttribute in gridAttributes)
                {
                    if (gridAttribute.SelectSingleElement(@"ancestor::Grid") == null && gridAttribute.SelectElements("ancestor::FreeStyleGrid").Last() == this)
                    {
                        filteredNodes.Add(gridAttribute);
                    }
                }
                return filteredNodes;
            }
        }

        /// <summary>
        /// Collects the actions and action groups placed in this grid's rows, using each node's
        /// GetGridIfIsInRowGridAction to decide which grid owns it.
        /// </summary>
        internal override BaseCollection<IInitialize> InGridActions
        {
            get
            {
                 BaseCollection<IInitialize> filteredNodes = new BaseCollection<IInitialize>();

                var freeStyleSectionNode = GetChildByType<FreeStyleSectionNode>();

                if (freeStyleSectionNode != null)
                {
                    foreach (IInitialize node in freeStyleSectionNode.SelectElements(".//Action | .//ActionGroup"))
                    {
                        if (node is ActionNode)
                        {
                            // Actions whose parent is an action group are skipped, so only the
                            // group itself is added for them.
                            if (!(node.IParent is ActionGroupNode))
                            {
                                ActionNode action = (ActionNode)node;
                                if (this == action.GetGridIfIsInRowGridAction)
                                {
                                    filteredNodes.Add(node);
                                }
                            }
                        }
                        else
                        {
                            ActionGroupNode action = (ActionGroupNode)node;
                            if (this == action.GetGridIfIsInRowGridAction)
                            {
                                filteredNodes.Add(node);
                            }
                        }
                    }
                }
                return filteredNodes;
            }
        }

        /// <summary>
        /// Returns false, so this grid does not handle order selection.
        /// </summary>
        internal override bool HandlesOrderSelectionInGrid()
        {
            return false;
        }

        internal override void AppendSpecificLoadCode(StringBuilder sb)
        {
        }

        /// <summary>
        /// Variables get their visibility initialization first, then attributes get their
        /// free-style refresh code; both lists hold only items owned by this grid.
        /// </summary>
        internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
        {
            foreach (VariableNode gridVariable in GridVariables)
            {
                gridVariable.AppendVisibilityInitializationCode(sb);
            }

            foreach (AttributeNode gridAttribute in GridAttributes)
            {
                gridAttribute.AppendFreeStyleRefreshCode(sb);
            }
        }

        internal override void GenerateDeprecatedCheckAllCode(StringBuilder sb)
        {

        }

        /// <summary>
        /// Returns an empty string, so no runtime column selection markup is produced for this
        /// grid.
        /// </summary>
        protected override string getRuntimeColumnSelectionWebForm(WebFormPart webFormPart)
        {
            return string.Empty;
        }

        /// <summary>
        /// Produces the classic markup: the free-style grid start with the section's column count,
        /// then a single row holding the content. With row selection, that row has an extra cell
        /// for the selection variable before the content cell.
        /// </summary>
        protected override string GridWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
        {
            StringBuilder sb = new StringBuilder();

            Dictionary<string, object> gridControlProps;
            bool addCheckVariable;
            GetPropertiesForGridControl(out gridControlProps, out addCheckVariable);

            FreeStyleSectionNode gridSection = GetChildByType<FreeStyleSectionNode>();
            // When Theme is null, an empty class name is passed to the grid start.
            sb.Append(Helpers.WebForm.BeginFreeStyleGrid(GetControlNameFromId("Grid"), Theme != null ? Theme.ToString() : string.Empty, maxRows, gridSection.Columns, conditions, orders, 1, 0, gridControlProps));

            if (addCheckVariable)
            {
                sb.Append("<TR><TD align=\"left\" valign=\"top\" >");
                sb.Append(Helpers.WebForm.Variable(GetVariableNameFromId("ItemSelected")));
                sb.Append("</TD><TD>");
            }
            else
            {
                // Without row selection, one cell holds the whole content, and the closing
                // "</TD></TR>" below serves both branches.
                sb.Append("<TR><TD>");
            }

            // Only children that can produce classic markup contribute; the others are skipped
            // silently.
            foreach (BaseDesignerNode node in GetChildByType<FreeStyleSectionNode>().Children)
            {
                if (!(node is IWebFormGenerator))
                    continue;

                sb.Append((node as IWebFormGenerator).GetWebForm(webFormPart));
            }

            sb.Append("</TD></TR>");
            sb.Append(Helpers.WebForm.EndFreeStyleGrid());
            return sb.ToString();
        }

        /// <summary>
        /// When multiple-selection drag and drop is on, both AllowDrag and AllowDrop are set
        /// whatever the separate flags say. Otherwise each flag adds only its own key; for example,
        /// AllowDrag false and AllowDrop true gives only AllowDrop. The two branches never add the
        /// same key twice, which keeps Add from throwing.
        /// </summary>
        void GetPropertiesForGridControl(out Dictionary<string, Object> props, out bool addCheckVariable)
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

            // ControlBaseTable is set only when a base transaction exists and the grid type is
            // WithBaseTable.
            if (BaseTrn != null && GridType == GridType_Enum.WithBaseTable)
            {
                props.Add("ControlBaseTable", BaseTrn.GetFullQualifiedName(FormDesignerPart.Model));
            }

            if (GridType == GridType_Enum.SDTGrid)
            {
                props.Add("collection", GetSDTCollection());
            }

            // This flag decides whether both markup methods add the ItemSelected selection cell.
            addCheckVariable = ShouldIncludeRowSelection();
        }

        protected override string GetRuntimeColumnSelectionAbstractWebForm(WebFormPart webFormPart)
        {
            return string.Empty;
        }

        /// <summary>
        /// Produces the responsive markup. The grid wraps a full-width table with one row. That row
        /// holds an optional selection cell, then a cell with a responsive table that puts each
        /// child in its own row. An optional popover row follows.
        /// </summary>
        protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
        {
            StringBuilder sb = new StringBuilder();

            Dictionary<string, Object> gridControlProps;
            bool addCheckVariable;
            GetPropertiesForGridControl(out gridControlProps, out addCheckVariable);

            FreeStyleSectionNode gridSection = GetChildByType<FreeStyleSectionNode>();

            // Indexer assignment overwrites any earlier keys; the column counts for each screen
            // size come from the free-style section.
            gridControlProps["RenderingMode"] = "Responsive";
            gridControlProps["MaxCols"] = gridSection.Columns;
            gridControlProps["multi_columns_xs"] = gridSection.ColumnsExtraSmall;
            gridControlProps["multi_columns_sm"] = gridSection.ColumnsSmall;
            gridControlProps["multi_columns_md"] = gridSection.ColumnsMedium;
            gridControlProps["multi_columns_lg"] = gridSection.ColumnsLarge;
            // Paging mode properties are added after the column settings and before the grid
            // start, so they are part of the control properties.
            ContentPagePropertiesBasicFunctions.AddPagingModeProperties(this, gridControlProps);

            sb.Append(WebLayoutHelper.BeginGrid(GetControlNameFromId("Grid"), Theme != null ? Theme.ToString() : string.Empty, maxRows, conditions, orders, gridControlProps));

            sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("FreeStyleContainerTable"), "LanviRaTable_FullWidth"));

            sb.Append(WebLayoutHelper.BeginTableRow());

            if (addCheckVariable)
            {
                WebPanelDesignerSettings webPanelDesignerSettings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                Dictionary<string, object> variableProps = new Dictionary<string, object>();
                // The selection check box is drawn without a label, in the cell class taken from
                // the web panel designer settings.
                variableProps["labelPosition"] = "None";

                sb.Append(WebLayoutHelper.BeginTableCell("", webPanelDesignerSettings.CheckBoxCellFreeStyleClass));
                sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId("ItemSelected"), null, null, null, variableProps));
                sb.Append(WebLayoutHelper.EndTableCell());
            }

            sb.Append(WebLayoutHelper.BeginTableCell());
            sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("MainFreeStyleResponsiveTable"), null));

            // Each child that can produce responsive markup gets its own row and cell, so children
            // stack vertically inside the main responsive table.
            foreach (BaseDesignerNode node in GetChildByType<FreeStyleSectionNode>().Children)
            {
                if (!(node is IAbstractWebFormGenerator))
                    continue;

                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());
                sb.Append(((IAbstractWebFormGenerator)node).GetAbstractWebForm(webFormPart));
                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.EndTableRow());
            }

            sb.Append(WebLayoutHelper.EndResponsiveTable());
            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());

            // Popover controls go in a separate row of the same container table, inside a section
            // with the class "LanviRaTable_Invisible".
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
        /// Returns false, so the newer check-all code is not generated for this grid.
        /// </summary>
        public override bool ShouldGenerateNewCheckAll()
        {
            return false;
        }

        /// <summary>
        /// Only action groups among the in-row actions are initialized here, with the Load event
        /// and an empty prefix; single actions are skipped.
        /// </summary>
        internal override void LoadComboActions(StringBuilder sb)
        {
            foreach (IInitialize action in InGridActions.Where(n => n is ActionGroupNode))
            {
                sb.Append(action.Initialize(string.Empty, Event_Type.Load, null));
            }
        }

        /// <summary>
        /// Yields lazily, so GridVariables is rebuilt when enumeration starts; a variable is
        /// returned if it is a selected key or is shown in the selected grid.
        /// </summary>
        internal override System.Collections.Generic.IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
        {
            var vars = GridVariables;
            foreach (IGridVariableNode var in vars)
            {
                if (((IGridItem)var).IsSelectedKey() || var.ShouldShowInSelectedGrid())
                    yield return var;
            }
        }

        /// <summary>
        /// The order of checks matters: a nested grid never needs a key, even when ForceMultirow is
        /// set. Otherwise ForceMultirow, or any conditionally confirmed action that belongs to this
        /// grid, is enough. Failing both, new row selection decides.
        /// </summary>
        internal override bool NeedGenerateGridKey
        {
            get
            {
                if (IsNestedGrid)
                    return false;

                if (ForceMultirow)
                    return true;

                foreach (ActionNode action in this.SelectElements(@".//Action[@Confirm = ""Conditional""]"))
                {
                    if (PertainsToThisFreestyle(action))
                    {
                        return true;
                    }
                }
                return ShouldGenerateNewRowSelection();
            }
        }

        /// <summary>
        /// Uses the same ownership test as the collection properties: no Grid ancestor, and this
        /// node as the last FreeStyleGrid ancestor returned.
        /// </summary>
        private bool PertainsToThisFreestyle(BaseDesignerNode node)
        {
            if (node.SelectSingleElement(@"ancestor::Grid") == null && node.SelectElements("ancestor::FreeStyleGrid").Last() == this)
            {
                return true;
            }
            return false;
        }
    }
}
