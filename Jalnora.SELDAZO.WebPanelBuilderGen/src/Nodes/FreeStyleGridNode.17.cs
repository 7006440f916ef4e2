/*
 * Acts as the designer node for a free-style grid: it generates the grid's web form markup and
 * collects the members that belong to this grid. Both markup builders (the classic table form and
 * the responsive abstract layout) start from the same control properties built by
 * GetPropertiesForGridControl. They then wrap the output of the children of the FreeStyleSection
 * child node. The GridVariables, GridSDTVariables and GridAttributes properties, and
 * PertainsToThisFreestyle, search that subtree and apply one ownership test, so that elements
 * inside a nested Grid or an inner FreeStyleGrid are excluded. Refresh code, combo loading,
 * multirow variables and the grid-key decision all work from those filtered collections.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Common.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common.ExtendProperties;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Artech.Genexus.Common.Expressions;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Layout;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Helpers.GridRowSelection;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common;
using Artech.UI.Framework.Objects;
using Jalnora.SELDAZO.Common.Props.Selectable.ContentPage;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Registers the node under the FreeStyleGrid name with its icon. The caption shown in the
    /// designer comes from InternalName, and the node manages its own children set.
    /// </summary>
    [NodeDefinition("FreeStyleGrid", false, "LanviRa.Resources.Icons, FreeStyleGrid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
    public class FreeStyleGridNode : BaseGridNode, INodeGetDefaultValue, INodeIsVisibleProperty
    {
        public FreeStyleGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
            : base(parent, formDesignerPart)
        {
        }

        /// <summary>
        /// The actions container is the ActionsNode found among this node's children, not one
        /// inside the free-style section.
        /// </summary>
        public override ActionsNode IWebFormActionsContainer => GetChildByType<ActionsNode>();

        /// <summary>
        /// Free-style grids generate no standard actions subroutine, so
        /// StandardActionSubroutineCode below has nothing to return and yields null.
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
                // When InternalName is null or empty, the base caption is used, so the designer
                // never shows a blank label.
                if (string.IsNullOrEmpty(this.InternalName)) return base.InternalCaption;
                return this.InternalName;
            }
        }

        /// <summary>
        /// The grid class is offered only under the Scroll visibility resolver, is limited to
        /// free-style base classes, and defaults to FreeStyleGrid_WPB. The getter resolves the
        /// stored value through GetClassType.
        /// </summary>
        [NodePropertyDefinition]
        [Description("Class")]
        [BaseDesignerNodeVisibleResolver("Scroll")]
        [BaseClassType(BaseClassTypesEnum.FreeStyle)]
        [Category("Appearance")]
        [DefaultValue("FreeStyleGrid_WPB")]
        public override ClassType Theme
        {
            get { return GetClassType(this, "Theme"); }
            set { SetPropertyValue("Theme", value); }
        }

        /// <summary>
        /// Adds no free-style defaults; every property falls through to the base grid's defaults.
        /// </summary>
        public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            return base.GetDefaultValue(propertyName, properties, out value);
        }

        public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            return base.IsVisibleProperty(propertyName, propertyBag);
        }

        /// <summary>
        /// Content-page (paging) properties live on the FreeStyleSection child, so this returns
        /// null when that child is absent.
        /// </summary>
        public override IContentPageProperties GetContentPageProperties()
        {
            return GetChildByType<FreeStyleSectionNode>();
        }

        /// <summary>
        /// Builds a grid-rendered selection summary with one field node per grid item, in
        /// enumeration order. For example, items Name and Price give a summary whose candidate name
        /// is InternalName + "_SelectionSummary", with two fields whose GridFieldName values are
        /// Name and Price.
        /// </summary>
        internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
        {
            SelectionSummaryNode gridSummary;

            gridSummary = new SelectionSummaryNode(this, this.FormDesignerPart);
            gridSummary.CandidateInternalName = this.InternalName + "_SelectionSummary";
            FormDesignerPart.SetNewInternalName(gridSummary);
            gridSummary.GridSummaryRender = SelectionSummaryNode.GridSummaryRender_Enum.Grid;

            SelectionSummaryFieldNode gridSummaryFieldChild;
            using (IEnumerator<IGridItem> listGridItems = this.GridItems.GetEnumerator())
            {
                while (listGridItems.MoveNext())
                {
                    IGridItem gridItem = listGridItems.Current;
                    gridSummaryFieldChild = new SelectionSummaryFieldNode(gridSummary, this.FormDesignerPart);
                    gridSummaryFieldChild.GridFieldName = gridItem.InternalName;
                    gridSummary.Children.Add(gridSummaryFieldChild);
                }
            }
            return gridSummary;
        }

        /// <summary>
        /// Collects Variable nodes at any depth under the free-style section. A node is kept only
        /// when it has no Grid ancestor and the last FreeStyleGrid ancestor returned is this node.
        /// Variables that belong to a nested standard grid or to another free-style grid are
        /// therefore left out.
        /// </summary>
        internal override BaseCollection<IGridVariableNode> GridVariables
        {
            get
            {
                // Starting from an empty list lets the loop below run zero times and return an
                // empty collection when there is no section.
                IEnumerable<BaseDesignerNode> variables = new List<BaseDesignerNode>();
                BaseCollection<IGridVariableNode> gridVariables = new BaseCollection<IGridVariableNode>();

                FreeStyleSectionNode contentControlContainer = this.GetChildByType<FreeStyleSectionNode>();
                if (contentControlContainer != null)
                    variables = contentControlContainer.SelectElements(".//Variable");

                // Each selected element is cast to VariableNode, because the query only matches
                // Variable elements.
                foreach (VariableNode variable in variables)
                {
                    if (variable.SelectSingleElement("ancestor::Grid") == null && variable.SelectElements("ancestor::FreeStyleGrid").Last() == this)
                        gridVariables.Add(variable);
                }

                return gridVariables;
            }
        }

        /// <summary>
        /// Uses the same ownership test as GridVariables, applied to SDTVariable elements under the
        /// section.
        /// </summary>
        internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables
        {
            get
            {
                //If doesnt have any SDT var return empty, if not return all SDT vars that are not in a Grid
                IEnumerable<BaseDesignerNode> sdtVariables = new List<BaseDesignerNode>();
                BaseCollection<IGridSDTVariableNode> gridSDTVariables = new BaseCollection<IGridSDTVariableNode>();

                FreeStyleSectionNode contentControlContainer = this.GetChildByType<FreeStyleSectionNode>();
                if (contentControlContainer != null)
                    sdtVariables = contentControlContainer.SelectElements(".//SDTVariable");

                foreach (SDTVariableNode sdtVariable in sdtVariables)
                {
                    if (sdtVariable.SelectSingleElement("ancestor::Grid") == null && sdtVariable.SelectElements("ancestor::FreeStyleGrid").Last() == this)
                        gridSDTVariables.Add(sdtVariable);
                }

                return gridSDTVariables;
            }
        }

        /// <summary>
        /// Uses the same ownership test as GridVariables, applied to Attribute elements;
        /// AppendSpecificGridRefreshCode relies on the result.
        /// </summary>
        internal override BaseCollection<IGridAttributeNode> GridAttributes
        {
            get
            {
                //If doesnt have any Attr return empty, if not return all Attr that are not in a Grid
                IEnumerable<BaseDesignerNode> attributes = new List<BaseDesignerNode>();
                BaseCollection<IGridAttributeNode> gridAttributes = new BaseCollection<IGridAttributeNode>();

                FreeStyleSectionNode contentControlContainer = this.GetChildByType<FreeStyleSectionNode>();
                if (contentControlContainer != null)
                    attributes = contentControlContainer.SelectElements(".//Attribute");

                foreach (AttributeNode attribute in attributes)
                {
                    if (attribute.SelectSingleElement("ancestor::Grid") == null && attribute.SelectElements("ancestor::FreeStyleGrid").Last() == this)
                        gridAttributes.Add(attribute);
                }

                return gridAttributes;
            }
        }

        /// <summary>
        /// Gathers in-row actions and action groups whose GetGridIfIsInRowGridAction is this grid.
        /// An action whose parent is an ActionGroupNode is skipped, because its group is added as a
        /// whole. This way each action is represented only once.
        /// </summary>
        internal override BaseCollection<IInitialize> InGridActions
        {
            get
            {
                BaseCollection<IInitialize> gridActions = new BaseCollection<IInitialize>();

                //GridActions childs
                FreeStyleSectionNode contentControlContainer = this.GetChildByType<FreeStyleSectionNode>();
                if (contentControlContainer != null)
                {
                    // The union query returns both standalone actions and action groups, so each
                    // node is handled by one of the two branches.
                    foreach (IInitialize node in contentControlContainer.SelectElements(".//Action | .//ActionGroup"))
                    {
                        if (node is ActionNode)
                        {
                            if (!(node.IParent is ActionGroupNode))
                            {
                                ActionNode actionNode = node as ActionNode;
                                if (this == actionNode.GetGridIfIsInRowGridAction)
                                    gridActions.Add(node);
                            }
                            else
                                continue; //ActionGroup already assigned
                        }
                        else
                        {
                            ActionGroupNode actionGroupNode = node as ActionGroupNode;
                            if (this == actionGroupNode.GetGridIfIsInRowGridAction)
                                gridActions.Add(node);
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

        /// <summary>
        /// Free-style grids add no load code of their own.
        /// </summary>
        internal override void AppendSpecificLoadCode(StringBuilder sb)
        {
            //Do Nothing
        }

        /// <summary>
        /// Appends visibility initialization for all owned variables first, then free-style refresh
        /// code for all owned attributes, so both lists are driven by the ownership filtering
        /// above.
        /// </summary>
        internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
        {
            foreach (VariableNode variable in this.GridVariables)
                variable.AppendVisibilityInitializationCode(sb);

            foreach (AttributeNode attribute in this.GridAttributes)
                attribute.AppendFreeStyleRefreshCode(sb);
        }

        /// <summary>
        /// No deprecated check-all code is emitted; ShouldGenerateNewCheckAll also returns false
        /// for this grid.
        /// </summary>
        internal override void GenerateDeprecatedCheckAllCode(StringBuilder sb)
        {
            //Do nothing
        }

        /// <summary>
        /// Free-style grids have no runtime column selection, so an empty fragment is returned.
        /// </summary>
        protected override string getRuntimeColumnSelectionWebForm(WebFormPart webFormPart)
        {
            return string.Empty;
        }

        /// <summary>
        /// Builds the classic markup: a free-style grid header using the section's column count, a
        /// single row holding the section children, then the closing tag.
        /// </summary>
        protected override string GridWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
        {
            StringBuilder sb = new StringBuilder();
            Dictionary<string, object> props;
            bool addCheckVariable;

            FreeStyleSectionNode mainFreeStyleSectionNode;
            this.GetPropertiesForGridControl(out props, out addCheckVariable);
            mainFreeStyleSectionNode = this.GetChildByType<FreeStyleSectionNode>();
            // An unset Theme becomes an empty class string. The trailing 1 and 0 arguments are
            // passed to BeginFreeStyleGrid as fixed values.
            sb.Append(WebForm.BeginFreeStyleGrid(this.GetControlNameFromId("Grid"), this.Theme != null ? this.Theme.ToString() : string.Empty, maxRows, mainFreeStyleSectionNode.Columns, conditions, orders, 1, 0, props));
            // With row selection, the ItemSelected variable gets its own left-aligned, top-aligned
            // cell before the content cell. Otherwise the row opens directly with the content
            // cell.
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
            foreach (BaseDesignerNode node in this.GetChildByType<FreeStyleSectionNode>().Children)
            {
                // Only children that can produce web form markup contribute; other child nodes are
                // skipped silently.
                if (node is IWebFormGenerator)
                    sb.Append(((IWebFormGenerator)node).GetWebForm(webFormPart));
            }
            sb.Append("</TD></TR>");

            sb.Append(WebForm.EndFreeStyleGrid());
            return sb.ToString();
        }
        /// <summary>
        /// Shared by both markup builders, so the drag-and-drop, base table and collection settings
        /// are identical in the classic and responsive outputs.
        /// </summary>
        private void GetPropertiesForGridControl(out Dictionary<string, object> props, out bool addCheckVariable)
        {
            props = new Dictionary<string, object>();
            // Multiple-selection drag and drop forces both AllowDrag and AllowDrop on. Otherwise
            // each flag follows its own property, so a grid with only AllowDrop set gets just that
            // key.
            if (this.HasMultipleSelectionDragAndDrop())
            {
                props.Add("AllowDrag", true);
                props.Add("AllowDrop", true);
            }
            else
            {
                if (this.AllowDrag)
                    props.Add("AllowDrag", true);
                if (this.AllowDrop)
                    props.Add("AllowDrop", true);
            }

            // The base table name is added only for WithBaseTable grids with a base transaction.
            // An SDTGrid instead gets its SDT collection, and at most one of the two keys is
            // added.
            if (this.BaseTrn != null && this.GridType == GridType_Enum.WithBaseTable)
                props.Add("ControlBaseTable", this.BaseTrn.GetFullQualifiedName(this.FormDesignerPart.Model));

            if (this.GridType == GridType_Enum.SDTGrid)
                props.Add("collection", this.GetSDTCollection());
            addCheckVariable = this.ShouldIncludeRowSelection();

        }

        protected override string GetRuntimeColumnSelectionAbstractWebForm(WebFormPart webFormPart)
        {
            return string.Empty;
        }

        /// <summary>
        /// Builds the responsive layout: a Grid containing the FreeStyleContainerTable, one row
        /// with an optional checkbox cell and a main cell, and an optional pop-over row.
        /// </summary>
        protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
        {
            StringBuilder sb = new StringBuilder();
            Dictionary<string, object> props;
            bool addCheckVariable;
            this.GetPropertiesForGridControl(out props, out addCheckVariable);
            FreeStyleSectionNode mainFreeStyleSectionNode = this.GetChildByType<FreeStyleSectionNode>();
            Dictionary<string, object> fsProps;

            // Indexer assignment is used for these keys, so they are set even when the same key
            // might already exist, where Add would throw.
            props["RenderingMode"] = "Responsive";
            // MaxCols takes the section's general column count. Each multi_columns_* key carries
            // the count for one screen-size breakpoint.
            props["MaxCols"] = mainFreeStyleSectionNode.Columns;
            props["multi_columns_xs"] = mainFreeStyleSectionNode.ColumnsExtraSmall;
            props["multi_columns_sm"] = mainFreeStyleSectionNode.ColumnsSmall;
            props["multi_columns_md"] = mainFreeStyleSectionNode.ColumnsMedium;
            props["multi_columns_lg"] = mainFreeStyleSectionNode.ColumnsLarge;
            ContentPagePropertiesBasicFunctions.AddPagingModeProperties(this, props);

            // The uniqueness property is considered only for base-table grids.
            if (this.GridType == GridType_Enum.WithBaseTable)
                UniqueHelper.AddUniquePropertyIfNeeded(this.Unique, props);

            sb.Append(WebLayoutHelper.BeginGrid(this.GetControlNameFromId("Grid"), this.Theme != null ? this.Theme.ToString() : string.Empty, maxRows, conditions, orders, props));
            sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId("FreeStyleContainerTable"), "LanviRaTable_FullWidth"));
            sb.Append(WebLayoutHelper.BeginTableRow());
            if (addCheckVariable)
            {
                WebPanelDesignerSettings webPanelDesignerSettings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                fsProps = new Dictionary<string, object>();
                fsProps["labelPosition"] = "None";
                // The checkbox cell uses the class configured in the web panel designer settings.
                // The labelPosition of None keeps the selection variable without a caption.
                sb.Append(WebLayoutHelper.BeginTableCell("", webPanelDesignerSettings.CheckBoxCellFreeStyleClass));
                sb.Append(WebLayoutHelper.Variable(this.GetVariableNameFromId("ItemSelected"), null, null, null, fsProps));
                sb.Append(WebLayoutHelper.EndTableCell());
            }

            sb.Append(WebLayoutHelper.BeginTableCell());
            sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("MainFreeStyleResponsiveTable"), null)); //Main responsive table
            // Each child that produces abstract markup is wrapped in its own row and cell of the
            // main responsive table, which stacks the section's children vertically in child
            // order.
            foreach (BaseDesignerNode node in this.GetChildByType<FreeStyleSectionNode>().Children)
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

            // When the helper decides pop-over controls are needed, they go in an extra row after
            // the content row, inside a section styled LanviRaTable_Invisible.
            if (PopOverHelper.ShouldGeneratePopOverControls(this))
            {
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell("", ""));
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
        /// Only action groups among the in-grid actions are initialized here, with an empty string
        /// and the Load event type. Single actions get no combo loading.
        /// </summary>
        internal override void LoadComboActions(StringBuilder sb)
        {
            foreach (IInitialize action in InGridActions.Where(n => n is ActionGroupNode))
            {
                sb.Append(action.Initialize(string.Empty, Event_Type.Load));
            }
        }

        /// <summary>
        /// Multirow SDT members are the owned variables that are either selected keys or marked to
        /// appear in the selected-items grid.
        /// </summary>
        internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
        {
            return GridVariables.Where(v => v.IsSelectedKey() || v.ShouldShowInSelectedGrid());
        }

        /// <summary>
        /// The checks run in a fixed order. A nested grid never needs a key, even when
        /// ForceMultirow is set. ForceMultirow then forces one. Next, any conditionally confirmed
        /// action belonging to this grid requires one. Otherwise the decision falls to
        /// ShouldGenerateNewRowSelection.
        /// </summary>
        internal override bool NeedGenerateGridKey
        {
            get
            {
                if (IsNestedGrid)
                    return false;

                if (ForceMultirow)
                    return true;
                // The search covers this node's whole subtree, not only the section, so
                // PertainsToThisFreestyle filters out actions inside nested grids.
                foreach (ActionNode action in this.SelectElements(".//Action[@Confirm = \"Conditional\"]"))
                {
                    if (PertainsToThisFreestyle(action))
                        return true;
                }
                return ShouldGenerateNewRowSelection();
            }
        }
        /// <summary>
        /// Uses the same ownership test as the grid collections: the node has no Grid ancestor, and
        /// the last FreeStyleGrid ancestor returned is this grid.
        /// </summary>
        private bool PertainsToThisFreestyle(BaseDesignerNode node)
        {
            if (node.SelectSingleElement("ancestor::Grid") == null && node.SelectElements("ancestor::FreeStyleGrid").Last() == this)
                return true;

            return false;
        }

    }
}
