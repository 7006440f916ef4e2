/*
 * Describes a free-style grid in the web panel designer and generates its web form markup in two
 * forms: a classic table form and a responsive layout form. All grid content is read from the
 * FreeStyleSectionNode child returned by GetChildByType. The GridVariables, GridSDTVariables and
 * GridAttributes collections, and the PertainsToThisFreestyle check, all keep a node only if it
 * has no Grid ancestor and this node is the last FreeStyleGrid ancestor returned for it.
 * GetPropertiesForGridControl builds the control properties that both markup generators start
 * from. GridVariables, GridAttributes and InGridActions are rebuilt on every read and feed the
 * refresh, load and multirow helpers further down.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.Genexus.Common.Helpers;
using System.ComponentModel;
using Jalnora.Genexus.Common.Parts;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Common.Collections;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.ExtendProperties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Node registered as "FreeStyleGrid" whose layout lives in a nested FreeStyleSectionNode.
    /// Several BaseGridNode hooks are overridden here to return false, null or empty results.
    /// </summary>
    [NodeDefinition("FreeStyleGrid", false, "LanviRa.Resources.Icons, FreeStyleGrid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
    public class FreeStyleGridNode : BaseGridNode, INodeGetDefaultValue, INodeIsVisibleProperty
    {
        #region Constructors & Properties
        public FreeStyleGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
            : base(parent, formDesignerPart)
        {
        }
        /// <summary>
        /// Returns whatever GetChildByType yields for ActionsNode, including its result when no
        /// such child exists.
        /// </summary>
        public override ActionsNode IWebFormActionsContainer
        {
            get
            {
                return GetChildByType<ActionsNode>();
            }
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Reports that this grid does not generate the standard actions subroutine; the override
        /// below supplies no code for it.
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
        /// Shows InternalName when it is set. A null or empty name falls back to the base caption.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                if (String.IsNullOrEmpty(InternalName))
                {
                    return base.InternalCaption;
                }
                return InternalName;
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// The getter reads through GetClassType and the setter stores through SetPropertyValue,
        /// both under the "Theme" key. The designer default is "FreeStyleGrid_WPB".
        /// </summary>
        [BaseDesignerNodeVisibleResolver("Scroll")]
        [BaseClassType(BaseClassTypesEnum.WWPBaseObject | BaseClassTypesEnum.Panel)]
        [Category("Appearance")]
        [DefaultValue("FreeStyleGrid_WPB")]
        [Description("Class")]
        [NodePropertyDefinition]
        public override ClassType Theme
        {
            get { return (ClassType)GetClassType(this, "Theme"); }
            set { SetPropertyValue("Theme", value); }
        }



        #endregion

        #region Methods

        /// <summary>
        /// Pass-through overrides that keep the interface hooks on this class while using the base
        /// behaviour unchanged.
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
        /// Content page properties come from the nested section node rather than from the grid
        /// itself.
        /// </summary>
        public override IContentPageProperties GetContentPageProperties()
        {
            return GetChildByType<FreeStyleSectionNode>();
        }

        /// <summary>
        /// Builds a summary node whose candidate name is the grid name plus a suffix: a grid named
        /// "Products" proposes "Products_SelectionSummary". The node is then passed to
        /// SetNewInternalName before any fields are added. One SelectionSummaryFieldNode is added
        /// per entry in GridItems, in the order GridItems returns them, so an empty GridItems gives
        /// a summary with no fields.
        /// </summary>
        internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
        {
            SelectionSummaryNode selectionSummary = new SelectionSummaryNode(this, this.FormDesignerPart);
            selectionSummary.CandidateInternalName = InternalName + "_SelectionSummary";
            FormDesignerPart.SetNewInternalName(selectionSummary);
            selectionSummary.GridSummaryRender = SelectionSummaryNode.GridSummaryRender_Enum.Grid;

            foreach (IGridItem gridItem in GridItems)
            {
                var selectionSummaryField = new SelectionSummaryFieldNode(selectionSummary, this.FormDesignerPart);
                selectionSummaryField.GridFieldName = gridItem.InternalName;
                selectionSummary.Children.Add(selectionSummaryField);
            }
            return selectionSummary;
        }

        /// <summary>
        /// Collects the Variable elements at any depth inside the nested section. The ownership
        /// filter keeps only variables with no Grid ancestor whose last FreeStyleGrid ancestor is
        /// this node. Each selected element is cast to VariableNode by the foreach loop.
        /// </summary>
        internal override BaseCollection<IGridVariableNode> GridVariables
        {
            get
            {
                // Starting from an empty list lets the loop run zero times when there is no nested
                // section, so the result is then an empty collection.
                IEnumerable<BaseDesignerNode> gridVariables = new List<BaseDesignerNode>();
                BaseCollection<IGridVariableNode> variables = new BaseCollection<IGridVariableNode>();
                FreeStyleSectionNode nestedLayout = this.GetChildByType<FreeStyleSectionNode>();
                if (nestedLayout != null)
                {
                    gridVariables = nestedLayout.SelectElements(".//Variable");
                }

                foreach (VariableNode gridVariable in gridVariables)
                {
                    if (gridVariable.SelectSingleElement("ancestor::Grid") == null && gridVariable.SelectElements("ancestor::FreeStyleGrid").Last() == this)
                    {
                        variables.Add(gridVariable);
                    }
                }

                return variables;
            }
        }

        /// <summary>
        /// Same scan and ownership filter as GridVariables, applied to SDTVariable elements cast to
        /// SDTVariableNode.
        /// </summary>
        internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables
        {
            get
            {
                IEnumerable<BaseDesignerNode> gridSDTVariables = new List<BaseDesignerNode>();
                BaseCollection<IGridSDTVariableNode> sdtVariables = new BaseCollection<IGridSDTVariableNode>();
                FreeStyleSectionNode nestedLayout = this.GetChildByType<FreeStyleSectionNode>();
                if (nestedLayout != null)
                {
                    gridSDTVariables = nestedLayout.SelectElements(".//SDTVariable");
                }

                foreach (SDTVariableNode gridSDTvariable in gridSDTVariables)
                {
                    if (gridSDTvariable.SelectSingleElement("ancestor::Grid") == null && gridSDTvariable.SelectElements("ancestor::FreeStyleGrid").Last() == this)
                    {
                        sdtVariables.Add(gridSDTvariable);
                    }
                }

                return sdtVariables;
            }
        }

        /// <summary>
        /// Same scan and ownership filter as GridVariables, applied to Attribute elements cast to
        /// AttributeNode.
        /// </summary>
        internal override BaseCollection<IGridAttributeNode> GridAttributes
        {
            get
            {
                IEnumerable<BaseDesignerNode> gridAttributes = new List<BaseDesignerNode>();
                BaseCollection<IGridAttributeNode> nodeVariables = new BaseCollection<IGridAttributeNode>();
                FreeStyleSectionNode nestedLayout = this.GetChildByType<FreeStyleSectionNode>();
                if (nestedLayout != null)
                {
                    gridAttributes = nestedLayout.SelectElements(".//Attribute");
                }

                foreach (AttributeNode gridAttribute in gridAttributes)
                {
                    if (gridAttribute.SelectSingleElement("ancestor::Grid") == null && gridAttribute.SelectElements("ancestor::FreeStyleGrid").Last() == this)
                    {
                        nodeVariables.Add(gridAttribute);
                    }
                }
                return nodeVariables;
            }
        }

        /// <summary>
        /// Gathers the row-level actions that belong to this grid: elements selected as Action or
        /// ActionGroup whose GetGridIfIsInRowGridAction is this node.
        /// </summary>
        internal override BaseCollection<IInitialize> InGridActions
        {
            get
            {
                BaseCollection<IInitialize> inGridActions = new BaseCollection<IInitialize>();
                FreeStyleSectionNode nestedLayout = this.GetChildByType<FreeStyleSectionNode>();
                if (nestedLayout != null)
                {
                    var actions = nestedLayout.SelectElements(".//Action | .//ActionGroup");
                    foreach (IInitialize action in actions)
                    {
                        if (action is ActionNode)
                        {
                            // An action whose parent is an ActionGroupNode is skipped, so only its
                            // group can be added. This keeps an action from appearing both alone
                            // and through its group.
                            if (!(action.IParent is ActionGroupNode))
                            {
                                ActionNode concreteAction = (ActionNode)action;
                                if (this == concreteAction.GetGridIfIsInRowGridAction)
                                {
                                    inGridActions.Add(action);
                                }
                            }
                        }
                        else
                        {
                            // Any selected node that is not an ActionNode is cast to
                            // ActionGroupNode.
                            ActionGroupNode actionGroup = (ActionGroupNode)action;
                            if (this == actionGroup.GetGridIfIsInRowGridAction)
                            {
                                inGridActions.Add(action);
                            }
                        }
                    }
                }
                return inGridActions;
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
        /// Emits the visibility initialization for every owned variable first, then the free-style
        /// refresh code for every owned attribute. Both collections are rebuilt by scanning the
        /// section each time they are read.
        /// </summary>
        internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
        {
            foreach (VariableNode gridVariable in GridVariables)
            {
                gridVariable.AppendVisibilityInitializationCode(sb);
            }

            foreach (AttributeNode gridAttribute in GridAttributes)
            {
                gridAttribute.AppendFreeStyleRefreshCode(sb);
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
        /// Classic markup: the grid is opened with the control name, the theme text (empty when
        /// Theme is null), the row limit, the section's column count, the conditions and orders.
        /// Inside is a single row, and only children that implement IWebFormGenerator contribute
        /// markup; other children are skipped.
        /// </summary>
        protected override string GridWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
        {
            StringBuilder sb = new StringBuilder();
            bool addCheckVariable;
            Dictionary<string, object> props;
            GetPropertiesForGridControl(out props, out addCheckVariable);

            FreeStyleSectionNode nestedLayout = this.GetChildByType<FreeStyleSectionNode>();
            sb.Append(WebForm.BeginFreeStyleGrid(this.GetControlNameFromId("Grid"), this.Theme != null ? this.Theme.ToString() : string.Empty, maxRows, nestedLayout.Columns, conditions, orders, 1, 0, props));

            // With row selection, the ItemSelected variable gets its own leading cell and a second
            // cell is opened for the content. Either way, exactly one cell is left open for the
            // closing "</TD></TR>".
            if (addCheckVariable)
            {
                sb.Append("<TR><TD align=\"left\" valign=\"top\" >");
                sb.Append(WebForm.Variable(GetVariableNameFromId("ItemSelected")));
                sb.Append("</TD><TD>");
            }
            else
            {
                sb.Append("<TR><TD>");
            }

            foreach (var child in this.GetChildByType<FreeStyleSectionNode>().Children)
            {
                if (child is IWebFormGenerator)
                {
                    sb.Append(((IWebFormGenerator)child).GetWebForm(webFormPart));
                }
            }

            sb.Append("</TD></TR>");
            sb.Append(WebForm.EndFreeStyleGrid());

            return sb.ToString();
        }

        /// <summary>
        /// Shared by both markup generators. Keys are only added, never set to false, so a disabled
        /// option is simply absent from props.
        /// </summary>
        private void GetPropertiesForGridControl(out Dictionary<string, object> props, out bool addCheckVariable)
        {
            
                props = new Dictionary<string, object>();

                // Multiple-selection drag and drop forces both AllowDrag and AllowDrop, whatever
                // the individual flags say. Each key is added at most once on either branch, so
                // Dictionary.Add never meets a duplicate.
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

                // ControlBaseTable needs both a base transaction and the WithBaseTable grid type.
                // An SDT grid instead gets its collection name.
                if (BaseTrn != null)
                {
                    if (GridType == GridType_Enum.WithBaseTable)
                    {
                        props.Add("ControlBaseTable", BaseTrn.GetFullQualifiedName(this.FormDesignerPart.Model));
                    }
                }
                if (GridType == GridType_Enum.SDTGrid)
                {
                    props.Add("collection", GetSDTCollection());
                }
            

            addCheckVariable = ShouldIncludeRowSelection();

        }

        protected override string GetRuntimeColumnSelectionAbstractWebForm(WebFormPart webFormPart)
        {
            return string.Empty;
        }

        /// <summary>
        /// Responsive markup starts from the shared properties. The indexer assignments then add or
        /// overwrite layout keys: rendering mode, the maximum number of columns, and the column
        /// count for each screen-size breakpoint.
        /// </summary>
        protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
        {
            StringBuilder sb = new StringBuilder();
            bool addCheckVariable;
            Dictionary<string, object> props;
            GetPropertiesForGridControl(out props, out addCheckVariable);

            FreeStyleSectionNode nestedLayout = this.GetChildByType<FreeStyleSectionNode>();
            props["RenderingMode"] = "Responsive";
            props["MaxCols"] = nestedLayout.Columns;
            props["multi_columns_xs"] = nestedLayout.ColumnsExtraSmall;
            props["multi_columns_sm"] = nestedLayout.ColumnsSmall;
            props["multi_columns_md"] = nestedLayout.ColumnsMedium;
            props["multi_columns_lg"] = nestedLayout.ColumnsLarge;

            ContentPagePropertiesBasicFunctions.AddPagingModeProperties(this, props);

            // The Unique property is considered only for grids with a base table.
            if (GridType == GridType_Enum.WithBaseTable)
            {
                UniqueHelper.AddUniquePropertyIfNeeded(Unique, props);
            }

            // The nesting is grid, container table, row, then cells. Every Begin call is matched
            // by an End call in reverse order further down, so an edit must keep the pairs
            // balanced.
            sb.Append(WebLayoutHelper.BeginGrid(this.GetControlNameFromId("Grid"), this.Theme != null ? this.Theme.ToString() : string.Empty, maxRows, conditions, orders, props));

            sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("FreeStyleContainerTable"), "LanviRaTable_FullWidth"));
            sb.Append(WebLayoutHelper.BeginTableRow());

            // With row selection, a checkbox cell using the designer's CheckBoxCellFreeStyleClass
            // setting comes before the content cell. Its variable is emitted with labelPosition
            // set to None.
            if (addCheckVariable)
            {
                WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                Dictionary<string, object> variableProps = new Dictionary<string, object>();
                variableProps["labelPosition"] = "None";

                sb.Append(WebLayoutHelper.BeginTableCell("", settings.CheckBoxCellFreeStyleClass));
                sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId("ItemSelected"), null, null, null, variableProps));
                sb.Append(WebLayoutHelper.EndTableCell());
            }

            sb.Append(WebLayoutHelper.BeginTableCell());
            sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("MainFreeStyleResponsiveTable"), null));

            // Each section child that implements IAbstractWebFormGenerator gets its own row and
            // cell in the responsive table, in child order.
            foreach (var child in this.GetChildByType<FreeStyleSectionNode>().Children)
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

            // Popover controls, when required, are placed in an extra row of the container table
            // inside a section with the LanviRaTable_Invisible class, after the content row.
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

            sb.Append(WebLayoutHelper.EndTable());
            sb.Append(WebLayoutHelper.EndGrid());
            return sb.ToString();
        }



        public override bool ShouldGenerateNewCheckAll()
        {
            return false;
        }

        /// <summary>
        /// Only action groups owned by this grid are initialized here for the Load event.
        /// Standalone row actions produce no load code in this method.
        /// </summary>
        internal override void LoadComboActions(StringBuilder sb)
        {
            foreach (IInitialize node in InGridActions.Where(n => n is ActionGroupNode))
            {
                sb.Append(node.Initialize(string.Empty, Event_Type.Load, null));
            }
        }


        /// <summary>
        /// Lazily yields the grid variables that are selected keys or are shown in the selected
        /// grid. GridVariables is only scanned once enumeration begins.
        /// </summary>
        internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
        {
            foreach (IGridVariableNode gridVariable in this.GridVariables)
            {
                if (gridVariable.IsSelectedKey() || gridVariable.ShouldShowInSelectedGrid())
                {
                    yield return gridVariable;
                }
            }
        }

        /// <summary>
        /// The nested-grid check comes first, so a nested grid never needs a key even with
        /// ForceMultirow set. Next, any conditionally confirmed action owned by this grid returns
        /// true. Otherwise the answer comes from ShouldGenerateNewRowSelection.
        /// </summary>
        internal override bool NeedGenerateGridKey
        {
            get
            {
                if (this.IsNestedGrid)
                {
                    return false;
                }
                if (ForceMultirow)
                {
                    return true;
                }
                // The search runs over all descendants of this node, not just the section.
                // PertainsToThisFreestyle then drops actions that belong to an inner Grid or to
                // another free-style grid.
                foreach (ActionNode actionNode in this.SelectElements(".//Action[@Confirm = \"Conditional\"]"))
                {
                    if (PertainsToThisFreestyle(actionNode))
                    {
                        return true;
                    }
                }
                return ShouldGenerateNewRowSelection();
            }
        }

        /// <summary>
        /// Applies the same ownership rule as the Grid* collections to a single node.
        /// </summary>
        private bool PertainsToThisFreestyle(BaseDesignerNode node)
        {
            if (node.SelectSingleElement("ancestor::Grid") == null && node.SelectElements("ancestor::FreeStyleGrid").Last() == this)
            {
                return true;
            }
            return false;
        }

        #endregion
    }
}
