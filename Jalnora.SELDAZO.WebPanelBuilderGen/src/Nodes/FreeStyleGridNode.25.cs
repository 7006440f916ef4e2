/*
 * Models a free-style grid in the web panel designer: it collects the variables, SDT variables,
 * attributes and actions under its FreeStyleSectionNode child that belong to this grid, and turns
 * them into web form markup. Ownership is decided by the same ancestor test everywhere: an element
 * counts only if it has no Grid ancestor and the last FreeStyleGrid returned by its ancestor query
 * is this node. GridWebForm emits classic table markup and GetGridAbstractWebForm emits a
 * responsive layout. Both get drag-and-drop, base table, collection and row-selection settings
 * from GetPropertiesForGridControl. Several inherited generation hooks are switched off here by
 * returning false, null, an empty string or nothing.
 */
#region using directives

using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.CompilerServices;

using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Helpers;

using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Converters;
using Artech.Common.Properties;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Architecture.UI.Framework.Designers;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using System.Linq;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanel.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Helpers;

#endregion

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("FreeStyleGrid", false, "LanviRa.Resources.Icons, FreeStyleGrid", typeof(Icons),
        InternalNameVisible=true,
        InternalNameDescription = "Name",
        CaptionProperties = "InternalName",
        ManagesChildrenSet=true
    )]
    public class FreeStyleGridNode : BaseGridNode, INodeGetDefaultValue, INodeIsVisibleProperty
    {
        #region Constructor

        [MethodImpl(MethodImplOptions.NoInlining)]
        public FreeStyleGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Looked up among this node's own children on each read instead of being cached, so it
        /// follows later changes to the child set.
        /// </summary>
        override public ActionsNode IWebFormActionsContainer
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return base.GetChildByType<ActionsNode>();
            }
        }

        /// <summary>
        /// Returning false turns off the standard actions subroutine for this grid, and
        /// StandardActionSubroutineCode below returns null alongside it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        override public bool GenerateStandardActionsSubroutine()
        {
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        override public string StandardActionSubroutineCode()
        {
            return null;
        }

        override public string InternalCaption
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // An empty or null InternalName falls back to the base caption. For example,
                // InternalName "Customers" shows "Customers", while "" shows whatever the base
                // class produces.
                if (String.IsNullOrEmpty(InternalName))
                    return base.InternalCaption;
                else
                    return InternalName;
            }
        }

        /// <summary>
        /// Reads and writes go through the "Theme" property key, and the default class is
        /// FreeStyleGrid_WPB. Both generators below pass Theme to the grid markup as a string, or
        /// an empty string when it is null.
        /// </summary>
        [DefaultValue("FreeStyleGrid_WPB")]
        [Category("Appearance")]
        [Description("Class")]
        [BaseClassType(BaseClassTypesEnum.Panel)]
        [NodePropertyDefinitionAttribute]
        [BaseDesignerNodeVisibleResolverAttribute("Scroll")]
        public override ClassType Theme
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return GetClassType(this, "Theme");
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                base.SetPropertyValue("Theme", value);
            }
        }
        #endregion

        #region GetProperty 

        /// <summary>
        /// Pure pass-through to the base implementation, which this class needs to satisfy
        /// INodeGetDefaultValue.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            return base.GetDefaultValue(propertyName, properties, out value);
        }

        /// <summary>
        /// Pure pass-through to the base implementation, which this class needs to satisfy
        /// INodeIsVisibleProperty.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            return base.IsVisibleProperty(propertyName, propertyBag);
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// The FreeStyleSectionNode child serves as the content page properties. If no such child
        /// exists, the result is whatever GetChildByType returns.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override IContentPageProperties GetContentPageProperties()
        {
            return base.GetChildByType<FreeStyleSectionNode>();
        }
        #endregion
        #region Save Info methods
        /// <summary>
        /// The summary gets the candidate name InternalName + "_SelectionSummary" before
        /// SetNewInternalName receives it. It then gets one field per entry in GridItems, linked by
        /// that item's InternalName. For example, grid "Orders" with items A and B gives candidate
        /// "Orders_SelectionSummary" with two fields, A and B.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
        {
            SelectionSummaryNode sn = new SelectionSummaryNode(this, FormDesignerPart);
            sn.CandidateInternalName = InternalName + "_SelectionSummary";
            FormDesignerPart.SetNewInternalName(sn);
            sn.GridSummaryRender = SelectionSummaryNode.GridSummaryRender_Enum.Grid;

            foreach (var gi in GridItems)
            {
                SelectionSummaryFieldNode sfn = new SelectionSummaryFieldNode(sn, FormDesignerPart);
                sfn.GridFieldName = gi.InternalName;
                sn.Children.Add(sfn);
            }

            return sn;
        }
        #endregion
        #region Grid Variables
        /// <summary>
        /// Starts from an empty list so the loop simply yields an empty collection when there is no
        /// section. The foreach casts each match to VariableNode, so any other node type matching
        /// ".//Variable" would throw InvalidCastException. Matches inside a plain Grid are skipped,
        /// and so are matches whose last FreeStyleGrid ancestor is another free-style grid.
        /// </summary>
        internal override BaseCollection<IGridVariableNode> GridVariables
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                IEnumerable<BaseDesignerNode> vs = new List<BaseDesignerNode>();
                BaseCollection<IGridVariableNode> bc = new BaseCollection<IGridVariableNode>();
                FreeStyleSectionNode fssn = base.GetChildByType<FreeStyleSectionNode>();
                if (fssn != null)
                    vs = fssn.SelectElements(".//Variable");
                foreach (VariableNode v in vs)
                {
                    if (v.SelectSingleElement("ancestor::Grid") == null && v.SelectElements("ancestor::FreeStyleGrid").Last() == this)
                        bc.Add(v);
                }
                return bc;
            }
        }
        /// <summary>
        /// Uses the same section lookup and ownership filter as GridVariables, applied to
        /// SDTVariable elements cast to SDTVariableNode.
        /// </summary>
        internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                IEnumerable<BaseDesignerNode> vs = new List<BaseDesignerNode>();
                BaseCollection<IGridSDTVariableNode> bc = new BaseCollection<IGridSDTVariableNode>();
                FreeStyleSectionNode fssn = base.GetChildByType<FreeStyleSectionNode>();
                if (fssn != null)
                    vs = fssn.SelectElements(".//SDTVariable");
                foreach (SDTVariableNode v in vs)
                {
                    if (v.SelectSingleElement("ancestor::Grid") == null && v.SelectElements("ancestor::FreeStyleGrid").Last() == this)
                        bc.Add(v);
                }
                return bc;
            }
        }
        /// <summary>
        /// Uses the same section lookup and ownership filter as GridVariables, applied to Attribute
        /// elements cast to AttributeNode.
        /// </summary>
        internal override BaseCollection<IGridAttributeNode> GridAttributes
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                IEnumerable<BaseDesignerNode> a = new List<BaseDesignerNode>();
                BaseCollection<IGridAttributeNode> bc = new BaseCollection<IGridAttributeNode>();
                FreeStyleSectionNode fssn = base.GetChildByType<FreeStyleSectionNode>();
                if (fssn != null)
                    a = fssn.SelectElements(".//Attribute");
                foreach (AttributeNode v in a)
                {
                    if (v.SelectSingleElement("ancestor::Grid") == null && v.SelectElements("ancestor::FreeStyleGrid").Last() == this)
                        bc.Add(v);
                }
                return bc;
            }
        }
        #endregion
        #region Action In Grid
        /// <summary>
        /// Returns the actions and action groups whose GetGridIfIsInRowGridAction resolves to this
        /// grid. An action whose parent is an ActionGroupNode is left out, so it is represented
        /// only through its group. If there is no section, the collection is empty.
        /// </summary>
        internal override BaseCollection<IInitialize> InGridActions
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                BaseCollection<IInitialize> ab = new BaseCollection<IInitialize>();
                FreeStyleSectionNode fssn = base.GetChildByType<FreeStyleSectionNode>();
                if (fssn != null)
                {
                    foreach (IInitialize b in fssn.SelectElements(".//Action | .//ActionGroup"))
                    {
                        if (b is ActionNode)
                        {
                            // Any match that is not an ActionNode is treated as an ActionGroupNode
                            // in the else branch. If the cast fails there, ag is null and reading
                            // its property throws.
                            if (!(b.IParent is ActionGroupNode))
                            {
                                ActionNode a = b as ActionNode;
                                if (this == a.GetGridIfIsInRowGridAction)
                                    ab.Add(b);
                            }
                        }
                        else
                        {
                            ActionGroupNode ag = b as ActionGroupNode;
                            if (this == ag.GetGridIfIsInRowGridAction)
                                ab.Add(b);
                        }
                    }
                }
                return ab;
            }
        }
        #endregion

		#region Misc. 

		/// <summary>
		/// Free-style grids report no order selection handling.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override bool HandlesOrderSelectionInGrid()
        {
            return false;
        }

        /// <summary>
        /// No grid-specific load code is added.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void AppendSpecificLoadCode(StringBuilder sb)
        {
            return;
        }

        /// <summary>
        /// Variables get their visibility initialization code first, then attributes get their
        /// free-style refresh code. Both lists are recomputed through the ownership filters on each
        /// call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
        {
            foreach (VariableNode gv in GridVariables)
                gv.AppendVisibilityInitializationCode(sb);
            foreach (AttributeNode gv in GridAttributes)
                gv.AppendFreeStyleRefreshCode(sb);
        }
        #endregion Misc.

        #region Code Generation
        /// <summary>
        /// No deprecated check-all code is emitted.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void GenerateDeprecatedCheckAllCode(StringBuilder sb)
        {
            return;
        }
        /// <summary>
        /// Runtime column selection produces no markup for this grid.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override string getRuntimeColumnSelectionWebForm(WebFormPart webFormPart)
        {
            return String.Empty;
        }

        /// <summary>
        /// Expects a FreeStyleSectionNode child, because fssn is dereferenced without a null check.
        /// The output is one table row. When row selection applies, the first cell holds the
        /// ItemSelected variable aligned top-left and a second cell holds the content. Otherwise a
        /// single cell holds all the content.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override string GridWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
        {
            StringBuilder sb = new StringBuilder();

            GetPropertiesForGridControl(out var props, out var addCheckVariable);

            #region The freestyle grid definition
            FreeStyleSectionNode fssn = GetChildByType<FreeStyleSectionNode>();
            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginFreeStyleGrid(GetControlNameFromId("Grid"), Theme?.ToString() ?? string.Empty, maxRows, fssn.Columns, conditions, orders, 1, 0, props));

            if (addCheckVariable)
            {
                sb.Append("<TR><TD align=\"left\" valign=\"top\" >");
                sb.Append(WebForm.Variable(GetVariableNameFromId("ItemSelected")));
                sb.Append("</TD><TD>");
            }
            else
                sb.Append("<TR><TD>");

            // Only children implementing IWebFormGenerator contribute markup, and the rest are
            // skipped silently, keeping their order.
            foreach (var c in fssn.Children)
            {
                if (c is IWebFormGenerator)
                    sb.Append((c as IWebFormGenerator).GetWebForm(webFormPart));
            }
            sb.Append("</TD></TR>");
            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndFreeStyleGrid());

            #endregion

			return sb.ToString();
        }

        /// <summary>
        /// The two branches never both run, so each key is added at most once and Dictionary.Add
        /// cannot throw on a duplicate. Multiple-selection drag and drop forces both AllowDrag and
        /// AllowDrop. Otherwise each flag is added only when set.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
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
                    props.Add("AllowDrag", true);
                if (AllowDrop)
                    props.Add("AllowDrop", true);
            }
            // ControlBaseTable needs both a base transaction and the WithBaseTable grid type. The
            // collection key is added only for SDTGrid.
            if (BaseTrn != null && GridType == GridType_Enum.WithBaseTable)
                props.Add("ControlBaseTable", BaseTrn.GetFullQualifiedName(FormDesignerPart.Model));
            if (GridType == GridType_Enum.SDTGrid)
                props.Add("collection", GetSDTCollection());
            addCheckVariable = ShouldIncludeRowSelection();
        }

        /// <summary>
        /// The abstract web form has no runtime column selection markup either.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override string GetRuntimeColumnSelectionAbstractWebForm(WebFormPart webFormPart)
        {
            return String.Empty;
        }

        /// <summary>
        /// Also expects a FreeStyleSectionNode child. The nesting is: grid, then
        /// FreeStyleContainerTable, then one row with an optional checkbox cell and a content cell.
        /// The content cell wraps a responsive table with one row per child. An optional popover
        /// row follows, after which the table and grid are closed in reverse order.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        override protected string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
        {
            StringBuilder sb = new StringBuilder();

            GetPropertiesForGridControl(out var props, out var addCheckVariable);

            FreeStyleSectionNode fssn = GetChildByType<FreeStyleSectionNode>();
            // Indexer assignment is used rather than Add, so these entries set or replace values
            // regardless of what GetPropertiesForGridControl produced. The column counts come from
            // the section's per-breakpoint settings.
            props["RenderingMode"] = "Responsive";
            props["MaxCols"] = fssn.Columns;
            props["multi_columns_xs"] = fssn.ColumnsExtraSmall;
            props["multi_columns_sm"] = fssn.ColumnsSmall;
            props["multi_columns_md"] = fssn.ColumnsMedium;
            props["multi_columns_lg"] = fssn.ColumnsLarge;
            ContentPagePropertiesBasicFunctions.AddPagingModeProperties(this, props);

            #region The freestyle grid definition
            sb.Append(WebLayoutHelper.BeginGrid(GetControlNameFromId("Grid"), Theme?.ToString() ?? string.Empty, maxRows, conditions, orders, props));
            sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("FreeStyleContainerTable"), "LanviRaTable_FullWidth"));
            sb.Append(WebLayoutHelper.BeginTableRow());

            // The selection checkbox cell takes its class from the designer's
            // CheckBoxCellFreeStyleClass setting, and labelPosition "None" suppresses the
            // variable's label.
            if (addCheckVariable)
            {
                WebPanelDesignerSettings wpSettings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                Dictionary<string, object> hiddenProps = new Dictionary<string, object>();
                hiddenProps["labelPosition"] = "None";
                sb.Append(WebLayoutHelper.BeginTableCell(string.Empty, wpSettings.CheckBoxCellFreeStyleClass));
                string varItemSelectedName = GetVariableNameFromId("ItemSelected");
                sb.Append(WebLayoutHelper.Variable(varItemSelectedName, null, null, null, hiddenProps));
                sb.Append(WebLayoutHelper.EndTableCell());
            }

            sb.Append(WebLayoutHelper.BeginTableCell());
            sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("MainFreeStyleResponsiveTable"), null));

            // Children without IAbstractWebFormGenerator produce no row at all, so they leave no
            // empty cells behind.
            foreach (BaseDesignerNode bdn in fssn.Children)
            {
                if (bdn is IAbstractWebFormGenerator)
                {
                    sb.Append(WebLayoutHelper.BeginTableRow());
                    sb.Append(WebLayoutHelper.BeginTableCell());
                    sb.Append((bdn as IAbstractWebFormGenerator).GetAbstractWebForm(webFormPart));
                    sb.Append(WebLayoutHelper.EndTableCell());
                    sb.Append(WebLayoutHelper.EndTableRow());
                }
            }
            sb.Append(WebLayoutHelper.EndResponsiveTable());
            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());

            // Popover controls go in their own row inside a section with the
            // LanviRaTable_Invisible class, still within the container table.
            if (PopOverHelper.ShouldGeneratePopOverControls(this))
            {
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell(string.Empty, string.Empty));
                sb.AppendLine(WebLayoutHelper.BeginSection("PopOverControlsContainer", "LanviRaTable_Invisible"));
                sb.Append(PopOverHelper.GetAbstractPopOverControls(this, FormDesignerPart.Model));
                sb.AppendLine(WebLayoutHelper.EndSection());
                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.EndTableRow());
            }

            sb.Append(WebLayoutHelper.EndTable());
            sb.Append(WebLayoutHelper.EndGrid());
            #endregion

            return sb.ToString();
        }

        /// <summary>
        /// This grid does not use the newer check-all generation.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool ShouldGenerateNewCheckAll()
        {
            return false;
        }

        /// <summary>
        /// Only action groups get Load-time initialization here. Standalone in-row actions from
        /// InGridActions are filtered out.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        override internal void LoadComboActions(StringBuilder sb)
        {
            foreach (var action in InGridActions.Where(n => n is ActionGroupNode))
                sb.Append(action.Initialize(String.Empty, Event_Type.Load, null));
        }

        /// <summary>
        /// Evaluated lazily, so GridVariables is recomputed each time the result is enumerated. A
        /// variable qualifies if it is a selected key or is shown in the selected grid.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
        {
            foreach (var v in GridVariables)
            {
                if (v.IsSelectedKey() || v.ShouldShowInSelectedGrid())
                    yield return v;
            }
        }

        /// <summary>
        /// The order of checks matters. A nested grid returns false even when ForceMultirow is set.
        /// Otherwise ForceMultirow wins, then any conditional-confirm action owned by this grid,
        /// and finally ShouldGenerateNewRowSelection decides.
        /// </summary>
        override internal bool NeedGenerateGridKey
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (IsNestedGrid)
                    return false;

                if (ForceMultirow)
                    return true;

                // Searches everything under this node, not just the section, so actions in inner
                // grids also match and are filtered by PertainsToThisFreestyle.
                foreach (ActionNode action in this.SelectElements(".//Action[@Confirm = \"Conditional\"]"))
                {
                    if (PertainsToThisFreestyle(action))
                        return true;
                }

                return ShouldGenerateNewRowSelection();
            }
        }

        /// <summary>
        /// Uses the same ownership rule as the grid collections: the node has no Grid ancestor and
        /// the last FreeStyleGrid returned by its ancestor query is this node. Last() throws if the
        /// node has no FreeStyleGrid ancestor at all.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool PertainsToThisFreestyle(BaseDesignerNode node)
        {
            if (node.SelectSingleElement("ancestor::Grid") == null && node.SelectElements("ancestor::FreeStyleGrid").Last() == this)
                return true;

            return false;
        }

        #endregion Code Generation
    }
}
