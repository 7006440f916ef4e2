/*
 * Design-time node for a free-style grid, whose rows are laid out from a child
 * FreeStyleSectionNode instead of fixed columns. The GridVariables, GridSDTVariables and
 * GridAttributes properties query that section's descendants and keep only those with no Grid
 * ancestor whose last listed FreeStyleGrid ancestor is this node. InGridActions does the same
 * through each action's own grid lookup. Refresh code, combo-action loading, multirow key
 * decisions and selection summaries are built from these collections. GridWebForm and
 * GetGridAbstractWebForm both take drag/drop, base-table and SDT-collection properties from
 * GetPropertiesForGridControl, then wrap each child generator's output in a grid container.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.EventActions;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using System.Text;
using System.ComponentModel;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.Architecture.Common.Services;
using Jalnora.SELDAZO.Common.Nodes.ItemProperties;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Common.Collections;
using Jalnora.SELDAZO.Common.Helpers.PopOver;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Registers the node as "FreeStyleGrid", with its caption taken from InternalName and its
    /// children managed by the node itself.
    /// </summary>
    [NodeDefinition("FreeStyleGrid", false, "LanviRa.Resources.Icons, FreeStyleGrid",
        typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
    public class FreeStyleGridNode : BaseGridNode, INodeGetDefaultValue, INodeIsVisibleProperty
    {
        public FreeStyleGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
            : base(parent, formDesignerPart)
        {
        }

        /// <summary>
        /// Uses the ActionsNode child as the form's actions container.
        /// </summary>
        public override ActionsNode IWebFormActionsContainer
        {
            get { return GetChildByType<ActionsNode>(); }
        }
        /// <summary>
        /// No standard actions subroutine is requested, so StandardActionSubroutineCode below
        /// returns null instead of code.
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
        /// Prefers the internal name: "Products" gives "Products", while a null or empty name falls
        /// back to the base caption.
        /// </summary>
        public override string InternalCaption
        {
            get { return (String.IsNullOrEmpty(InternalName)) ? base.InternalCaption : InternalName; }
        }

        /// <summary>
        /// The getter resolves the stored class through GetClassType. The setter writes to the
        /// property bag under the same "Theme" key, so both must stay in step.
        /// </summary>
        [DefaultValue("FreeStyleGrid_WPB")]
        [Category("Appearance")]
        [Description("Class")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Scroll")]
        [BaseClassType(BaseClassTypesEnum.Grid)]
        public override ClassType Theme
        {
            get { return (ClassType)GetClassType(this, "Theme"); }
            set { this.SetPropertyValue("Theme", value); }
        }

        /// <summary>
        /// Delegates unchanged to the base grid's defaults.
        /// </summary>
        public override bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
        {
            return base.GetDefaultValue(propertyName, properties, out value);
        }

        /// <summary>
        /// Delegates unchanged to the base grid's visibility rules.
        /// </summary>
        public override bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            return base.IsVisibleProperty(propertyName, propertyBag);
        }

        /// <summary>
        /// Content-page settings such as column counts and paging come from the
        /// FreeStyleSectionNode child.
        /// </summary>
        public override IContentPageProperties GetContentPageProperties()
        {
            return GetChildByType<FreeStyleSectionNode>();
        }

        #region selectionSummary

        /// <summary>
        /// Builds a selection summary holding one field per grid item. With InternalName "Grid1"
        /// the candidate name is "Grid1_SelectionSummary", and SetNewInternalName then assigns the
        /// final name.
        /// </summary>
        internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
        {
            SelectionSummaryNode selectionSummaryNode = new SelectionSummaryNode(this, FormDesignerPart);
            selectionSummaryNode.CandidateInternalName = InternalName + "_SelectionSummary";
            FormDesignerPart.SetNewInternalName(selectionSummaryNode);
            // The summary is rendered as a grid.
            selectionSummaryNode.GridSummaryRender = SelectionSummaryNode.GridSummaryRender_Enum.Grid;
            foreach (IGridItem item in GridItems)
            {
                SelectionSummaryFieldNode fieldsumamaryNode = new SelectionSummaryFieldNode(selectionSummaryNode, FormDesignerPart);
                fieldsumamaryNode.GridFieldName = item.InternalName;
                selectionSummaryNode.Children.Add(fieldsumamaryNode);
            }
            return selectionSummaryNode;
        }
        #endregion

        /// <summary>
        /// Collects the Variable elements that belong to this free-style grid directly, for refresh
        /// and multirow code.
        /// </summary>
        internal override BaseCollection<IGridVariableNode> GridVariables
        {
            get
            {
                // Starts empty so the loop runs zero times when there is no section child.
                IEnumerable<BaseDesignerNode> variableNodes = new List<BaseDesignerNode>();
                BaseCollection<IGridVariableNode> gridVariablesNodes = new BaseCollection<IGridVariableNode>();

                FreeStyleSectionNode freeStyleSectionNode = GetChildByType<FreeStyleSectionNode>();
                if (freeStyleSectionNode != null)
                    variableNodes = freeStyleSectionNode.SelectElements(".//Variable");

                // Each matched element is cast to VariableNode, and an element of another type
                // would throw InvalidCastException.
                foreach (VariableNode variableNode in variableNodes)
                {
                    // Skips variables inside a nested Grid, and variables whose last listed
                    // FreeStyleGrid ancestor is a different free-style grid.
                    if (variableNode.SelectSingleElement("ancestor::Grid") == null &&
                        variableNode.SelectElements("ancestor::FreeStyleGrid").Last() == this)
                    {
                        gridVariablesNodes.Add(variableNode);
                    }
                }

                return gridVariablesNodes;
            }
        }

        /// <summary>
        /// Same filter as GridVariables, applied to SDTVariable elements.
        /// </summary>
        internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables
        {
            get
            {
                IEnumerable<BaseDesignerNode> variableNodes = new List<BaseDesignerNode>();
                BaseCollection<IGridSDTVariableNode> gridVariablesNodes = new BaseCollection<IGridSDTVariableNode>();

                FreeStyleSectionNode freeStyleSectionNode = GetChildByType<FreeStyleSectionNode>();
                if (freeStyleSectionNode != null)
                    variableNodes = freeStyleSectionNode.SelectElements(".//SDTVariable");

                foreach (SDTVariableNode variableNode in variableNodes)
                {
                    if (variableNode.SelectSingleElement("ancestor::Grid") == null &&
                        variableNode.SelectElements("ancestor::FreeStyleGrid").Last() == this)
                    {
                        gridVariablesNodes.Add(variableNode);
                    }
                }

                return gridVariablesNodes;
            }
        }

        /// <summary>
        /// Same filter as GridVariables, applied to Attribute elements.
        /// </summary>
        internal override BaseCollection<IGridAttributeNode> GridAttributes
        {
            get
            {
                IEnumerable<BaseDesignerNode> freeStyleAttributeNodes = new List<BaseDesignerNode>();
                BaseCollection<IGridAttributeNode> gridAttributes = new BaseCollection<IGridAttributeNode>();
                FreeStyleSectionNode freeStyleSectionNode = GetChildByType<FreeStyleSectionNode>();
                if (freeStyleSectionNode != null)
                    freeStyleAttributeNodes = freeStyleSectionNode.SelectElements(".//Attribute");

                foreach (AttributeNode attributeNode in freeStyleAttributeNodes)
                {

                    if (attributeNode.SelectSingleElement("ancestor::Grid") == null &&
                        attributeNode.SelectElements("ancestor::FreeStyleGrid").Last() == this)
                    {
                        gridAttributes.Add(attributeNode);
                    }
                }

                return gridAttributes;
            }
        }

        /// <summary>
        /// Gathers the row-level actions and action groups for this grid, each taken from the
        /// section's descendants.
        /// </summary>
        internal override BaseCollection<IInitialize> InGridActions
        {
            get
            {
                BaseCollection<IInitialize> inGridActions = new BaseCollection<IInitialize>();
                FreeStyleSectionNode freeStyleSectionNode = GetChildByType<FreeStyleSectionNode>();
                if (freeStyleSectionNode != null)
                {
                    foreach (IInitialize actionNode in freeStyleSectionNode.SelectElements(".//Action | .//ActionGroup"))
                    {
                        if (actionNode is ActionNode)
                        {
                            // An action inside an ActionGroupNode is skipped because its group is
                            // added as a whole.
                            if (!(actionNode.IParent is ActionGroupNode))
                            {
                                ActionNode action = actionNode as ActionNode;
                                // Kept only when the action's own row-grid lookup points at this
                                // node, which excludes actions belonging to nested grids.
                                if (this == action.GetGridIfIsInRowGridAction)
                                    inGridActions.Add(actionNode);
                            }
                        }
                        else
                        {
                            // Anything that is not an ActionNode is treated as an ActionGroupNode
                            // here. A result of another type would be null after the "as" cast and
                            // throw on access.
                            ActionGroupNode actionGroup = actionNode as ActionGroupNode;
                            if (this == actionGroup.GetGridIfIsInRowGridAction)
                                inGridActions.Add(actionNode);
                        }
                    }
                }

                return inGridActions;
            }
        }
        /// <summary>
        /// Order selection is not handled for free-style grids.
        /// </summary>
        internal override bool HandlesOrderSelectionInGrid()
        {
            return false;
        }

        internal override void AppendSpecificLoadCode(System.Text.StringBuilder sb)
        {
        }

        /// <summary>
        /// Appends visibility initialization for every grid variable first, then free-style refresh
        /// code for every grid attribute.
        /// </summary>
        internal override void AppendSpecificGridRefreshCode(System.Text.StringBuilder sb)
        {
            foreach (VariableNode variableNode in GridVariables)
                variableNode.AppendVisibilityInitializationCode(sb);
            foreach (AttributeNode attributeNode in GridAttributes)
                attributeNode.AppendFreeStyleRefreshCode(sb);
        }

        internal override void GenerateDeprecatedCheckAllCode(System.Text.StringBuilder sb) { }

        /// <summary>
        /// Runtime column selection does not apply, so no markup is emitted.
        /// </summary>
        protected override string getRuntimeColumnSelectionWebForm(WebFormPart webFormPart)
        {
            return String.Empty;
        }

        /// <summary>
        /// Emits the table-based form: the free-style grid is opened with the section's column
        /// count, followed by one row.
        /// </summary>
        protected override string GridWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
        {
            StringBuilder sb = new StringBuilder();
            Dictionary<string, object> props;
            bool addCheckVariable;
            GetPropertiesForGridControl(out props, out addCheckVariable);
            FreeStyleSectionNode freeStyleSectionNode = GetChildByType<FreeStyleSectionNode>();
            sb.Append(WebForm.BeginFreeStyleGrid(GetControlNameFromId("Grid"), this.Theme != null ? this.Theme.ToString() : string.Empty, maxRows,
                freeStyleSectionNode.Columns, conditions, orders, 1, 0, props));
            // When row selection is on, the "ItemSelected" check variable gets its own left,
            // top-aligned cell before the content cell.
            if (addCheckVariable)
            {
                sb.Append("<TR><TD align=\"left\" valign=\"top\" >");
                sb.Append(WebForm.Variable(GetVariableNameFromId("ItemSelected")));
                sb.Append("</TD><TD>");
            }
            else
                sb.Append("<TR><TD>");
            // Children are emitted in order, and those that do not implement IWebFormGenerator are
            // skipped.
            foreach (BaseDesignerNode node in GetChildByType<FreeStyleSectionNode>().Children)
            {
                if (!(node is IWebFormGenerator))
                    continue;
                sb.Append(((IWebFormGenerator)node).GetWebForm(webFormPart));
            }
            sb.Append("</TD></TR>");
            sb.Append(WebForm.EndFreeStyleGrid());
            return sb.ToString();
        }
        /// <summary>
        /// Shared by both form generators.
        /// </summary>
        private void GetPropertiesForGridControl(out Dictionary<string, object> props, out bool addCheckVariable)
        {
            props = new Dictionary<string, object>();
            // With multiple-selection drag and drop, both flags are forced on. Otherwise each flag
            // follows its own property.
            if (this.HasMultipleSelectionDragAndDrop())
            {
                props.Add("AllowDrag", true);
                props.Add("AllowDrop", true);
            }
            else
            {
                if (AllowDrag)
                    props.Add("AllowDrag", true);
                if (this.AllowDrop)
                    props.Add("AllowDrop", true);
            }

            // A base table is named only when the grid type is WithBaseTable and BaseTrn is set.
            if (BaseTrn != null && GridType == GridType_Enum.WithBaseTable)
                props.Add("ControlBaseTable", BaseTrn.GetFullQualifiedName(FormDesignerPart.Model));

            // SDT grids get their bound collection under "collection".
            if (GridType == GridType_Enum.SDTGrid)
                props.Add("collection", this.GetSDTCollection());

            // Reports whether a selection checkbox cell is needed, without adding anything to
            // props.
            addCheckVariable = ShouldIncludeRowSelection();
        }


        protected override string GetRuntimeColumnSelectionAbstractWebForm(WebFormPart webFormPart)
        {
            return String.Empty;
        }

        /// <summary>
        /// Emits the responsive layout: a grid holding the FreeStyleContainerTable, with one row
        /// for an optional checkbox cell and a cell containing a responsive table of the children.
        /// </summary>
        protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
        {
            StringBuilder sb = new StringBuilder();
            Dictionary<string, object> props;
            bool addCheckVariable;
            GetPropertiesForGridControl(out props, out addCheckVariable);

            FreeStyleSectionNode freeStyleSectionNode = GetChildByType<FreeStyleSectionNode>();

            // The indexer sets these keys without throwing on duplicates, which Add would do if a
            // key were already present.
            props["RenderingMode"] = "Responsive";
            // MaxCols and the four breakpoint counts come from the section's column settings.
            props["MaxCols"] = freeStyleSectionNode.Columns;
            props["multi_columns_xs"] = freeStyleSectionNode.ColumnsExtraSmall;
            props["multi_columns_sm"] = freeStyleSectionNode.ColumnsSmall;
            props["multi_columns_md"] = freeStyleSectionNode.ColumnsMedium;
            props["multi_columns_lg"] = freeStyleSectionNode.ColumnsLarge;
            ContentPagePropertiesBasicFunctions.AddPagingModeProperties(this, props);
            // The uniqueness property is added only for base-table grids, and the helper decides
            // whether it is needed.
            if (GridType == GridType_Enum.WithBaseTable)
                Jalnora.SELDAZO.Common.ExtendProperties.UniqueHelper.AddUniquePropertyIfNeeded(this.Unique, props);

            sb.Append(WebLayoutHelper.BeginGrid(GetControlNameFromId("Grid"), this.Theme != null ? this.Theme.ToString() : string.Empty, maxRows, conditions, orders, props));
            sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("FreeStyleContainerTable"), "LanviRaTable_FullWidth"));
            sb.Append(WebLayoutHelper.BeginTableRow());

            if (addCheckVariable)
            {
                // The checkbox cell takes its class from the designer settings, and its label is
                // suppressed with labelPosition "None".
                WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                Dictionary<string, object> resizedProps = new Dictionary<string, object>();
                resizedProps.Add("labelPosition", "None");
                sb.Append(WebLayoutHelper.BeginTableCell("", settings.CheckBoxCellFreeStyleClass));
                sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId("ItemSelected"), null, null, null, resizedProps));
                sb.Append(WebLayoutHelper.EndTableCell());
            }
            sb.Append(WebLayoutHelper.BeginTableCell());
            sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("MainFreeStyleResponsiveTable"), null));
            // Each abstract generator child gets its own row and cell inside the responsive table,
            // and other children are skipped.
            foreach (BaseDesignerNode node in GetChildByType<FreeStyleSectionNode>().Children)
            {
                if (node is IAbstractWebFormGenerator){
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());
                sb.Append(((IAbstractWebFormGenerator)node).GetAbstractWebForm(webFormPart));
                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.EndTableRow());}
            }
            sb.Append(WebLayoutHelper.EndResponsiveTable());
            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());

            // Popover controls, when required, go in an extra row inside a section styled
            // LanviRaTable_Invisible, before the container table closes.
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

        #region Abstract Related
        public override Boolean ShouldGenerateNewCheckAll()
        {
            return false;
        }

        /// <summary>
        /// Only action groups among the in-grid actions emit Load-event initialization, called with
        /// an empty string argument.
        /// </summary>
        internal override void LoadComboActions(StringBuilder sb)
        {
            foreach (var action in InGridActions.Where(n => n is ActionGroupNode))
                sb.Append(action.Initialize(String.Empty, Event_Type.Load));
        }
        #endregion

        /// <summary>
        /// Lazily yields the grid variables that are selected keys or are shown in the selected
        /// grid.
        /// </summary>
        internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
        {
            foreach (IGridVariableNode variableNode in GridVariables)
            {
                if (variableNode.IsSelectedKey() || variableNode.ShouldShowInSelectedGrid())
                    yield return variableNode;
            }
        }

        /// <summary>
        /// The order of checks matters. A nested grid never generates a key, even when
        /// ForceMultirow is set. Otherwise ForceMultirow, then any conditional-confirm action of
        /// this grid, then new row selection decide the result.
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
                // This query searches every descendant of this node, so PertainsToThisFreestyle is
                // needed to ignore actions that belong to nested grids.
                foreach (ActionNode action in SelectElements(@".//Action[@Confirm = ""Conditional""]"))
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
        /// Same ownership rule as the grid collections: the node has no Grid ancestor, and the last
        /// listed FreeStyleGrid ancestor is this node.
        /// </summary>
        private bool PertainsToThisFreestyle(BaseDesignerNode node)
        {
            if ((node.SelectSingleElement("ancestor::Grid") == null && node.SelectElements("ancestor::FreeStyleGrid").Last() == this))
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
