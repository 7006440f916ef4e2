/*
 * Defines the designer node for a free-style grid: it finds the variables, attributes and actions
 * that belong to the grid and generates its web form markup and refresh code. Ownership is decided
 * in one way throughout: an element found under this node's FreeStyleSection child counts only if
 * it has no Grid ancestor and the last FreeStyleGrid ancestor returned for it is this node. There
 * are two markup generators, a classic table form and a responsive abstract form. Both first call
 * GetPropertiesForGridControl and then emit each child of the FreeStyleSection in turn.
 * NeedGenerateGridKey uses the same ownership test for confirm-conditional actions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Collections;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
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
    /// Registers the node under the "FreeStyleGrid" element name, which the ancestor::FreeStyleGrid
    /// queries below match. Its caption comes from InternalName, and it manages its own child set.
    /// </summary>
    [NodeDefinition("FreeStyleGrid", false, "LanviRa.Resources.Icons, FreeStyleGrid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
    public class FreeStyleGridNode : BaseGridNode, INodeGetDefaultValue, INodeIsVisibleProperty
    {
        public FreeStyleGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart)
        {

        }

        /// <summary>
        /// Actions for the grid come from the ActionsNode child, if one exists.
        /// </summary>
        public override ActionsNode IWebFormActionsContainer
        {
            get { return GetChildByType<ActionsNode>(); }
        }

        /// <summary>
        /// A free-style grid emits no standard actions subroutine, so StandardActionSubroutineCode
        /// has nothing to return and gives null.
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
                // Falls back to the base caption when the node has no name, so an unnamed grid
                // still shows a caption.
                return string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName;
            }
        }

        /// <summary>
        /// The class property is shown only when the "Scroll" visibility resolver allows it. It
        /// defaults to FreeStyleGrid_WPB and is limited to free-style base classes.
        /// </summary>
        [NodePropertyDefinitionAttribute]
        [Description("Class")]
        [BaseDesignerNodeVisibleResolverAttribute("Scroll")]
        [Category("Appearance")]
        [DefaultValue("FreeStyleGrid_WPB")]
        [BaseClassType(BaseClassTypesEnum.FreeStyle)]
        public override ClassType Theme
        {
            get { return GetClassType(this, "Theme"); }
            set { SetPropertyValue("Theme", value); }
        }

        /// <summary>
        /// Both interface overrides only delegate to the base class, so this node adds no defaults
        /// or visibility rules of its own.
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
        /// Paging and column settings are read from the FreeStyleSection child, which implements
        /// the content page properties.
        /// </summary>
        public override IContentPageProperties GetContentPageProperties()
        {
            return GetChildByType<FreeStyleSectionNode>();
        }

        /// <summary>
        /// Builds a selection summary with one field per grid item. For a grid named Products, the
        /// candidate name is Products_SelectionSummary. SetNewInternalName then assigns the final
        /// name, which may differ if that one is taken.
        /// </summary>
        internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
        {
            SelectionSummaryNode root = new SelectionSummaryNode(this, this.FormDesignerPart);
            root.CandidateInternalName = this.InternalName + "_SelectionSummary";
            FormDesignerPart.SetNewInternalName(root);
            root.GridSummaryRender = SelectionSummaryNode.GridSummaryRender_Enum.Grid;
            SelectionSummaryFieldNode fieldNode;
            // Field order follows GridItems order, and each field refers to its grid item by
            // internal name.
            foreach (var gridItem in this.GridItems)
            {
                fieldNode = new SelectionSummaryFieldNode(root, this.FormDesignerPart);
                fieldNode.GridFieldName = gridItem.InternalName;
                root.Children.Add(fieldNode);
            }
            return root;
        }

        /// <summary>
        /// Collects the Variable elements owned by this grid. Variables that sit inside a regular
        /// Grid, or inside a nested free-style grid, belong to that grid instead and are skipped.
        /// </summary>
        internal override BaseCollection<IGridVariableNode> GridVariables
        {
            get
            {
                // Starting from an empty list lets the loop run zero times when there is no
                // FreeStyleSection, which yields an empty collection.
                IEnumerable<BaseDesignerNode> variables = new List<BaseDesignerNode>();
                BaseCollection<IGridVariableNode> gridVariables = new BaseCollection<IGridVariableNode>();
                FreeStyleSectionNode freeStyleSection = this.GetChildByType<FreeStyleSectionNode>();
                if (freeStyleSection != null)
                {
                    variables = freeStyleSection.SelectElements(".//Variable");
                }
                foreach (VariableNode variableNode in variables)
                {
                    // A Grid ancestor means the variable belongs to a regular grid placed inside
                    // this free-style layout.
                    if (variableNode.SelectSingleElement("ancestor::Grid") == null)
                    {
                        IBaseCollection<BaseDesignerNode> freeStyles = variableNode.SelectElements("ancestor::FreeStyleGrid");
                        // The search started inside this node's section, so this node is among the
                        // ancestors. Comparing the last returned ancestor with this rejects
                        // variables that a nested FreeStyleGrid owns.
                        if (freeStyles[freeStyles.Count - 1] == this)
                        {
                            gridVariables.Add(variableNode);
                        }
                    }
                }
                return gridVariables;
            }
        }

        /// <summary>
        /// Applies the same ownership test as GridVariables to SDTVariable elements.
        /// </summary>
        internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables
        {
            get
            {
                IEnumerable<BaseDesignerNode> variables = new List<BaseDesignerNode>();
                BaseCollection<IGridSDTVariableNode> gridVariables = new BaseCollection<IGridSDTVariableNode>();
                FreeStyleSectionNode freeStyleSection = this.GetChildByType<FreeStyleSectionNode>();
                if (freeStyleSection != null)
                {
                    variables = freeStyleSection.SelectElements(".//SDTVariable");
                }
                foreach (SDTVariableNode variableNode in variables)
                {
                    if (variableNode.SelectSingleElement("ancestor::Grid") == null)
                    {
                        IBaseCollection<BaseDesignerNode> freeStyles = variableNode.SelectElements("ancestor::FreeStyleGrid");
                        if (freeStyles[freeStyles.Count - 1] == this)
                        {
                            gridVariables.Add(variableNode);
                        }
                    }
                }
                return gridVariables;
            }
        }

        /// <summary>
        /// Applies the same ownership test as GridVariables to Attribute elements.
        /// </summary>
        internal override BaseCollection<IGridAttributeNode> GridAttributes
        {
            get
            {
                IEnumerable<BaseDesignerNode> attributes = new List<BaseDesignerNode>();
                BaseCollection<IGridAttributeNode> gridAttributes = new BaseCollection<IGridAttributeNode>();
                FreeStyleSectionNode freeStyleSection = this.GetChildByType<FreeStyleSectionNode>();
                if (freeStyleSection != null)
                {
                    attributes = freeStyleSection.SelectElements(".//Attribute");
                }
                foreach (AttributeNode attributeNode in attributes)
                {
                    if (attributeNode.SelectSingleElement("ancestor::Grid") == null)
                    {
                        IBaseCollection<BaseDesignerNode> freeStyles = attributeNode.SelectElements("ancestor::FreeStyleGrid");
                        if (freeStyles[freeStyles.Count - 1] == this)
                        {
                            gridAttributes.Add(attributeNode);
                        }
                    }
                }
                return gridAttributes;
            }
        }

        /// <summary>
        /// Gathers the actions and combos that act on a row of this grid, using each node's
        /// GetGridIfIsInRowGridAction rather than the ancestor test.
        /// </summary>
        internal override BaseCollection<IInitialize> InGridActions
        {
            get
            {
                BaseCollection<IInitialize> initializeorizers = new BaseCollection<IInitialize>();
                var freeStyleSection = this.GetChildByType<FreeStyleSectionNode>();
                if (freeStyleSection != null)
                {
                    // One query returns both element kinds, so actions and combos keep their
                    // relative order in the result.
                    var actions = freeStyleSection.SelectElements(".//Action | .//Combo");
                    foreach (IInitialize initializer in actions)
                    {
                        if (initializer is ActionNode)
                        {
                            // Actions whose parent is a combo are left out, so only the combo
                            // itself is listed for them.
                            if (!(initializer.IParent is ComboNode))
                            {
                                ActionNode actionNode = initializer as ActionNode;
                                if (this == actionNode.GetGridIfIsInRowGridAction)
                                {
                                    initializeorizers.Add(initializer);
                                }

                            }
                        }
                        else
                        {
                            ComboNode comboNode = initializer as ComboNode;
                            if (this == comboNode.GetGridIfIsInRowGridAction)
                            {
                                initializeorizers.Add(initializer);
                            }

                        }
                    }
                }
                return initializeorizers;
            }
        }

        internal override bool HandlesOrderSelectionInGrid()
        {
            return false;
        }

        internal override void AppendSpecificLoadCode(StringBuilder sb)
        {
        }

        /// <summary>
        /// Refresh code lists visibility initialization for every owned variable first, then the
        /// free-style refresh code for every owned attribute.
        /// </summary>
        internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
        {
            foreach (VariableNode variableNode in this.GridVariables)
            {
                variableNode.AppendVisibilityInitializationCode(sb);
            }

            foreach (AttributeNode attributeNode in this.GridAttributes)
            {
                attributeNode.AppendFreeStyleRefreshCode(sb);
            }
        }

        internal override void GenerateDeprecatedCheckAllCode(StringBuilder sb)
        {
            // Do nothing
        }

        protected override string getRuntimeColumnSelectionWebForm(WebFormPart webFormPart)
        {
            return string.Empty;
        }

        /// <summary>
        /// Emits the classic grid markup. Begin grid, then one row holding an optional selection
        /// cell and a content cell with every child that generates a web form, then end grid.
        /// </summary>
        protected override string GridWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
        {
            StringBuilder sb = new StringBuilder();

            // Drag and drop, base table and SDT collection settings are worked out once here and
            // shared with the abstract form below.
            GetPropertiesForGridControl(out Dictionary<string, object> props, out bool addCheckVariable);

            FreeStyleSectionNode freeStyleSection = GetChildByType<FreeStyleSectionNode>();

            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginFreeStyleGrid(base.GetControlNameFromId("Grid"),
                                                                            this.Theme != null ? this.Theme.ToString() : string.Empty,
                                                                            maxRows,
                                                                            freeStyleSection.Columns,
                                                                            conditions,
                                                                            orders,
                                                                            1,
                                                                            0,
                                                                             props));

            if (addCheckVariable)
            {
                // When row selection applies, the ItemSelected variable sits in its own left,
                // top-aligned cell and the content moves to a second cell. Otherwise a single cell
                // holds the content.
                sb.Append("<TR><TD align=\"left\" valign=\"top\" >");
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(this.GetVariableNameFromId("ItemSelected")));
                sb.Append("</TD><TD>");
            }
            else
            {
                sb.Append("<TR><TD>");
            }

            foreach (var node in GetChildByType<FreeStyleSectionNode>().Children)
            {
                // Children that do not generate web forms are skipped silently.
                if (node is IWebFormGenerator)
                {
                    sb.Append(((IWebFormGenerator)node).GetWebForm(webFormPart));
                }
            }

            sb.Append("</TD></TR>");
            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndFreeStyleGrid());

            return sb.ToString();
        }

        /// <summary>
        /// Fills the grid control properties and reports whether a row selection checkbox is
        /// needed.
        /// </summary>
        private void GetPropertiesForGridControl(out Dictionary<string, object> props, out bool addCheckVariable)
        {
            props = new Dictionary<string, object>();

            // Multiple selection drag and drop turns on both drag and drop. Otherwise each flag
            // follows its own property, so a grid may allow only drag or only drop.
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

            // ControlBaseTable is added only when there is a base transaction and the grid type is
            // WithBaseTable. An SDT grid gets a collection instead.
            if (this.BaseTrn != null)
            {
                if (this.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
                {
                    props.Add("ControlBaseTable", BaseTrn.GetFullQualifiedName(this.FormDesignerPart.Model));
                }
            }

            if (this.GridType == BaseGridNode.GridType_Enum.SDTGrid)
            {
                props.Add("collection", GetSDTCollection());
            }

            // ShouldIncludeRowSelection decides whether both generators add the ItemSelected
            // checkbox cell.
            addCheckVariable = ShouldIncludeRowSelection();
        }

        protected override string GetRuntimeColumnSelectionAbstractWebForm(WebFormPart webFormPart)
        {
            return string.Empty;
        }

        /// <summary>
        /// Emits the responsive layout. Inside a grid there is a full-width table whose first row
        /// holds an optional selection cell and a cell containing a responsive table of children.
        /// An optional popover row follows.
        /// </summary>
        protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
        {
            StringBuilder sb = new StringBuilder();

            GetPropertiesForGridControl(out Dictionary<string, object> props, out bool addCheckVariable);

            FreeStyleSectionNode freeStyleSection = this.GetChildByType<FreeStyleSectionNode>();

            // Indexer assignment overwrites any entry of the same key set earlier, so these values
            // win. MaxCols and the xs, sm, md and lg column counts come from the FreeStyleSection.
            props["RenderingMode"] = "Responsive";
            props["MaxCols"] = freeStyleSection.Columns;
            props["multi_columns_xs"] = freeStyleSection.ColumnsExtraSmall;
            props["multi_columns_sm"] = freeStyleSection.ColumnsSmall;
            props["multi_columns_md"] = freeStyleSection.ColumnsMedium;
            props["multi_columns_lg"] = freeStyleSection.ColumnsLarge;
            // Paging mode settings are added after the column settings, into the same dictionary.
            ContentPagePropertiesBasicFunctions.AddPagingModeProperties(this, props);

            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginGrid((string)this.GetControlNameFromId("Grid"),
                                                                            this.Theme != null ? this.Theme.ToString() : string.Empty,
                                                                            maxRows,
                                                                            conditions,
                                                                            orders,                                                                        
                                                                             props));

            sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId("FreeStyleContainerTable"),
                                        "LanviRaTable_FullWidth"));
            sb.Append(WebLayoutHelper.BeginTableRow());

            if (addCheckVariable)
            {
                // The checkbox cell class comes from the web panel designer settings, and the
                // checkbox is emitted with its label hidden.
                WebPanelDesignerSettings webPanelSettings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                Dictionary<string, object> variableProperties = new Dictionary<string, object>();
                variableProperties["labelPosition"] = "None";
                sb.Append(WebLayoutHelper.BeginTableCell("", webPanelSettings.CheckBoxCellFreeStyleClass));
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable(((string)this.GetVariableNameFromId("ItemSelected")), null, null, null, variableProperties));
                sb.Append(WebLayoutHelper.EndTableCell());
            }

            sb.Append(WebLayoutHelper.BeginTableCell());
            sb.Append(WebLayoutHelper.BeginResponsiveTable((ResponsiveSizes)null, this.GetControlNameFromId("MainFreeStyleResponsiveTable"), null));

            // Each abstract-form child gets its own row and cell, so children stack vertically
            // within the responsive table.
            foreach (var node in GetChildByType<FreeStyleSectionNode>().Children)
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

            // The popover controls go in an invisible section in an extra row of the container
            // table. This keeps them inside the grid markup without showing them as content.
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

            // Closing the table and then the grid mirrors the opening order, which keeps the
            // markup nested correctly.
            sb.Append(WebLayoutHelper.EndTable());
            sb.Append(WebLayoutHelper.EndGrid());

            return sb.ToString();
        }

        public override bool ShouldGenerateNewCheckAll()
        {
            return false;
        }

        /// <summary>
        /// Only the combos among the in-row actions get load-time initialization. Each is called
        /// with an empty string and the Load event.
        /// </summary>
        internal override void LoadComboActions(StringBuilder sb)
        {
            foreach (IInitialize comboAction in this.InGridActions.Where(n => n is ComboNode))
            {
                sb.Append(comboAction.Initialize(string.Empty, Event_Type.Load));
            }
        }

        /// <summary>
        /// Lazily yields owned variables that are selected keys or are shown in the selected grid.
        /// GridVariables is rebuilt on each enumeration.
        /// </summary>
        internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
        {
            foreach (var node in this.GridVariables)
            {
                if (((IGridItem)node).IsSelectedKey() || node.ShouldShowInSelectedGrid())
                {
                    yield return node;
                }
            }
        }

        /// <summary>
        /// Checked in order: a nested grid never needs a key, even when ForceMultirow is set. A
        /// forced multirow grid always needs one. An owned action with conditional confirmation
        /// needs one. Otherwise the new row selection setting decides.
        /// </summary>
        internal override bool NeedGenerateGridKey
        {
            get
            {
                if (this.IsNestedGrid)
                {
                    return false;
                }
                else if (this.ForceMultirow)
                {
                    return true;
                }
                else
                {
                    // The query reaches actions in nested grids as well, so
                    // PertainsToThisFreestyle filters out the ones this grid does not own.
                    IEnumerable<BaseDesignerNode> actions = this.SelectElements(".//Action[@Confirm = \"Conditional\"]");
                    foreach (ActionNode node in actions)
                    {
                        if (PertainsToThisFreestyle(node))
                        {
                            return true;
                        }
                    }
                    return this.ShouldGenerateNewRowSelection();
                }
            }
        }

        /// <summary>
        /// Uses the same ownership rule as the grid member collections: no Grid ancestor, and this
        /// node is the last FreeStyleGrid ancestor returned.
        /// </summary>
        private bool PertainsToThisFreestyle(BaseDesignerNode node)
        {
            if (node.SelectSingleElement("ancestor::Grid") == null)
            {
                IBaseCollection<BaseDesignerNode> freeStyles = node.SelectElements("ancestor::FreeStyleGrid");
                if (freeStyles[freeStyles.Count - 1] == this)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
