/*
 * Models a free-style grid in the web panel designer and generates its web form from the children
 * of its FreeStyleSectionNode child. The grid-scoped lists of variables, SDT variables, attributes
 * and in-row actions are found by searching that section at any depth. PertainsToThisFreestyle
 * then filters them so each node is claimed only by the free-style grid that owns it. Two markup
 * generators build the control: GridWebForm produces table markup and GetGridAbstractWebForm
 * produces responsive layout. Both get their control properties and row-selection flag from
 * GetPropertiesForGridControl. Several overrides return fixed values, which opts this grid out of
 * standard actions, order selection and check-all code.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Diagnostics;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Collections;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.Support;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.UDM;
using Jalnora.SELDAZO.Common.Support.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common.Common;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Relations;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Relations.Grids;
using Jalnora.Common.Properties;
using Jalnora.Architecture.Common.Collections;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.WebPanelBuilderGen.Peers.WebForm.WebFormPartWithRelations;
using Jalnora.SELDAZO.WebPanelBuilderGen.Peers.WebForm.WWPHelpers;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Registers the node under the name FreeStyleGrid with the FreeStyleGrid icon, and takes the
	/// caption shown in the designer from InternalName.
	/// </summary>
	[NodeDefinition("FreeStyleGrid", false, "LanviRa.Resources.Icons, FreeStyleGrid", typeof(Icons),
		InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet=true)]
	public class FreeStyleGridNode : BaseGridNode, INodeGetDefaultValue, INodeIsVisibleProperty
	{
	    public FreeStyleGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) 
            : base(parent, formDesignerPart)
		{

		}

        /// <summary>
        /// The actions container is whatever ActionsNode child GetChildByType finds under this
        /// grid.
        /// </summary>
        public override ActionsNode IWebFormActionsContainer { get { return this.GetChildByType<ActionsNode>(); } }
        /// <summary>
        /// Free-style grids do not generate the standard actions subroutine, and
        /// StandardActionSubroutineCode returns null to match.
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
		/// Falls back to the base caption when InternalName is null or empty, so an unnamed grid
		/// still has a label.
		/// </summary>
		public override string InternalCaption
		{
			get 
			{ 
				if (string.IsNullOrEmpty(this.InternalName))
					return base.InternalCaption;
				else
					return this.InternalName;
			}
		}

        /// <summary>
        /// The CSS class defaults to FreeStyleGrid_WPB, and its visibility in the property grid is
        /// decided by the resolver keyed on Scroll.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Appearance")]
        [Description("Class")]
        [BaseDesignerNodeVisibleResolver("Scroll")]
        [BaseClassType(BaseClassTypesEnum.FreeStyleGrid)]
        [DefaultValue("FreeStyleGrid_WPB")]
        public override ClassType Theme
        {
            get { return (ClassType)GetClassType(this, "Theme"); }
            set { SetPropertyValue("Theme", value); }
        }


		/// <summary>
		/// Adds no defaults of its own and delegates every property to the base grid.
		/// </summary>
		public override bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
            return base.GetDefaultValue(propertyName, properties, out value);
        }

        #region INodeIsVisibleProperty Members

        /// <summary>
        /// Visibility of every property is decided by the base grid.
        /// </summary>
        public override bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            return base.IsVisibleProperty(propertyName, propertyBag);
        }

        #endregion

        /// <summary>
        /// Paging and other content-page settings live on the FreeStyleSectionNode child rather
        /// than on the grid node itself.
        /// </summary>
        public override IContentPageProperties GetContentPageProperties()
        {
            return GetChildByType<FreeStyleSectionNode>();
        }

        /// <summary>
        /// Builds a grid-style selection summary with one field per grid item, each referencing the
        /// item by InternalName. For a grid named Orders, the candidate name is
        /// Orders_SelectionSummary, which is passed to SetNewInternalName before the summary is
        /// returned.
        /// </summary>
        internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
        {
            SelectionSummaryNode sum = new SelectionSummaryNode(this, this.FormDesignerPart);
            sum.CandidateInternalName = this.InternalName + "_SelectionSummary";
            FormDesignerPart.SetNewInternalName(sum);
            sum.GridSummaryRender = SelectionSummaryNode.GridSummaryRender_Enum.Grid;
            foreach (IGridItem item in this.GridItems)
            {
                SelectionSummaryFieldNode field = new SelectionSummaryFieldNode(sum, this.FormDesignerPart);
                field.GridFieldName = item.InternalName;
                sum.Children.Add(field);
            }

            return sum;
        }

        /// <summary>
        /// Starts from an empty list, so a grid without a FreeStyleSectionNode yields an empty
        /// collection. The search matches Variable elements at any depth, including those inside
        /// nested grids, and PertainsToThisFreestyle drops those. The loop casts each match to
        /// VariableNode.
        /// </summary>
        internal override BaseCollection<IGridVariableNode> GridVariables
        {
            get
            {
                IEnumerable<BaseDesignerNode> elements = new List<BaseDesignerNode>();
                BaseCollection<IGridVariableNode> variables = new BaseCollection<IGridVariableNode>();

                FreeStyleSectionNode fsc = GetChildByType<FreeStyleSectionNode>();
                if (fsc != null)
                    elements = fsc.SelectElements(".//Variable");

                foreach (VariableNode item in elements)
                {
                    if (PertainsToThisFreestyle(item))
                        variables.Add((IGridVariableNode)item);
                }
                return variables;
            }
        }

        /// <summary>
        /// Same search-and-filter scheme as GridVariables, applied to SDTVariable elements.
        /// </summary>
        internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables
        {
            get
            {
                IEnumerable<BaseDesignerNode> elements = new List<BaseDesignerNode>();
                BaseCollection<IGridSDTVariableNode> variables = new BaseCollection<IGridSDTVariableNode>();

                FreeStyleSectionNode fsc = GetChildByType<FreeStyleSectionNode>();
                if (fsc != null)
                    elements = fsc.SelectElements(".//SDTVariable");

                foreach (SDTVariableNode item in elements)
                {
                    if (PertainsToThisFreestyle(item))
                        variables.Add((IGridSDTVariableNode)item);
                }
                return variables;
            }
        }

        /// <summary>
        /// Same search-and-filter scheme as GridVariables, applied to Attribute elements.
        /// </summary>
        internal override BaseCollection<IGridAttributeNode> GridAttributes
        {
            get
            {
                IEnumerable<BaseDesignerNode> elements = new List<BaseDesignerNode>();
                BaseCollection<IGridAttributeNode> attributes = new BaseCollection<IGridAttributeNode>();

                FreeStyleSectionNode fsc = GetChildByType<FreeStyleSectionNode>();
                if (fsc != null)
                    elements = fsc.SelectElements(".//Attribute");

                foreach (AttributeNode item in elements)
                {
                    if (PertainsToThisFreestyle(item))
                        attributes.Add((IGridAttributeNode)item);
                }
                return attributes;
            }
        }

        /// <summary>
        /// Collects in-row actions and combos that GetGridIfIsInRowGridAction assigns to this grid.
        /// An action whose parent is a combo is skipped, because the combo itself is collected. Any
        /// match that is not an ActionNode is handled as a ComboNode, since the search only matches
        /// Action or Combo elements.
        /// </summary>
        internal override BaseCollection<IInitialize> InGridActions
        {
            get
            {
                BaseCollection<IInitialize> actions = new BaseCollection<IInitialize>();
                FreeStyleSectionNode fsc = GetChildByType<FreeStyleSectionNode>();
                if (fsc != null)
                {
                    foreach (IInitialize item in fsc.SelectElements(".//Action | .//Combo"))
                    {
                        if (item is ActionNode)
                        {
                            if (!(item.IParent is ComboNode))
                            {
                                ActionNode action = item as ActionNode;
                                if (this == action.GetGridIfIsInRowGridAction)
                                    actions.Add(item);
                            }
                        }
                        else
                        {
                            ComboNode combo = item as ComboNode;
                            if (this == combo.GetGridIfIsInRowGridAction)
                                actions.Add(item);
                        }
                    }
                }
                return actions;
            }
        }

        /// <summary>
        /// Order selection is not handled inside this grid's generated code.
        /// </summary>
        internal override bool HandlesOrderSelectionInGrid()
        {
            return false;
        }

        internal override void AppendSpecificLoadCode(StringBuilder sb)
        {
        }

        /// <summary>
        /// Refresh code emits visibility initialization for every grid variable first, then
        /// free-style refresh code for every grid attribute. Both lists are recomputed from the
        /// section on each access.
        /// </summary>
        internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
        {
            foreach (VariableNode item in GridVariables)
            {
                item.AppendVisibilityInitializationCode(sb);
            }

            foreach (AttributeNode item in GridAttributes)
            {
                item.AppendFreeStyleRefreshCode(sb);
            }
        }

        internal override void GenerateDeprecatedCheckAllCode(StringBuilder sb)
        {
        }

		/// <summary>
		/// No runtime column selection form is produced for free-style grids.
		/// </summary>
		protected override string getRuntimeColumnSelectionWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
        {
            return string.Empty;
		}

        /// <summary>
        /// Builds the table-based grid markup. It dereferences the FreeStyleSectionNode child, so
        /// that child must exist, and its Columns value sets the number of columns passed to
        /// BeginFreeStyleGrid.
        /// </summary>
        protected override string GridWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
        {
            StringBuilder sb = new StringBuilder();
            Dictionary<string, object> props;
            bool addCheckVariable;

            GetPropertiesForGridControl(out props, out addCheckVariable);

            FreeStyleSectionNode fsc = GetChildByType<FreeStyleSectionNode>();
            // A null Theme becomes an empty class name; the remaining literal arguments are passed
            // to BeginFreeStyleGrid unchanged.
            sb.Append(WebForm.BeginFreeStyleGrid(GetControlNameFromId("Grid"), this.Theme != null ? this.Theme.ToString() : string.Empty, maxRows, fsc.Columns, conditions, orders, 1, 0, props));

            // With row selection, the ItemSelected variable fills its own left-aligned cell and
            // the section's content goes in a second cell. Without it, a single cell holds the
            // content. Only children implementing IWebFormGenerator emit markup.
            if (addCheckVariable)
            {
                sb.Append("<TR><TD align=\"left\" valign=\"top\" >");
                sb.Append(WebForm.Variable((string)GetVariableNameFromId("ItemSelected")));
                sb.Append("</TD><TD>");

                foreach (BaseDesignerNode item in GetChildByType<FreeStyleSectionNode>().Children)
                {
                    if (item is IWebFormGenerator)
                        sb.Append((item as IWebFormGenerator).GetWebForm(webFormPart));
                }

                sb.Append("</TD></TR>");
            }
            else
            {
                sb.Append("<TR><TD>");

                foreach (BaseDesignerNode item in GetChildByType<FreeStyleSectionNode>().Children)
                {
                    if (item is IWebFormGenerator)
                        sb.Append((item as IWebFormGenerator).GetWebForm(webFormPart));
                }

                sb.Append("</TD></TR>");
            }

            sb.Append(WebForm.EndFreeStyleGrid());

            return sb.ToString();
        }

        /// <summary>
        /// Multiple-selection drag and drop turns on both AllowDrag and AllowDrop regardless of the
        /// individual flags; otherwise each flag is added only when set. ControlBaseTable is added
        /// only for base-table grids with a BaseTrn, collection only for SDT grids, and the
        /// row-selection checkbox depends on ShouldIncludeRowSelection.
        /// </summary>
        private void GetPropertiesForGridControl(out Dictionary<string, object> props, out bool addCheckVariable)
        {
            props = new Dictionary<string, object> ();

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

            if (BaseTrn != null && GridType == BaseGridNode.GridType_Enum.WithBaseTable)
            {
                props.Add("ControlBaseTable", BaseTrn.GetFullQualifiedName(FormDesignerPart.Model));
            }

            if (GridType == BaseGridNode.GridType_Enum.SDTGrid)
            {
                props.Add("collection", GetSDTCollection());
            }

            addCheckVariable = ShouldIncludeRowSelection();
        }

        /// <summary>
        /// The responsive form also omits runtime column selection.
        /// </summary>
        protected override string GetRuntimeColumnSelectionAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
        {
                return string.Empty;
        }

        /// <summary>
        /// Builds the responsive layout from the same property set plus responsive column counts.
        /// The nesting is grid, then FreeStyleContainerTable, then one row holding an optional
        /// checkbox cell and a cell with MainFreeStyleResponsiveTable. An optional popover row
        /// follows, and the End calls close in reverse order.
        /// </summary>
        protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
        {
            StringBuilder sb = new StringBuilder();
            Dictionary<string, object> props;
            bool addCheckVariable;
            
            GetPropertiesForGridControl(out props, out addCheckVariable);

            FreeStyleSectionNode fsc = GetChildByType<FreeStyleSectionNode>();
            // Indexer assignment adds or replaces these keys, so it cannot fail on keys already
            // placed by GetPropertiesForGridControl.
            props["RenderingMode"] = "Responsive";
            props["MaxCols"] = fsc.Columns;
            props["multi_columns_xs"] = fsc.ColumnsExtraSmall;
            props["multi_columns_sm"] = fsc.ColumnsSmall;
            props["multi_columns_md"] = fsc.ColumnsMedium;
            props["multi_columns_lg"] = fsc.ColumnsLarge;

            // Paging-mode properties are written into the same dictionary before it is handed to
            // BeginGrid.
            ContentPagePropertiesBasicFunctions.AddPagingModeProperties(this, props);

            sb.Append(WebLayoutHelper.BeginGrid(GetControlNameFromId("Grid"), this.Theme != null ? this.Theme.ToString() : string.Empty, maxRows, conditions, orders, props));
            sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("FreeStyleContainerTable"), "LanviRaTable_FullWidth"));
            sb.Append(WebLayoutHelper.BeginTableRow());

            if (addCheckVariable)
            {
                // The checkbox cell class comes from the designer settings, and the ItemSelected
                // variable is rendered with labelPosition None.
                WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                var popOverProperties = new Dictionary<string, object>();
                popOverProperties["labelPosition"] = "None";
                sb.Append(WebLayoutHelper.BeginTableCell(string.Empty, settings.CheckBoxCellFreeStyleClass));
                sb.Append(WebLayoutHelper.Variable((string)GetVariableNameFromId("ItemSelected"), null, null, null, popOverProperties));
                sb.Append(WebLayoutHelper.EndTableCell());
            }

            sb.Append(WebLayoutHelper.BeginTableCell());
            sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("MainFreeStyleResponsiveTable"), null));

            // Each child that implements IAbstractWebFormGenerator gets its own row and cell in
            // the responsive table; other children are skipped.
            foreach (BaseDesignerNode item in GetChildByType<FreeStyleSectionNode>().Children)
            {
                if (item is IAbstractWebFormGenerator)
                {
                    sb.Append(WebLayoutHelper.BeginTableRow());
                    sb.Append(WebLayoutHelper.BeginTableCell());
                    sb.Append(((IAbstractWebFormGenerator)item).GetAbstractWebForm(webFormPart));
                    sb.Append(WebLayoutHelper.EndTableCell());
                    sb.Append(WebLayoutHelper.EndTableRow());
                }
            }
            
            sb.Append(WebLayoutHelper.EndResponsiveTable());
            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());

            // Popover controls go in a separate row inside a section with the
            // LanviRaTable_Invisible class, and only when PopOverHelper reports they are needed.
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

            // The container table closes before the grid, mirroring the order in which they were
            // opened.
            sb.Append(WebLayoutHelper.EndTable());

            sb.Append(WebLayoutHelper.EndGrid());

            return sb.ToString();
        }

        /// <summary>
        /// The newer check-all generation is disabled for this grid type, and
        /// GenerateDeprecatedCheckAllCode above emits nothing either.
        /// </summary>
        public override bool ShouldGenerateNewCheckAll()
        {
            return false;
        }

        /// <summary>
        /// Only combos are taken from InGridActions, and each emits its Load-event initialization
        /// code with an empty prefix.
        /// </summary>
        internal override void LoadComboActions(StringBuilder sb)
        {
            var combosAction = InGridActions.Where(n => n is ComboNode);
            foreach (var item in combosAction)
            {
                sb.Append(item.Initialize(string.Empty, Event_Type.Load, null, null));
            }
        }

        /// <summary>
        /// Yields lazily, so GridVariables is evaluated when the result is enumerated. A variable
        /// is included if it is a selected key or is shown in the selected grid.
        /// </summary>
        internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
        {
            foreach (IGridVariableNode item in GridVariables)
            {
                if (item.IsSelectedKey() || item.ShouldShowInSelectedGrid())
                    yield return item;
            }
        }

        /// <summary>
        /// Decided in order: a nested grid never needs a key, even with ForceMultirow set, and
        /// ForceMultirow forces one otherwise. Failing those, a key is needed if any action under
        /// this node with Confirm set to Conditional belongs to this grid; otherwise
        /// ShouldGenerateNewRowSelection decides.
        /// </summary>
        internal override bool NeedGenerateGridKey
        {
            get
            {
                if (IsNestedGrid)
                {
                    return false;
                }

                if (this.ForceMultirow)
                {
                    return true;
                }

                bool needDisposition = false;
                // This search runs on the grid node itself, not the section, and the loop stops at
                // the first matching action.
                foreach (ActionNode item in SelectElements(".//Action[@Confirm = \"Conditional\"]"))
                {
                    if (PertainsToThisFreestyle(item))
                    {
                        needDisposition = true;
                        break;
                    }
                }
                if (needDisposition)
                    return needDisposition;
                else
                    return this.ShouldGenerateNewRowSelection();
            }
        }
        /// <summary>
        /// Rejects any node that has a Grid ancestor, so content of a regular grid placed inside
        /// this one is not counted here. Otherwise the node belongs here only if the last
        /// FreeStyleGrid ancestor returned by the selection is this instance. That separates the
        /// contents of nested free-style grids.
        /// </summary>
        private bool PertainsToThisFreestyle(BaseDesignerNode node)
        {
            if (node.SelectSingleElement("ancestor::Grid") == null)
            {
                IBaseCollection<BaseDesignerNode> elements = node.SelectElements("ancestor::FreeStyleGrid");
                if (elements[elements.Count - 1] == this)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
