/*
 * Models a free-style grid node in the web panel designer and turns it into generated form markup
 * and event code. Most lookups go through the FreeStyleSectionNode child. The variable, SDT
 * variable, attribute and action collections search below that child by path. They keep only nodes
 * that sit under no plain Grid and whose last FreeStyleGrid ancestor is this node. Both form
 * generators first call GetPropertiesForGridControl, then wrap each section child's own markup,
 * with an optional row-selection checkbox cell placed before the content. The refresh,
 * combo-loading and grid-key logic reuse those same filtered collections.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using LanviRa.Resources;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.Genexus.Common.Parts;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Registers the node under the FreeStyleGrid name with its icon resource; the node caption is
    /// taken from the InternalName property.
    /// </summary>
    [NodeDefinition("FreeStyleGrid", false, "LanviRa.Resources.Icons, FreeStyleGrid",
        typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name",
            CaptionProperties = "InternalName",
            ManagesChildrenSet = true)]
    public class FreeStyleGridNode : BaseGridNode, INodeGetDefaultValue, INodeIsVisibleProperty
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FreeStyleGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
            : base(parent, formDesignerPart)
        {
        }

        /// <summary>
        /// The actions container is this node's ActionsNode child, found by type with
        /// GetChildByType.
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
        /// Free-style grids report no standard actions subroutine, and StandardActionSubroutineCode
        /// below returns null to match.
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
                
        /// <summary>
        /// Uses InternalName when it has text and falls back to the base caption only when it is
        /// null or empty; a grid named Orders is captioned Orders.
        /// </summary>
        public override string InternalCaption
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (string.IsNullOrEmpty(this.InternalName))
                    return base.InternalCaption;
                return this.InternalName;
            }
        }

        /// <summary>
        /// Theme defaults to the FreeStyleGrid_WPB class and is chosen from web theme classes. The
        /// getter reads and the setter writes the same "Theme" key, so both strings must stay
        /// identical.
        /// </summary>
        [NodePropertyDefinition()]
        [Description("Class")]
        [BaseDesignerNodeVisibleResolver("Scroll"), Category("Appearance")]
        [DefaultValue("FreeStyleGrid_WPB")]
        [BaseClassType(BaseClassTypesEnum.WebTheme)]
        public override ClassType Theme
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetClassType(this, "Theme"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetPropertyValue("Theme", value);
            }
        }

        /// <summary>
        /// Passes straight to the base grid, so free-style grids share the base defaults while
        /// still exposing INodeGetDefaultValue on this type.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            return base.GetDefaultValue(propertyName, properties, out value);
        }

        /// <summary>
        /// Visibility rules are likewise inherited unchanged from the base grid.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            return base.IsVisibleProperty(propertyName, propertyBag);
        }

        /// <summary>
        /// Content-page settings such as columns and paging are read from the section child, which
        /// is returned as the IContentPageProperties implementation.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override IContentPageProperties GetContentPageProperties()
        {
            return GetChildByType<FreeStyleSectionNode>();
        }

        /// <summary>
        /// Builds a selection summary rendered as a grid, with one field per grid item. For a grid
        /// named Orders the candidate name is Orders_SelectionSummary. SetNewInternalName on the
        /// designer part then assigns the node's actual name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
        {
            //Create an auto generated SelectionSummary
            SelectionSummaryNode selectionSummaryNode;
            selectionSummaryNode = new SelectionSummaryNode(this, FormDesignerPart);
            selectionSummaryNode.CandidateInternalName = this.InternalName + "_SelectionSummary";
            this.FormDesignerPart.SetNewInternalName(selectionSummaryNode);
            selectionSummaryNode.GridSummaryRender = SelectionSummaryNode.GridSummaryRender_Enum.Grid;

            // Fields are added in GridItems order, and each refers to its item by the item's
            // InternalName string.
            foreach (IGridItem gridItem in this.GridItems)
            {
                SelectionSummaryFieldNode selectionSummaryFieldNode;
                selectionSummaryFieldNode = new SelectionSummaryFieldNode(selectionSummaryNode, FormDesignerPart);
                selectionSummaryFieldNode.GridFieldName = gridItem.InternalName;
                selectionSummaryNode.Children.Add(selectionSummaryFieldNode);
            }

            return selectionSummaryNode;
        }

        /// <summary>
        /// Collects the Variable nodes owned by this free-style grid, using the ownership rule
        /// shared with GridSDTVariables, GridAttributes and PertainsToThisFreestyle.
        /// </summary>
        internal override BaseCollection<IGridVariableNode> GridVariables
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Starting from an empty list means a missing section gives an empty result
                // instead of null.
                IEnumerable<BaseDesignerNode> vars = new List<BaseDesignerNode>();
                BaseCollection<IGridVariableNode> result = new BaseCollection<IGridVariableNode>();
                FreeStyleSectionNode section = GetChildByType<FreeStyleSectionNode>();

                if (section != null)
                    vars = section.SelectElements(".//Variable");

                foreach (VariableNode node in vars)
                {
                    // Variables under a plain Grid belong to that grid and are skipped.
                    if (node.SelectSingleElement("ancestor::Grid") == null)
                    {
                        IBaseCollection<BaseDesignerNode> ancestorFreeStyleGrid = node.SelectElements("ancestor::FreeStyleGrid");
                        // The node is kept only when the last entry of its FreeStyleGrid ancestor
                        // list is this grid, so each node counts for at most one free-style grid.
                        if (ancestorFreeStyleGrid[ancestorFreeStyleGrid.Count-1] == this)
                            result.Add(node);
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Same selection as GridVariables, applied to SDTVariable elements.
        /// </summary>
        internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                IEnumerable<BaseDesignerNode> vars = new List<BaseDesignerNode>();
                BaseCollection<IGridSDTVariableNode> result = new BaseCollection<IGridSDTVariableNode>();
                FreeStyleSectionNode section = GetChildByType<FreeStyleSectionNode>();

                if (section != null)
                    vars = section.SelectElements(".//SDTVariable");

                foreach (SDTVariableNode node in vars)
                {
                    if (node.SelectSingleElement("ancestor::Grid") == null)
                    {
                        IBaseCollection<BaseDesignerNode> ancestorFreeStyleGrid = node.SelectElements("ancestor::FreeStyleGrid");
                        if (ancestorFreeStyleGrid[ancestorFreeStyleGrid.Count-1] == this)
                            result.Add(node);
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Same selection as GridVariables, applied to Attribute elements.
        /// </summary>
        internal override BaseCollection<IGridAttributeNode> GridAttributes
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                IEnumerable<BaseDesignerNode> atts = new List<BaseDesignerNode>();
                BaseCollection<IGridAttributeNode> result = new BaseCollection<IGridAttributeNode>();
                FreeStyleSectionNode section = GetChildByType<FreeStyleSectionNode>();

                if (section != null)
                    atts = section.SelectElements(".//Attribute");

                foreach (AttributeNode node in atts)
                {
                    if (node.SelectSingleElement("ancestor::Grid") == null)
                    {
                        IBaseCollection<BaseDesignerNode> ancestorFreeStyleGrid = node.SelectElements("ancestor::FreeStyleGrid");
                        if (ancestorFreeStyleGrid[ancestorFreeStyleGrid.Count-1] == this)
                            result.Add(node);
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Gathers the in-row actions and combos that resolve to this grid. Both generated refresh
        /// code and LoadComboActions depend on this list.
        /// </summary>
        internal override BaseCollection<IInitialize> InGridActions
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                BaseCollection<IInitialize> actions = new BaseCollection<IInitialize>();
                FreeStyleSectionNode section = GetChildByType<FreeStyleSectionNode>();
                if (section != null)
                {
                    // The union path returns Action and Combo elements at any depth below the
                    // section in a single pass.
                    foreach (IInitialize node in section.SelectElements(".//Action | .//Combo"))
                    {
                        if (node is ActionNode)
                        {
                            // An action whose parent is a ComboNode is left out here, because its
                            // enclosing combo is matched by the same path and handled in the else
                            // branch.
                            if (!(node.IParent is ComboNode))
                            {
                                ActionNode action = node as ActionNode;
                                // An action is kept only when its GetGridIfIsInRowGridAction value
                                // is this very grid.
                                if (this == action.GetGridIfIsInRowGridAction)
                                {
                                    actions.Add(node);
                                }
                            }
                        }
                        else
                        {
                            // Anything matched that is not an ActionNode is handled as a ComboNode
                            // and kept under the same grid test.
                            ComboNode comboNode = node as ComboNode;
                            if (this == comboNode.GetGridIfIsInRowGridAction)
                            {
                                actions.Add(node);
                            }
                        }

                    }
                }
                return actions;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override bool HandlesOrderSelectionInGrid()
        {
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void AppendSpecificLoadCode(StringBuilder sb)
        {
        }

        /// <summary>
        /// Appends visibility initialization for every owned variable, then free-style refresh code
        /// for every owned attribute. All variable code comes before any attribute code in sb.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
        {
            foreach (VariableNode variableNode in GridVariables)
            {
                variableNode.AppendVisibilityInitializationCode(sb);
            }

            foreach (AttributeNode attributeNode in GridAttributes)
            {
                attributeNode.AppendFreeStyleRefreshCode(sb);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void GenerateDeprecatedCheckAllCode(StringBuilder sb)
        {
        }
        #region Webform overrides

        /// <summary>
        /// Free-style grids have no runtime column selection, so an empty string adds nothing to
        /// the form.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override string getRuntimeColumnSelectionWebForm(WebFormPart webFormPart)
        {
            return string.Empty;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override string GridWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
        {
            StringBuilder sb = new StringBuilder();

            bool printCheckBoxesColumnHead;
            Dictionary<string, object> props;
            // The property dictionary and the checkbox flag come from the same helper the abstract
            // form uses, so both outputs agree on drag, base table and row selection.
            GetPropertiesForGridControl(out props, out printCheckBoxesColumnHead);

            FreeStyleSectionNode section = GetChildByType<FreeStyleSectionNode>();
            // section is used without a null check, so this method needs a FreeStyleSectionNode
            // child. A null Theme becomes an empty class string.
            sb.Append(WebForm.BeginFreeStyleGrid(
                this.GetControlNameFromId("Grid"),
                this.Theme != null ? this.Theme.ToString() : string.Empty,
                maxRows,
                section.Columns,
                conditions,
                orders,
                1,
                0,
                props));

            // With row selection, the ItemSelected variable gets its own left-aligned, top-aligned
            // cell and the content opens a second cell in the same row. Without it the row has one
            // cell.
            if (printCheckBoxesColumnHead)
            {
                sb.Append("<TR><TD align=\"left\" valign=\"top\" >");
                sb.Append(WebForm.Variable(this.GetVariableNameFromId("ItemSelected")));
                sb.Append("</TD><TD>");
            }
            else
                sb.Append("<TR><TD>");

            // Only children that implement IWebFormGenerator add markup; the others are passed
            // over silently.
            foreach (BaseDesignerNode node in this.GetChildByType<FreeStyleSectionNode>().Children)
            {
                if (node is IWebFormGenerator)
                {
                    sb.Append(((IWebFormGenerator)node).GetWebForm(webFormPart));
                }
            }

            // Closes the single row opened by either branch above, before the grid end tag.
            sb.Append("</TD></TR>");
            sb.Append(WebForm.EndFreeStyleGrid());

            return sb.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void GetPropertiesForGridControl(out Dictionary<string, object> props, out bool addCheckVariable)
        {
            props = new Dictionary<string, object>();

            // Multiple-selection drag and drop forces both AllowDrag and AllowDrop. Otherwise each
            // flag is added only when set, and a false value is left out of the dictionary
            // entirely.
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

            // ControlBaseTable is written only for a base-table grid that has a BaseTrn, as that
            // transaction's fully qualified name in the model.
            if (this.GridType == GridType_Enum.WithBaseTable && this.BaseTrn != null)
                props.Add("ControlBaseTable", this.BaseTrn.GetFullQualifiedName(this.FormDesignerPart.Model));
            // SDT grids carry their collection from GetSDTCollection.
            if (this.GridType == GridType_Enum.SDTGrid)
                props.Add("collection", this.GetSDTCollection());

            // The out flag tells callers whether to emit the ItemSelected checkbox cell.
            addCheckVariable = this.ShouldIncludeRowSelection();
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override string GetRuntimeColumnSelectionAbstractWebForm(WebFormPart webFormPart)
        {
            return string.Empty;
        }

        /// <summary>
        /// Builds the responsive layout form: the grid wraps a full-width table. Inside it sit an
        /// optional checkbox cell, a cell holding a responsive table with one row per child, and an
        /// optional pop-over row.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
        {
            StringBuilder sb = new StringBuilder();

            bool printCheckBoxesColumnHead;
            Dictionary<string, object> props;
            GetPropertiesForGridControl(out props, out printCheckBoxesColumnHead);

            FreeStyleSectionNode section = GetChildByType<FreeStyleSectionNode>();

            // These entries use the indexer, which overwrites an existing key, whereas Add would
            // throw on a duplicate.
            props["RenderingMode"] = "Responsive";
            // Column counts come from the section. For example, Columns 3 with ColumnsSmall 1 sets
            // MaxCols to 3 and multi_columns_sm to 1.
            props["MaxCols"] = section.Columns;
            props["multi_columns_xs"] = section.ColumnsExtraSmall;
            props["multi_columns_sm"] = section.ColumnsSmall;
            props["multi_columns_md"] = section.ColumnsMedium;
            props["multi_columns_lg"] = section.ColumnsLarge;

            // Paging entries go into the same dictionary before BeginGrid consumes it, so they
            // must be added before that call.
            ContentPagePropertiesBasicFunctions.AddPagingModeProperties(this, props);

            sb.Append(WebLayoutHelper.BeginGrid(
                this.GetControlNameFromId("Grid"),
                this.Theme != null ? this.Theme.ToString() : string.Empty,
                maxRows,
                conditions,
                orders,
                props));

            sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId("FreeStyleContainerTable"), "LanviRaTable_FullWidth"));
            sb.Append(WebLayoutHelper.BeginTableRow());

            if (printCheckBoxesColumnHead)
            {
                // The checkbox cell class comes from the designer's WebPanelDesignerSettings, and
                // the variable is emitted with labelPosition None.
                WebPanelDesignerSettings settingsProperties = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                Dictionary<string, object> variablesProperties = new Dictionary<string, object>();
                variablesProperties["labelPosition"] = "None";
                sb.Append(WebLayoutHelper.BeginTableCell(string.Empty, settingsProperties.CheckBoxCellFreeStyleClass));
                sb.Append(WebLayoutHelper.Variable(this.GetVariableNameFromId("ItemSelected"), null, null, null, variablesProperties));
                sb.Append(WebLayoutHelper.EndTableCell());
            }

            sb.Append(WebLayoutHelper.BeginTableCell());
            sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("MainFreeStyleResponsiveTable"), null));

            foreach (BaseDesignerNode node in this.GetChildByType<FreeStyleSectionNode>().Children)
            {
                // Each generating child gets its own row and cell inside the responsive table.
                // Children that do not implement IAbstractWebFormGenerator add nothing.
                if (node is IAbstractWebFormGenerator)
                {
                    sb.Append(WebLayoutHelper.BeginTableRow());
                    sb.Append(WebLayoutHelper.BeginTableCell());
                    sb.Append(((IAbstractWebFormGenerator)node).GetAbstractWebForm(webFormPart));
                    sb.Append(WebLayoutHelper.EndTableCell());
                    sb.Append(WebLayoutHelper.EndTableRow());
                }
            }

            // The End calls close the elements in reverse order of their Begin calls. Any new
            // Begin call needs a matching End at the same nesting level.
            sb.Append(WebLayoutHelper.EndResponsiveTable());
            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());

            // Pop-over controls go in a separate row of the outer table, inside a section using
            // the LanviRaTable_Invisible class.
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

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool ShouldGenerateNewCheckAll()
        {
            return false;
        }

        /// <summary>
        /// Initializes only the ComboNode entries of InGridActions for the Load event, appending
        /// their code in collection order.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void LoadComboActions(StringBuilder sb)
        {
            foreach (IInitialize actionNode in InGridActions.Where(n => n is ComboNode))
            {
                sb.Append(actionNode.Initialize(string.Empty, Event_Type.Load, null, null));
            }
        }

        #endregion


        /// <summary>
        /// Lazily yields owned variables that are a selected key or are shown in the selected grid.
        /// The filter runs again on every enumeration.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
        {
            foreach (IGridVariableNode multirowVariableNode in this.GridVariables)
            {
                if (multirowVariableNode.IsSelectedKey() || multirowVariableNode.ShouldShowInSelectedGrid())
                    yield return multirowVariableNode;
            }
        }

        /// <summary>
        /// Nested grids never need a key. Otherwise, ForceMultirow wins first, then any owned
        /// action with conditional confirmation, and last the row-selection check decides.
        /// </summary>
        internal override bool NeedGenerateGridKey
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (IsNestedGrid)
                {
                    return false;
                }

                if (this.ForceMultirow)
                    return true;

                // Searches every Action below this node whose Confirm attribute is Conditional,
                // not only those in the section. Ownership is settled by PertainsToThisFreestyle.
                foreach (ActionNode action in this.SelectElements(".//Action[@Confirm = \"Conditional\"]"))
                {
                    if (PertainsToThisFreestyle(action))
                        return true;
                }

                return this.ShouldGenerateNewRowSelection();
            }
        }

        /// <summary>
        /// Applies the same ownership rule as the collection getters to a single node. The node
        /// must have no Grid ancestor, and its last FreeStyleGrid ancestor must be this grid.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool PertainsToThisFreestyle(BaseDesignerNode node)
        {
            if (node.SelectSingleElement("ancestor::Grid") == null)
            {
                IBaseCollection<BaseDesignerNode> ancestorFreeStyleGrid = node.SelectElements("ancestor::FreeStyleGrid");
                if (ancestorFreeStyleGrid[ancestorFreeStyleGrid.Count-1] == this)
                    return true;
            }

            return false;
        }
    }
}
