/*
 * Turns a free-style grid node into web-form markup. Its rows are laid out by a
 * FreeStyleSectionNode child instead of by columns. The GridVariables, GridSDTVariables,
 * GridAttributes and InGridActions properties gather the nodes under that section that belong to
 * this grid, leaving out those inside a Grid or a nested FreeStyleGrid. Those sets drive refresh
 * code, combo loading, the selection summary and the grid-key decision. GridWebForm emits the
 * table-based markup and GetGridAbstractWebForm the responsive layout. Both take control
 * properties from GetPropertiesForGridControl and read the FreeStyleSectionNode child's Columns
 * without a null check.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using System.Text;
    using Jalnora.Common.Collections;
    using Jalnora.Common.Framework.Properties;
    using Jalnora.Genexus.Common;
    using Jalnora.Genexus.Common.Collections;
    using Jalnora.Genexus.Common.Helpers;
    using Jalnora.Genexus.Common.Parts;
    using Jalnora.Genexus.Common.Parts.SDT;
    using Jalnora.SELDAZO.Common.Helpers;
    using Jalnora.SELDAZO.Common.Helpers.PopOver;
    using Jalnora.SELDAZO.ObjectDesigner;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
    using LanviRa.Resources;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.Architecture.Common.Descriptors;
    using Jalnora.Architecture.Common.Objects;
    using Jalnora.SELDAZO.Common.ExtendProperties;
    using Jalnora.SELDAZO.Common.Properties;
    using Jalnora.SELDAZO.ObjectDesigner.Types;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
    using Jalnora.Architecture.UI.Framework.Services;
    using System.Linq;

    [NodeDefinitionAttribute("FreeStyleGrid", false,  "LanviRa.Resources.Icons, FreeStyleGrid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
    public class FreeStyleGridNode : BaseGridNode
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FreeStyleGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
        : base(parent, formDesignerPart)
        {
        }

        /// <summary>
        /// The first ActionsNode child of this grid, or null when there is none.
        /// </summary>
        public override ActionsNode IWebFormActionsContainer
        {
            get { return GetChildByType<ActionsNode>(); }
        }

        /// <summary>
        /// Free-style grids emit no standard actions subroutine, so StandardActionSubroutineCode
        /// below has no code to supply and returns null.
        /// </summary>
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
            get
            {
                // A null or empty InternalName falls back to the base caption, so the designer
                // never shows a blank caption.
                if (string.IsNullOrEmpty(InternalName))
                    return (string)base.InternalCaption;
                return (string)InternalName;
            }
        }


        [DefaultValue("FreeStyleGrid_WPB")]
        [Category("Appearance")]
        [Description("Class")]
        [NodePropertyDefinitionAttribute]
        [BaseClassType(BaseClassTypesEnum.List_BCT)]
        [BaseDesignerNodeVisibleResolverAttribute("Scroll")]
        public override ClassType Theme
        {
            // The getter resolves the class through GetClassType by the "Theme" property name, and
            // the setter stores under that same key, so both sides stay in step.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (ClassType)GetClassType(this, "Theme"); }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetPropertyValue("Theme", value); }
        }

        public override IContentPageProperties GetContentPageProperties()
        {
            // Content-page settings such as columns and paging live on the free-style section. The
            // result is null when the grid has no such child.
            return this.GetChildByType<FreeStyleSectionNode>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
        {
            // Builds a grid-rendered selection summary with one field per grid item. For example,
            // a grid named "Products" with items A and B yields "Products_SelectionSummary" with
            // two fields whose GridFieldName values are A and B.
            var headerNode = new SelectionSummaryNode(this, this.FormDesignerPart);
            headerNode.CandidateInternalName = InternalName + "_SelectionSummary";
            // The candidate name must be set first, because SetNewInternalName settles the final
            // name from it.
            this.FormDesignerPart.SetNewInternalName(headerNode);
            headerNode.GridSummaryRender = SelectionSummaryNode.GridSummaryRender_Enum.Grid;

            foreach (IGridItem item in GridItems)
            {
                var summaryItem = new SelectionSummaryFieldNode(headerNode, this.FormDesignerPart);
                summaryItem.GridFieldName = item.InternalName;
                headerNode.Children.Add(summaryItem);
            }
            return headerNode;
        }

        internal override BaseCollection<IGridVariableNode> GridVariables
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Starts as an empty list so that a grid without a free-style section returns an
                // empty collection instead of failing in the loop.
                IEnumerable<BaseDesignerNode> variables = new List<BaseDesignerNode>();
                BaseCollection<IGridVariableNode> result = new BaseCollection<IGridVariableNode>();

                var freeStyleSectionNode = this.GetChildByType<FreeStyleSectionNode>();
                if (freeStyleSectionNode != null)
                    variables = freeStyleSectionNode.SelectElements<VariableNode>(".//Variable");

                foreach (VariableNode variable in variables)
                {
                    // Keeps a variable only when no Grid encloses it and the last FreeStyleGrid
                    // ancestor returned is this node. This stops a variable from being counted by
                    // both this grid and a nested grid. The section is a child of this grid, so
                    // the ancestor sequence holds at least this node and Last() has something to
                    // return.
                    if (variable.SelectSingleElement("ancestor::Grid") == null
                        && variable.SelectElements<FreeStyleGridNode>("ancestor::FreeStyleGrid").Last() == this)
                        result.Add(variable);
                }

                return result;
            }
        }

        /// <summary>
        /// Same selection rule as GridVariables, applied to SDT variables found anywhere under the
        /// free-style section.
        /// </summary>
        internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                IEnumerable<BaseDesignerNode> sdtVariables = new List<BaseDesignerNode>();
                BaseCollection<IGridSDTVariableNode> result = new BaseCollection<IGridSDTVariableNode>();
                
                var freeStyleSectionNode = this.GetChildByType<FreeStyleSectionNode>();
                if (freeStyleSectionNode != null)
                    sdtVariables = freeStyleSectionNode.SelectElements<SDTVariableNode>(".//SDTVariable");

                foreach (SDTVariableNode sdtVariable in sdtVariables)
                {
                    if (sdtVariable.SelectSingleElement("ancestor::Grid") == null
                        && sdtVariable.SelectElements<FreeStyleGridNode>("ancestor::FreeStyleGrid").Last() == this)
                        result.Add(sdtVariable);
                }

                return result;
            }
        }

     

        /// <summary>
        /// Same selection rule as GridVariables, applied to attributes under the free-style
        /// section.
        /// </summary>
        internal override BaseCollection<IGridAttributeNode> GridAttributes
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                IEnumerable<BaseDesignerNode> attributes = new List<BaseDesignerNode>();
                BaseCollection<IGridAttributeNode> result = new BaseCollection<IGridAttributeNode>();

                var freeStyleSectionNode = this.GetChildByType<FreeStyleSectionNode>();
                if (freeStyleSectionNode != null)
                    attributes = freeStyleSectionNode.SelectElements<AttributeNode>(".//Attribute");

                foreach (AttributeNode attribute in attributes)
                {
                    if (attribute.SelectSingleElement("ancestor::Grid") == null
                        && attribute.SelectElements<FreeStyleGridNode>("ancestor::FreeStyleGrid").Last() == this)
                        result.Add(attribute);
                }
                return result;
            }
        }

        /// <summary>
        /// Collects the in-row actions and action groups whose GetGridIfIsInRowGridAction is this
        /// grid. An action inside a group is skipped, because the group is collected on its own and
        /// stands for it.
        /// </summary>
        internal override BaseCollection<IInitialize> InGridActions
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                BaseCollection<IInitialize> actions = new BaseCollection<IInitialize>();
                var freestyleSection = this.GetChildByType<FreeStyleSectionNode>();
                if (freestyleSection != null)
                {
                    var actionGroupAndActions = freestyleSection.SelectElements<IInitialize>(".//Action | .//ActionGroup");
                    foreach (IInitialize item in actionGroupAndActions)
                    {
                        // The query selects only Action and ActionGroup elements, so anything that
                        // is not an ActionNode is handled as an ActionGroupNode.
                        if (item is ActionNode)
                        {
                            if (!(item.IParent is ActionGroupNode))
                            {
                                ActionNode action = item as ActionNode;
                                if (this == action.GetGridIfIsInRowGridAction)
                                    actions.Add(item);
                            }
                        }
                        else
                        {
                            ActionGroupNode actionGroup = item as ActionGroupNode;
                            if (this == actionGroup.GetGridIfIsInRowGridAction)
                                actions.Add(item);
                        }
                    }
                }
                return actions;
            }
        }

        /// <summary>
        /// Free-style grids offer no in-grid order selection.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override bool HandlesOrderSelectionInGrid()
        {
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void AppendSpecificLoadCode(StringBuilder sb)
        {
            // do nothing
        }

        /// <summary>
        /// For each grid variable, emits visibility initialization, then free-style refresh code
        /// for each grid attribute. The casts assume GridVariables and GridAttributes hold
        /// VariableNode and AttributeNode instances.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
        {
            foreach (VariableNode var in this.GridVariables)
                var.AppendVisibilityInitializationCode(sb);
            foreach (AttributeNode att in this.GridAttributes)
                att.AppendFreeStyleRefreshCode(sb);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void GenerateDeprecatedCheckAllCode(StringBuilder sb)
        {
            // Do nothing
        }

        /// <summary>
        /// Free-style grids offer no runtime column selection, so no markup is produced.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override string getRuntimeColumnSelectionWebForm(WebFormPart webFormPart)
        {
            return string.Empty;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override string GridWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
        {
            // Produces the table-based markup. The grid control wraps a single row. When row
            // selection applies, that row has a left cell for the ItemSelected variable and a
            // second cell for the content; otherwise it has one content cell.
            StringBuilder sb = new StringBuilder();
            Dictionary<string, object> props;
            bool addCheckVariable;
            GetPropertiesForGridControl(out props, out addCheckVariable);
            FreeStyleSectionNode freeStyle = this.GetChildByType<FreeStyleSectionNode>();

            // Reads freeStyle.Columns directly, so this path needs the FreeStyleSectionNode child
            // to exist.
            sb.Append(WebForm.BeginFreeStyleGrid((string)this.GetControlNameFromId("Grid"),
                                                        this.Theme != null ? this.Theme.ToString() : string.Empty,
                                                        maxRows,
                                                        freeStyle.Columns,
                                                        conditions,
                                                        orders,
                                                        1,
                                                        0,
                                                        props
                                                    ));

            if (addCheckVariable)
            {
                sb.Append("<TR><TD align=\"left\" valign=\"top\" >");
                sb.Append(WebForm.Variable(this.GetVariableNameFromId("ItemSelected")));
                sb.Append("</TD><TD>");
            }
            else
                sb.Append("<TR><TD>");
            // Section children are rendered in child order. Children that do not implement
            // IWebFormGenerator add nothing.
            foreach (BaseDesignerNode item in this.GetChildByType<FreeStyleSectionNode>().Children)
            {
                if (item is IWebFormGenerator)
                    sb.Append((item as IWebFormGenerator).GetWebForm(webFormPart));
            }
            sb.Append("</TD></TR>");
            
            sb.Append(WebForm.EndFreeStyleGrid());
            return sb.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void GetPropertiesForGridControl(out Dictionary<string, object> props, out bool addCheckVariable)
        {
            // Fills the property bag used by both rendering paths. Multiple-selection drag and
            // drop forces both AllowDrag and AllowDrop on; otherwise each follows its own flag.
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

            // The base table is named only for a grid with a base table whose base transaction is
            // set, using its fully qualified name in the current model.
            if (BaseTrn != null && GridType == GridType_Enum.WithBaseTable)
            {
                props.Add("ControlBaseTable", BaseTrn.GetFullQualifiedName(this.FormDesignerPart.Model));
            }

            if (GridType == GridType_Enum.SDTGrid)
            {
                // An SDT grid binds to the collection returned by GetSDTCollection.
                props.Add("collection", GetSDTCollection());
            }

            // Tells the caller whether to render the ItemSelected checkbox cell.
            addCheckVariable = ShouldIncludeRowSelection();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override string GetRuntimeColumnSelectionAbstractWebForm(WebFormPart webFormPart)
        {
            // Do nothing
            return string.Empty;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
        {
            // Produces the responsive layout. The nesting is Grid > FreeStyleContainerTable > one
            // row holding an optional checkbox cell and a content cell with a responsive table,
            // plus an optional pop-over row.
            StringBuilder sb = new StringBuilder();
            Dictionary<string, object> props;
            bool addCheckVariable;
            
            GetPropertiesForGridControl(out props, out addCheckVariable);

            FreeStyleSectionNode freeStyle = this.GetChildByType<FreeStyleSectionNode>();

            // Uses the indexer rather than Add, so a key already set by
            // GetPropertiesForGridControl is overwritten instead of throwing a duplicate-key
            // exception.
            props["RenderingMode"] = "Responsive";
            props["MaxCols"] = freeStyle.Columns;
            // Gives the per-breakpoint column counts, from extra small to large, taken from the
            // section alongside the MaxCols value.
            props["multi_columns_xs"] = freeStyle.ColumnsExtraSmall;
            props["multi_columns_sm"] = freeStyle.ColumnsSmall;
            props["multi_columns_md"] = freeStyle.ColumnsMedium;
            props["multi_columns_lg"] = freeStyle.ColumnsLarge;

            ContentPagePropertiesBasicFunctions.AddPagingModeProperties(this, props);

            // The uniqueness property is considered only for grids with a base table.
            if (GridType == GridType_Enum.WithBaseTable)
                UniqueHelper.AddUniquePropertyIfNeeded(Unique, props);

            sb.Append(WebLayoutHelper.BeginGrid((string)this.GetControlNameFromId("Grid"),
                                                        this.Theme != null ? this.Theme.ToString() : string.Empty,
                                                        maxRows,
                                                        conditions,
                                                        orders,
                                                        props));
            {
                sb.Append(WebLayoutHelper.BeginTable((string)this.GetControlNameFromId("FreeStyleContainerTable"), "LanviRaTable_FullWidth"));
                {
                    sb.Append(WebLayoutHelper.BeginTableRow());
                    {
                        if (addCheckVariable)
                        {
                            // The checkbox cell takes its class from the web panel designer
                            // settings. Its label is hidden with labelPosition "None" so that only
                            // the box is shown.
                            WebPanelDesignerSettings formSettings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

                            Dictionary<string, object> variableProps = new Dictionary<string, object>();
                            variableProps["labelPosition"] = "None";

                            sb.Append(WebLayoutHelper.BeginTableCell("", formSettings.CheckBoxCellFreeStyleClass));
                            sb.Append(WebLayoutHelper.Variable((string)this.GetVariableNameFromId("ItemSelected"), null, null, null, variableProps));
                            sb.Append(WebLayoutHelper.EndTableCell());
                        }

                        sb.Append(WebLayoutHelper.BeginTableCell());
                        {
                            sb.Append(WebLayoutHelper.BeginResponsiveTable(null, (string)this.GetControlNameFromId("MainFreeStyleResponsiveTable"), null));
                            // Each child that implements IAbstractWebFormGenerator gets its own
                            // row and cell in the responsive table. Other children are skipped.
                            foreach (BaseDesignerNode item in this.GetChildByType<FreeStyleSectionNode>().Children)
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
                            sb.Append(WebLayoutHelper.EndResponsiveTable());
                        }
                        sb.Append(WebLayoutHelper.EndTableCell());
                    }
                    sb.Append(WebLayoutHelper.EndTableRow());

                    // Pop-over controls go into an extra row whose section uses the
                    // "LanviRaTable_Invisible" class.
                    if (PopOverHelper.ShouldGeneratePopOverControls(this))
                    {
                        sb.Append(WebLayoutHelper.BeginTableRow());
                        {
                            sb.Append(WebLayoutHelper.BeginTableCell("", ""));
                            {
                                sb.AppendLine(WebLayoutHelper.BeginSection("PopOverControlsContainer", "LanviRaTable_Invisible"));
                                sb.Append(PopOverHelper.GetAbstractPopOverControls(this, FormDesignerPart.Model));
                                sb.AppendLine(WebLayoutHelper.EndSection());
                            }
                            sb.Append(WebLayoutHelper.EndTableCell());
                        }
                        sb.Append(WebLayoutHelper.EndTableRow());
                    }
                }
                sb.Append(WebLayoutHelper.EndTable());
            }
            sb.Append(WebLayoutHelper.EndGrid());

            return sb.ToString();
        }

        /// <summary>
        /// Free-style grids never use the newer check-all generation.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool ShouldGenerateNewCheckAll()
        {
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void LoadComboActions(StringBuilder sb)
        {
            // Only action groups among the in-row actions receive Load initialization. Plain
            // actions are skipped here.
            foreach (IInitialize action in InGridActions.Where(n => n is ActionGroupNode))
            {
                sb.Append(action.Initialize(string.Empty, Event_Type.Load, null)); // no account for idx
            }
        }


        /// <summary>
        /// Lazily yields the grid variables that are selected keys or are shown in the selected
        /// grid. GridVariables is rebuilt each time enumeration starts.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
        {
            foreach (IGridVariableNode selectedKey in this.GridVariables)
            {
                if (selectedKey.IsSelectedKey() || selectedKey.ShouldShowInSelectedGrid())
                    yield return selectedKey;
            }
        }

        internal override bool NeedGenerateGridKey
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // A nested grid never generates its own key. Otherwise ForceMultirow wins, then
                // any conditional-confirm action that belongs to this grid, and finally
                // ShouldGenerateNewRowSelection decides.
                if (this.IsNestedGrid)
                    return false;

                if (this.ForceMultirow)
                    return true;

                // Searches every descendant of this grid, not only the section, so
                // PertainsToThisFreestyle has to drop actions that belong to an inner Grid or a
                // nested free-style grid.
                IEnumerable<ActionNode> actions = SelectElements<ActionNode>(
                    ".//Action[@Confirm = \"Conditional\"]");
                
                foreach (ActionNode action in actions)
                {
                    if (!this.PertainsToThisFreestyle(action))
                        continue;

                    // Should generate key if at leat one of the actions requires a key
                    return true;
                }

                return ShouldGenerateNewRowSelection();
            }
        }

        /// <summary>
        /// Applies the same ownership test as the grid variable collections: no enclosing Grid, and
        /// this node as the last FreeStyleGrid ancestor returned.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool PertainsToThisFreestyle(BaseDesignerNode node)
        {
            if (node.SelectSingleElement("ancestor::Grid") == null
                && node.SelectElements<FreeStyleGridNode>("ancestor::FreeStyleGrid").Last() == this)
                return true;
            return false;
        }
    }
}
