/*
 * Defines the designer node for a free-style grid. It gathers the variables, SDT variables,
 * attributes and in-row actions found under its FreeStyleSectionNode child, keeping only those
 * with no Grid ancestor and whose last result from the FreeStyleGrid ancestor query is this node.
 * It renders the grid two ways: classic table markup in GridWebForm and a responsive layout in
 * GetGridAbstractWebForm. Both renderings get their control properties and the row-selection
 * decision from GetPropertiesForGridControl. Refresh code, combo Load code and the grid-key
 * decision reuse the same ownership filter. Several base hooks are overridden to return false,
 * null or empty, or to do nothing.
 */
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Gx;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.ExtendProperties;
using Jalnora.Common.Collections;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.Reference;
using Jalnora.Genexus.Common.Helpers.VariableReferenceAssignment;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.Helpers.KeyValuePair;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Interfaces;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Helpers.Favorites;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using System;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("FreeStyleGrid", false, "LanviRa.Resources.Icons, FreeStyleGrid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
    public class FreeStyleGridNode : BaseGridNode, INodeGetDefaultValue, INodeIsVisibleProperty
    {
        #region Constructors

        public FreeStyleGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart)
        {
        }

        #endregion

        #region override

        /// <summary>
        /// Returns whatever GetChildByType yields for an ActionsNode child; no actions container is
        /// built here.
        /// </summary>
        public override ActionsNode IWebFormActionsContainer
        {
            get
            {
                return base.GetChildByType<ActionsNode>(); 
            }
        }

        /// <summary>
        /// Together with the null from StandardActionSubroutineCode, this means no standard actions
        /// subroutine is emitted for this grid.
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
        /// When InternalName is null or empty, the caption falls back to the base caption;
        /// otherwise the internal name is shown as is.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                if (string.IsNullOrEmpty(this.InternalName))
                {
                    return base.InternalCaption;
                }
                else
                {
                    return this.InternalName;
                }
            }
        }

        [Category("Appearance")]
        [DefaultValue("FreeStyleGrid_WPB")]
        [BaseDesignerNodeVisibleResolver("Scroll")]
        [Description("Class")]
        [NodePropertyDefinitionAttribute]
        [Jalnora.SELDAZO.ObjectDesigner.Types.Options.BaseClassType(Jalnora.SELDAZO.ObjectDesigner.Types.Options.BaseClassTypesEnum.BaseClassGrid)]
        public override ClassType Theme
        {
            // Reads and writes go through the same "Theme" property key, so a value set here is
            // the one GetClassType later resolves.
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
        /// Delegates unchanged to the base class, so default values follow BaseGridNode.
        /// </summary>
        public override bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
        {
            return base.GetDefaultValue(propertyName, properties, out value);
        }

        /// <summary>
        /// Delegates unchanged to the base class, so property visibility follows BaseGridNode.
        /// </summary>
        public override bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            return base.IsVisibleProperty(propertyName, propertyBag);
        }

        #endregion //override

        #region IContentPagePropertyElement

        /// <summary>
        /// The FreeStyleSectionNode child supplies the content page properties, such as column
        /// counts.
        /// </summary>
        public override IContentPageProperties GetContentPageProperties()
        {
            return base.GetChildByType<FreeStyleSectionNode>();
        }

        #endregion

        /// <summary>
        /// Builds a summary node but does not attach it to this grid; the caller receives it. For a
        /// grid named "Orders", the candidate name is "Orders_SelectionSummary", which is then
        /// passed to SetNewInternalName before the node is used.
        /// </summary>
        internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
        {
            SelectionSummaryNode node = new SelectionSummaryNode(this, this.FormDesignerPart);
            node.CandidateInternalName = this.InternalName + "_SelectionSummary";
            this.FormDesignerPart.SetNewInternalName(node);

            node.GridSummaryRender = SelectionSummaryNode.GridSummaryRender_Enum.Grid;

            SelectionSummaryFieldNode newNode;
            // Adds one summary field per grid item, linked by the item's InternalName, in
            // GridItems order; an empty GridItems gives a summary with no fields.
            foreach (IGridItem item in this.GridItems)
            {
                newNode = new SelectionSummaryFieldNode((SelectionSummaryNode)node, this.FormDesignerPart);
                newNode.GridFieldName = item.InternalName;
                ((BaseCollection<BaseDesignerNode>)node.Children).Add(newNode);
            }
            return node;
        }


        internal override BaseCollection<IGridVariableNode> GridVariables
        {
            get
            {
                // Starting from an empty list lets the loop run harmlessly when there is no
                // FreeStyleSectionNode child.
                IEnumerable<BaseDesignerNode> Variables = new List<BaseDesignerNode>(); ;
                BaseCollection<IGridVariableNode> gridVariables = new BaseCollection<IGridVariableNode>();

                FreeStyleSectionNode freestyleSectionNode = GetChildByType<FreeStyleSectionNode>();
                if (freestyleSectionNode != null)
                {
                    // The descendant query finds Variable elements at any depth, including those
                    // inside nested grids; the loop below filters those out.
                    Variables = freestyleSectionNode.SelectElements(".//Variable");
                }

                foreach (VariableNode variableNode in Variables)
                {
                    // Keeps a variable only if no Grid is among its ancestors and the last node
                    // returned by the FreeStyleGrid ancestor query is this grid. This excludes
                    // variables owned by another grid. The collection is rebuilt on every access.
                    if (variableNode.SelectSingleElement("ancestor::Grid") == null && variableNode.SelectElements("ancestor::FreeStyleGrid").Last() == this)
                    {
                        gridVariables.Add(variableNode);
                    }
                }

                return gridVariables;
            }
        }

        internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables
        {
            get
            {
                // Same ownership filtering as GridVariables, applied to SDTVariable elements.
                IEnumerable<BaseDesignerNode> Variables = new List<BaseDesignerNode>(); ;
                BaseCollection<IGridSDTVariableNode> gridVariables = new BaseCollection<IGridSDTVariableNode>();

                FreeStyleSectionNode freestyleSectionNode = GetChildByType<FreeStyleSectionNode>();
                if (freestyleSectionNode != null)
                {
                    Variables = freestyleSectionNode.SelectElements(".//SDTVariable");
                }

                foreach (SDTVariableNode variableNode in Variables)
                {
                    if (variableNode.SelectSingleElement("ancestor::Grid") == null && variableNode.SelectElements("ancestor::FreeStyleGrid").Last() == this)
                    {
                        gridVariables.Add(variableNode);
                    }
                }

                return gridVariables;
            }
        }

        internal override BaseCollection<IGridAttributeNode> GridAttributes
        {
            get
            {
                // Same ownership filtering as GridVariables, applied to Attribute elements.
                IEnumerable<BaseDesignerNode> attributes = new List<BaseDesignerNode>();
                BaseCollection<IGridAttributeNode> gridAttributes = new BaseCollection<IGridAttributeNode>();

                FreeStyleSectionNode freestyleSectionNode = GetChildByType<FreeStyleSectionNode>();
                if (freestyleSectionNode != null)
                {
                    attributes = freestyleSectionNode.SelectElements(".//Attribute");
                }

                foreach (AttributeNode attributeNode in attributes)
                {
                    if (attributeNode.SelectSingleElement("ancestor::Grid") == null && attributeNode.SelectElements("ancestor::FreeStyleGrid").Last() == this)
                    {
                        gridAttributes.Add(attributeNode);
                    }
                }

                return gridAttributes;
            }
        }

        internal override BaseCollection<IInitialize> InGridActions
        {
            get
            {
                BaseCollection<IInitialize> actions = new BaseCollection<IInitialize>();

                FreeStyleSectionNode freestyleSectionNode = GetChildByType<FreeStyleSectionNode>();
                if (freestyleSectionNode != null)
                {
                    // Both single actions and action groups are selected in one query; a group and
                    // the actions inside it are then told apart below.
                    IEnumerable<BaseDesignerNode> initializerNodes = freestyleSectionNode.SelectElements(".//Action | .//ActionGroup");
                    foreach (IInitialize initialize in initializerNodes)
                    {
                        if (initialize is ActionNode)
                        {
                            // Actions whose parent is an ActionGroupNode are skipped, so only the
                            // group itself is listed and its members are not counted twice.
                            if (!(initialize.IParent is ActionGroupNode))
                            {
                                ActionNode action = initialize as ActionNode;
                                // An action counts only when the grid it reports for in-row
                                // placement is this exact node.
                                if (this == action.GetGridIfIsInRowGridAction)
                                    actions.Add(initialize);
                            }
                        }
                        else
                        {
                            // Any selected element that is not an ActionNode is treated as an
                            // ActionGroupNode and filtered the same way.
                            ActionGroupNode actionGroup = initialize as ActionGroupNode;
                            if (this == actionGroup.GetGridIfIsInRowGridAction)
                                actions.Add(initialize);
                        }

                    }
                }

                return actions;
            }
        }

        /// <summary>
        /// Returning false means this grid does not handle order selection.
        /// </summary>
        internal override bool HandlesOrderSelectionInGrid()
        {
            return false;
        }

        internal override void AppendSpecificLoadCode(StringBuilder sb)
        {
        }

        /// <summary>
        /// Emits visibility initialization for every owned variable first, then free-style refresh
        /// code for every owned attribute. Each collection is rebuilt when read.
        /// </summary>
        internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
        {
            foreach (VariableNode variable in this.GridVariables)
            {
                variable.AppendVisibilityInitializationCode(sb);
            }

            foreach (AttributeNode attribute in this.GridAttributes)
            {
                attribute.AppendFreeStyleRefreshCode(sb);
            }
        }

        internal override void GenerateDeprecatedCheckAllCode(StringBuilder sb)
        {
        }

        protected override string getRuntimeColumnSelectionWebForm(WebFormPart webFormPart)
        {
            return string.Empty;
        }

        /// <summary>
        /// Produces classic table markup. A FreeStyleSectionNode child must exist, because its
        /// Columns value is read without a null check. The theme is passed as its string form, or
        /// as an empty string when unset.
        /// </summary>
        protected override string GridWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
        {
            StringBuilder sb;
            Dictionary<string, object> props;
            bool addCheckVariable;

            sb = new StringBuilder();
            GetPropertiesForGridControl(out props, out addCheckVariable);

            FreeStyleSectionNode freeStyleSection = this.GetChildByType<FreeStyleSectionNode>();

            sb.Append(WebForm.BeginFreeStyleGrid(this.GetControlNameFromId("Grid"), this.Theme != null ? this.Theme.ToString() : string.Empty, maxRows, freeStyleSection.Columns, conditions, orders, 1, 0, props));

            // With row selection, the ItemSelected variable gets its own top-left aligned cell and
            // the content goes in a second cell. Without it, there is a single cell. Either way,
            // exactly one TD is left open and is closed after the children are added.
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

            foreach (BaseDesignerNode child in this.GetChildByType<FreeStyleSectionNode>().Children)
            {
                // Only children that implement IWebFormGenerator contribute markup, in child
                // order; other children are skipped silently.
                if (child as IWebFormGenerator != null)
                {
                    sb.Append(((IWebFormGenerator)child).GetWebForm(webFormPart));
                }
            }
            sb.Append("</TD></TR>");

            sb.Append(WebForm.EndFreeStyleGrid());

            return sb.ToString();
        }

        /// <summary>
        /// Shared by both renderings. When multiple-selection drag and drop applies, both AllowDrag
        /// and AllowDrop are set whatever the individual flags say. Otherwise each key is added
        /// only when its own flag is true, and is absent rather than false. ControlBaseTable needs
        /// both a base transaction and the WithBaseTable grid type, while collection is added only
        /// for SDT grids. Each key is added at most once, so Dictionary.Add never meets a
        /// duplicate.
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

            if (this.BaseTrn != null && this.GridType == GridType_Enum.WithBaseTable)
            {
                props.Add("ControlBaseTable", this.BaseTrn.GetFullQualifiedName(this.FormDesignerPart.Model));
            }

            if (this.GridType == GridType_Enum.SDTGrid)
            {
                props.Add("collection", this.GetSDTCollection());
            }

            addCheckVariable = ShouldIncludeRowSelection();
        }

        protected override string GetRuntimeColumnSelectionAbstractWebForm(WebFormPart webFormPart)
        {
            return string.Empty;
        }

        /// <summary>
        /// Produces the responsive layout. The nesting is: grid, container table, one row holding
        /// an optional selection cell and a content cell with a responsive table, then an optional
        /// popover row. Every Begin call must be matched by its End call in reverse order.
        /// </summary>
        protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
        {
            StringBuilder sb;
            Dictionary<string, object> props;
            bool addCheckVariable;

            sb = new StringBuilder();
            GetPropertiesForGridControl(out props, out addCheckVariable);

            FreeStyleSectionNode freeStyleSection = this.GetChildByType<FreeStyleSectionNode>();

            #region Properties

            // The indexer overwrites any same-named key left by GetPropertiesForGridControl
            // instead of throwing. The column counts for each screen size come straight from the
            // free-style section.
            props["RenderingMode"] = "Responsive";
            props["MaxCols"] = freeStyleSection.Columns;
            props["multi_columns_xs"] = freeStyleSection.ColumnsExtraSmall;
            props["multi_columns_sm"] = freeStyleSection.ColumnsSmall;
            props["multi_columns_md"] = freeStyleSection.ColumnsMedium;
            props["multi_columns_lg"] = freeStyleSection.ColumnsLarge;

            ContentPagePropertiesBasicFunctions.AddPagingModeProperties(this, props);

            // The Unique property is considered only for grids with a base table; the helper
            // decides whether it is actually added.
            if (this.GridType == GridType_Enum.WithBaseTable)
            {
                UniqueHelper.AddUniquePropertyIfNeeded(this.Unique, props);
            }

            #endregion

            sb.Append(WebLayoutHelper.BeginGrid(this.GetControlNameFromId("Grid"), this.Theme != null ? this.Theme.ToString() : string.Empty, maxRows, conditions, orders, props));

            sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId("FreeStyleContainerTable"), "LanviRaTable_FullWidth"));
            sb.Append(WebLayoutHelper.BeginTableRow());

            #region Item Selected variable
            if (addCheckVariable)
            {
                // The checkbox cell takes its class from the designer settings. Setting
                // labelPosition to None renders the ItemSelected variable without a label.
                WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                Dictionary<string, object> oldFreeStylePopOverProperties = new Dictionary<string, object>();
                oldFreeStylePopOverProperties["labelPosition"] = "None";

                sb.Append(WebLayoutHelper.BeginTableCell("", settings.CheckBoxCellFreeStyleClass));
                string itemSelectedVariableName = this.GetVariableNameFromId("ItemSelected");
                sb.Append(WebLayoutHelper.Variable(itemSelectedVariableName, properties: oldFreeStylePopOverProperties));
                sb.Append(WebLayoutHelper.EndTableCell());
            }
            #endregion

            sb.Append(WebLayoutHelper.BeginTableCell());
            sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("MainFreeStyleResponsiveTable"), null));

            // Each abstract-capable child is wrapped in its own row and cell, so children stack
            // vertically inside the responsive table.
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

            #region FreeStyle PopOver management

            // Popover controls go in a separate row after the content row, still inside the
            // container table. They are wrapped in a section with the invisible table class.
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

            #endregion

            sb.Append(WebLayoutHelper.EndTable());
            sb.Append(WebLayoutHelper.EndGrid());

            return sb.ToString();
        }

        /// <summary>
        /// Returning false means the newer check-all code is never generated for this grid.
        /// </summary>
        public override bool ShouldGenerateNewCheckAll()
        {
            return false;
        }

        internal override void LoadComboActions(StringBuilder sb)
        {
            #region Generate Load event for Combo actions
            {
                // Only action groups are initialized for the Load event; single in-row actions are
                // left out. Each group's Initialize result is appended in InGridActions order.
                IEnumerable<IInitialize> initializerNodes = from n in this.InGridActions where n is ActionGroupNode select n;
                foreach (IInitialize initialize in initializerNodes)
                {
                    sb.Append(initialize.Initialize(string.Empty, Event_Type.Load, null));
                }
            }
            #endregion
        }

        /// <summary>
        /// This is a lazy iterator, so GridVariables is evaluated only when the result is
        /// enumerated. It yields owned variables that are a selected key or are shown in the
        /// selected grid.
        /// </summary>
        internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
        {
            FreeStyleGridNode node = this;

            foreach (VariableNode node0 in node.GridVariables)
            {
                if (node0.IsSelectedKey() || node0.ShouldShowInSelectedGrid())
                    yield return node0;
            }
        }

        /// <summary>
        /// The checks run in a fixed order and return at the first decision. A nested grid always
        /// returns false, even when ForceMultirow is set. ForceMultirow then returns true. Next,
        /// any owned action with Confirm set to Conditional returns true. Otherwise the
        /// row-selection check decides.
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

                foreach (ActionNode action in SelectElements(".//Action[@Confirm = \"Conditional\"]"))
                    if (PertainsToThisFreestyle(action))
                        return true;

                return ShouldGenerateNewRowSelection();
            }
        }

        /// <summary>
        /// Applies the same ownership test used by the variable and attribute collections: no Grid
        /// ancestor, and this grid as the last result of the FreeStyleGrid ancestor query.
        /// </summary>
        private bool PertainsToThisFreestyle(BaseDesignerNode node)
        {
            return node.SelectSingleElement("ancestor::Grid") == null && node.SelectElements("ancestor::FreeStyleGrid").Last() == this;
        }
    }
}
