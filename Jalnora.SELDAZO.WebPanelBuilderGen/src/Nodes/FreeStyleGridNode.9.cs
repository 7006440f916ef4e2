/*
 * Describes a free-style grid in the web panel designer and turns it into markup and event code.
 * The grid's repeated content sits in a FreeStyleSectionNode child. The variable, SDT variable,
 * attribute and in-row action collections are gathered from that section, keeping only elements
 * that belong to this grid and not to an inner Grid or inner free-style grid. Two renderings share
 * GetPropertiesForGridControl for drag and drop, base table, SDT collection and row-selection
 * settings: a classic table web form and an abstract responsive layout built with WebLayoutHelper.
 * Several base-grid hooks are switched off: standard action subroutines, check-all code, runtime
 * column selection and order selection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Categories;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Exceptions;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Collections;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Collections;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.Attributes;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Visitors;
using Jalnora.SELDAZO.Common;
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

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Registers the node under the "FreeStyleGrid" element name. That name is what the
    /// ancestor::FreeStyleGrid queries below match when they decide which grid owns a nested
    /// variable, attribute or action.
    /// </summary>
    [NodeDefinition("FreeStyleGrid", false, "LanviRa.Resources.Icons, FreeStyleGrid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
    public class FreeStyleGridNode : BaseGridNode
    {
        #region Constructors

        /// <summary>
        /// Adds no state of its own; parent and designer part go straight to BaseGridNode.
        /// </summary>
        public FreeStyleGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart) { }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// The actions container is whichever ActionsNode child GetChildByType returns for this
        /// grid.
        /// </summary>
        public override ActionsNode IWebFormActionsContainer
        {
            get { return GetChildByType<ActionsNode>(); }
        }
        #endregion
        #region Override methods

       /// <summary>
       /// Free-style grids never ask the base class to emit a standard actions subroutine, so the
       /// code accessor below returns null instead of text.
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
                // Prefers the user-given name: InternalName "Products" gives caption "Products",
                // while an empty or null InternalName falls back to the base caption.
                string caption = string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName;
                return caption;
            }
        }
        #endregion
        #region Property
        /// <summary>
        /// The theme class is stored under the "Theme" property key, defaults to FreeStyleGrid_WPB,
        /// and is limited to free-style grid classes by the BaseClassType attribute.
        /// </summary>
        [System.ComponentModel.Category("Appearance")]
        [System.ComponentModel.Description("Class")]
        [BaseDesignerNodeVisibleResolver("Scroll")]
        [NodePropertyDefinition]
        [BaseClassType(BaseClassTypesEnum.FreeStyleGrid)]
        [System.ComponentModel.DefaultValue("FreeStyleGrid_WPB")]
        public override ClassType Theme
        {
            get { return GetClassType(this, "Theme"); }
            set { SetPropertyValue("Theme", value); }
        }

        #endregion

        #region Content nodes

        /// <summary>
        /// Paging and content-page settings live on the section child, not on the grid node itself.
        /// </summary>
        public override IContentPageProperties GetContentPageProperties()
        {
            return GetChildByType<FreeStyleSectionNode>();
        }

        #endregion

        #region Public methods
        /// <summary>
        /// From the content (column names) create the node
        /// </summary>
        /// <returns></returns>
        internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
        {
            // Builds a new summary node with one field per grid item. The candidate name is
            // derived from the grid name: grid "Products" gives "Products_SelectionSummary".
            // FormDesignerPart.SetNewInternalName then assigns the final name before any fields
            // are added.
            SelectionSummaryNode selectionSummaryNode = new SelectionSummaryNode(this, FormDesignerPart);
            selectionSummaryNode.CandidateInternalName = $"{InternalName}_SelectionSummary";
            this.FormDesignerPart.SetNewInternalName(selectionSummaryNode);

            // Summary fields are rendered as a grid rather than another summary layout.
            selectionSummaryNode.GridSummaryRender = SelectionSummaryNode.GridSummaryRender_Enum.Grid;

            // Fields follow the GridItems order, and each one points back to its column through
            // that item's InternalName.
            foreach (IGridItem columnName in this.GridItems)
            {
                SelectionSummaryFieldNode selectionSummaryFieldNode = new SelectionSummaryFieldNode(selectionSummaryNode, FormDesignerPart);
                selectionSummaryFieldNode.GridFieldName = columnName.InternalName;
                selectionSummaryNode.Children.Add(selectionSummaryFieldNode);
            }

            return selectionSummaryNode;
        }

        #endregion
        #region  Internal properties

        internal override BaseCollection<IGridVariableNode> GridVariables
        {
            get
            {
                // Starts from an empty list so a grid without a section child yields an empty
                // collection instead of null.
                IEnumerable<BaseDesignerNode> variables = new List<BaseDesignerNode>();
                BaseCollection<IGridVariableNode> grid = new BaseCollection<IGridVariableNode>();

                FreeStyleSectionNode content = this.GetChildByType<FreeStyleSectionNode>();
                if (content != null)
                {
                    // ".//" searches every depth under the section, so variables inside nested
                    // tables or inner grids are found here and filtered below.
                    variables = content.SelectElements<VariableNode>(".//Variable");
                }

                foreach (VariableNode variableNode in variables)
                {
                    // Keeps a variable only when it has no Grid ancestor and the last
                    // FreeStyleGrid ancestor returned is this node. This drops variables owned by
                    // an inner standard grid or an inner free-style grid. Every match lies under
                    // this grid's section, so the ancestor query always has at least one result
                    // for Last().
                    if (variableNode.SelectSingleElement("ancestor::Grid") == null && variableNode.SelectElements<FreeStyleGridNode>("ancestor::FreeStyleGrid").Last() == this)
                    {
                        grid.Add(variableNode);
                    }
                }

                return grid;
            }
        }

        internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables
        {
            get
            {
                IEnumerable<BaseDesignerNode> variables = new List<BaseDesignerNode>();
                BaseCollection<IGridSDTVariableNode> grid = new BaseCollection<IGridSDTVariableNode>();

                FreeStyleSectionNode content = this.GetChildByType<FreeStyleSectionNode>();
                if (content != null)
                {
                    // Same descendant search and ownership filter as GridVariables, applied to SDT
                    // variables.
                    variables = content.SelectElements<SDTVariableNode>(".//SDTVariable");
                }

                foreach (SDTVariableNode variableNode in variables)
                {
                    if (variableNode.SelectSingleElement("ancestor::Grid") == null && variableNode.SelectElements<FreeStyleGridNode>("ancestor::FreeStyleGrid").Last() == this)
                    {
                        grid.Add(variableNode);
                    }
                }

                return grid;
            }
        }

        internal override BaseCollection<IGridAttributeNode> GridAttributes
        {
            get
            {
                IEnumerable<BaseDesignerNode> attributes = new List<BaseDesignerNode>();
                BaseCollection<IGridAttributeNode> grid = new BaseCollection<IGridAttributeNode>();

                FreeStyleSectionNode content = this.GetChildByType<FreeStyleSectionNode>();
                if (content != null)
                {
                    // Same descendant search and ownership filter as GridVariables, applied to
                    // attributes.
                    attributes = content.SelectElements<AttributeNode>(".//Attribute");

                }

                foreach (AttributeNode attributeNode in attributes)
                {
                    if (attributeNode.SelectSingleElement("ancestor::Grid") == null && attributeNode.SelectElements<FreeStyleGridNode>("ancestor::FreeStyleGrid").Last() == this)
                    {
                        grid.Add(attributeNode);
                    }
                }

                return grid;
            }
        }

        internal override BaseCollection<IInitialize> InGridActions
        {
            get
            {
                BaseCollection<IInitialize> inGridActions = new BaseCollection<IInitialize>();
                FreeStyleSectionNode content = this.GetChildByType<FreeStyleSectionNode>();

                if (content != null)
                {
                    // The query returns both single actions and action groups found anywhere under
                    // the section.
                    foreach (IInitialize node in content.SelectElements<IInitialize>(".//Action | .//ActionGroup"))
                    {
                        if (node is ActionNode)
                        {
                            // An action whose direct parent is a group is skipped, so grouped
                            // actions enter the list only through their group.
                            if (!(node.IParent is ActionGroupNode))
                            {
                                ActionNode myAction = node as ActionNode;
                                // An action counts only when its row-grid owner is this exact
                                // node, which excludes actions that belong to nested grids.
                                if (this == myAction.GetGridIfIsInRowGridAction)
                                {
                                    inGridActions.Add(node);
                                }
                            }
                        }
                        else
                        {
                            // The query matches only Action and ActionGroup elements, so any
                            // result that is not an ActionNode is handled as a group and gets the
                            // same owner check.
                            ActionGroupNode myActionGroup = node as ActionGroupNode;
                            if (this == myActionGroup.GetGridIfIsInRowGridAction)
                            {
                                inGridActions.Add(node);
                            }
                        }
                    }
                }

                return inGridActions;
            }
        }
        #endregion

        #region Code generation
        /// <summary>
        /// Free-style grids take no part in the base grid's order-selection handling.
        /// </summary>
        internal override bool HandlesOrderSelectionInGrid()
        {
            return false;
        }
        /// <summary>
        /// Nothing grid-specific is added to the Load event for this grid type.
        /// </summary>
        internal override void AppendSpecificLoadCode(StringBuilder sb)
        {
            // do nothing
        }

        /// <summary>
        /// Refresh code runs visibility initialization for every owned variable, then free-style
        /// refresh code for every owned attribute. SDT variables add nothing here.
        /// </summary>
        internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
        {
            foreach (VariableNode variable in this.GridVariables)
            {
                variable.AppendVisibilityInitializationCode(sb);
            }

            // Attributes
            foreach (AttributeNode attribute in this.GridAttributes)
            {
                attribute.AppendFreeStyleRefreshCode(sb);
            }
        }

        /// <summary>
        /// Intentionally empty override; the base grid's legacy check-all code is never emitted for
        /// this grid.
        /// </summary>
        internal override void GenerateDeprecatedCheckAllCode(StringBuilder sb)
        {
            // Do not generate check all code for FreeStyleGrid.
        }

        /// <summary>
        /// There is no runtime column selection markup for a free-style layout.
        /// </summary>
        protected override string getRuntimeColumnSelectionWebForm(WebFormPart webFormPart)
        {
            return string.Empty;
        }

        /// <summary>
        /// Classic rendering: a BeginFreeStyleGrid header, then a single table row holding the
        /// section's markup, then EndFreeStyleGrid. This expects a FreeStyleSectionNode child,
        /// since its Columns and Children are read here. When row selection is on, the row gets two
        /// cells: the ItemSelected checkbox variable on the left and the section's content on the
        /// right.
        /// </summary>
        protected override string GridWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
        {
            StringBuilder sb = new StringBuilder();
            // 1- Begin Grid
            {
                GetPropertiesForGridControl(out Dictionary<string, object> props, out bool addCheckVariable);
                FreeStyleSectionNode section = GetChildByType<FreeStyleSectionNode>();

                // A null Theme is passed as an empty class name.
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginFreeStyleGrid(GetControlNameFromId("Grid"), Theme != null ? Theme.ToString() : string.Empty, maxRows, section.Columns, conditions, orders, 1, 0, props));

                if (addCheckVariable)
                {
                    sb.Append("<TR><TD align=\"left\" valign=\"top\" >");
                    {
                        sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(GetVariableNameFromId("ItemSelected")));
                    }
                    sb.Append("</TD><TD>");
                    {
                        foreach (BaseDesignerNode child in GetChildByType<FreeStyleSectionNode>().Children)
                        {
                            // Only children that implement IWebFormGenerator add markup; other
                            // children are skipped silently.
                            if (child is IWebFormGenerator iWebForm)
                            {
                                sb.Append(iWebForm.GetWebForm(webFormPart));
                            }
                        }

                        sb.Append("</TD></TR>");
                    }
                }
                else
                {
                    sb.Append("<TR><TD>");
                    {
                        // Without row selection, all generated child markup goes into a single
                        // cell.
                        foreach (BaseDesignerNode child in GetChildByType<FreeStyleSectionNode>().Children)
                        {
                            if (child is IWebFormGenerator iWebForm)
                            {
                                sb.Append(iWebForm.GetWebForm(webFormPart));
                            }
                        }

                        sb.Append("</TD></TR>");
                    }
                }
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndFreeStyleGrid());
            }
            return sb.ToString();
        }
        // Private auxiliar methods
        private void GetPropertiesForGridControl(out Dictionary<string, object> props, out bool addCheckVariable)
        {
            // A fresh dictionary is built on each call, so callers may add or overwrite keys
            // freely. Multiple-selection drag and drop forces both AllowDrag and AllowDrop.
            // Otherwise each flag is added on its own: AllowDrag true with AllowDrop false adds
            // only "AllowDrag". ControlBaseTable is added only for base-table grids with a
            // BaseTrn, and "collection" only for SDT grids.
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

            if (BaseTrn != null && GridType == GridType_Enum.WithBaseTable)
            {
                props.Add("ControlBaseTable", BaseTrn.GetFullQualifiedName(FormDesignerPart.Model));
            }

            if (this.GridType == GridType_Enum.SDTGrid)
            {
                props.Add("collection", GetSDTCollection());
            }
            // The out flag tells both renderers whether to add the ItemSelected checkbox cell.
            addCheckVariable = this.ShouldIncludeRowSelection();
        }

        /// <summary>
        /// The abstract layout also omits runtime column selection.
        /// </summary>
        protected override string GetRuntimeColumnSelectionAbstractWebForm(WebFormPart webFormPart)
        {
            return string.Empty;
        }

        /// <summary>
        /// Responsive rendering. The structure nests a grid, then the FreeStyleContainerTable, then
        /// a row with an optional checkbox cell and a content cell. The content cell holds
        /// MainFreeStyleResponsiveTable, with one row and cell for each abstract-form child. An
        /// optional popover row follows, and then the table and grid are closed in reverse order.
        /// </summary>
        protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
        {
            StringBuilder sb = new StringBuilder();
            FreeStyleSectionNode section;

            // 1- Begin Grid
            {
                GetPropertiesForGridControl(out Dictionary<string, object> props, out bool addCheckVariable);
                section = this.GetChildByType<FreeStyleSectionNode>();

                // Indexer assignment replaces any existing key instead of throwing as Add would.
                // The column count and the extra-small to large breakpoint column counts are
                // copied from the section.
                props["RenderingMode"] = "Responsive";
                props["MaxCols"] = section.Columns;
                props["multi_columns_xs"] = section.ColumnsExtraSmall;
                props["multi_columns_sm"] = section.ColumnsSmall;
                props["multi_columns_md"] = section.ColumnsMedium;
                props["multi_columns_lg"] = section.ColumnsLarge;
                // Paging-mode keys are added by the shared content-page helper using this grid's
                // settings.
                ContentPagePropertiesBasicFunctions.AddPagingModeProperties(this, props);
                if (GridType == GridType_Enum.WithBaseTable)
                {
                    // The Unique setting is considered only for base-table grids; SDT and other
                    // grid types skip it.
                    Jalnora.SELDAZO.Common.ExtendProperties.UniqueHelper.AddUniquePropertyIfNeeded(Unique, props);
                }

                sb.Append(WebLayoutHelper.BeginGrid(GetControlNameFromId("Grid"), Theme != null ? Theme.ToString() : string.Empty, maxRows, conditions, orders, props));

                // Begin table
                sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("FreeStyleContainerTable"), "LanviRaTable_FullWidth"));
                {
                    sb.Append(WebLayoutHelper.BeginTableRow());
                    {
                        if (addCheckVariable)
                        {
                            // The checkbox cell class comes from the designer-wide settings. Its
                            // label is suppressed so only the box shows in the row.
                            WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                            Dictionary<string, object> variableProps = new Dictionary<string, object>();
                            variableProps["labelPosition"] = "None";
                            sb.Append(WebLayoutHelper.BeginTableCell("", settings.CheckBoxCellFreeStyleClass));
                            sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId("ItemSelected"), (string)null, (string)null, (Jalnora.Genexus.Common.Helpers.ControlInfo)null, variableProps));
                            sb.Append(WebLayoutHelper.EndTableCell());
                        }

                        sb.Append(WebLayoutHelper.BeginTableCell());

                        // -- ---------------------------------------------------------------------------
                        // -- <MainFreeStyleResponsiveTable>
                        // -- ---------------------------------------------------------------------------
                        sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("MainFreeStyleResponsiveTable"), null));
                        {
                            // Each child implementing IAbstractWebFormGenerator is wrapped in its
                            // own row and cell, so children stack vertically in the responsive
                            // table.
                            foreach (BaseDesignerNode child in section.Children)
                            {
                                if (child is IAbstractWebFormGenerator iAbstractWebForm)
                                {
                                    sb.Append(WebLayoutHelper.BeginTableRow());
                                    sb.Append(WebLayoutHelper.BeginTableCell());
                                    sb.Append(iAbstractWebForm.GetAbstractWebForm(webFormPart));
                                    sb.Append(WebLayoutHelper.EndTableCell());
                                    sb.Append(WebLayoutHelper.EndTableRow());
                                }
                            }
                        }
                        // </MainFreeStyleResponsiveTable>
                        sb.Append(WebLayoutHelper.EndResponsiveTable());

                        sb.Append(WebLayoutHelper.EndTableCell());
                    }
                    sb.Append(WebLayoutHelper.EndTableRow());

                    // -----------------------------------------------------------------
                    // <RowGridActions>
                    // -----------------------------------------------------------------
                    bool renderInPopOver = PopOverHelper.ShouldGeneratePopOverControls(this);
                    // Generate the markup inside the popover
                    if (renderInPopOver)
                    {
                        sb.Append(WebLayoutHelper.BeginTableRow());
                        sb.Append(WebLayoutHelper.BeginTableCell("", ""));
                        sb.AppendLine(WebLayoutHelper.BeginSection("PopOverControlsContainer", "LanviRaTable_Invisible"));
                        sb.Append(PopOverHelper.GetAbstractPopOverControls(this, FormDesignerPart.Model));
                        sb.AppendLine(WebLayoutHelper.EndSection());
                        sb.Append(WebLayoutHelper.EndTableCell());
                        sb.Append(WebLayoutHelper.EndTableRow());
                    }
                }
                sb.Append(WebLayoutHelper.EndTable());
                sb.Append(WebLayoutHelper.EndGrid());
            }
            return sb.ToString();
        }

        #endregion

        #region Overrides of Grid

        /// <summary>
        /// The newer check-all generation is also disabled for this grid type.
        /// </summary>
        public override bool ShouldGenerateNewCheckAll()
        {
            return false;
        }

        /// <summary>
        /// Only action groups from InGridActions are initialized for the Load event, with an empty
        /// first argument. Single in-row actions produce no combo loading code.
        /// </summary>
        internal override void LoadComboActions(StringBuilder sb)
        {
            foreach (IInitialize actionGrid in InGridActions.Where(n => n is ActionGroupNode))
            {
                sb.Append(actionGrid.Initialize(string.Empty, Event_Type.Load));
            }
        }

        #endregion

        #region Deleting records

        /// <summary>
        /// Lazy iterator over owned variables that are a selected key or are shown in the
        /// selected-items grid. It re-reads GridVariables each time it is enumerated.
        /// </summary>
        internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
        {
            foreach (IGridVariableNode variable in GridVariables)
            {
                if (variable.IsSelectedKey() || variable.ShouldShowInSelectedGrid())
                {
                    yield return variable;
                }
            }
        }

        /// <summary>
        /// Checks are applied in order. A nested grid never gets a generated key, even if
        /// ForceMultirow is set. ForceMultirow then forces one. Next, any conditionally confirmed
        /// action owned by this grid requires one. Otherwise the result is whatever
        /// ShouldGenerateNewRowSelection returns.
        /// </summary>
        internal override bool NeedGenerateGridKey
        {
            get
            {
                if (IsNestedGrid)
                {
                    // we do not generate BC`Key` for nested grids
                    return false;
                }

                if (ForceMultirow)
                {
                    return true;
                }

                // The search covers every depth under this node, so actions belonging to inner
                // grids are also found and must be filtered out.
                foreach (ActionNode action in SelectElements<ActionNode>(".//Action[@Confirm = \"Conditional\"]"))
                {
                    // Actions under an inner Grid or an inner free-style grid do not make this
                    // grid need a key.
                    if (!PertainsToThisFreestyle(action))
                    {
                        continue;
                    }
                    return true;
                }
                return ShouldGenerateNewRowSelection();
            }
        }

        private bool PertainsToThisFreestyle(BaseDesignerNode node)
        {
            // Same ownership rule the collection getters apply inline: no Grid ancestor, and this
            // node is the last FreeStyleGrid ancestor returned.
            if (node.SelectSingleElement("ancestor::Grid") == null && node.SelectElements<FreeStyleGridNode>("ancestor::FreeStyleGrid").Last() == this)
            {
                return true;
            }
            return false;
        }

        #endregion
    }
}
