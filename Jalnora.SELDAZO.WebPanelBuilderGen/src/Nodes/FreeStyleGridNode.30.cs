/*
 * Builds the designer node for a free-style grid. It reports which variables, SDT variables,
 * attributes and in-row actions belong to this grid, and it writes both the classic web form and
 * the responsive abstract layout for the grid. Both form writers first call
 * GetPropertiesForGridControl to get a shared property dictionary and a row-selection flag. They
 * then wrap the output of each child of the FreeStyleSectionNode child in grid markup. Refresh,
 * combo loading and grid-key decisions all use the same membership rule: a node belongs to this
 * grid when it has no Grid ancestor and this grid is the last entry among its FreeStyleGrid
 * ancestors.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using System.Text;
using System.Linq;
using System.Runtime.CompilerServices;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Genexus.Common.Parts;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The element name "FreeStyleGrid" registered here is the same name that the
    /// ancestor::FreeStyleGrid queries further down search for. InternalName is shown in the
    /// designer as "Name" and is also used as the caption property.
    /// </summary>
    [NodeDefinition("FreeStyleGrid", false, "LanviRa.Resources.Icons, FreeStyleGrid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true,
        InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
    public class FreeStyleGridNode : BaseGridNode, INodeGetDefaultValue, INodeIsVisibleProperty
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FreeStyleGridNode"/> class.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <param name="formDesignerPart">The form designer part.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FreeStyleGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
            : base(parent, formDesignerPart)
        {

        }



        /// <summary>
        /// Actions for this grid come from its own ActionsNode child, found by type among its
        /// children.
        /// </summary>
        public override ActionsNode IWebFormActionsContainer
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return GetChildByType<ActionsNode>();
            }
        }

        /// <summary>
        /// Returning false means no standard actions subroutine is generated for a free-style grid,
        /// so StandardActionSubroutineCode returning null has nothing to feed.
        /// </summary>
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

        #region Node Properties
        
        public override string InternalCaption
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Falls back to the base caption when no internal name has been set, so the
                // designer never shows an empty caption.
                if (string.IsNullOrEmpty(InternalName))
                    return base.InternalCaption;
                else
                    return InternalName;
            }
        }

        /// <summary>
        /// Gets or sets the Freestyle theme class.
        /// </summary>
        [NodePropertyDefinition]
        [Description("Class")]
        [BaseDesignerNodeVisibleResolver("Scroll")]
        [Category("Appearance")]
        [BaseClassType(BaseClassTypesEnum.FreeStyleGridClass_Tag)]
        [DefaultValue("FreeStyleGrid_WPB")]
        public override ClassType Theme
        {
            // Reads through GetClassType under the property name "Theme"; the setter stores under
            // the same name, so the two must stay in step. When nothing is set, the declared
            // default class is FreeStyleGrid_WPB.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (ClassType)GetClassType(this, "Theme"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("Theme", value); }
        }

        #endregion



        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            // Passes straight to the base grid node, so this grid adds no defaults of its own.
            return base.GetDefaultValue(propertyName, properties, out value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Passes straight to the base grid node, so property visibility matches other grids
            // apart from the Scroll resolver on Theme.
            return base.IsVisibleProperty(propertyName, propertyBag);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override IContentPageProperties GetContentPageProperties()
        {
            // Paging and content-page settings live on the FreeStyleSectionNode child; the as cast
            // yields null if that child is missing or does not implement the interface.
            return GetChildByType<FreeStyleSectionNode>() as IContentPageProperties;
        }

        #region Selection Summary handling
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
        {
            // Builds a grid-style selection summary with one field per grid item, each linked back
            // by the item's InternalName.
            SelectionSummaryNode summaryNode = new SelectionSummaryNode(this, FormDesignerPart);
            // For a grid named Grid1 the candidate name is Grid1_SelectionSummary;
            // SetNewInternalName then settles the final name on the design part.
            summaryNode.CandidateInternalName = InternalName + "_SelectionSummary";
            FormDesignerPart.SetNewInternalName(summaryNode);
            summaryNode.GridSummaryRender = SelectionSummaryNode.GridSummaryRender_Enum.Grid;
            foreach (IGridItem gridItem in GridItems)
            {
                SelectionSummaryFieldNode summaryFieldNode = new SelectionSummaryFieldNode(summaryNode, FormDesignerPart);
                summaryFieldNode.GridFieldName = gridItem.InternalName;
                summaryNode.Children.Add(summaryFieldNode);
            }
            return summaryNode;
        }
        #endregion

        #region Grid Members
        /// <summary>
        /// Variables used in Grid
        /// </summary>
        internal override BaseCollection<IGridVariableNode> GridVariables
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Starts from an empty list so the loop below simply runs zero times when there is
                // no free-style section.
                IEnumerable<BaseDesignerNode> variables = new List<BaseDesignerNode>();
                BaseCollection<IGridVariableNode> gridVariables = new BaseCollection<IGridVariableNode>();
                FreeStyleSectionNode contentPage = GetChildByType<FreeStyleSectionNode>();
                if (contentPage != null)
                    variables = contentPage.SelectElements(".//Variable");
                foreach (VariableNode variable in variables)
                {
                    
                    // Variables inside a regular Grid belong to that grid, so they are left out
                    // here.
                    if (variable.SelectSingleElement("ancestor::Grid") == null)
                    {
                        IBaseCollection<BaseDesignerNode> ancestorGrids = variable.SelectElements("ancestor::FreeStyleGrid");
                        // When free-style grids are nested, a variable has several FreeStyleGrid
                        // ancestors; it is kept only by the grid that appears last in that list,
                        // so no variable is counted by two free-style grids.
                        if (ancestorGrids[ancestorGrids.Count - 1] == this)
                            gridVariables.Add(variable);
                    }
                }
                return gridVariables;
            }
        }

        /// <summary>
        /// SDT Variables used in Freestyle Grid
        /// </summary>
        internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                IEnumerable<BaseDesignerNode> variables = new List<BaseDesignerNode>();
                BaseCollection<IGridSDTVariableNode> gridSDTVariables = new BaseCollection<IGridSDTVariableNode>();
                FreeStyleSectionNode contentPage = GetChildByType<FreeStyleSectionNode>();
                if (contentPage != null)
                    variables = contentPage.SelectElements(".//SDTVariable");
                foreach (SDTVariableNode variable in variables)
                {
                    // Same ownership filter as GridVariables, applied to SDTVariable elements.
                    if (variable.SelectSingleElement("ancestor::Grid") == null)
                    {
                        IBaseCollection<BaseDesignerNode> ancestorGrids = variable.SelectElements("ancestor::FreeStyleGrid");
                        if (ancestorGrids[ancestorGrids.Count - 1] == this)
                            gridSDTVariables.Add(variable);
                    }
                }
                return gridSDTVariables;
            }
        }


        /// <summary>
        /// Attributes used in Freestyle Grid
        /// </summary>
        internal override BaseCollection<IGridAttributeNode> GridAttributes
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                IEnumerable<BaseDesignerNode> attributes = new List<BaseDesignerNode>();
                BaseCollection<IGridAttributeNode> gridAttributes = new BaseCollection<IGridAttributeNode>();
                FreeStyleSectionNode contentPage = GetChildByType<FreeStyleSectionNode>();
                if (contentPage != null)
                    attributes = contentPage.SelectElements(".//Attribute");
                foreach (AttributeNode attribute in attributes)
                {
                    
                    // Same ownership filter as GridVariables, applied to Attribute elements.
                    if (attribute.SelectSingleElement("ancestor::Grid") == null)
                    {
                        IBaseCollection<BaseDesignerNode> ancestorGrids = attribute.SelectElements("ancestor::FreeStyleGrid");
                        if (ancestorGrids[ancestorGrids.Count - 1] == this)
                            gridAttributes.Add(attribute);
                    }
                }
                return gridAttributes;
            }
        }

        /// <summary>
        /// Initializable nodes of the in grid actions
        /// </summary>
        internal override BaseCollection<IInitialize> InGridActions
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                BaseCollection<IInitialize> initializeNodes = new BaseCollection<IInitialize>();
                FreeStyleSectionNode contentPageNode = GetChildByType<FreeStyleSectionNode>();
                if (contentPageNode != null)
                {
                    // A single query collects both actions and combos under the section; each
                    // result is then checked against this grid through GetGridIfIsInRowGridAction.
                    foreach (IInitialize initializeNode in contentPageNode.SelectElements(".//Action | .//Combo"))
                    {
                        if (initializeNode is ActionNode)
                        {
                            // An action whose parent is a combo is skipped, because the combo
                            // itself is collected in the else branch and initializes its own
                            // actions.
                            if (!(initializeNode.IParent is ComboNode))
                            {
                                var actionNode = initializeNode as ActionNode;
                                if (this == actionNode.GetGridIfIsInRowGridAction)
                                    initializeNodes.Add(initializeNode);
                            }
                        }
                        else
                        {
                            // Any result that is not an ActionNode is treated as a ComboNode,
                            // which relies on the query returning only Action and Combo elements.
                            var comboNode = initializeNode as ComboNode;
                            if (this == comboNode.GetGridIfIsInRowGridAction)
                                initializeNodes.Add(initializeNode);
                        }
                    }
                }
                return initializeNodes;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override bool HandlesOrderSelectionInGrid()
        {
            // A free-style grid does not offer order selection inside the grid.
            return false;
        }

        /// <summary>
        /// Left empty on purpose: a free-style grid emits no grid-specific load code.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void AppendSpecificLoadCode(StringBuilder sb)
        {

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
        {
            // On refresh, each owned variable emits its visibility initialization and each owned
            // attribute emits free-style refresh code; SDT variables get nothing here. The casts
            // assume the concrete VariableNode and AttributeNode types.
            foreach (IGridVariableNode gridVariableNode in GridVariables)
                (gridVariableNode as VariableNode).AppendVisibilityInitializationCode(sb);
            foreach (IGridAttributeNode gridAttributeNode in GridAttributes)
                (gridAttributeNode as AttributeNode).AppendFreeStyleRefreshCode(sb);
        }

        /// <summary>
        /// Left empty: free-style grids emit no deprecated check-all code.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void GenerateDeprecatedCheckAllCode(StringBuilder sb)
        {

        }

        #endregion

        #region IWebFormGenerator Members

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override string getRuntimeColumnSelectionWebForm(WebFormPart webFormPart)
        {
            // A free-style grid has no runtime column selection, so no markup is written for it.
            return string.Empty;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override string GridWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
        {
            StringBuilder str_builder2 = new StringBuilder();
            Dictionary<string, object> dataProviderProperties;
            bool checkVariablesNeeded;
            // Must run before BeginFreeStyleGrid, because the dictionary it fills is passed in and
            // the flag decides the row layout below.
            GetPropertiesForGridControl(out dataProviderProperties, out checkVariablesNeeded);
            FreeStyleSectionNode freeStyleSection = GetChildByType<FreeStyleSectionNode>();
            // A null Theme becomes an empty class name. The column count comes from the free-style
            // section, so that child is expected to exist.
            str_builder2.Append(WebForm.BeginFreeStyleGrid(GetControlNameFromId("Grid"),
                                                            Theme != null ? Theme.ToString() : string.Empty,
                                                            maxRows,
                                                            freeStyleSection.Columns,
                                                            conditions, orders,
                                                            1,
                                                            0,
                                                            dataProviderProperties));
            // With row selection on, the row gets a leading cell holding the ItemSelected checkbox
            // variable before the content cell; otherwise there is a single content cell.
            if (checkVariablesNeeded)
            {
                str_builder2.Append("<TR><TD align=\"left\" valign=\"top\" >");
                str_builder2.Append(WebForm.Variable(GetVariableNameFromId("ItemSelected")));
                str_builder2.Append("</TD><TD>");
            }
            else
            {
                str_builder2.Append("<TR><TD>");
            }

            // Children that cannot produce a web form are skipped, so only generator nodes add
            // markup.
            foreach (var node in GetChildByType<FreeStyleSectionNode>().Children)
            {
                if (node is IWebFormGenerator)
                    str_builder2.Append((node as IWebFormGenerator).GetWebForm(webFormPart));
            }
            // Closes the row and cell opened by either branch above.
            str_builder2.Append("</TD></TR>");
            str_builder2.Append(WebForm.EndFreeStyleGrid());

            return str_builder2.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void GetPropertiesForGridControl(out Dictionary<string, object> props, out bool addCheckVariable)
        {
            props = new Dictionary<string, object>();
            // Multiple-selection drag and drop turns on both AllowDrag and AllowDrop; otherwise
            // each flag is added only when its own property is true.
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
            // ControlBaseTable is set only for base-table grids that have a base transaction,
            // using that transaction's fully qualified name in the model.
            if (BaseTrn != null && GridType == BaseGridNode.GridType_Enum.WithBaseTable)
                props.Add("ControlBaseTable", BaseTrn.GetFullQualifiedName(FormDesignerPart.Model));
            // An SDT grid binds to the collection returned by GetSDTCollection.
            if (GridType == BaseGridNode.GridType_Enum.SDTGrid)
                props.Add("collection", GetSDTCollection());
            // This flag drives the extra ItemSelected checkbox cell in both the classic and the
            // abstract forms.
            addCheckVariable = ShouldIncludeRowSelection();
        }

        #endregion

        #region Freestyle grid abstract generation
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override string GetRuntimeColumnSelectionAbstractWebForm(WebFormPart webFormPart)
        {
            // As in the classic form, no runtime column selection is generated.
            return string.Empty;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
        {
            StringBuilder sb = new StringBuilder();
            Dictionary<string, object> props;
            bool addCheckVariable;
            GetPropertiesForGridControl(out props, out addCheckVariable);
            FreeStyleSectionNode fsSectionNode = GetChildByType<FreeStyleSectionNode>();
            // The indexer overwrites any existing keys instead of throwing on duplicates. Column
            // counts per screen size come from the free-style section.
            props["RenderingMode"] = "Responsive";
            props["MaxCols"] = fsSectionNode.Columns;
            props["multi_columns_xs"] = fsSectionNode.ColumnsExtraSmall;
            props["multi_columns_sm"] = fsSectionNode.ColumnsSmall;
            props["multi_columns_md"] = fsSectionNode.ColumnsMedium;
            props["multi_columns_lg"] = fsSectionNode.ColumnsLarge;
            // Paging settings are merged into the same dictionary before BeginGrid reads it, so
            // they must be added before that call.
            ContentPagePropertiesBasicFunctions.AddPagingModeProperties(this, props);

            sb.Append(WebLayoutHelper.BeginGrid(GetControlNameFromId("Grid"), Theme != null ? Theme.ToString() : string.Empty, maxRows, conditions, orders, props));
            // A full-width container table holds an optional checkbox cell and one content cell in
            // a single row.
            sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("FreeStyleContainerTable"), "LanviRaTable_FullWidth"));
            sb.Append(WebLayoutHelper.BeginTableRow());
            if (addCheckVariable)
            {
                // The checkbox cell takes its CSS class from the designer settings, and the label
                // is hidden by setting labelPosition to None.
                WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                Dictionary<string, object> labelProperties = new Dictionary<string, object>();
                labelProperties["labelPosition"] = "None";
                sb.Append(WebLayoutHelper.BeginTableCell("", settings.CheckBoxCellFreeStyleClass));
                sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId("ItemSelected"), null, null, null, labelProperties));
                sb.Append(WebLayoutHelper.EndTableCell());
            }
            //Open column
            sb.Append(WebLayoutHelper.BeginTableCell());
            sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("MainFreeStyleResponsiveTable"), null));
            // Each child that can generate an abstract form gets its own row and cell in the
            // responsive table, which stacks the children vertically.
            foreach (BaseDesignerNode node in GetChildByType<FreeStyleSectionNode>().Children)
            {
                // Skips children that produce no abstract form, so they leave no empty rows.
                if (!(node is IAbstractWebFormGenerator))
                    continue;
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());
                sb.Append(((IAbstractWebFormGenerator)node).GetAbstractWebForm(webFormPart));
                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.EndTableRow());
            }
            sb.Append(WebLayoutHelper.EndResponsiveTable());
            //Close column
            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());

            // Popover controls go in an extra row after the content row, inside an invisible
            // section, before the container table is closed.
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

            //Close table
            sb.Append(WebLayoutHelper.EndTable());
            sb.Append(WebLayoutHelper.EndGrid());

            return sb.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool ShouldGenerateNewCheckAll()
        {
            // The newer check-all generation is turned off for free-style grids.
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void LoadComboActions(StringBuilder sb)
        {
            // Only combos from InGridActions are initialized at Load, with an empty prefix and no
            // further argument.
            foreach (var combo in InGridActions.Where(n => n is ComboNode))
                sb.Append(combo.Initialize(string.Empty, Event_Type.Load, null));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
        {
            // The iterator is lazy, so GridVariables is rebuilt each time the result is
            // enumerated. It yields a variable that is a selected key or is shown in the selected
            // grid.
            foreach (IGridVariableNode gridVariable in GridVariables)
            {
                if (gridVariable.IsSelectedKey() || gridVariable.ShouldShowInSelectedGrid())
                    yield return gridVariable;
            }
        }

        internal override bool NeedGenerateGridKey
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // The nested check runs first, so a nested grid never generates a key, even when
                // ForceMultirow is set.
                if (IsNestedGrid)
                    return false;
                if (ForceMultirow)
                    return true;
                // The query starts at this node, so it finds conditional-confirm actions anywhere
                // below it; PertainsToThisFreestyle drops those owned by inner grids.
                IEnumerable<BaseDesignerNode> confirmActionNodes = SelectElements(".//Action[@Confirm = \"Conditional\"]");
                foreach (ActionNode actionNode in confirmActionNodes)
                {
                    if (PertainsToThisFreestyle(actionNode))
                        return true;
                }
                // With no forced multirow and no owned conditional action, the result depends only
                // on whether the new row selection is generated.
                return ShouldGenerateNewRowSelection();
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool PertainsToThisFreestyle(BaseDesignerNode node)
        {
            // This is the same ownership rule the collection getters apply inline: there must be
            // no Grid ancestor, and this grid must be last in the FreeStyleGrid ancestor list.
            if (node.SelectSingleElement("ancestor::Grid") == null)
            {
                IBaseCollection<BaseDesignerNode> ancestorGrids = node.SelectElements("ancestor::FreeStyleGrid");
                if (ancestorGrids[ancestorGrids.Count - 1] == this)
                    return true;
            }
            return false;
        }
        #endregion
    }
}
