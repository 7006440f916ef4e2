/*
 * Defines the designer node for a free-style grid, whose content lives in a FreeStyleSectionNode
 * child and is rendered either as table-based web form markup or as a responsive abstract layout.
 * The GridVariables, GridSDTVariables, GridAttributes and InGridActions properties walk the
 * section's subtree and keep only the elements owned by this grid, excluding anything under a
 * regular Grid. Those collections feed refresh code, combo load code and the multirow variable
 * list. Each breakpoint column count takes the current Columns value as its default and is shown
 * only when the root web form uses the Auto generator.
 */
using Artech.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Core.Model.DataTypes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using LanviRa.Resources;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Helpers.Expressions;
using Jalnora.SELDAZO.Common.Helpers.NonGXMLGenerator.Expressions;
using Artech.Architecture.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Artech.Common.Collections;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("FreeStyleGrid", false, "LanviRa.Resources.Icons, FreeStyleGrid", typeof(LanviRa.Resources.Icons),
       InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
    public class FreeStyleGridNode : BaseGridNode
                                   , INodeGetDefaultValue
                                   , INodeIsVisibleProperty
    {
        #region Constructors
        public FreeStyleGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart) { }
        #endregion

        #region Properties
        /// <summary>
        /// Falls back to the base caption while InternalName is null or empty, so an unnamed grid
        /// still shows a caption in the designer.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                if (string.IsNullOrEmpty(InternalName))
                {
                    return base.InternalCaption;
                }
                return InternalName;
            }
        }
        /// <summary>
        /// Base column count, used by both renderings: passed directly to BeginFreeStyleGrid and
        /// sent as MaxCols in the responsive layout.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Appearance")]
        [DefaultValue(1)]
        public int Columns
        {
            get { return base.GetPropertyValue<int>("Columns"); }
            set { SetPropertyValue("Columns", value); }
        }

        /// <summary>
        /// Breakpoint column counts read their default from GetDefaultValue, which returns the
        /// current Columns value; with Columns set to 3 and ColumnsExtraSmall never set, the
        /// responsive layout emits multi_columns_xs as 3. IsVisibleProperty shows these four
        /// properties only when the root web form uses the Auto generator.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("Columns")]
        [Category("Appearance")]
        public int ColumnsExtraSmall
        {
            get { return base.GetPropertyValue<int>("ColumnsExtraSmall"); }
            set { SetPropertyValue("ColumnsExtraSmall", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("Columns")]
        [Category("Appearance")]
        public int ColumnsSmall
        {
            get { return base.GetPropertyValue<int>("ColumnsSmall"); }
            set { SetPropertyValue("ColumnsSmall", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("Columns")]
        [Category("Appearance")]
        public int ColumnsMedium
        {
            get { return base.GetPropertyValue<int>("ColumnsMedium"); }
            set { SetPropertyValue("ColumnsMedium", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("Columns")]
        [Category("Appearance")]
        public int ColumnsLarge
        {
            get { return base.GetPropertyValue<int>("ColumnsLarge"); }
            set { SetPropertyValue("ColumnsLarge", value); }
        }

        /// <summary>
        /// When Theme is null, both renderings pass an empty string as the grid's class.
        /// </summary>
        [NodePropertyDefinition]
        [Description("Class")]
        [Category("Appearance")]
        [DefaultValue("FreeStyleGrid_WPB")]
        [BaseClassType(BaseClassTypesEnum.GAMVisualAttributes)]
        [BaseDesignerNodeVisibleResolver("Scroll")]
        public override ClassType Theme
        {
            get { return (ClassType)GetClassType(this, "Theme"); }
            set { SetPropertyValue("Theme", value); }
        }
        #endregion

        #region Property Default Visible & Default Values

        /// <summary>
        /// Returns the live Columns value rather than a fixed constant, so an unset breakpoint
        /// count follows later changes to Columns; any other property name goes to the base
        /// implementation.
        /// </summary>
        public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "ColumnsExtraSmall":
                    value = base.GetPropertyValue<int>("Columns");
                    return true;
                case "ColumnsSmall":
                    value = base.GetPropertyValue<int>("Columns");
                    return true;
                case "ColumnsMedium":
                    value = base.GetPropertyValue<int>("Columns");
                    return true;
                case "ColumnsLarge":
                    value = base.GetPropertyValue<int>("Columns");
                    return true;

            }
            return base.GetDefaultValue(propertyName, properties, out value);
        }

        /// <summary>
        /// Visibility of the four breakpoint properties depends only on the root form's generator
        /// setting, not on this node's own property bag.
        /// </summary>
        public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "ColumnsSmall":
                case "ColumnsMedium":
                case "ColumnsExtraSmall":
                case "ColumnsLarge":
                    WebFormNode webform = FormDesignerPart.RootElement as WebFormNode;
                    return webform.WebFormGenerator == WebFormGenerators_Enum.Auto;
            }
            return base.IsVisibleProperty(propertyName, propertyBag);
        }

        #endregion

        #region SelectSummary


        /// <summary>
        /// Builds a selection summary that mirrors this grid: the candidate name is the grid name
        /// plus "_SelectionSummary" (grid "Products" gives "Products_SelectionSummary") and is
        /// passed to SetNewInternalName before use. One summary field is added per entry of
        /// GridItems, in the same order, each pointing at that item's InternalName.
        /// </summary>
        internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
        {
            SelectionSummaryNode selectionSummaryNode = new SelectionSummaryNode(this, (FormDesignerPart)this.FormDesignerPart);
            selectionSummaryNode.CandidateInternalName = this.InternalName + "_SelectionSummary";
            this.FormDesignerPart.SetNewInternalName(selectionSummaryNode);
            selectionSummaryNode.GridSummaryRender = SelectionSummaryNode.GridSummaryRender_Enum.Grid;
            foreach (IGridItem gridItem in this.GridItems)
            {
                SelectionSummaryFieldNode node = new SelectionSummaryFieldNode(selectionSummaryNode, (FormDesignerPart)this.FormDesignerPart);
                node.GridFieldName = gridItem.InternalName;
                selectionSummaryNode.Children.Add(node);
            }
            return selectionSummaryNode;
        }
        #endregion
        #region Grid params

        /// <summary>
        /// Collects the Variable nodes that belong to this grid: a variable under any regular Grid
        /// is dropped, and one inside free-style grids is kept only when the last FreeStyleGrid
        /// ancestor returned is this node.
        /// </summary>
        internal override BaseCollection<IGridVariableNode> GridVariables
        {
            get
            {
                // Starts as an empty list so that a grid without a section yields an empty
                // collection instead of failing.
                IEnumerable<BaseDesignerNode> variables = new List<BaseDesignerNode>();
                BaseCollection<IGridVariableNode> selectVariables = new BaseCollection<IGridVariableNode>();
                FreeStyleSectionNode section = GetChildByType<FreeStyleSectionNode>();
                if (section != null)
                    variables = section.SelectElements(".//Variable");

                foreach (VariableNode variable in variables)
                    if (variable.SelectSingleElement("ancestor::Grid") == null)
                    {
                        // The section is a descendant of this grid, so every variable found has at
                        // least this grid as a FreeStyleGrid ancestor and the last-index lookup
                        // has an element to read.
                        IBaseCollection<BaseDesignerNode> grids = variable.SelectElements("ancestor::FreeStyleGrid");
                        if (grids[grids.Count - 1] == this)
                            selectVariables.Add(variable);
                    }
                return selectVariables;
            }
        }
        /// <summary>
        /// Same ownership filter as GridVariables, applied to SDTVariable elements.
        /// </summary>
        internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables
        {
            get
            {
                IEnumerable<BaseDesignerNode> variables = new List<BaseDesignerNode>();
                BaseCollection<IGridSDTVariableNode> selectVariables = new BaseCollection<IGridSDTVariableNode>();
                FreeStyleSectionNode section = GetChildByType<FreeStyleSectionNode>();
                if (section != null)
                    variables = section.SelectElements(".//SDTVariable");

                foreach (SDTVariableNode variable in variables)
                {
                    if (variable.SelectSingleElement("ancestor::Grid") == null)
                    {
                        IBaseCollection<BaseDesignerNode> grids = variable.SelectElements("ancestor::FreeStyleGrid");
                        if (grids[grids.Count - 1] == this)
                            selectVariables.Add(variable);
                    }
                }
                return selectVariables;
            }
        }


        /// <summary>
        /// Same ownership filter as GridVariables, applied to Attribute elements.
        /// </summary>
        internal override BaseCollection<IGridAttributeNode> GridAttributes
        {
            get
            {
                IEnumerable<BaseDesignerNode> attributes = new List<BaseDesignerNode>();
                BaseCollection<IGridAttributeNode> selectAttributes = new BaseCollection<IGridAttributeNode>();
                FreeStyleSectionNode section = GetChildByType<FreeStyleSectionNode>();
                if (section != null)
                    attributes = section.SelectElements(".//Attribute");

                foreach (AttributeNode attribute in attributes)
                {
                    if (attribute.SelectSingleElement("ancestor::Grid") == null)
                    {
                        IBaseCollection<BaseDesignerNode> grids = attribute.SelectElements("ancestor::FreeStyleGrid");
                        if (grids[grids.Count - 1] == this)
                            selectAttributes.Add(attribute);
                    }
                }

                return selectAttributes;
            }
        }

        /// <summary>
        /// Gathers the actions and combos placed inside rows of this grid, keeping each one only
        /// when its GetGridIfIsInRowGridAction resolves to this node.
        /// </summary>
        internal override BaseCollection<IInitialize> InGridActions
        {
            get
            {
                BaseCollection<IInitialize> actions = new BaseCollection<IInitialize>();
                FreeStyleSectionNode section = GetChildByType<FreeStyleSectionNode>();
                if (section != null)
                {
                    foreach (IInitialize initialize in section.SelectElements(".//Action | .//Combo"))
                    {
                        if (initialize is ActionNode)
                        {
                            // An action whose parent is a combo is skipped here, so only the
                            // enclosing combo is collected for it.
                            if (!(initialize.IParent is ComboNode))
                            {
                                ActionNode action = initialize as ActionNode;
                                if (this == action.GetGridIfIsInRowGridAction)
                                {
                                    actions.Add(initialize);
                                }
                            }
                        }
                        else
                        {

                            ComboNode combo = initialize as ComboNode;
                            if (this == combo.GetGridIfIsInRowGridAction)
                            {
                                actions.Add(initialize);
                            }
                        }
                    }
                }
                return actions;
            }
        }

        /// <summary>
        /// Free-style grids handle no order selection inside the grid itself.
        /// </summary>
        internal override bool HandlesOrderSelectionInGrid()
        {
            return false;
        }

        /// <summary>
        /// Free-style grids add nothing to the shared load code.
        /// </summary>
        internal override void AppendSpecificLoadCode(StringBuilder sb)
        {
        }

        /// <summary>
        /// Decided in priority order: a nested grid never needs a key, even with ForceMultirow set;
        /// otherwise ForceMultirow forces one; otherwise a single conditionally confirmed action
        /// owned by this grid is enough; otherwise the answer comes from
        /// ShouldGenerateNewRowSelection.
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

                // Searches this node's whole subtree, not only the section, and relies on
                // PertainsToThisFreestyle to discard actions owned by inner grids.
                IEnumerable<BaseDesignerNode> selectedConfirmationNodes = SelectElements(".//Action[@Confirm = \"Conditional\"]");
                bool needGridKey = false;

                // The loop does not stop at the first match; the flag ends up true if any matching
                // action pertains to this grid.
                foreach (ActionNode actionNode in selectedConfirmationNodes)
                {
                    if (!PertainsToThisFreestyle(actionNode))
                    {
                        continue;
                    }
                    needGridKey = true;
                }

                if (needGridKey)
                    return true;

                return this.ShouldGenerateNewRowSelection();
            }
        }

        /// <summary>
        /// Same ownership rule as the grid collection properties, but it returns false when the
        /// node has no FreeStyleGrid ancestor instead of indexing an empty list.
        /// </summary>
        private bool PertainsToThisFreestyle(BaseDesignerNode node)
        {
            IBaseCollection<BaseDesignerNode> grids = node.SelectElements("ancestor::FreeStyleGrid");

            bool parentIsThis = grids.Count > 0 && grids[grids.Count - 1] == this;

            return parentIsThis && node.SelectSingleElement("ancestor::Grid") == null;
        }

        /// <summary>
        /// Emits visibility initialization for each owned variable, then free-style refresh code
        /// for each owned attribute, so both follow the same ownership filter as the collections.
        /// </summary>
        internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
        {
            foreach (VariableNode variable in GridVariables)
                variable.AppendVisibilityInitializationCode(sb);

            foreach (AttributeNode attribute in GridAttributes)
                attribute.AppendFreeStyleRefreshCode(sb);
        }

        /// <summary>
        /// No check-all code is produced; ShouldGenerateNewCheckAll also returns false for this
        /// grid.
        /// </summary>
        internal override void GenerateCheckAllCode(StringBuilder sb)
        {
        }

        /// <summary>
        /// Free-style grids offer no runtime column selection in either rendering.
        /// </summary>
        protected override string getRuntimeColumnSelectionWebForm(WebFormPart webFormPart)
        {
            return string.Empty;
        }

        /// <summary>
        /// Produces the table-based markup: the grid wrapper, then a single row whose first cell
        /// holds the ItemSelected check variable when selection is needed, then the output of every
        /// section child that implements IWebFormGenerator, in child order. Children that do not
        /// implement it are skipped.
        /// </summary>
        protected override string GridWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart, string orders, string conditions, int maxRows)
        {

            StringBuilder sb = new StringBuilder();
            // Shares property and check-column decisions with the abstract rendering so that both
            // outputs stay consistent.
            GetPropertiesForGridControl(out Dictionary<string, object> props, out bool addCheckVariable);

            sb.Append(WebForm.BeginFreeStyleGrid(FormDesignerPart.GetControlNameFromId("Grid"), (this.Theme != null ? this.Theme.ToString() : string.Empty), maxRows, Columns, conditions, orders, 1, 0, props));
            if (addCheckVariable)
            {
                sb.Append("<TR><TD align=\"left\" valign=\"top\" >");
                sb.Append(WebForm.Variable(this.GetVariableNameFromId("ItemSelected")));
                sb.Append("</TD><TD>");
            }
            else
                sb.Append("<TR><TD>");
            foreach (BaseDesignerNode child in GetChildByType<FreeStyleSectionNode>().Children)
            {
                if (child is IWebFormGenerator)
                    sb.Append(((IWebFormGenerator)child).GetWebForm(webFormPart));
            }
            sb.Append("</TD></TR>");

            sb.Append(WebForm.EndFreeStyleGrid());

            return sb.ToString();
        }

        /// <summary>
        /// Builds the control properties that both renderings share. The check column is needed
        /// when any of the three multirow flags reported by HasMultirrow is set. Multiple-selection
        /// drag and drop turns on both AllowDrag and AllowDrop; otherwise each one follows its own
        /// property.
        /// </summary>
        private void GetPropertiesForGridControl(out Dictionary<string, object> props, out bool addCheckVariable)
        {
            props = new Dictionary<string, object>();

            HasMultirrow(out bool gamCollection, out bool multiRowControl, out bool gridControl);
            addCheckVariable = gamCollection || multiRowControl || gridControl;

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

            // The base table is written only for grids of type WithBaseTable that have a base
            // transaction, using its fully qualified name in the current model.
            if (this.BaseTrn != null && this.GridType == GridType_Enum.WithBaseTable)
            {
                props.Add("ControlBaseTable", this.BaseTrn.GetFullQualifiedName(FormDesignerPart.Model));
            }

            // SDT grids bind to the collection that GetSDTCollection returns.
            if (this.GridType == GridType_Enum.SDTGrid)
            {
                props.Add("collection", GetSDTCollection());
            }
        }

        protected override string GetRuntimeColumnSelectionAbstractWebForm(WebFormPart webFormPart)
        {
            return string.Empty;
        }

        /// <summary>
        /// Produces the responsive layout, nested as grid, full-width table, one row holding an
        /// optional checkbox cell and a content cell, with the content cell wrapping a responsive
        /// table that has one row per section child implementing IAbstractWebFormGenerator. An
        /// optional pop-over row follows. Every Begin call has a matching End call in reverse
        /// order, and the markup depends on that pairing.
        /// </summary>
        protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
        {
            StringBuilder sb = new StringBuilder();
            GetPropertiesForGridControl(out Dictionary<string, object> props, out bool addCheckVariable);

            // Indexer assignment adds or overwrites these keys, so no duplicate-key exception
            // occurs on a dictionary already filled by GetPropertiesForGridControl.
            props["RenderingMode"] = "Responsive";
            props["MaxCols"] = Columns;
            props["multi_columns_xs"] = ColumnsExtraSmall;
            props["multi_columns_sm"] = ColumnsSmall;
            props["multi_columns_md"] = ColumnsMedium;
            props["multi_columns_lg"] = ColumnsLarge;

            sb.Append(WebLayoutHelper.BeginGrid(FormDesignerPart.GetControlNameFromId("Grid"), (this.Theme != null ? this.Theme.ToString() : string.Empty), maxRows, conditions, orders, props));
            sb.Append(WebLayoutHelper.BeginTable(FormDesignerPart.GetControlNameFromId("FreeStyleContainerTable"), "LanviRaTable_FullWidth"));
            sb.Append(WebLayoutHelper.BeginTableRow());
            if (addCheckVariable)
            {
                // The checkbox cell takes its class from the designer settings, and labelPosition
                // None renders the ItemSelected variable without a label.
                Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings>();
                Dictionary<string, object> gridProperties = new Dictionary<string, object>();
                gridProperties["labelPosition"] = "None";
                sb.Append(WebLayoutHelper.BeginTableCell("", settings.CheckBoxCellFreeStyleClass));
                sb.Append(WebLayoutHelper.Variable(this.GetVariableNameFromId("ItemSelected"), null, null, null, gridProperties));
                sb.Append(WebLayoutHelper.EndTableCell());
            }
            sb.Append(WebLayoutHelper.BeginTableCell());
            sb.Append(WebLayoutHelper.BeginResponsiveTable(null, FormDesignerPart.GetControlNameFromId("MainFreeStyleResponsiveTable"), null));

            // Each child gets its own row and cell, so section children stack vertically inside
            // the responsive table.
            foreach (BaseDesignerNode child in this.GetChildByType<FreeStyleSectionNode>().Children)
            {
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

            // Pop-over controls go in a separate row of the same container table, after the
            // content row, inside a section styled invisible.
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

        /// <summary>
        /// New-style check-all generation is turned off for free-style grids.
        /// </summary>
        public override bool ShouldGenerateNewCheckAll()
        {
            return false;
        }

        /// <summary>
        /// Emits Load-event initialization for the combos among InGridActions only; plain actions
        /// are left out. Each call passes an empty string as the first argument.
        /// </summary>
        internal override void LoadComboActions(StringBuilder sb)
        {
            foreach (IInitialize inGridAction in InGridActions.Where(n => n is ComboNode))
            {
                sb.Append(inGridAction.Initialize(string.Empty, Event_Type.Load));
            }
        }

        /// <summary>
        /// Lazily yields owned variables that are selected keys or shown in the selected grid.
        /// Because GridVariables is a computed property, every enumeration walks the section again.
        /// </summary>
        internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
        {
            foreach (IGridVariableNode variable in GridVariables)
            {
                if (variable.IsSelectedKey() || variable.ShouldShowInSelectedGrid())
                    yield return variable;
            }
        }

        #endregion


    }
}
