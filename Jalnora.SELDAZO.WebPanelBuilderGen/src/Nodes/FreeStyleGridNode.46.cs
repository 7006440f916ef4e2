/*
 * Models a free-style grid in the web panel designer and turns it into grid markup in one of two
 * forms. GridWebForm emits a classic table layout and GetGridAbstractWebForm emits a responsive
 * one; both take their control properties and the row-selection flag from
 * GetPropertiesForGridControl. GridVariables, GridSDTVariables, GridAttributes and InGridActions
 * walk the descendants of the FreeStyleSection child and keep only the nodes that belong to this
 * grid rather than to a nested grid. The refresh, combo-loading, multirow and grid-key logic
 * builds on those collections. The four breakpoint column counts take Columns as their default and
 * appear in the designer only when the root web form uses the responsive generator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Common.Properties;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common.Parts;
using Artech.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("FreeStyleGrid",
        false,
        "LanviRa.Resources.Icons, FreeStyleGrid",
        typeof(Icons),
        InternalNameVisible = true,
        InternalNameDescription = "Name",
        CaptionProperties = "InternalName",
        ManagesChildrenSet = true)]
    public class FreeStyleGridNode :
            BaseGridNode,
            INodeGetDefaultValue,
            INodeIsVisibleProperty
    {
        public FreeStyleGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
            : base(parent, formDesignerPart)
        {
        }

        public override ActionsNode IWebFormActionsContainer
        {
            get
            {
                // Takes the first ActionsNode found among this node's children as the actions
                // container.
                return this.GetChildByType<ActionsNode>();
            }
        }

        public override bool GenerateStandardActionsSubroutine()
        {
            // Answers false, so no standard-actions subroutine is requested for this grid;
            // StandardActionSubroutineCode returns null to match.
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
                // A non-empty InternalName wins as the caption; a null or empty name falls back to
                // the base caption.
                if (!string.IsNullOrEmpty(this.InternalName))
                {
                    return (string)this.InternalName;
                }
                else
                {
                    return (string)base.InternalCaption;
                }
            }
        }

        /// <summary>
        /// Base column count, defaulting to 1. It is passed as the column count to the classic
        /// BeginFreeStyleGrid and as MaxCols in the responsive output. It is also the value
        /// GetDefaultValue hands out for the four breakpoint properties.
        /// </summary>
        [NodePropertyDefinition]
        [System.ComponentModel.DefaultValue(1)]
        [System.ComponentModel.Category("Appearance")]
        public int Columns
        {
            get
            {
                return this.GetPropertyValue<int>("Columns");
            }
            set
            {
                this.SetPropertyValue("Columns", value);
            }
        }

        /// <summary>
        /// One of four breakpoint column counts (extra small, small, medium, large) that share one
        /// pattern. The visibility resolver routes to IsVisibleProperty, which shows it only for a
        /// responsive root form. The default resolver names Columns, and GetDefaultValue returns
        /// the current Columns value for these names. The value reaches the responsive output as
        /// multi_columns_xs, _sm, _md or _lg.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("Columns")]
        [NodePropertyDefinition]
        [System.ComponentModel.Category("Appearance")]
        public int ColumnsExtraSmall
        {
            get
            {
                return this.GetPropertyValue<int>("ColumnsExtraSmall");
            }
            set
            {
                this.SetPropertyValue("ColumnsExtraSmall", value);
            }
        }

        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("Columns")]
        [NodePropertyDefinition]
        [System.ComponentModel.Category("Appearance")]
        public int ColumnsSmall
        {
            get
            {
                return this.GetPropertyValue<int>("ColumnsSmall");
            }
            set
            {
                this.SetPropertyValue("ColumnsSmall", value);
            }
        }

        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("Columns")]
        [NodePropertyDefinition]
        [System.ComponentModel.Category("Appearance")]
        public int ColumnsMedium
        {
            get
            {
                return this.GetPropertyValue<int>("ColumnsMedium");
            }
            set
            {
                this.SetPropertyValue("ColumnsMedium", value);
            }
        }

        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("Columns")]
        [NodePropertyDefinition]
        [System.ComponentModel.Category("Appearance")]
        public int ColumnsLarge
        {
            get
            {
                return this.GetPropertyValue<int>("ColumnsLarge");
            }
            set
            {
                this.SetPropertyValue("ColumnsLarge", value);
            }
        }

        /// <summary>
        /// CSS class for the grid, defaulting to "FreeStyleGrid_WPB" and read through GetClassType.
        /// Both output methods pass its ToString() as the grid class, or an empty string when the
        /// value is null.
        /// </summary>
        [Description("Class")]
        [Jalnora.SELDAZO.ObjectDesigner.Types.Options.BaseClassType(Jalnora.SELDAZO.ObjectDesigner.Types.Options.BaseClassTypesEnum.FreeStyleGrid_WPB)]
        [NodePropertyDefinition]
        [System.ComponentModel.DefaultValue("FreeStyleGrid_WPB")]
        [System.ComponentModel.Category("Appearance")]
        [BaseDesignerNodeVisibleResolver("Scroll")]
        public override Jalnora.SELDAZO.ObjectDesigner.Types.ClassType Theme
        {
            get
            {
                return BaseDesignerNode.GetClassType(this, "Theme");
            }
            set
            {
                this.SetPropertyValue("Theme", value);
            }
        }

        #region Interface INodeGetDefaultValue Members
        /// <summary>
        /// Supplies defaults for the breakpoint column counts by copying the current Columns value.
        /// For example, with Columns = 4 and ColumnsLarge never set, the default offered for
        /// ColumnsLarge is 4. Every other name, Columns included, is left to the base
        /// implementation.
        /// </summary>
        public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "ColumnsExtraSmall":
                case "ColumnsSmall":
                case "ColumnsMedium":
                case "ColumnsLarge":
                    // The boxed int is never null, so these four names always leave through the
                    // return-true branch below.
                    value = this.GetPropertyValue<int>("Columns");
                    break;
                // Columns has no local default here; its 1 comes from the DefaultValue attribute
                // on the property or from the base.
                case "Columns":
                default:
                    value = null;
                    break;
            }

            // Only the breakpoint cases reach this point with a value; null means the base decides
            // both the value and the result.
            if (value != null)
            {
                return true;
            }
            else
            {
                return base.GetDefaultValue(propertyName, properties, out value);
            }
        }
        #endregion

        #region Interface INodeIsVisibleProperty Members
        /// <summary>
        /// The breakpoint column counts are visible only when the root form's generator is
        /// Responsive; every other property keeps the base visibility rule.
        /// </summary>
        public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "ColumnsExtraSmall":
                case "ColumnsSmall":
                case "ColumnsMedium":
                case "ColumnsLarge":
                    // Reads the root element as a WebFormNode; these four names depend on the root
                    // being of that type.
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive;
                default:
                    return base.IsVisibleProperty(propertyName, propertyBag);
            }
        }
        #endregion

        internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
        {
            // Builds a summary node owned by this grid and rendered as a grid, with one field per
            // grid item.
            SelectionSummaryNode gridSummary = new SelectionSummaryNode(this, this.FormDesignerPart);
            // The candidate name is derived from the grid name; for a grid named "Products" it
            // becomes "Products_SelectionSummary" before SetNewInternalName assigns the final
            // name.
            gridSummary.CandidateInternalName = this.InternalName + "_SelectionSummary";
            this.FormDesignerPart.SetNewInternalName(gridSummary);
            gridSummary.GridSummaryRender = SelectionSummaryNode.GridSummaryRender_Enum.Grid;

            foreach (IGridItem gridItem in this.GridItems)
            {
                SelectionSummaryFieldNode gridSummaryField = new SelectionSummaryFieldNode(gridSummary, this.FormDesignerPart);
                // Each summary field points back to a grid item through that item's InternalName.
                gridSummaryField.GridFieldName = gridItem.InternalName;
                gridSummary.Children.Add(gridSummaryField);
            }
            return gridSummary;
        }

        internal override BaseCollection<IGridVariableNode> GridVariables
        {
            get
            {
                // Starts from an empty list so a grid without a FreeStyleSection child yields an
                // empty collection instead of failing.
                IEnumerable<BaseDesignerNode> variableNodes = new List<BaseDesignerNode>();
                BaseCollection<IGridVariableNode> gridVariables = new BaseCollection<IGridVariableNode>();
                FreeStyleSectionNode freeStyleSection = this.GetChildByType<FreeStyleSectionNode>();
                if (freeStyleSection != null)
                    variableNodes = freeStyleSection.SelectElements(".//Variable");

                // Every match of ".//Variable" is cast to VariableNode; the query is expected to
                // yield only such nodes.
                foreach (VariableNode node in variableNodes)
                {
                    // Descarto las que están dentro de una grilla standard
                    if (node.SelectSingleElement("ancestor::Grid") == null)
                    {
                        // Muestro sólo las variables de esta freestyle
                        IBaseCollection<BaseDesignerNode> freestyles = node.SelectElements("ancestor::FreeStyleGrid");
                        // XPath returns ancestors in document order, so the last entry is the
                        // nearest enclosing free-style grid. Comparing it with this node means a
                        // nested free-style grid keeps its own variables and the outer grid skips
                        // them. The list is not empty, because the node was found inside this
                        // grid.
                        if (freestyles[freestyles.Count - 1] == this)
                            gridVariables.Add(node);
                    }
                }

                return gridVariables;
            }
        }

        internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables
        {
            get
            {
                // Same filtering as GridVariables, applied to SDT variables: matches under a
                // standard Grid are dropped, and so are matches whose nearest free-style ancestor
                // is another grid.
                IEnumerable<BaseDesignerNode> sdtVariableNodes = new List<BaseDesignerNode>();
                BaseCollection<IGridSDTVariableNode> gridSDTVariables = new BaseCollection<IGridSDTVariableNode>();
                FreeStyleSectionNode freeStyleSection = this.GetChildByType<FreeStyleSectionNode>();
                if (freeStyleSection != null)
                    sdtVariableNodes = freeStyleSection.SelectElements(".//SDTVariable");

                foreach (SDTVariableNode node in sdtVariableNodes)
                {
                    // Descarto las que están dentro de una grilla standard
                    if (node.SelectSingleElement("ancestor::Grid") == null)
                    {
                        // Muestro sólo las variables de esta freestyle
                        IBaseCollection<BaseDesignerNode> freestyles = node.SelectElements("ancestor::FreeStyleGrid");
                        if (freestyles[freestyles.Count - 1] == this)
                            gridSDTVariables.Add(node);
                    }
                }

                return gridSDTVariables;
            }
        }

        internal override BaseCollection<IGridAttributeNode> GridAttributes
        {
            get
            {
                // Same filtering as GridVariables, applied to attribute nodes found under the
                // free-style section.
                IEnumerable<BaseDesignerNode> attributeNodes = new List<BaseDesignerNode>();
                BaseCollection<IGridAttributeNode> gridAttributes = new BaseCollection<IGridAttributeNode>();
                FreeStyleSectionNode freeStyleSection = this.GetChildByType<FreeStyleSectionNode>();
                if (freeStyleSection != null)
                    attributeNodes = freeStyleSection.SelectElements(".//Attribute");

                foreach (AttributeNode node in attributeNodes)
                {
                    // Descarto las que están dentro de una grilla standard
                    if (node.SelectSingleElement("ancestor::Grid") == null)
                    {
                        // Muestro sólo los atributos de esta freestyle
                        IBaseCollection<BaseDesignerNode> freestyles = node.SelectElements("ancestor::FreeStyleGrid");
                        if (freestyles[freestyles.Count - 1] == this)
                            gridAttributes.Add(node);
                    }
                }

                return gridAttributes;
            }
        }

        internal override BaseCollection<IInitialize> InGridActions
        {
            get
            {
                // Collects the row actions and combos whose owning in-row grid is this grid;
                // returns an empty collection when there is no free-style section.
                BaseCollection<IInitialize> actions = new BaseCollection<IInitialize>();
                FreeStyleSectionNode freeStyleSection = this.GetChildByType<FreeStyleSectionNode>();
                if (freeStyleSection != null)
                {
                    // The union query returns Action and Combo nodes together. Anything that is
                    // not an ActionNode is handled as a ComboNode in the else branch.
                    foreach (IInitialize node in freeStyleSection.SelectElements(".//Action | .//Combo"))
                    {
                        if (node is ActionNode)
                        {
                            // I don't add the combo actions, because I add the combo itself.
                            if (!(node.IParent is ComboNode))
                            {
                                ActionNode act = node as ActionNode;
                                // The grid is matched through GetGridIfIsInRowGridAction, not
                                // through the ancestor test used by the variable collections.
                                if (this == act.GetGridIfIsInRowGridAction)
                                    actions.Add(node);
                            }
                        }
                        else
                        {
                            ComboNode combo = node as ComboNode;
                            if (this == combo.GetGridIfIsInRowGridAction)
                                actions.Add(node);
                        }
                    }
                }
                return actions;
            }
        }

        internal override bool HandlesOrderSelectionInGrid()
        {
            // It doesn't handle order.
            return false;
        }

        /// <summary>
        /// A free-style grid adds no load code of its own.
        /// </summary>
        internal override void AppendSpecificLoadCode(StringBuilder sb)
        {
        }

        /// <summary>
        /// Appends visibility initialization for each variable, then free-style refresh code for
        /// each attribute, in that order. Each collection property re-runs its tree queries every
        /// time it is read.
        /// </summary>
        internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
        {
            foreach (VariableNode gridSummaryVar in this.GridVariables)
                gridSummaryVar.AppendVisibilityInitializationCode(sb);
            foreach (AttributeNode gridSummaryAtt in this.GridAttributes)
                gridSummaryAtt.AppendFreeStyleRefreshCode(sb);
        }

        /// <summary>
        /// No check-all code is written for a free-style grid.
        /// </summary>
        internal override void GenerateCheckAllCode(StringBuilder sb)
        {
            // do nothing
        }

        protected override string getRuntimeColumnSelectionWebForm(WebFormPart webFormPart)
        {
            // The classic output has no runtime column-selection form.
            return string.Empty;
        }

        protected override string GridWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
        {
            StringBuilder sb = new StringBuilder();

            bool addCheckVariable;
            Dictionary<string, object> props;

            // Takes the shared grid properties and learns whether a row-selection check variable
            // has to be rendered.
            GetPropertiesForGridControl(out props, out addCheckVariable);

            // Opens the classic free-style grid with the control name, theme class, row limit,
            // Columns, conditions, orders, the fixed arguments 1 and 0, and the shared properties.
            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginFreeStyleGrid(
                this.GetControlNameFromId("Grid"),
                this.Theme != null ? this.Theme.ToString() : string.Empty,
                maxRows,
                Columns,
                conditions,
                orders,
                1,
                0,
                props));

            // With row selection, the ItemSelected variable gets its own left cell and the content
            // goes in a second cell; otherwise the whole row is one cell.
            if (addCheckVariable)
            {
                sb.Append("<TR><TD align=\"left\" valign=\"top\" >");
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(this.GetVariableNameFromId("ItemSelected")));
                sb.Append("</TD><TD>");
            }
            else
            {
                sb.Append("<TR><TD>");
            }

            // Only direct children of the section that implement IWebFormGenerator are rendered;
            // other children add nothing. The cast expects a FreeStyleSection child to exist.
            foreach (BaseDesignerNode child in ((FreeStyleSectionNode)this.GetChildByType<FreeStyleSectionNode>()).Children)
            {
                if (child is Jalnora.SELDAZO.ObjectDesigner.Interop.IWebFormGenerator)
                    sb.Append(
                        ((Jalnora.SELDAZO.ObjectDesigner.Interop.IWebFormGenerator)(child)).GetWebForm(webFormPart));
            }
            // Closes the cell and row opened by whichever branch ran above, then closes the grid.
            sb.Append("</TD></TR>");
            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndFreeStyleGrid());

            return sb.ToString();
        }

        private void GetPropertiesForGridControl(out Dictionary<string, object> props, out bool addCheckVariable)
        {
            #region GetGridControlProps
            // A new dictionary is built on every call, so callers can add keys without affecting
            // later calls.
            props = new Dictionary<string, object>();

            // Multiple-selection drag and drop turns on both AllowDrag and AllowDrop; otherwise
            // each flag is added only when its own property is true.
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

            // The base table is given by its fully qualified name, and only when a base
            // transaction is set and the grid type is WithBaseTable.
            if (this.BaseTrn != null && this.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
                props.Add("ControlBaseTable", this.BaseTrn.GetFullQualifiedName(this.FormDesignerPart.Model));

            // An SDT grid is given its collection under the "collection" key.
            if (this.GridType == BaseGridNode.GridType_Enum.SDTGrid)
                props.Add("collection", this.GetSDTCollection());

            addCheckVariable = this.ShouldIncludeRowSelection();
            #endregion /GetGridControlProps
        }

        protected override string GetRuntimeColumnSelectionAbstractWebForm(WebFormPart webFormPart)
        {
            return string.Empty;
        }

        protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
        {
            StringBuilder sb = new StringBuilder();

            bool addCheckVariable;
            Dictionary<string, object> props;

            // Reuses the shared properties and then adds the responsive keys. Assigning through
            // the indexer overwrites any existing key of the same name instead of throwing.
            this.GetPropertiesForGridControl(out props, out addCheckVariable);
            props["RenderingMode"] = "Responsive";
            // For example, Columns = 3 with ColumnsExtraSmall = 1 yields MaxCols 3 and
            // multi_columns_xs 1.
            props["MaxCols"] = this.Columns;
            props["multi_columns_xs"] = this.ColumnsExtraSmall;
            props["multi_columns_sm"] = this.ColumnsSmall;
            props["multi_columns_md"] = this.ColumnsMedium;
            props["multi_columns_lg"] = this.ColumnsLarge;

            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginGrid(
                this.GetControlNameFromId("Grid"),
                this.Theme != null ? this.Theme.ToString() : string.Empty,
                maxRows,
                conditions,
                orders,
                props));

            // A full-width table wraps the grid contents: one row holds the optional check cell
            // and the content cell, and an optional second row holds the pop-over controls.
            sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId("FreeStyleContainerTable"), "LanviRaTable_FullWidth"));
            sb.Append(WebLayoutHelper.BeginTableRow());

            if (addCheckVariable)
            {
                // The check cell takes its class from the designer settings, and the variable is
                // rendered with labelPosition "None".
                WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                Dictionary<string, object> styleDictionary = new Dictionary<string, object>();
                styleDictionary["labelPosition"] = "None";
                sb.Append(WebLayoutHelper.BeginTableCell("", settings.CheckBoxCellFreeStyleClass));
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable(this.GetVariableNameFromId("ItemSelected"), null, null, null, styleDictionary));
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
            }

            sb.Append(WebLayoutHelper.BeginTableCell());
            sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("MainFreeStyleResponsiveTable"), null));

            // Each child that implements IAbstractWebFormGenerator gets its own row and cell in
            // the responsive table, so children stack vertically in section order.
            foreach (BaseDesignerNode child in ((FreeStyleSectionNode)this.GetChildByType<FreeStyleSectionNode>()).Children)
            {
                if (child is IAbstractWebFormGenerator)
                {
                    sb.Append(WebLayoutHelper.BeginTableRow());
                    sb.Append(WebLayoutHelper.BeginTableCell());
                    sb.Append(
                        ((IAbstractWebFormGenerator)(child)).GetAbstractWebForm(webFormPart));
                    sb.Append(WebLayoutHelper.EndTableCell());
                    sb.Append(WebLayoutHelper.EndTableRow());
                }
            }

            sb.Append(WebLayoutHelper.EndResponsiveTable());
            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());

            // Pop-over controls go in a separate row of the same outer table, inside a section
            // with the "LanviRaTable_Invisible" class.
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

            // The table is closed before the grid, in reverse of the order they were opened.
            sb.Append(WebLayoutHelper.EndTable());
            sb.Append(WebLayoutHelper.EndGrid());

            return sb.ToString();
        }

        public override bool ShouldGenerateNewCheckAll()
        {
            // Answers false, so the newer check-all handling is not generated for this grid.
            return false;
        }

        internal override void LoadComboActions(StringBuilder sb)
        {
            // Takes only the combos from InGridActions and appends each combo's initialization for
            // the Load event, passing an empty string and null.
            foreach (IInitialize comboNode in InGridActions.Where(n => n is ComboNode))
                sb.Append(comboNode.Initialize(String.Empty, Event_Type.Load, null));
        }

        /// <summary>
        /// Yields, lazily, the grid variables that are selected keys or are shown in the selected
        /// grid. GridVariables is evaluated only when the result is enumerated.
        /// </summary>
        internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
        {
            foreach (IGridVariableNode gridVariable in this.GridVariables)
            {
                if (gridVariable.IsSelectedKey() || gridVariable.ShouldShowInSelectedGrid())
                    yield return gridVariable;
            }
        }

        internal override bool NeedGenerateGridKey
        {
            get
            {
                // A nested grid never needs a key, and this check runs before ForceMultirow can
                // force one.
                if (IsNestedGrid)
                {
                    return false;
                }
                if (ForceMultirow)
                    return true;
                // Find any ConfirmEvent Action
                IEnumerable<BaseDesignerNode> nodes = this.SelectElements(@".//Action[@Confirm = ""Conditional""]");
                foreach (ActionNode actNode in nodes)
                {
                    // It is important that the action belongs to the current freestyle
                    if (PertainsToThisFreestyle(actNode))
                        return true;
                }
                // With no forcing flag and no conditional-confirm action of its own, the answer
                // depends on whether new row selection is generated.
                return this.ShouldGenerateNewRowSelection();
            }
        }

        /// <summary>
        /// Applies the same ownership test as the collection properties. It returns false for a
        /// node under a standard Grid and for a node whose nearest free-style ancestor is another
        /// grid.
        /// </summary>
        private bool PertainsToThisFreestyle(BaseDesignerNode node)
        {
            if (node.SelectSingleElement("ancestor::Grid") == null)
            {
                // Muestro sólo las variables de esta freestyle
                IBaseCollection<BaseDesignerNode> freestyles = node.SelectElements("ancestor::FreeStyleGrid");
                if (freestyles[freestyles.Count - 1] == this)
                    return true;
            }

            return false;
        }
    }
}
