/*
 * Designer node for a free-style grid in the web panel builder: it holds column-count properties,
 * collects the variables, attributes and actions placed under its FreeStyleSection child, and
 * turns that content into markup. Ownership of an element is decided the same way throughout: it
 * must have no Grid ancestor, and the last node returned by its ancestor::FreeStyleGrid selection
 * must be this grid. GridWebForm writes table-row markup through the WebForm helpers, while
 * GetGridAbstractWebForm writes a responsive layout through WebLayoutHelper; both take drag, drop,
 * base-table and collection settings from GetPropertiesForGridControl. Several base hooks are
 * overridden as no-ops or constant results, so this grid emits no standard action subroutine,
 * check-all code, runtime column selection or order selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Common.Collections;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{

    /// <summary>
    /// The designer caption is taken from InternalName, and the node declares that it manages its
    /// own children set.
    /// </summary>
    [NodeDefinition("FreeStyleGrid", false, "LanviRa.Resources.Icons, FreeStyleGrid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
    public class FreeStyleGridNode : BaseGridNode, INodeGetDefaultValue, INodeIsVisibleProperty
    {
        public FreeStyleGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
            : base(parent, formDesignerPart)
        {
        }

        /// <summary>
        /// Looked up again on every access, as the child of type ActionsNode, rather than cached.
        /// </summary>
        public override ActionsNode IWebFormActionsContainer
        {
            get { return GetChildByType<ActionsNode>(); }
        }

        /// <summary>
        /// False, so the base class emits no standard actions subroutine for this grid;
        /// StandardActionSubroutineCode returning null matches this.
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
        /// Uses InternalName when it is set; when it is null or empty, the base caption is used
        /// instead.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                if (string.IsNullOrEmpty(InternalName))
                {
                    return base.InternalCaption;
                }

                return (string)InternalName;
            }
        }

        /// <summary>
        /// Base column count, default 1; each per-breakpoint count below falls back to this value
        /// when it has no value of its own.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Appearance"), DefaultValue(1)]
        public int Columns
        {
            get { return GetPropertyValue<int>("Columns"); }
            set { SetPropertyValue("Columns", value); }
        }

        /// <summary>
        /// The default for this count comes from GetDefaultValue, which returns the current
        /// Columns, and its visibility comes from IsVisibleProperty; for example, with Columns = 3
        /// and no value of its own, it reads as 3.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("Columns")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public int ColumnsExtraSmall
        {
            get { return GetPropertyValue<int>("ColumnsExtraSmall"); }
            set { SetPropertyValue("ColumnsExtraSmall", value); }
        }

        [NodePropertyDefinition]
        [Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("Columns")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public int ColumnsSmall
        {
            get { return GetPropertyValue<int>("ColumnsSmall"); }
            set { SetPropertyValue("ColumnsSmall", value); }
        }

        [NodePropertyDefinition]
        [Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("Columns")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public int ColumnsMedium
        {
            get { return GetPropertyValue<int>("ColumnsMedium"); }
            set { SetPropertyValue("ColumnsMedium", value); }
        }

        [NodePropertyDefinition]
        [Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("Columns")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public int ColumnsLarge
        {
            get { return GetPropertyValue<int>("ColumnsLarge"); }
            set { SetPropertyValue("ColumnsLarge", value); }
        }

        /// <summary>
        /// The grid's CSS class type, read through GetClassType, with default "FreeStyleGrid_WPB".
        /// </summary>
        [Category("Appearance")]
        [Description("Class")]
        [BaseClassType(BaseClassTypesEnum.FreeStyleGrid_WPB)]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Scroll")]
        [DefaultValue("FreeStyleGrid_WPB")]
        public override ClassType Theme
        {
            get { return (ClassType)GetClassType(this, "Theme"); }
            set { SetPropertyValue("Theme", value); }
        }

        /// <summary>
        /// For the four breakpoint properties, the default is this node's current Columns value,
        /// read from the node and not from the supplied property bag; any other name is passed to
        /// the base class.
        /// </summary>
        public override bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "ColumnsExtraSmall":
                case "ColumnsSmall":
                case "ColumnsMedium":
                case "ColumnsLarge":
                    value = GetPropertyValue<int>("Columns");
                    return true;
                default:
                    return base.GetDefaultValue(propertyName, properties, out value);
            }
        }

        /// <summary>
        /// The four breakpoint counts are shown only when the root WebFormNode of the form uses the
        /// WPB generator; visibility of every other property is decided by the base class.
        /// </summary>
        public override bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "ColumnsExtraSmall":
                case "ColumnsSmall":
                case "ColumnsMedium":
                case "ColumnsLarge":
                    return (((FormDesignerPart)this.FormDesignerPart).RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WPB;
                default:
                    return base.IsVisibleProperty(propertyName, propertyBag);
            }
        }

        /// <summary>
        /// Builds a summary node whose candidate name is InternalName plus "_SelectionSummary"
        /// (e.g. "Products" gives "Products_SelectionSummary"), then lets SetNewInternalName assign
        /// the final name. It adds one field per GridItems entry, in the same order, each pointing
        /// to that item's InternalName.
        /// </summary>
        internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
        {
            SelectionSummaryNode selectionSummaryNode = new SelectionSummaryNode(this, (FormDesignerPart)this.FormDesignerPart);
            selectionSummaryNode.CandidateInternalName = this.InternalName + "_SelectionSummary";
            ((FormDesignerPart)this.FormDesignerPart).SetNewInternalName(selectionSummaryNode);
            selectionSummaryNode.GridSummaryRender = SelectionSummaryNode.GridSummaryRender_Enum.Grid;

            foreach (IGridItem item in this.GridItems)
            {
                SelectionSummaryFieldNode fieldNode = new SelectionSummaryFieldNode(selectionSummaryNode, (FormDesignerPart)this.FormDesignerPart);
                fieldNode.GridFieldName = item.InternalName;
                selectionSummaryNode.Children.Add(fieldNode);
            }

            return selectionSummaryNode;
        }

        /// <summary>
        /// Rebuilt on every access: all Variable elements at any depth under the FreeStyleSection
        /// child that pass the ownership rule. With no section the result is empty.
        /// </summary>
        internal override BaseCollection<IGridVariableNode> GridVariables
        {
            get
            {
                IEnumerable<BaseDesignerNode> variableNodes = new List<BaseDesignerNode>();
                BaseCollection<IGridVariableNode> withProperty = new BaseCollection<IGridVariableNode>();

                FreeStyleSectionNode fsSectionNode = GetChildByType<FreeStyleSectionNode>();
                if (fsSectionNode != null)
                    variableNodes = fsSectionNode.SelectElements(".//Variable");

                foreach (VariableNode variableNode in variableNodes)
                {
                    // Leaves out variables that sit inside a standard Grid nested in the section.
                    if (variableNode.SelectSingleElement("ancestor::Grid") == null)
                    {
                        IBaseCollection<BaseDesignerNode> ancestor = variableNode.SelectElements("ancestor::FreeStyleGrid");
                        // Leaves out variables whose last FreeStyleGrid ancestor in the selection
                        // is another free-style grid nested inside this one.
                        if (ancestor[ancestor.Count - 1] == this)
                            withProperty.Add(variableNode);
                    }
                }
                return withProperty;
            }
        }

        /// <summary>
        /// Same selection rule as GridVariables, applied to SDTVariable elements.
        /// </summary>
        internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables
        {
            get
            {
                IEnumerable<BaseDesignerNode> variableNodes = new List<BaseDesignerNode>();
                BaseCollection<IGridSDTVariableNode> withProperty = new BaseCollection<IGridSDTVariableNode>();

                FreeStyleSectionNode fsSectionNode = GetChildByType<FreeStyleSectionNode>();
                if (fsSectionNode != null)
                    variableNodes = fsSectionNode.SelectElements(".//SDTVariable");

                foreach (SDTVariableNode variableNode in variableNodes)
                {
                    if (variableNode.SelectSingleElement("ancestor::Grid") == null)
                    {
                        IBaseCollection<BaseDesignerNode> ancestor = variableNode.SelectElements("ancestor::FreeStyleGrid");
                        if (ancestor[ancestor.Count - 1] == this)
                            withProperty.Add(variableNode);
                    }
                }
                return withProperty;
            }
        }

        /// <summary>
        /// Same selection rule as GridVariables, applied to Attribute elements; with no
        /// FreeStyleSection the collection is empty.
        /// </summary>
        internal override BaseCollection<IGridAttributeNode> GridAttributes
        {
            get
            {
                IEnumerable<BaseDesignerNode> attributeNodes = new List<BaseDesignerNode>();
                BaseCollection<IGridAttributeNode> withProperty = new BaseCollection<IGridAttributeNode>();

                FreeStyleSectionNode fsSectionNode = GetChildByType<FreeStyleSectionNode>();
                if (fsSectionNode != null)
                    attributeNodes = fsSectionNode.SelectElements(".//Attribute");

                foreach (AttributeNode attributeNode in attributeNodes)
                {

                    if (attributeNode.SelectSingleElement("ancestor::Grid") == null)
                    {
                        IBaseCollection<BaseDesignerNode> ancestor = attributeNode.SelectElements("ancestor::FreeStyleGrid");
                        if (ancestor[ancestor.Count - 1] == this)
                            withProperty.Add(attributeNode);
                    }
                }
                return withProperty;
            }
        }

        /// <summary>
        /// Gathers Action and Combo elements under the FreeStyleSection. An action whose parent is
        /// a Combo is skipped, so a combo is listed once as the Combo itself; an entry is kept only
        /// when its GetGridIfIsInRowGridAction is this grid.
        /// </summary>
        internal override BaseCollection<IInitialize> InGridActions
        {
            get
            {
                BaseCollection<IInitialize> actions = new BaseCollection<IInitialize>();
                FreeStyleSectionNode fsSectionNode = GetChildByType<FreeStyleSectionNode>();

                if (fsSectionNode != null)
                {
                    foreach (IInitialize freeStyleAction in fsSectionNode.SelectElements(".//Action | .//Combo"))
                    {
                        // Every element that is not an ActionNode was selected by the ".//Combo"
                        // branch, so it is cast to ComboNode.
                        if (freeStyleAction is ActionNode)
                        {
                            if (freeStyleAction.IParent is ComboNode)
                                continue;

                            ActionNode action = (ActionNode)freeStyleAction;
                            if (this == action.GetGridIfIsInRowGridAction)
                                actions.Add(freeStyleAction);
                        }
                        else
                        {
                            ComboNode combo = (ComboNode)freeStyleAction;
                            if (this == combo.GetGridIfIsInRowGridAction)
                                actions.Add(freeStyleAction);
                        }
                    }
                }
                return actions;
            }
        }

        /// <summary>
        /// False: this grid does not handle order selection.
        /// </summary>
        internal override bool HandlesOrderSelectionInGrid()
        {
            return false;
        }

        /// <summary>
        /// Left empty, so this grid adds no load code of its own.
        /// </summary>
        internal override void AppendSpecificLoadCode(StringBuilder sb)
        {
        }

        /// <summary>
        /// For each owned variable, visibility initialization code is appended first; the
        /// free-style refresh code for each owned attribute follows.
        /// </summary>
        internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
        {
            foreach (VariableNode variableNode in this.GridVariables)
                variableNode.AppendVisibilityInitializationCode(sb);

            foreach (AttributeNode attributeNode in this.GridAttributes)
                attributeNode.AppendFreeStyleRefreshCode(sb);
        }

        /// <summary>
        /// Left empty, so no check-all code is generated; ShouldGenerateNewCheckAll also returns
        /// false.
        /// </summary>
        internal override void GenerateCheckAllCode(StringBuilder sb)
        {
        }

        /// <summary>
        /// An empty string, so no runtime column selection markup is written for this grid.
        /// </summary>
        protected override string getRuntimeColumnSelectionWebForm(WebFormPart webFormPart)
        {
            return string.Empty;
        }

        /// <summary>
        /// Opens the free-style grid with the control name for "Grid", the theme text (empty when
        /// there is no theme), maxRows, Columns, conditions and orders. It then writes one row
        /// whose last cell holds the markup of every IWebFormGenerator child of the
        /// FreeStyleSection, and closes the grid.
        /// </summary>
        protected override string GridWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
        {
            StringBuilder sb = new StringBuilder();

            Dictionary<string, object> props;
            bool addCheckVariable;
            GetPropertiesForGridControl(out props, out addCheckVariable);

            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginFreeStyleGrid((string)this.GetControlNameFromId("Grid"), Theme != null ? Theme.ToString() : string.Empty, maxRows, Columns, conditions, orders, 1, 0, props));

            // With row selection, the ItemSelected variable gets its own cell ahead of the content
            // cell. Both branches leave one TD open, which the closing "</TD></TR>" ends.
            if (addCheckVariable)
            {
                sb.Append("<TR><TD align=\"left\" valign=\"top\" >");
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable((string)this.GetVariableNameFromId("ItemSelected")));
                sb.Append("</TD><TD>");
            }
            else
                sb.Append("<TR><TD>");

            // Expects a FreeStyleSection child; children that do not implement IWebFormGenerator
            // add nothing.
            foreach (BaseDesignerNode n in ((BaseCollection<BaseDesignerNode>)this.GetChildByType<FreeStyleSectionNode>().Children))
            {
                if (!(n is IWebFormGenerator))
                    continue;

                sb.Append(((IWebFormGenerator)n).GetWebForm(webFormPart));
            }

            sb.Append("</TD></TR>");

            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndFreeStyleGrid());

            return sb.ToString();
        }

        /// <summary>
        /// Shared by both markup paths. Only keys that apply are added, set to true or to a value;
        /// none is ever added as false. Multi-selection drag and drop turns on both AllowDrag and
        /// AllowDrop, and otherwise each flag is added on its own.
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
                    props.Add("AllowDrag", true);

                if (AllowDrop)
                    props.Add("AllowDrop", true);
            }

            // The base table name is written only for a grid of type WithBaseTable that has a
            // BaseTrn.
            if (BaseTrn != null && GridType == GridType_Enum.WithBaseTable)
            {
                props.Add("ControlBaseTable", BaseTrn.GetFullQualifiedName(((KBObjectPart)this.FormDesignerPart).Model));
            }

            if (GridType == GridType_Enum.SDTGrid)
            {
                props.Add("collection", GetSDTCollection());
            }

            // ShouldIncludeRowSelection decides whether the markup methods add the ItemSelected
            // checkbox cell.
            addCheckVariable = ShouldIncludeRowSelection();
        }

        protected override string GetRuntimeColumnSelectionAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
        {
            return string.Empty;
        }

        /// <summary>
        /// Responsive form of GridWebForm. The nesting is grid, then FreeStyleContainerTable, then
        /// one row holding an optional checkbox cell and a content cell, then an optional pop-over
        /// row; each Begin call needs its matching End call in reverse order.
        /// </summary>
        protected override string GetGridAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart, string orders, string conditions, int maxRows)
        {
            StringBuilder sb = new StringBuilder();

            Dictionary<string, object> props;
            bool addCheckVariable;
            GetPropertiesForGridControl(out props, out addCheckVariable);

            // These keys are set through the indexer, so they are added next to the drag, drop and
            // collection keys with no clash. The breakpoint counts fall back to Columns, so
            // Columns = 4 with no per-breakpoint values writes 4 for every size.
            props["RenderingMode"] = "Responsive";
            props["MaxCols"] = Columns;
            props["multi_columns_xs"] = ColumnsExtraSmall;
            props["multi_columns_sm"] = ColumnsSmall;
            props["multi_columns_md"] = ColumnsMedium;
            props["multi_columns_lg"] = ColumnsLarge;

            sb.Append(WebLayoutHelper.BeginGrid((string)this.GetControlNameFromId("Grid"), Theme != null ? Theme.ToString() : string.Empty, maxRows, conditions, orders, props));
            sb.Append(WebLayoutHelper.BeginTable((string)this.GetControlNameFromId("FreeStyleContainerTable"), "LanviRaTable_FullWidth"));
            sb.Append(WebLayoutHelper.BeginTableRow());

            if (addCheckVariable)
            {
                // The checkbox cell takes its class from the designer settings, and labelPosition
                // "None" keeps a label from being drawn beside the checkbox.
                WebPanelDesignerSettings settingsP = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
                Dictionary<string, object> variableProps = new Dictionary<string, object>();
                variableProps["labelPosition"] = "None";
                sb.Append(WebLayoutHelper.BeginTableCell("", settingsP.CheckBoxCellFreeStyleClass));
                sb.Append(WebLayoutHelper.Variable((string)this.GetVariableNameFromId("ItemSelected"), null, null, null, variableProps));
                sb.Append(WebLayoutHelper.EndTableCell());
            }

            sb.Append(WebLayoutHelper.BeginTableCell());
            sb.Append(WebLayoutHelper.BeginResponsiveTable(null, (string)this.GetControlNameFromId("MainFreeStyleResponsiveTable"), null));

            // Each IAbstractWebFormGenerator child of the section gets its own row and cell in the
            // responsive table, in child order.
            foreach (BaseDesignerNode n in ((BaseCollection<BaseDesignerNode>)this.GetChildByType<FreeStyleSectionNode>().Children))
            {
                if (!(n is IAbstractWebFormGenerator))
                    continue;

                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());
                sb.Append(((IAbstractWebFormGenerator)n).GetAbstractWebForm(webFormPart));
                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.EndTableRow());
            }

            sb.Append(WebLayoutHelper.EndResponsiveTable());
            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());

            // Pop-over controls go in an extra container row after the content row, inside a
            // section with the invisible table class, and only when PopOverHelper asks for them.
            if (PopOverHelper.ShouldGeneratePopOverControls(this))
            {
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell("", ""));
                sb.AppendLine(WebLayoutHelper.BeginSection("PopOverControlsContainer", "LanviRaTable_Invisible"));
                sb.Append(PopOverHelper.GetAbstractPopOverControls(this, ((KBObjectPart)this.FormDesignerPart).Model));
                sb.AppendLine(WebLayoutHelper.EndSection());
                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.EndTableRow());
            }

            sb.Append(WebLayoutHelper.EndTable());
            sb.Append(WebLayoutHelper.EndGrid());
            return sb.ToString();
        }

        /// <summary>
        /// False: this grid does not use the new check-all generation.
        /// </summary>
        public override bool ShouldGenerateNewCheckAll()
        {
            return false;
        }



        /// <summary>
        /// Appends the Load-event initialization code of each Combo that InGridActions returns, in
        /// that order; actions that are not combos are ignored.
        /// </summary>
        internal override void LoadComboActions(StringBuilder sb)
        {
            var comboActionsInGrid = InGridActions.Where(n => n is ComboNode);

            foreach (IInitialize action in comboActionsInGrid)
			{
				sb.Append(action.Initialize(string.Empty, Event_Type.Load, null, null));
			}
		}

        /// <summary>
        /// Yields owned variables that are a selected key or are shown in the selected grid. The
        /// method is lazy, so GridVariables is rebuilt only when enumeration begins.
        /// </summary>
        internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
        {
            foreach (IGridVariableNode variableNode in GridVariables)
            {
                if (((IGridItem)variableNode).IsSelectedKey() || variableNode.ShouldShowInSelectedGrid())
                    yield return variableNode;
            }
        }


        /// <summary>
        /// The order of checks matters: a nested grid never needs a key, even when ForceMultirow is
        /// set. Otherwise ForceMultirow is enough, then any owned action with conditional
        /// confirmation, and otherwise ShouldGenerateNewRowSelection decides. Example: not nested,
        /// not forced, and the only conditional action is inside a nested Grid, so that action is
        /// not owned and the result comes from row selection.
        /// </summary>
        internal override bool NeedGenerateGridKey
        {
            get
            {
                if (IsNestedGrid)
                {
                    return false;
                }
                else if (ForceMultirow)
                {
                    return true;
                }

                bool isNeeded = false;
                // Searches this node's whole subtree, not only the FreeStyleSection, and
                // PertainsToThisFreestyle then applies the ownership rule.
                foreach (ActionNode actionNode in this.SelectElements(".//Action[@Confirm = \"Conditional\"]"))
                {
                    if (this.PertainsToThisFreestyle(actionNode))
                    {
                        isNeeded = true;
                        break;
                    }
                }

                if (isNeeded)
                {
                    return isNeeded;
                }

                return ShouldGenerateNewRowSelection();
            }
        }

        /// <summary>
        /// The ownership test used by NeedGenerateGridKey; it repeats the rule that the Grid*
        /// properties apply inline.
        /// </summary>
        private bool PertainsToThisFreestyle(BaseDesignerNode node)
        {
            if (node.SelectSingleElement("ancestor::Grid") == null)
            {
                IBaseCollection<BaseDesignerNode> withProperty = node.SelectElements("ancestor::FreeStyleGrid");
                if (withProperty[withProperty.Count - 1] == this)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
