/*
 * Models a free-style grid in the web panel designer and generates its markup and code. It
 * collects the variables, SDT variables, attributes and actions under its FreeStyleSectionNode
 * child, and skips any that sit inside a Grid or are claimed by a deeper FreeStyleGrid. It emits
 * two outputs, a table-based web form and a responsive abstract web form, which share
 * GetPropertiesForGridControl to build the control properties and to decide whether a
 * row-selection checkbox cell is added. The collected members feed refresh code, combo action
 * loading, the multirow SDT variable list and the grid key decision. Several base hooks are
 * overridden to return false, null or an empty string, or to do nothing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using System.Text;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Common.Collections;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.ExtendProperties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.UI;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using System.Linq;
using Jalnora.GXplorer.Common.Mvp;
using System.Collections;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.Common.Types.Responsive;
using Jalnora.SELDAZO.Common.Helpers;
using System.Linq.Expressions;
using Jalnora.SELDAZO.Common.Helpers.PopOver;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The "FreeStyleGrid" definition name is the element name that the ancestor::FreeStyleGrid and
	/// .//Action queries below match against.
	/// </summary>
	[NodeDefinition("FreeStyleGrid", false, "LanviRa.Resources.Icons, FreeStyleGrid", typeof(LanviRa.Resources.Icons), InternalNameVisible=true, InternalNameDescription="Name", CaptionProperties="InternalName", ManagesChildrenSet=true)]
	public class FreeStyleGridNode : BaseGridNode, INodeGetDefaultValue, INodeIsVisibleProperty
	{
		public FreeStyleGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) :
			base(parent, formDesignerPart)
		{
		}

        /// <summary>
        /// Resolved on every read, so it reflects the current ActionsNode child rather than a
        /// cached one.
        /// </summary>
        public override ActionsNode IWebFormActionsContainer
        {
            get{ return this.GetChildByType<ActionsNode>(); }
        }

        public override bool GenerateStandardActionsSubroutine()
        {
            return false;
        }

		public override string StandardActionSubroutineCode()
		{
			return null;
		}

        /// <summary>
        /// An empty or null InternalName falls back to the base caption, so a node that has not
        /// been named yet still shows a caption.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                if (String.IsNullOrEmpty(this.InternalName))
                    return base.InternalCaption;
                else
                    return this.InternalName;
            }
        }

        /// <summary>
        /// The value lives in the property bag under "Theme". Both form generators pass
        /// Theme.ToString() to the grid, or an empty string when Theme is null.
        /// </summary>
        [System.ComponentModel.DefaultValue("FreeStyleGrid_WPB"), System.ComponentModel.Category("Appearance"), Jalnora.SELDAZO.ObjectDesigner.Types.Options.BaseClassType(BaseClassTypesEnum.Grid), BaseDesignerNodeVisibleResolver("Scroll"), System.ComponentModel.Description("Class"), NodePropertyDefinition]
        public override ClassType Theme
        {
            get { return BaseDesignerNode.GetClassType(this, "Theme"); }
            set { this.SetPropertyValue("Theme", value); }
        }

        /// <summary>
        /// Adds no defaults of its own. It only exposes the base lookup through
        /// INodeGetDefaultValue.
        /// </summary>
        public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            return base.GetDefaultValue(propertyName, properties, out value);
        }

        /// <summary>
        /// Visibility rules come entirely from the base node. This override only satisfies
        /// INodeIsVisibleProperty.
        /// </summary>
        public override bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            return base.IsVisibleProperty(propertyName, propertyBag);
        }

        /// <summary>
        /// The section child carries the column counts and paging settings, so it also serves as
        /// the content-page property source used by AddPagingModeProperties.
        /// </summary>
        public override IContentPageProperties GetContentPageProperties()
        {
            return this.GetChildByType<FreeStyleSectionNode>();
        }

        /// <summary>
        /// Builds a new summary node but does not attach it to this grid's children; the caller
        /// decides where it goes. For a grid named Products the candidate name is
        /// Products_SelectionSummary, and SetNewInternalName turns that into the final name.
        /// </summary>
        internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
        {
            SelectionSummaryNode summaryNode = new SelectionSummaryNode(this, this.FormDesignerPart);
            summaryNode.CandidateInternalName = this.InternalName + "_SelectionSummary";
            this.FormDesignerPart.SetNewInternalName(summaryNode);
            summaryNode.GridSummaryRender = SelectionSummaryNode.GridSummaryRender_Enum.Grid;

            // One summary field is created per grid item, in GridItems order, and each is linked
            // only by the item's InternalName.
            foreach (IGridItem child in this.GridItems)
            {
                SelectionSummaryFieldNode fieldNode = new SelectionSummaryFieldNode(summaryNode, this.FormDesignerPart);
                fieldNode.GridFieldName = child.InternalName;

                summaryNode.Children.Add(fieldNode);
            }

            return summaryNode;
        }

        /// <summary>
        /// Rebuilt on every read, so callers that loop over it more than once repeat the XPath
        /// search each time.
        /// </summary>
        internal override BaseCollection<IGridVariableNode> GridVariables
        {
            get
            {
                // Starting from an empty list means a grid without a FreeStyleSectionNode child
                // yields an empty collection instead of failing.
                IEnumerable<BaseDesignerNode> gridVariables = new List<BaseDesignerNode>();
                BaseCollection<IGridVariableNode> result = new BaseCollection<IGridVariableNode>();

                FreeStyleSectionNode section = this.GetChildByType<FreeStyleSectionNode>();
                if (section != null)
                {
                    gridVariables = section.SelectElements(".//Variable");
                }

                // The foreach casts each element to VariableNode, so the ".//Variable" query is
                // expected to return only VariableNode instances. A variable is kept only when it
                // has no Grid ancestor and the last FreeStyleGrid ancestor returned is this node.
                foreach(VariableNode end in gridVariables)
                {
                    //Avoid variables inside grid
                    if (end.SelectSingleElement("ancestor::Grid") == null)
                        //Avoid variables of another FreeStyleGrid over this one
                        if (end.SelectElements("ancestor::FreeStyleGrid").Last() == this)
                            result.Add(end);
                }

                return result;
            }
        }

        /// <summary>
        /// Same selection as GridVariables, applied to SDTVariable elements.
        /// </summary>
        internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables
        {
            get
            {
                IEnumerable<BaseDesignerNode> gridVariables = new List<BaseDesignerNode>();
                BaseCollection<IGridSDTVariableNode> result = new BaseCollection<IGridSDTVariableNode>();

                FreeStyleSectionNode section = this.GetChildByType<FreeStyleSectionNode>();
                if (section != null)
                {
                    gridVariables = section.SelectElements(".//SDTVariable");
                }

                foreach (SDTVariableNode end in gridVariables)
                {
                    //Avoid variables inside grid
                    if (end.SelectSingleElement("ancestor::Grid") == null)
                        //Avoid variables of another FreeStyleGrid over this one
                        if (end.SelectElements("ancestor::FreeStyleGrid").Last() == this)
                            result.Add(end);
                }

                return result;
            }
        }

        /// <summary>
        /// Same selection as GridVariables, applied to Attribute elements under the section.
        /// </summary>
        internal override BaseCollection<IGridAttributeNode> GridAttributes
        {
            get
            {
                IEnumerable<BaseDesignerNode> gridVariables = new List<BaseDesignerNode>();
                BaseCollection<IGridAttributeNode> result = new BaseCollection<IGridAttributeNode>();

                FreeStyleSectionNode section = this.GetChildByType<FreeStyleSectionNode>();
                if (section != null)
                {
                    gridVariables = section.SelectElements(".//Attribute");
                }

                foreach (AttributeNode end in gridVariables)
                {
                    //Avoid attributes inside grid
                    if (end.SelectSingleElement("ancestor::Grid") == null)
                        //Avoid attributes of another FreeStyleGrid over this one
                        if (end.SelectElements("ancestor::FreeStyleGrid").Last() == this)
                            result.Add(end);
                }

                return result;
            }
        }

        /// <summary>
        /// Both Action and ActionGroup elements are gathered in one query. Each kept node must
        /// report this grid through GetGridIfIsInRowGridAction.
        /// </summary>
        internal override BaseCollection<IInitialize> InGridActions
        {
            get
            {
                BaseCollection<IInitialize> gridActions = new BaseCollection<IInitialize>();
                FreeStyleSectionNode section = this.GetChildByType<FreeStyleSectionNode>();
                if (section != null)
                {
                    foreach (IInitialize node in section.SelectElements(".//Action | .//ActionGroup"))
                    {
                        if (node is ActionNode)
                        {
                            // An action directly inside an ActionGroupNode is skipped because its
                            // group is collected as one entry instead.
                            if (node.IParent is ActionGroupNode)
                                continue;

                            ActionNode actionNode = node as ActionNode;
                            if (this == actionNode.GetGridIfIsInRowGridAction)
                                gridActions.Add(node);
                        }
                        else
                        {
                            // Anything that is not an ActionNode is treated as an ActionGroupNode,
                            // which matches what the union query selects.
                            ActionGroupNode actionNode = node as ActionGroupNode;
                            if (this == actionNode.GetGridIfIsInRowGridAction)
                                gridActions.Add(node);
                        }
                    }
                }
                return gridActions;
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
        /// Variables contribute visibility initialization and attributes contribute free-style
        /// refresh code. SDT variables are not part of this refresh step.
        /// </summary>
        internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
        {
            foreach (VariableNode var in this.GridVariables)
            {
                var.AppendVisibilityInitializationCode(sb);
            }

            foreach (AttributeNode var in this.GridAttributes)
            {
                var.AppendFreeStyleRefreshCode(sb);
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
        /// Produces the table-based form. content.Columns is read without a null check, so a
        /// FreeStyleSectionNode child must exist before this runs.
        /// </summary>
        protected override string GridWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart, string orders, string conditions, int maxRows)
        {
            StringBuilder sb = new StringBuilder();
            Dictionary<string, object> props;
            bool addCheckVariable;
            GetPropertiesForGridControl(out props, out addCheckVariable);

            FreeStyleSectionNode content = this.GetChildByType<FreeStyleSectionNode>();

            sb.Append(WebForm.BeginFreeStyleGrid(GetControlNameFromId("Grid"), this.Theme != null ? this.Theme.ToString() : string.Empty, maxRows, content.Columns, conditions, orders, 1, 0, props));

            // With row selection the row has two cells, the ItemSelected checkbox and then the
            // section's content. Without it the content goes into a single cell.
            if (addCheckVariable)
            {
                sb.Append("<TR><TD align=\"left\" valign=\"top\" >");
                sb.Append(WebForm.Variable(GetVariableNameFromId("ItemSelected")));
                sb.Append("</TD><TD>");

                // Only children that implement IWebFormGenerator produce markup. All other
                // children are skipped.
                foreach (BaseDesignerNode node in this.GetChildByType<FreeStyleSectionNode>().Children)
                {
                    if (node is IWebFormGenerator)
                        sb.Append((node as IWebFormGenerator).GetWebForm(webFormPart));
                }

                sb.Append("</TD></TR>");
            }
            else
            {
                sb.Append("<TR><TD>");

                foreach (BaseDesignerNode node in this.GetChildByType<FreeStyleSectionNode>().Children)
                {
                    if (node is IWebFormGenerator)
                        sb.Append((node as IWebFormGenerator).GetWebForm(webFormPart));
                }

                sb.Append("</TD></TR>");
            }

            sb.Append(WebForm.EndFreeStyleGrid());

            return sb.ToString();
        }

        /// <summary>
        /// Fills both outputs from scratch each call. Both form generators call it first and then
        /// rely on props and addCheckVariable.
        /// </summary>
        private void GetPropertiesForGridControl(out Dictionary<string, object> props, out bool addCheckVariable)
        {
            props = new Dictionary<string, object>();

            // Multiple-selection drag and drop turns on both AllowDrag and AllowDrop and ignores
            // the separate flags. Otherwise each flag adds only its own key.
            if (HasMultipleSelectionDragAndDrop())
            {
                props.Add("AllowDrag", true);
                props.Add("AllowDrop", true);
            }
            else
            {
                //Add specified properties with proper names
                if (AllowDrag) {
                    props.Add("AllowDrag", true);
                }

                if (AllowDrop) {
                    props.Add("AllowDrop", true);
                }
            }

            // The base table name is added only when the grid is base-table driven and a
            // transaction is actually set.
            if (GridType == GridType_Enum.WithBaseTable && BaseTrn != null)
                props.Add("ControlBaseTable", BaseTrn.GetFullQualifiedName(this.FormDesignerPart.Model));

            // In case of an SDT grid, we don't have a list of bound attributes, but the collection
            if (this.GridType == GridType_Enum.SDTGrid)
            {
                props.Add("collection", this.GetSDTCollection());
            }

            addCheckVariable = ShouldIncludeRowSelection();
        }

        protected override string GetRuntimeColumnSelectionAbstractWebForm(WebFormPart webFormPart)
        {

            return string.Empty;
        }

        /// <summary>
        /// Produces the responsive form. It starts from the shared properties and then overrides or
        /// adds layout keys.
        /// </summary>
        protected override string GetGridAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart, string orders, string conditions, int maxRows)
        {
            StringBuilder sb = new StringBuilder();
            Dictionary<string, object> props;
            bool addCheckVariable;
			GetPropertiesForGridControl(out props, out addCheckVariable);

            FreeStyleSectionNode content = this.GetChildByType<FreeStyleSectionNode>();

			// These keys are set with the indexer rather than Add, so a key already present from
			// the shared helper is overwritten instead of throwing.
			props["RenderingMode"] = "Responsive";

			props["MaxCols"] = content.Columns;

			// One column count per responsive breakpoint, taken from the section. MaxCols above
			// uses the general Columns value.
			props["multi_columns_xs"] = content.ColumnsExtraSmall;
			props["multi_columns_sm"] = content.ColumnsSmall;
			props["multi_columns_md"] = content.ColumnsMedium;
			props["multi_columns_lg"] = content.ColumnsLarge;

			ContentPagePropertiesBasicFunctions.AddPagingModeProperties(this, props);

			if (GridType == GridType_Enum.WithBaseTable)
            {
                // A Unique property is considered only for base-table grids, and the helper
                // decides whether it is actually added.
                UniqueHelper.AddUniquePropertyIfNeeded(this.Unique, props);
            }

			// The markup nests as grid, container table, row, optional checkbox cell, content
			// cell, responsive table. Every Begin call has a matching End call later in reverse
			// order, so the emitted structure stays balanced.
			sb.Append(WebLayoutHelper.BeginGrid(GetControlNameFromId("Grid"), this.Theme != null ? this.Theme.ToString() : string.Empty, maxRows, conditions, orders, props));
            sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("FreeStyleContainerTable"), "LanviRaTable_FullWidth"));
            sb.Append(WebLayoutHelper.BeginTableRow());

            if (addCheckVariable)
            {
                // The checkbox cell takes its class from the designer settings, and its variable
                // has labelPosition None so that no caption is rendered beside it.
                WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

                Dictionary<string, object> props2 = new Dictionary<string, object>();
                props2.Add("labelPosition", "None");

                sb.Append(WebLayoutHelper.BeginTableCell("", settings.CheckBoxCellFreeStyleClass));
                sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId("ItemSelected"), null, null, null, props2));
                sb.Append(WebLayoutHelper.EndTableCell());
            }

            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
            sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("MainFreeStyleResponsiveTable"), null));

            // Each child that implements IAbstractWebFormGenerator gets its own row and cell
            // inside the responsive table, so children stack vertically.
            foreach (BaseDesignerNode node in this.GetChildByType<FreeStyleSectionNode>().Children)
            {
                if(node is IAbstractWebFormGenerator)
                {
                    sb.Append(WebLayoutHelper.BeginTableRow());
                    sb.Append(WebLayoutHelper.BeginTableCell());
                    sb.Append((node as IAbstractWebFormGenerator).GetAbstractWebForm(webFormPart));
                    sb.Append(WebLayoutHelper.EndTableCell());
                    sb.Append(WebLayoutHelper.EndTableRow());
                }
            }

            sb.Append(WebLayoutHelper.EndResponsiveTable());
			sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());

            // When pop-over controls are needed they go into an extra row of the container table,
            // wrapped in a section that uses the invisible table class.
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
        /// Only action groups from InGridActions are initialized, each with an empty string and the
        /// Load event type.
        /// </summary>
        internal override void LoadComboActions(StringBuilder sb)
        {
            foreach(IInitialize actionName in this.InGridActions.Where(n => n is ActionGroupNode))
            {
                sb.Append(actionName.Initialize(string.Empty, Event_Type.Load, null));
            }
        }

        /// <summary>
        /// Evaluated lazily through yield, so GridVariables is queried only when the result is
        /// enumerated.
        /// </summary>
        internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
        {
            foreach (IGridVariableNode variable in this.GridVariables)
            {
                if (variable.IsSelectedKey() || variable.ShouldShowInSelectedGrid())
                    yield return variable;
            }
        }

        /// <summary>
        /// The checks run in a fixed order. A nested grid returns false even when ForceMultirow is
        /// set. ForceMultirow alone returns true. A conditional-confirm action that belongs to this
        /// grid also returns true. Otherwise the answer comes from ShouldGenerateNewRowSelection.
        /// </summary>
        internal override bool NeedGenerateGridKey
        {
            get
            {
                if (IsNestedGrid)
                    return false;

                if (ForceMultirow)
                    return true;

                // The search starts at this node rather than at the section, so
                // PertainsToThisFreestyle filters out actions inside inner grids.
                foreach(ActionNode action in this.SelectElements(".//Action[@Confirm = \"Conditional\"]"))
                {
                    if (PertainsToThisFreestyle(action))
                    {
                        return true;
                    }
                }
                return this.ShouldGenerateNewRowSelection();
            }
        }

        /// <summary>
        /// Applies the same rule as the grid member collections: no Grid ancestor, and this node is
        /// the last FreeStyleGrid ancestor returned.
        /// </summary>
        private bool PertainsToThisFreestyle(BaseDesignerNode node)
        {
            if (node.SelectSingleElement("ancestor::Grid") == null)
                //Avoid nodes of another FreeStyleGrid over this one
                if (node.SelectElements("ancestor::FreeStyleGrid").Last() == this)
                    return true;

            return false;
        }
    }
}
