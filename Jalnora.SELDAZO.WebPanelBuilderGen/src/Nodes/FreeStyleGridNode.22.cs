/*
 * Models a free-style grid in a web panel designer and generates its markup: GridWebForm emits the
 * table-based form, and GetGridAbstractWebForm emits the responsive layout form. Both generators
 * take drag-and-drop, base table and collection settings from GetPropertiesForGridControl, then
 * render the children of the single FreeStyleSectionNode. The collection properties search that
 * section's subtree. They keep only nodes with no Grid ancestor whose last FreeStyleGrid ancestor
 * from SelectElements is this node, so nested grids keep their own items. Several base hooks are
 * overridden to return false, null or empty, which turns off standard action subroutines, column
 * selection, order selection and the new check-all.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Text;
    using Artech.Architecture.Common.Objects;
    using Artech.Common.Collections;
    using Artech.Common.Properties;
    using Artech.Genexus.Common;
    using Artech.Genexus.Common.CustomTypes;
    using Artech.Genexus.Common.Helpers;
    using Artech.Genexus.Common.Objects;
    using Artech.Genexus.Common.Parts;
    using Artech.Genexus.Common.Parts.SDT;
    using Artech.Genexus.Common.Properties;
    using Jalnora.SELDAZO.Common.Helpers;
    using Jalnora.SELDAZO.Common.Helpers.Brushes;
    using Jalnora.SELDAZO.Common.Helpers.Notifications;
    using Jalnora.SELDAZO.Common.Helpers.PopOver;
    using Jalnora.SELDAZO.ObjectDesigner;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.Parsers;
    using Jalnora.SELDAZO.ObjectDesigner.Types;
    using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

    [NodeDefinitionAttribute("FreeStyleGrid", false, "LanviRa.Resources.Icons, FreeStyleGrid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
    public class FreeStyleGridNode : BaseGridNode, INodeGetDefaultValue, INodeIsVisibleProperty
    {
        public FreeStyleGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
            : base(parent, formDesignerPart)
        {
        }

        public override ActionsNode IWebFormActionsContainer
        {
            // Actions in this grid's actions container are found as a direct child of type
            // ActionsNode.
            get { return GetChildByType<ActionsNode>(); }
        }

        public override bool GenerateStandardActionsSubroutine()
        {
            // Returning false means no standard actions subroutine is generated for this grid, so
            // StandardActionSubroutineCode has nothing to supply and returns null.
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
                // The designer caption is InternalName when it is set (for example "Orders" shows
                // as "Orders"); null or empty names fall back to the base caption.
                if (string.IsNullOrEmpty(InternalName))
                {
                    return (string)base.InternalCaption;
                }
                return (string)InternalName;
            }
        }

        #region Properties

        #region Category Appearance

        /// <summary>
        /// The class defaults to "FreeStyleGrid_WPB"; the getter resolves the stored value through
        /// GetClassType and the setter stores it under the same "Theme" key.
        /// </summary>
        [NodePropertyDefinition()]
        [DefaultValue("FreeStyleGrid_WPB"), Category("Appearance"), Description("Class"), BaseClassType(BaseClassTypesEnum.SameAsGridAndLayout), BaseDesignerNodeVisibleResolver("Scroll")]
        public override ClassType Theme
        {
            get { return GetClassType(this, "Theme"); }
            set { SetPropertyValue("Theme", value); }
        }

        #endregion // Category Appearance

        #endregion

        public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            // Defaults and property visibility are delegated to the base grid unchanged.
            return base.GetDefaultValue(propertyName, properties, out value);
        }

        public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            return base.IsVisibleProperty(propertyName, propertyBag);
        }

        public override IContentPageProperties GetContentPageProperties()
        {
            // Paging and other content page settings are read from the FreeStyleSectionNode child,
            // which GetGridAbstractWebForm also passes to AddPagingModeProperties.
            return GetChildByType<FreeStyleSectionNode>();
        }

        #region Grid nodes

        internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
        {
            // Builds a grid-rendered selection summary holding one field per grid item, in
            // GridItems order.
            SelectionSummaryNode selectionSummaryNode = new SelectionSummaryNode(this, FormDesignerPart);
            // The name is only a candidate (for example "Orders_SelectionSummary");
            // SetNewInternalName is called before the node is used.
            selectionSummaryNode.CandidateInternalName = InternalName + "_SelectionSummary";
            FormDesignerPart.SetNewInternalName(selectionSummaryNode);

            selectionSummaryNode.GridSummaryRender = SelectionSummaryNode.GridSummaryRender_Enum.Grid;

            foreach (IGridItem item in GridItems)
            {
                SelectionSummaryFieldNode field = new SelectionSummaryFieldNode(selectionSummaryNode, FormDesignerPart);
                (field).GridFieldName = item.InternalName;
                selectionSummaryNode.Children.Add(field);
            }

            return selectionSummaryNode;
        }

        internal override BaseCollection<IGridVariableNode> GridVariables
        {
            get
            {
                // Starting with an empty list means a grid without a FreeStyleSectionNode yields
                // an empty collection instead of failing.
                IEnumerable<BaseDesignerNode> nodes = new List<BaseDesignerNode>();
                BaseCollection<IGridVariableNode> variables = new BaseCollection<IGridVariableNode>();
                FreeStyleSectionNode horizontalBodyNode = GetChildByType<FreeStyleSectionNode>();

                if (horizontalBodyNode != null)
                    nodes = horizontalBodyNode.SelectElements(".//Variable");

                foreach (VariableNode node in nodes)
                {
                    // Variables inside a regular Grid, or whose last FreeStyleGrid ancestor is a
                    // nested free-style grid, belong to that grid and are skipped.
                    if (node.SelectSingleElement("ancestor::Grid") == null && node.SelectElements("ancestor::FreeStyleGrid").Last() == this)
                        variables.Add(node);
                }

                return variables;
            }
        }

        internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables
        {
            get
            {
                IEnumerable<BaseDesignerNode> nodes = new List<BaseDesignerNode>();
                BaseCollection<IGridSDTVariableNode> SDTvariables = new BaseCollection<IGridSDTVariableNode>();

                FreeStyleSectionNode horizontalBodyNode = GetChildByType<FreeStyleSectionNode>();

                if (horizontalBodyNode != null)
                    nodes = horizontalBodyNode.SelectElements(".//SDTVariable");

                foreach (SDTVariableNode node in nodes)
                {
                    // Same ownership filter as GridVariables, applied to SDT variables.
                    if (node.SelectSingleElement("ancestor::Grid") == null && node.SelectElements("ancestor::FreeStyleGrid").Last() == this)
                        SDTvariables.Add(node);
                }

                return SDTvariables;
            }
        }

        internal override BaseCollection<IGridAttributeNode> GridAttributes
        {
            get
            {
                IEnumerable<BaseDesignerNode> nodes = new List<BaseDesignerNode>();
                BaseCollection<IGridAttributeNode> attributes = new BaseCollection<IGridAttributeNode>();
                FreeStyleSectionNode horizontalBodyNode = GetChildByType<FreeStyleSectionNode>();
                if (horizontalBodyNode != null)
                {
                    nodes = horizontalBodyNode.SelectElements(".//Attribute");
                }

                foreach (AttributeNode node in nodes)
                {
                    // Same ownership filter as GridVariables, applied to attributes.
                    if (node.SelectSingleElement("ancestor::Grid") == null && node.SelectElements("ancestor::FreeStyleGrid").Last() == this)
                        attributes.Add(node);
                }

                return attributes;
            }
        }

        internal override BaseCollection<IInitialize> InGridActions
        {
            get
            {
                BaseCollection<IInitialize> actions = new BaseCollection<IInitialize>();
                FreeStyleSectionNode verticalBodyNode = GetChildByType<FreeStyleSectionNode>();
                if (verticalBodyNode != null)
                {
                    // Actions and action groups are gathered in one query; an action whose parent
                    // is an ActionGroupNode is skipped because its group is collected instead.
                    foreach (IInitialize set in verticalBodyNode.SelectElements(".//Action | .//ActionGroup"))
                    {
                        if (set is ActionNode)
                        {
                            if (!(set.IParent is ActionGroupNode))
                            {
                                ActionNode actionNode = set as ActionNode;
                                // An action is kept only when its in-row grid resolves to this
                                // node, so actions of nested grids stay with them.
                                if (this == actionNode.GetGridIfIsInRowGridAction)
                                    actions.Add(set);
                            }
                        }
                        else
                        {
                            ActionGroupNode actionGroupNode = set as ActionGroupNode;
                            if (this == actionGroupNode.GetGridIfIsInRowGridAction)
                                actions.Add(set);
                        }
                    }
                }

                return actions;
            }
        }

        internal override bool HandlesOrderSelectionInGrid()
        {
            return false;
        }

        /// <summary>
        /// Free-style grids add no grid-specific load code; GenerateDeprecatedCheckAllCode is
        /// likewise empty.
        /// </summary>
        internal override void AppendSpecificLoadCode(StringBuilder sb)
        {

        }

        internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
        {
            // Refresh code lists variable visibility initialization first, then attribute refresh
            // code; SDT variables add nothing here.
            foreach (VariableNode varNode in GridVariables)
                varNode.AppendVisibilityInitializationCode(sb);

            foreach (AttributeNode attrNode in GridAttributes)
                attrNode.AppendFreeStyleRefreshCode(sb);
        }

        internal override void GenerateDeprecatedCheckAllCode(StringBuilder sb)
        {
        }

        protected override string getRuntimeColumnSelectionWebForm(WebFormPart webFormPart)
        {
            // No runtime column selection markup is produced for free-style grids in either form
            // variant.
            return string.Empty;
        }

        protected override string GridWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
        {
            StringBuilder sb = new StringBuilder();

            Dictionary<string, object> props;
            bool addCheckVariable;
            GetPropertiesForGridControl(out props, out addCheckVariable);

            FreeStyleSectionNode freeStyleSectionNode = GetChildByType<FreeStyleSectionNode>();
            // The FreeStyleSectionNode child must exist here, since its Columns value is read
            // directly; Theme is passed as an empty string when unset.
            sb.Append(WebForm.BeginFreeStyleGrid((string)GetControlNameFromId("Grid"), Theme != null ? Theme.ToString() : string.Empty,
                maxRows, freeStyleSectionNode.Columns, conditions, orders, 1, 0, props));

            // With row selection the row holds two cells, the ItemSelected checkbox variable and
            // then the content; otherwise the content fills a single cell.
            if (addCheckVariable)
            {
                sb.Append("<TR><TD align=\"left\" valign=\"top\" >");
                sb.Append(WebForm.Variable((string)GetVariableNameFromId("ItemSelected")));
                sb.Append("</TD><TD>");
            }
            else
                sb.Append("<TR><TD>");

            foreach (BaseDesignerNode child in GetChildByType<FreeStyleSectionNode>().Children)
            {
                // Children that do not implement IWebFormGenerator produce no markup.
                if (child is IWebFormGenerator)
                    sb.Append(((IWebFormGenerator)child).GetWebForm(webFormPart));
            }

            sb.Append("</TD></TR>");

            sb.Append(WebForm.EndFreeStyleGrid());

            return sb.ToString();
        }

        private void GetPropertiesForGridControl(out Dictionary<string, object> props, out bool addCheckVariable)
        {
            props = new Dictionary<string, object>();
            // Multiple-selection drag and drop forces both AllowDrag and AllowDrop on, whatever
            // the individual flags say; otherwise each flag adds only its own entry. Each key is
            // added at most once, so Add cannot hit a duplicate.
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

            // The base table is named by its fully qualified name, and only for base-table grids
            // that have a BaseTrn.
            if (BaseTrn != null && GridType == GridType_Enum.WithBaseTable)
                props.Add("ControlBaseTable", BaseTrn.GetFullQualifiedName(FormDesignerPart.Model));

            if (GridType == GridType_Enum.SDTGrid)
                props.Add("collection", GetSDTCollection());

            // The row-selection flag is returned to the caller, which decides how to render the
            // checkbox cell.
            addCheckVariable = ShouldIncludeRowSelection();
        }

        protected override string GetRuntimeColumnSelectionAbstractWebForm(WebFormPart webFormPart)
        {
            return string.Empty;
        }

        protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
        {
            StringBuilder sb = new StringBuilder();

            // Properties are gathered first, and the responsive settings below are then set by
            // indexer, so they overwrite rather than duplicate keys.
            GetPropertiesForGridControl(out var props, out var addCheckVariable);

            FreeStyleSectionNode fsContentSectionNode = GetChildByType<FreeStyleSectionNode>();
            props["RenderingMode"] = "Responsive";
            // The maximum column count and the per-breakpoint column counts come from the content
            // section, which must exist for these reads.
            props["MaxCols"] = fsContentSectionNode.Columns;
            props["multi_columns_xs"] = fsContentSectionNode.ColumnsExtraSmall;
            props["multi_columns_sm"] = fsContentSectionNode.ColumnsSmall;
            props["multi_columns_md"] = fsContentSectionNode.ColumnsMedium;
            props["multi_columns_lg"] = fsContentSectionNode.ColumnsLarge;

            // Paging properties are added after the column settings and before the grid is opened,
            // so they reach BeginGrid.
            ContentPagePropertiesBasicFunctions.AddPagingModeProperties(this, props);

            // The unique-row property is considered only for base-table grids.
            if (GridType == GridType_Enum.WithBaseTable)
                Jalnora.SELDAZO.Common.ExtendProperties.UniqueHelper.AddUniquePropertyIfNeeded(Unique, props);

            // The markup nests grid, container table, row, cells and responsive table; every Begin
            // call below has a matching End in reverse order, and changing that order would break
            // the nesting.
            sb.Append(WebLayoutHelper.BeginGrid((string)GetControlNameFromId("Grid"), Theme != null ? Theme.ToString() : string.Empty, maxRows, conditions, orders, props));
            sb.Append(WebLayoutHelper.BeginTable((string)GetControlNameFromId("FreeStyleContainerTable"), "LanviRaTable_FullWidth"));
            sb.Append(WebLayoutHelper.BeginTableRow());

            if (addCheckVariable)
            {
                var settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                var variableProps = new Dictionary<string, object>();
                // The selection checkbox is rendered without a label inside the settings'
                // free-style checkbox cell class.
                variableProps["labelPosition"] = "None";

                sb.Append(WebLayoutHelper.BeginTableCell("", settings.CheckBoxCellFreeStyleClass));
                sb.Append(WebLayoutHelper.Variable((string)GetVariableNameFromId("ItemSelected"), null, null, null, variableProps));
                sb.Append(WebLayoutHelper.EndTableCell());
            }

            sb.Append(WebLayoutHelper.BeginTableCell());
            sb.Append(WebLayoutHelper.BeginResponsiveTable(null, (string)GetControlNameFromId("MainFreeStyleResponsiveTable"), null));

            foreach (BaseDesignerNode child in GetChildByType<FreeStyleSectionNode>().Children)
            {
                // Each abstract-form child gets its own row and cell in the responsive table;
                // other children are skipped.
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

            // Pop-over controls go in an extra row of the container table, wrapped in a section
            // with the invisible table class.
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

        public override bool ShouldGenerateNewCheckAll()
        {
            return false;
        }

        internal override void LoadComboActions(StringBuilder sb)
        {
            // Only action groups are initialized for the Load event, in InGridActions order;
            // single actions are not handled here.
            using (IEnumerator<IInitialize> actionsEnumerator = InGridActions.Where(n => n is ActionGroupNode).GetEnumerator())
            {
                while (actionsEnumerator.MoveNext())
                {
                    IInitialize currentAction = actionsEnumerator.Current;

                    sb.Append(currentAction.Initialize(string.Empty, Event_Type.Load));
                }
            }
        }

        internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
        {
            // Lazily yields grid variables that are selected keys or are shown in the selected
            // grid, in GridVariables order.
            foreach (IGridVariableNode n in GridVariables)
            {
                if (n.IsSelectedKey() || n.ShouldShowInSelectedGrid())
                    yield return n;
            }
        }

        #endregion // Grid nodes

        #region Private properties

        internal override bool NeedGenerateGridKey
        {
            get
            {
                // Checks run in a fixed order: a nested grid never needs a key, even with
                // ForceMultirow set; otherwise ForceMultirow, then conditional confirm actions,
                // then new row selection decide. For example, a non-nested grid with ForceMultirow
                // off and one conditional action owned by it returns true.
                if (IsNestedGrid)
                    return false;

                if (ForceMultirow)
                    return true;

                bool hasConditionalActionsOnCurrentGrid = false;

                // The query searches the whole subtree, nested grids included, so
                // PertainsToThisFreestyle filters the matches and the loop stops at the first
                // owned action.
                foreach (ActionNode item in SelectElements(".//Action[@Confirm = \"Conditional\"]"))
                {
                    if (PertainsToThisFreestyle(item))
                    {
                        hasConditionalActionsOnCurrentGrid = true;
                        break;
                    }
                }

                if (hasConditionalActionsOnCurrentGrid)
                    return true;

                return ShouldGenerateNewRowSelection();
            }
        }

        private bool PertainsToThisFreestyle(BaseDesignerNode node)
        {
            // Uses the same ownership rule as the collection properties: no Grid ancestor, and
            // this node as the last FreeStyleGrid ancestor.
            if (node.SelectSingleElement("ancestor::Grid") == null && node.SelectElements("ancestor::FreeStyleGrid").Last() == this)
                return true;

            return false;
        }


        #endregion // Private properties

    }
}
