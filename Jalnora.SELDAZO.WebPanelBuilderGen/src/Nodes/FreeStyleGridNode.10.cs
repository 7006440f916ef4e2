/*
 * Represents a free-style grid in the web panel designer, whose row content is held by a
 * FreeStyleSectionNode child rather than by columns, and generates its web form markup in two
 * forms: a classic table layout and a responsive abstract layout. Both generators read shared grid
 * options from GetPropertiesForGridControl and then emit the section's children in child order.
 * The GridVariables, GridSDTVariables, GridAttributes and InGridActions getters search that
 * section on every access and keep only elements that belong to this grid rather than to a Grid or
 * another free-style grid inside it. Refresh code, combo action loading, multirow SDT variables
 * and the grid key decision are all built from those filtered sets.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    using Jalnora.SELDAZO.ObjectDesigner;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;

    using Artech.Common.Helpers.Data;

    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;

    using System.ComponentModel;

    [NodeDefinition("FreeStyleGrid", false, "LanviRa.Resources.Icons, FreeStyleGrid", typeof(LanviRa.Resources.Icons),
        InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
    public class FreeStyleGridNode : BaseGridNode
    {
        /// <summary>
        /// Adds no state of its own; all configuration lives in node properties and children
        /// handled by BaseGridNode.
        /// </summary>
        public FreeStyleGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
            : base(parent, formDesignerPart)
        { }

        /// <summary>
        /// The actions container is looked up among this node's direct children on each access, so
        /// it reflects the current ActionsNode child.
        /// </summary>
        public override ActionsNode IWebFormActionsContainer
        {
            get { return base.GetChildByType<ActionsNode>(); }
        }

        /// <summary>
        /// A free-style grid opts out of the standard actions subroutine, which is why
        /// StandardActionSubroutineCode below returns null instead of code.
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
            // A null or empty InternalName falls back to the base caption, so an unnamed node
            // still shows a caption in the designer.
            get
            {
                if (string.IsNullOrEmpty(InternalName))
                    return base.InternalCaption;
                return InternalName;
            }
        }

        [Category("Appearance")]
        [DefaultValue("FreeStyleGrid_WPB")]
        [BaseClassType(BaseClassTypesEnum.FreeStyleGrid)]
        [Description("Class")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Scroll")]
        public override Jalnora.SELDAZO.ObjectDesigner.Types.ClassType Theme
        {
            // Reads and writes the same "Theme" property key, so a value set here is what
            // GetClassType returns; both generators pass it on as text or as an empty string when
            // it is null.
            get
            {
                return GetClassType(this, "Theme");
            }
            set
            {
                SetPropertyValue("Theme", value);
            }
        }

        /// <summary>
        /// Content page settings are held by the FreeStyleSectionNode child, not by the grid node.
        /// </summary>
        public override IContentPageProperties GetContentPageProperties()
        {
            return this.GetChildByType<FreeStyleSectionNode>();
        }

        internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
        {
            // Builds a selection summary that mirrors this grid's items; the node is created
            // against this grid and the designer part but nothing here attaches it to the tree.
            SelectionSummaryNode summaryNode = new SelectionSummaryNode(this, this.FormDesignerPart);
            // For a grid named "Products" the candidate name is "Products_SelectionSummary";
            // SetNewInternalName is then called to settle the final name with the designer part.
            summaryNode.CandidateInternalName = InternalName + "_SelectionSummary";
            FormDesignerPart.SetNewInternalName(summaryNode);
            summaryNode.GridSummaryRender = SelectionSummaryNode.GridSummaryRender_Enum.Grid;

            // Adds one summary field per grid item, linked to it only by the item's internal name,
            // in the order GridItems yields them.
            foreach (IGridItem item in GridItems)
            {
                SelectionSummaryFieldNode summaryFieldNode = new SelectionSummaryFieldNode(summaryNode, FormDesignerPart);
                summaryFieldNode.GridFieldName = item.InternalName;

                summaryNode.Children.Add(summaryFieldNode);
            }

            return summaryNode;
        }

        internal override Jalnora.Common.Collections.BaseCollection<IGridVariableNode> GridVariables
        {
            get
            {
                // Starts empty so that, with no FreeStyleSectionNode, the loop below does nothing
                // and an empty collection is returned.
                IEnumerable<BaseDesignerNode> elements = new List<BaseDesignerNode>();
                Jalnora.Common.Collections.BaseCollection<IGridVariableNode> elementsFiltered = new Jalnora.Common.Collections.BaseCollection<IGridVariableNode>();

                FreeStyleSectionNode freeStyleSectionNode = base.GetChildByType<FreeStyleSectionNode>();

                if (freeStyleSectionNode != null)
                {
                    // The ".//Variable" path reaches variables at any depth in the section,
                    // including ones inside nested grids, which the loop then filters out.
                    elements = freeStyleSectionNode.SelectElements<VariableNode>(".//Variable");
                }

                foreach (VariableNode element in elements)
                {
                    //No items within a grid
                    if (element.SelectSingleElement("ancestor::Grid") != null)
                        continue;

                    // Last() cannot meet an empty sequence here, because every element found lies
                    // under this node's section and so has this node among its FreeStyleGrid
                    // ancestors; when free-style grids are nested, only the grid that is last in
                    // that sequence claims the element, so it is collected by a single grid.
                    if (element.SelectElements<FreeStyleGridNode>("ancestor::FreeStyleGrid").Last() != this) //It only has to pass once
                        continue;

                    elementsFiltered.Add(element);
                }
                return elementsFiltered;
            }
        }

        internal override Jalnora.Common.Collections.BaseCollection<IGridSDTVariableNode> GridSDTVariables
        {
            get
            {
                // Uses the same search and filtering as GridVariables, applied to SDT variables.
                IEnumerable<BaseDesignerNode> elements = new List<BaseDesignerNode>();
                Jalnora.Common.Collections.BaseCollection<IGridSDTVariableNode> elementsFiltered = new Jalnora.Common.Collections.BaseCollection<IGridSDTVariableNode>();

                FreeStyleSectionNode freeStyleSectionNode = base.GetChildByType<FreeStyleSectionNode>();

                if (freeStyleSectionNode != null)
                {
                    elements = freeStyleSectionNode.SelectElements<SDTVariableNode>(".//SDTVariable");
                }

                foreach (SDTVariableNode element in elements)
                {
                    //No items within a grid
                    if (element.SelectSingleElement("ancestor::Grid") != null)
                        continue;

                    // Same ownership test as in GridVariables: the element is kept only when this
                    // grid is the last FreeStyleGrid ancestor returned.
                    if (element.SelectElements<FreeStyleGridNode>("ancestor::FreeStyleGrid").Last() != this) //It only has to pass once
                        continue;

                    elementsFiltered.Add(element);
                }
                return elementsFiltered;
            }
        }

        internal override Jalnora.Common.Collections.BaseCollection<IGridAttributeNode> GridAttributes
        {
            get
            {
                // Uses the same search and filtering as GridVariables, applied to attributes.
                IEnumerable<BaseDesignerNode> elements = new List<BaseDesignerNode>();
                Jalnora.Common.Collections.BaseCollection<IGridAttributeNode> elementsFiltered = new Jalnora.Common.Collections.BaseCollection<IGridAttributeNode>();

                FreeStyleSectionNode freeStyleSectionNode = base.GetChildByType<FreeStyleSectionNode>();

                if(freeStyleSectionNode != null)
                {
                    elements = freeStyleSectionNode.SelectElements<AttributeNode>(".//Attribute");
                }

                foreach (AttributeNode element in elements)
                {
                    //No items within a grid
                    if (element.SelectSingleElement("ancestor::Grid") != null)
                        continue;

                    if (element.SelectElements<FreeStyleGridNode>("ancestor::FreeStyleGrid").Last() != this) //It only has to pass once
                        continue;

                    elementsFiltered.Add(element);
                }
                return elementsFiltered;
            }
        }

        internal override Jalnora.Common.Collections.BaseCollection<IInitialize> InGridActions
        {
            get
            {
                // Collects the actions and action groups shown inside this grid's rows; each
                // access builds a fresh collection.
                Jalnora.Common.Collections.BaseCollection<IInitialize> inGridActions = new Jalnora.Common.Collections.BaseCollection<IInitialize>();

                FreeStyleSectionNode freeStyleSectionNode = base.GetChildByType<FreeStyleSectionNode>();

                if (freeStyleSectionNode != null)
                {
                    // The union path returns both plain actions and action groups anywhere in the
                    // section, so both cases are handled in the loop.
                    var initializables = freeStyleSectionNode.SelectElements<IInitialize>(".//Action | .//ActionGroup");

                    foreach (var initializable in initializables)
                    {
                        if (initializable is ActionNode)
                        {
                            //Avoid the actiongroup items
                            if (!(initializable.IParent is ActionGroupNode))
                            {
                                var action = initializable as ActionNode;

                                //Avoid actions from another grids that are in this section.
                                if (this != action.GetGridIfIsInRowGridAction)
                                    continue;
                            }
                            else
                                continue;
                        }
                        else
                        {
                            // Everything that is not an ActionNode is handled here as an
                            // ActionGroupNode; the selection path only matches those two element
                            // kinds.
                            var actionGroup = initializable as ActionGroupNode;

                            //Avoid actions from another grids that are in this section.
                            if (this != actionGroup.GetGridIfIsInRowGridAction)
                                continue;

                        }

                        inGridActions.Add(initializable);
                    }



                }

                return inGridActions;
            }
        }

        internal override bool HandlesOrderSelectionInGrid()
        {
            return false;
        }

        /// <summary>
        /// The free-style grid adds no grid-specific load code.
        /// </summary>
        internal override void AppendSpecificLoadCode(StringBuilder sb)
        {
            return;
        }

        /// <summary>
        /// Refresh code is emitted for filtered variables and attributes only, first all variable
        /// visibility code and then all attribute refresh code; SDT variables are not included
        /// here.
        /// </summary>
        internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
        {
            foreach (VariableNode variable in GridVariables)
            {
                variable.AppendVisibilityInitializationCode(sb);
            }

            foreach (AttributeNode attribute in GridAttributes)
            {
                attribute.AppendFreeStyleRefreshCode(sb);
            }
        }

        /// <summary>
        /// No deprecated check-all code is produced, matching ShouldGenerateNewCheckAll returning
        /// false.
        /// </summary>
        internal override void GenerateDeprecatedCheckAllCode(StringBuilder sb)
        {
            return;
        }

        /// <summary>
        /// The classic form has no runtime column selection markup for this grid type.
        /// </summary>
        protected override string getRuntimeColumnSelectionWebForm(Genexus.Common.Parts.WebFormPart webFormPart)
        {
            return string.Empty;
        }

        protected override string GridWebForm(Genexus.Common.Parts.WebFormPart webFormPart, string orders, string conditions, int maxRows)
        {
            StringBuilder sb = new StringBuilder();
            Dictionary<string, object> props;
            bool addCheckVariable;

            // The section is dereferenced below for its column count and children, so this method
            // expects a FreeStyleSectionNode child to exist.
            FreeStyleSectionNode freeStyleSectionNode = base.GetChildByType<FreeStyleSectionNode>();

            GetPropertiesForGridControl(out props, out addCheckVariable);

            //grid and columns

            sb.Append(Genexus.Common.Helpers.WebForm.BeginFreeStyleGrid((string)GetControlNameFromId("Grid"),
                Theme != null ? Theme.ToString() : string.Empty,
                maxRows,
                freeStyleSectionNode.Columns,
                conditions,
                orders,
                1,
                0,
                props));

            // With row selection the row has two cells, the ItemSelected checkbox variable and
            // then the content; without it there is a single content cell.
            if (addCheckVariable)
            {
                sb.Append("<TR><TD align=\"left\" valign=\"top\" >");

                // SelectedItem variable
                sb.Append(Genexus.Common.Helpers.WebForm.Variable((GetVariableNameFromId("ItemSelected"))));

                sb.Append("</TD><TD>");
            }
            else
            {
                sb.Append("<TR><TD>");
            }

            // Only children implementing IWebFormGenerator produce markup; other children are
            // skipped and the rest keep their child order.
            foreach (BaseDesignerNode item in base.GetChildByType<FreeStyleSectionNode>().Children)
            {
                if (item is IWebFormGenerator)
                    sb.Append(((IWebFormGenerator)item).GetWebForm(webFormPart));
            }

            // Closes whichever cell was opened last, so both branches above end with exactly one
            // open cell.
            sb.Append("</TD></TR>");

            sb.Append(Genexus.Common.Helpers.WebForm.EndFreeStyleGrid());
            return sb.ToString();
        }

        /// <summary>
        /// Shared by both form generators, so a change here affects the classic and the responsive
        /// markup alike.
        /// </summary>
        private void GetPropertiesForGridControl(out Dictionary<string, object> props, out bool addCheckVariable)
        {
            props = new Dictionary<string, object>();

            // Multiple-selection drag and drop turns on both AllowDrag and AllowDrop whatever the
            // individual flags say; otherwise each flag is added on its own, e.g. AllowDrag true
            // and AllowDrop false gives only {AllowDrag: true}.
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

            // Only base-table and SDT grids add a data source entry; any other grid type adds
            // none, and a base-table grid without BaseTrn gets no ControlBaseTable.
            switch (GridType)
            {
                case GridType_Enum.WithBaseTable:
                    if (BaseTrn != null)
                        props.Add("ControlBaseTable", BaseTrn.GetFullQualifiedName(FormDesignerPart.Model));
                    break;
                case GridType_Enum.SDTGrid:
                    props.Add("collection",
                        GetSDTCollection());
                    break;
            }

            // The checkbox cell in both generators depends on this value.
            addCheckVariable = ShouldIncludeRowSelection();
        }

        protected override string GetRuntimeColumnSelectionAbstractWebForm(Genexus.Common.Parts.WebFormPart webFormPart)
        {
            return string.Empty;
        }

        /// <summary>
        /// Builds the responsive form: a Grid wrapping a container table with one row, an optional
        /// selection cell, a content cell holding a responsive table with one row per child, and an
        /// optional popover row.
        /// </summary>
        protected override string GetGridAbstractWebForm(Genexus.Common.Parts.WebFormPart webFormPart, string orders, string conditions, int maxRows)
        {
            StringBuilder sb = new StringBuilder();
            Dictionary<string, object> props;
            bool addCheckVariable;

            GetPropertiesForGridControl(out props, out addCheckVariable);

            FreeStyleSectionNode freeStyleSectionNode = base.GetChildByType<FreeStyleSectionNode>();

            // Indexer assignments are used so these keys replace any value already present instead
            // of throwing as Add would on a duplicate key.
            props["RenderingMode"] = "Responsive";
            // Column counts come from the section: one overall maximum plus one per screen size,
            // from extra small to large.
            props["MaxCols"] = freeStyleSectionNode.Columns;
            props["multi_columns_xs"] = freeStyleSectionNode.ColumnsExtraSmall;
            props["multi_columns_sm"] = freeStyleSectionNode.ColumnsSmall;
            props["multi_columns_md"] = freeStyleSectionNode.ColumnsMedium;
            props["multi_columns_lg"] = freeStyleSectionNode.ColumnsLarge;

            ContentPagePropertiesBasicFunctions.AddPagingModeProperties(this, props);

            // The Unique property is only considered for grids with a base table.
            if (this.GridType == GridType_Enum.WithBaseTable)
            {
                Common.ExtendProperties.UniqueHelper.AddUniquePropertyIfNeeded(this.Unique, props);
            }

            //grid and columns

            sb.Append(SELDAZO.Common.Helpers.WebLayoutHelper.BeginGrid((string)GetControlNameFromId("Grid"),
                Theme != null ? Theme.ToString() : string.Empty,
                maxRows,
                conditions,
                orders,
                props));

            sb.Append(SELDAZO.Common.Helpers.WebLayoutHelper.BeginTable((string)GetControlNameFromId("FreeStyleContainerTable"), "LanviRaTable_FullWidth"));
            sb.Append(SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());

            if (addCheckVariable)
            {
                // The selection cell's class is read from the designer settings, and the checkbox
                // is rendered without a label.
                Settings.WebPanelDesignerSettings webPanelSettings = this.FormDesignerPart.GetSettingsProperties<Settings.WebPanelDesignerSettings>();
                Dictionary<string, object> variableProps = new Dictionary<string, object>();
                variableProps["labelPosition"] = "None";

                sb.Append(SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell("", webPanelSettings.CheckBoxCellFreeStyleClass));

                // SelectedItem variable
                sb.Append(SELDAZO.Common.Helpers.WebLayoutHelper.Variable((GetVariableNameFromId("ItemSelected")), null, null, null, variableProps));

                sb.Append(SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
            }

            sb.Append(SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
            sb.Append(SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(null, (string)GetControlNameFromId("MainFreeStyleResponsiveTable"), null));

            // Each child that implements IAbstractWebFormGenerator gets its own row and cell in
            // the responsive table, in child order; other children produce nothing.
            foreach (BaseDesignerNode node in GetChildByType<FreeStyleSectionNode>().Children)
            {
                if (node is IAbstractWebFormGenerator)
                {
                    sb.Append(SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
                    sb.Append(SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());

                    sb.Append(((IAbstractWebFormGenerator)node).GetAbstractWebForm(webFormPart));

                    sb.Append(SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
                    sb.Append(SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
                }
            }

            // These End calls close, in reverse order, the responsive table, content cell and row
            // opened above; changing one side without the other unbalances the markup.
            sb.Append(SELDAZO.Common.Helpers.WebLayoutHelper.EndResponsiveTable());
            sb.Append(SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
            sb.Append(SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());

            // Popover controls get an extra row inside the container table, holding them in a
            // section with the "LanviRaTable_Invisible" class.
            if (Common.Helpers.PopOver.PopOverHelper.ShouldGeneratePopOverControls(this))
            {
                sb.Append(SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
                sb.Append(SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell("", ""));
                sb.AppendLine(SELDAZO.Common.Helpers.WebLayoutHelper.BeginSection("PopOverControlsContainer", "LanviRaTable_Invisible"));
                sb.Append(Common.Helpers.PopOver.PopOverHelper.GetAbstractPopOverControls(this, this.FormDesignerPart.Model));
                sb.AppendLine(SELDAZO.Common.Helpers.WebLayoutHelper.EndSection());
                sb.Append(SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
                sb.Append(SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
            }

            // Closes the container table and then the grid, which were opened first and second.
            sb.Append(SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());

            sb.Append(SELDAZO.Common.Helpers.WebLayoutHelper.EndGrid());
            return sb.ToString();
        }

        public override bool ShouldGenerateNewCheckAll()
        {
            return false;
        }

        /// <summary>
        /// Only action groups are initialized here for the Load event; plain in-row actions are
        /// left out of this method.
        /// </summary>
        internal override void LoadComboActions(StringBuilder sb)
        {
            foreach (IInitialize node in InGridActions.Where(n => n is ActionGroupNode))
            {
                sb.Append(node.Initialize(string.Empty, Event_Type.Load, null));
            }
        }

        /// <summary>
        /// An iterator: the filter runs when the result is enumerated, and each enumeration
        /// recomputes GridVariables; a variable is yielded if it is a selected key or is shown in
        /// the selected grid.
        /// </summary>
        internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
        {
            foreach (IGridVariableNode variable in GridVariables)
            {
                if (variable.IsSelectedKey() || variable.ShouldShowInSelectedGrid())
                    yield return variable;
            }
        }

        internal override bool NeedGenerateGridKey
        {
            get
            {
                // A nested grid never needs a key, and this check comes before ForceMultirow, so a
                // nested grid with ForceMultirow still returns false.
                if (IsNestedGrid)
                    return false;

                if (ForceMultirow)
                    return true;

                //Is conditional confirmation required?
                IEnumerable<ActionNode> selectedGridActions = SelectElements<ActionNode>(".//Action[@Confirm = \"Conditional\"]");

                foreach (ActionNode action in selectedGridActions)
                {
                    if (PertainsToThisFreestyle(action))
                        return true;
                }

                // Without forcing or conditional confirmation, the key depends only on whether the
                // new row selection is generated.
                return ShouldGenerateNewRowSelection();
            }
        }

        /// <summary>
        /// Applies the same ownership test as the Grid* getters: not inside any Grid, and this node
        /// is the last FreeStyleGrid ancestor returned.
        /// </summary>
        private bool PertainsToThisFreestyle(BaseDesignerNode node)
        {
            if (node.SelectSingleElement("ancestor::Grid") == null &&
                node.SelectElements<FreeStyleGridNode>("ancestor::FreeStyleGrid").Last() == this) //It only has to pass once
                return true;

            return false;
        }
    }
}
