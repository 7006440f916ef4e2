/*
 * Defines a designer node for a free-style grid: it stores its column counts and theme, and it
 * emits the grid's markup and code during generation. Content comes from the node's
 * FreeStyleSectionNode child. The variable, SDT variable, attribute and action collections keep
 * only elements credited to this grid, and they feed the refresh, combo-load and key decisions.
 * Markup has two renderings, GridWebForm and GetGridAbstractWebForm. Both call
 * GetPropertiesForGridControl first, which supplies the control properties and decides whether a
 * leading selection-checkbox cell is written. The per-breakpoint column properties take Columns as
 * their default and are shown only for the GenexusPanel web form generator.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Collections;
using Jalnora.Common.Helpers;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("FreeStyleGrid", false, "LanviRa.Resources.Icons, FreeStyleGrid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
    public class FreeStyleGridNode : BaseGridNode, INodeGetDefaultValue, INodeIsVisibleProperty
    {
        public FreeStyleGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
            : base(parent, formDesignerPart)
        {
        }

        /// <summary>
        /// Falls back to the base caption when InternalName is null or empty, so an unnamed grid
        /// still shows a caption.
        /// </summary>
        public override string InternalCaption => String.IsNullOrEmpty(this.InternalName) ? base.InternalCaption : InternalName;

        #region Properties

        #region Appearance

        /// <summary>
        /// Base column count, declared with a default of 1; it is passed to BeginFreeStyleGrid in
        /// the classic rendering and sent as MaxCols in the responsive one.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Appearance")]
        [DefaultValue(1)]
        public int Columns
        {
            get { return GetPropertyValue<int>("Columns"); }
            set { SetPropertyValue("Columns", value); }
        }

        /// <summary>
        /// The four breakpoint counts share one pattern: GetDefaultValue gives each the current
        /// Columns value as its default, and IsVisibleProperty shows them only for the GenexusPanel
        /// generator.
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
        /// The getter reads through BaseDesignerNode.GetClassType rather than GetPropertyValue; the
        /// declared default class name is "FreeStyleGrid_WPB".
        /// </summary>
        [BaseClassType(BaseClassTypesEnum.GridControls)]
        [NodePropertyDefinition]
        [Category("Appearance")]
        [BaseDesignerNodeVisibleResolver("Scroll")]
        [Description("Class")]
        [System.ComponentModel.DefaultValue("FreeStyleGrid_WPB")]
        public override ClassType Theme
        {
            get { return BaseDesignerNode.GetClassType(this, "Theme"); }
            set { SetPropertyValue("Theme", value); }
        }

        #endregion

        #endregion

        #region Interop Methods

        /// <summary>
        /// Returns true with the current Columns value for any of the four breakpoint properties,
        /// so Columns set to 3 gives each a default of 3; every other name is passed on to the base
        /// implementation.
        /// </summary>
        public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (propertyName == "ColumnsExtraSmall")
            {
                value = GetPropertyValue<int>("Columns");
                return true;
            }
            else if (propertyName == "ColumnsSmall")
            {
                value = GetPropertyValue<int>("Columns");
                return true;
            }
            else if (propertyName == "ColumnsMedium")
            {
                value = GetPropertyValue<int>("Columns");
                return true;
            }
            else if (propertyName == "ColumnsLarge")
            {
                value = GetPropertyValue<int>("Columns");
                return true;
            }
            else
            {
                value = null;
                return base.GetDefaultValue(propertyName, properties, out value);
            }
        }

        /// <summary>
        /// Visibility of the breakpoint counts depends on the form, not on this node: the root
        /// element is cast to WebFormNode and its generator must be GenexusPanel.
        /// </summary>
        public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "ColumnsExtraSmall" || propertyName == "ColumnsSmall" ||
                propertyName == "ColumnsMedium" || propertyName == "ColumnsLarge")
            {
                return (((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.GenexusPanel);
            }
            else
                return base.IsVisibleProperty(propertyName, propertyBag);
        }

        #endregion

        #region Generation

        /// <summary>
        /// Genera un <see cref="SelectionSummaryNode"/> basado en los campos
        /// que componen al grid.
        /// </summary>
        /// <returns>El SelectionSummaryNode creado.</returns>
        internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
        {
            // The summary node is created with this grid as its parent and with render mode Grid.
            SelectionSummaryNode selectionSummary = new SelectionSummaryNode(this, this.FormDesignerPart);

            // The candidate name is built from the grid's own name, so a grid named Grid1 proposes
            // "Grid1_SelectionSummary", which is then passed to SetNewInternalName before any
            // fields are added.
            selectionSummary.CandidateInternalName = this.InternalName + "_SelectionSummary";
            this.FormDesignerPart.SetNewInternalName(selectionSummary);
            selectionSummary.GridSummaryRender = SelectionSummaryNode.GridSummaryRender_Enum.Grid;

            // Adds one summary field per grid item, each referring to that item by its
            // InternalName.
            foreach (IGridItem item in GridItems)
            {
                SelectionSummaryFieldNode selectionSummaryField;

                selectionSummaryField = new SelectionSummaryFieldNode(selectionSummary, this.FormDesignerPart);
                selectionSummaryField.GridFieldName = item.InternalName;
                selectionSummary.Children.Add(selectionSummaryField);
            }
            return selectionSummary;
        }

        internal override BaseCollection<IGridVariableNode> GridVariables
        {
            get
            {
                // Starts as an empty list so that a grid with no free-style section yields an
                // empty collection and not a null enumeration.
                IEnumerable<BaseDesignerNode> variables = new List<BaseDesignerNode>();
                BaseCollection<IGridVariableNode> gridVariables = new BaseCollection<IGridVariableNode>();
                FreeStyleSectionNode section = GetChildByType<FreeStyleSectionNode>();

                if (section != null)
                    variables = section.SelectElements(".//Variable");
                foreach (VariableNode var in variables)
                {
                    // Variables inside a regular Grid are skipped.
                    if (var.SelectSingleElement("ancestor::Grid") == null)
                    {
                        IBaseCollection<BaseDesignerNode> grids = var.SelectElements("ancestor::FreeStyleGrid");

                        // Of the free-style grids above the variable, only the last one in the
                        // selection owns it, so each variable is counted by one free-style grid at
                        // most.
                        if (grids[grids.Count - 1] == this)
                        {
                            gridVariables.Add(var);
                        }
                    }
                }
                return gridVariables;
            }
        }

        internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables
        {
            get
            {
                // Same selection rule as GridVariables, applied to SDTVariable elements.
                IEnumerable<BaseDesignerNode> variables = new List<BaseDesignerNode>();
                BaseCollection<IGridSDTVariableNode> gridVariables = new BaseCollection<IGridSDTVariableNode>();
                FreeStyleSectionNode section = GetChildByType<FreeStyleSectionNode>();

                if (section != null)
                    variables = section.SelectElements(".//SDTVariable");
                foreach (SDTVariableNode var in variables)
                {
                    if (var.SelectSingleElement("ancestor::Grid") == null)
                    {
                        IBaseCollection<BaseDesignerNode> grids = var.SelectElements("ancestor::FreeStyleGrid");

                        if (grids[grids.Count - 1] == this)
                        {
                            gridVariables.Add(var);
                        }
                    }
                }
                return gridVariables;
            }
        }

        internal override BaseCollection<IGridAttributeNode> GridAttributes
        {
            get
            {
                // Same selection rule again, applied to Attribute elements; the result drives the
                // attribute refresh code.
                IEnumerable<BaseDesignerNode> attributes = new List<BaseDesignerNode>();
                BaseCollection<IGridAttributeNode> gridAttributes = new BaseCollection<IGridAttributeNode>();
                FreeStyleSectionNode section = GetChildByType<FreeStyleSectionNode>();

                if (section != null)
                    attributes = section.SelectElements(".//Attribute");
                foreach (AttributeNode att in attributes)
                {
                    if (att.SelectSingleElement("ancestor::Grid") == null)
                    {
                        IBaseCollection<BaseDesignerNode> grids = att.SelectElements("ancestor::FreeStyleGrid");

                        if (grids[grids.Count - 1] == this)
                        {
                            gridAttributes.Add(att);
                        }
                    }
                }
                return gridAttributes;
            }
        }

        internal override BaseCollection<IInitialize> InGridActions
        {
            get
            {
                BaseCollection<IInitialize> inGridActions = new BaseCollection<IInitialize>();
                FreeStyleSectionNode section = GetChildByType<FreeStyleSectionNode>();

                if (section != null)
                {
                    // Actions and combos are taken together in one query over the section.
                    foreach (IInitialize initialize in section.SelectElements(".//Action | .//Combo"))
                    {
                        if (initialize is ActionNode)
                        {
                            // An action whose parent is a combo is skipped, because the combo
                            // itself is collected in the other branch.
                            if (!(initialize.IParent is ComboNode))
                            {
                                ActionNode action = initialize as ActionNode;

                                // Kept only when the action reports this grid as the grid whose
                                // rows it acts on.
                                if (this == action.GetGridIfIsInRowGridAction) 
                                    inGridActions.Add(initialize);
                            }
                        }
                        else
                        {
                            ComboNode combo = initialize as ComboNode;

                            if (this == combo.GetGridIfIsInRowGridAction) 
                                inGridActions.Add(initialize);
                        }
                    }
                }
                return inGridActions;
            }
        }

        internal override bool HandlesOrderSelectionInGrid()
        {
            // Always false.
            return false;
        }

        /// <summary>
        /// Adds nothing to the load code; combo load code comes from LoadComboActions instead.
        /// </summary>
        internal override void AppendSpecificLoadCode(StringBuilder sb)
        {
        }

        /// <summary>
        /// Visibility initialization for all variables is written first, then the free-style
        /// refresh code for all attributes, both built from the filtered collections.
        /// </summary>
        internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
        {
            foreach (VariableNode variable in GridVariables)
                variable.AppendVisibilityInitializationCode(sb);

            foreach (AttributeNode attribute in GridAttributes)
                attribute.AppendFreeStyleRefreshCode(sb);
        }

        /// <summary>
        /// Writes no check-all code, which matches ShouldGenerateNewCheckAll returning false.
        /// </summary>
        internal override void GenerateCheckAllCode(StringBuilder sb)
        {
        }

        protected override string getRuntimeColumnSelectionWebForm(WebFormPart webFormPart)
        {
            // No markup for runtime column selection; GetRuntimeColumnSelectionAbstractWebForm
            // does the same for the responsive rendering.
            return string.Empty;
        }

        protected override string GridWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
        {
            StringBuilder sb = new StringBuilder();
            Dictionary<string, Object> properties;
            bool addCheckVariable;

            // Must run before the grid is opened, because its properties go into
            // BeginFreeStyleGrid and its flag picks the row layout below.
            GetPropertiesForGridControl(out properties, out addCheckVariable);

            // An empty string is sent when no theme is set.
            sb.Append(WebForm.BeginFreeStyleGrid(GetControlNameFromId("Grid"),
                                            Theme != null ? Theme.ToString() : string.Empty,
                                            maxRows,
                                            Columns,
                                            conditions,
                                            orders,
                                            1,
                                            0,
                                            properties));

            // With a selection flag the row gets two cells, the ItemSelected variable on the left
            // and the content on the right; without it there is one cell.
            if (addCheckVariable)
            {
                sb.Append("<TR><TD align=\"left\" valign=\"top\" >");

                sb.Append(WebForm.Variable(GetVariableNameFromId("ItemSelected")));

                sb.Append("</TD><TD>");
            }
            else
                sb.Append("<TR><TD>");

            // Unlike the collection properties, this loop expects the free-style section child to
            // exist.
            foreach (BaseDesignerNode child in this.GetChildByType<FreeStyleSectionNode>().Children)
            {
                // Children that don't implement IWebFormGenerator add nothing to the markup.
                if (child is IWebFormGenerator)
                    sb.Append(((IWebFormGenerator)child).GetWebForm(webFormPart));
            }

            // Closes whichever row layout was opened above.
            sb.Append("</TD></TR>");

            sb.Append(WebForm.EndFreeStyleGrid());

            return sb.ToString();
        }

        /// <summary>
        /// Builds the control properties shared by both renderings and reports whether a selection
        /// checkbox cell is needed.
        /// </summary>
        private void GetPropertiesForGridControl(out Dictionary<string, Object> props, out bool addCheckVariable)
        {
            bool hasMultirow;
            bool hasMultipleSelection;
            bool hasSelection;

            props = new Dictionary<string, Object>();

            HasMultirrow(out hasMultirow, out hasMultipleSelection, out hasSelection);

            // Any one of the multirow, multiple-selection or selection flags is enough to add the
            // checkbox cell.
            addCheckVariable = hasMultirow || hasMultipleSelection || hasSelection;

            // Multiple-selection drag and drop turns on both AllowDrag and AllowDrop; otherwise
            // each is added only if its own property is set.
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

            // The base table is written only for a grid with a base table whose BaseTrn is set,
            // using the name qualified against the form's model.
            if (BaseTrn != null && GridType == GridType_Enum.WithBaseTable)
            {
                props.Add("ControlBaseTable", BaseTrn.GetFullQualifiedName(FormDesignerPart.Model));
            }

            // SDT grids also carry the name of their collection.
            if (GridType == GridType_Enum.SDTGrid)
            {
                props.Add("collection", this.GetSDTCollection());
            }
        }

        protected override string GetRuntimeColumnSelectionAbstractWebForm(WebFormPart webFormPart)
        {
            return string.Empty;
        }

        protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
        {
            StringBuilder sb = new StringBuilder();
            Dictionary<string, Object> properties;
            bool addCheckVariable;

            GetPropertiesForGridControl(out properties, out addCheckVariable);

            // These keys are set with the indexer, so they are added on top of the shared
            // properties and would replace an equal key instead of throwing as Add would.
            properties["RenderingMode"] = "Responsive";
            properties["MaxCols"] = Columns;
            // When the breakpoint counts keep their defaults and Columns is 4, MaxCols and all
            // four multi_columns values are 4.
            properties["multi_columns_xs"] = ColumnsExtraSmall;
            properties["multi_columns_sm"] = ColumnsSmall;
            properties["multi_columns_md"] = ColumnsMedium;
            properties["multi_columns_lg"] = ColumnsLarge;

            sb.Append(WebLayoutHelper.BeginGrid(this.GetControlNameFromId("Grid"),
                                             this.Theme != null ? this.Theme.ToString() : string.Empty,
                                             maxRows,
                                             conditions,
                                             orders,
                                             properties));

            // Everything inside the grid is wrapped in one full-width table whose first row holds
            // the optional checkbox cell and the content cell.
            sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId("FreeStyleContainerTable"),
                                                    "LanviRaTable_FullWidth"));

            sb.Append(WebLayoutHelper.BeginTableRow());

            if (addCheckVariable)
            {
                // The checkbox cell's class comes from the designer settings, and its label is
                // hidden through labelPosition None.
                WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                Dictionary<string, object> varDic = new Dictionary<string, object>();
                varDic["labelPosition"] = "None";
                sb.Append(WebLayoutHelper.BeginTableCell(string.Empty, settings.CheckBoxCellFreeStyleClass));
                sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId("ItemSelected"), null, null, null, varDic));
                sb.Append(WebLayoutHelper.EndTableCell());
            }

            sb.Append(WebLayoutHelper.BeginTableCell());
            // Content goes into a nested responsive table inside the content cell.
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(null,
                                                             this.GetControlNameFromId("MainFreeStyleResponsiveTable"),
                                                             null));

            foreach (BaseDesignerNode child in this.GetChildByType<FreeStyleSectionNode>().Children)
            {
                // Each generating child gets its own row and cell, so the children stack
                // vertically; other children are skipped.
                if (child is IAbstractWebFormGenerator)
                {
                    sb.Append(WebLayoutHelper.BeginTableRow());
                    sb.Append(WebLayoutHelper.BeginTableCell());
                    sb.Append(((IAbstractWebFormGenerator)child).GetAbstractWebForm(webFormPart));
                    sb.Append(WebLayoutHelper.EndTableCell());
                    sb.Append(WebLayoutHelper.EndTableRow());
                }
            }

            // Closing steps mirror the opening ones in reverse: responsive table, cell, then row.
            sb.Append(WebLayoutHelper.EndResponsiveTable());
            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());

            // When needed, a second row holds the popover controls inside a section that uses the
            // invisible table class.
            if (Jalnora.SELDAZO.Common.Helpers.PopOver.PopOverHelper.ShouldGeneratePopOverControls(this))
            {
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell(string.Empty, string.Empty));
                sb.AppendLine(WebLayoutHelper.BeginSection("PopOverControlsContainer", "LanviRaTable_Invisible"));
                sb.Append(Jalnora.SELDAZO.Common.Helpers.PopOver.PopOverHelper.GetAbstractPopOverControls(this, this.FormDesignerPart.Model));
                sb.AppendLine(WebLayoutHelper.EndSection());
                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.EndTableRow());
            }

            // The container table is closed before the grid so the tags stay nested correctly.
            sb.Append(WebLayoutHelper.EndTable());

            sb.Append(WebLayoutHelper.EndGrid());

            return sb.ToString();
        }

        public override bool ShouldGenerateNewCheckAll()
        {
            // Always false for this grid type.
            return false;
        }

        /// <summary>
        /// Only combos from InGridActions are initialized, each with an empty string and the Load
        /// event type; actions are filtered out.
        /// </summary>
        internal override void LoadComboActions(StringBuilder sb)
        {
            foreach (var node in this.InGridActions.Where(n => n is ComboNode))
                sb.Append(node.Initialize(string.Empty, Event_Type.Load));
        }

        /// <summary>
        /// Lazily yields those grid variables that are a selected key or are shown in the selected
        /// grid; nothing is evaluated until the caller enumerates.
        /// </summary>
        internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
        {
            foreach (IGridVariableNode variable in GridVariables)
                if (variable.IsSelectedKey() || variable.ShouldShowInSelectedGrid())
                    yield return variable;
        }

        /// <summary>
        /// Checks are ordered: a nested grid never needs a key, a forced multirow grid always does,
        /// then conditional-confirm actions are tested, and last the new row selection.
        /// </summary>
        internal override bool NeedGenerateGridKey
        {
            get
            {
                if (IsNestedGrid)
                    return false;

                if (ForceMultirow)
                    return true;
                else
                {
                    // Searches the whole subtree of this node, not only the section, so the
                    // ownership test below is what drops actions that belong to other grids.
                    foreach (ActionNode actionNode in SelectElements(".//Action[@Confirm = \"Conditional\"]"))
                        if (PertainsToThisFreestyle(actionNode))
                            return true;

                    return ShouldGenerateNewRowSelection();
                }
            }
        }

        /// <summary>
        /// Same ownership rule as the collection properties: the node has no Grid ancestor and this
        /// grid is the last entry in its FreeStyleGrid ancestor list.
        /// </summary>
        private bool PertainsToThisFreestyle(BaseDesignerNode node)
        {
            if (node.SelectSingleElement("ancestor::Grid") == null)
            {
                IBaseCollection<BaseDesignerNode> grids = node.SelectElements("ancestor::FreeStyleGrid");

                if (grids[grids.Count - 1] == this)
                    return true;
            }

            return false;
        }

        #endregion
    }
}
