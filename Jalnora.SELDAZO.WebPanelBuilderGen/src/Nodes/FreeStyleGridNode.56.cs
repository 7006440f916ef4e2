/*
 * Models a free-style grid in a web panel designer: it holds the column-count settings, finds the
 * variables, attributes, actions and combos that belong to this grid, and emits the markup and
 * event code for it. Nodes are found by searching below the grid's single FreeStyleSectionNode
 * child and keeping only those whose nearest enclosing grid is this one. Two markup paths share
 * the same control properties from GetPropertiesForGridControl: GridWebForm writes table-based
 * markup, and GetGridAbstractWebForm writes a responsive layout that also carries the
 * per-breakpoint column counts.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.ComponentModel;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Core.Framework.Services;
using Artech.Core.Helpers.Controls;
using Artech.Common.Collections;
using Artech.Common.Framework;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types.Settings;
using Artech.Genexus.Common.Types;
using Artech.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Helpers.Services;
using Jalnora.SELDAZO.ObjectDesigner.Types.WebForm;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("FreeStyleGrid", false, "LanviRa.Resources.Icons, FreeStyleGrid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
    public class FreeStyleGridNode : BaseGridNode, INodeGetDefaultValue, INodeIsVisibleProperty
    {
        public FreeStyleGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
            : base(parent, formDesignerPart)
        {
        }

        /// <summary>
        /// Falls back to the base caption only when InternalName is null or empty, so a named grid
        /// always shows its own name.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                if (string.IsNullOrEmpty(this.InternalName))
                    return base.InternalCaption;
                return this.InternalName;
            }
        }

	    /// <summary>
	    /// Base column count. Each breakpoint-specific count below inherits this value until it is
	    /// set.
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
        /// The four breakpoint counts are resolved through GetDefaultValue and shown or hidden
        /// through IsVisibleProperty. For example, with Columns = 3 and ColumnsExtraSmall unset,
        /// ColumnsExtraSmall reads 3.
        /// </summary>
        [Category("Appearance")]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("Columns")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public int ColumnsExtraSmall
        {
            get { return GetPropertyValue<int>("ColumnsExtraSmall"); }
            set { SetPropertyValue("ColumnsExtraSmall", value); }
        }

        [Category("Appearance")]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("Columns")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public int ColumnsSmall
        {
            get { return GetPropertyValue<int>("ColumnsSmall"); }
            set { SetPropertyValue("ColumnsSmall", value); }
        }

        [Category("Appearance")]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("Columns")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public int ColumnsMedium
        {
            get { return GetPropertyValue<int>("ColumnsMedium"); }
            set { SetPropertyValue("ColumnsMedium", value); }
        }

        [Category("Appearance")]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("Columns")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public int ColumnsLarge
        {
            get { return GetPropertyValue<int>("ColumnsLarge"); }
            set { SetPropertyValue("ColumnsLarge", value); }
        }

		[NodePropertyDefinition]
		[Description("Class")]
		[BaseClassType(BaseClassTypesEnum.FreeStyle)]
		[BaseDesignerNodeVisibleResolver("Scroll")]
		[Category("Appearance")]
		[DefaultValue("FreeStyleGrid_WPB")]
        public override ClassType Theme
        {
			// Read through GetClassType rather than GetPropertyValue, so the stored value comes
			// back as a ClassType.
			get { return GetClassType(this, "Theme"); }
			set { this.SetPropertyValue("Theme", value); }
        }

		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{			
			// The four breakpoint properties have no fixed default and take the current Columns
			// value. Every other property defers to the base class.
			if (propertyName == "ColumnsSmall" || propertyName == "ColumnsMedium" || propertyName == "ColumnsLarge" || propertyName == "ColumnsExtraSmall")
			{
                value = this.GetPropertyValue<int>("Columns");
                return true;
			}
			return base.GetDefaultValue(propertyName, properties, out value);
		}

		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Breakpoint counts are offered only when the root WebFormNode uses the WebPanel
			// generator. Other generators hide them, and GridWebForm ignores them.
			if (propertyName == "ColumnsSmall" || propertyName == "ColumnsMedium" || propertyName == "ColumnsLarge" || propertyName == "ColumnsExtraSmall")
			{
				return ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WebPanel);
			}			     
			return base.IsVisibleProperty(propertyName, propertyBag);
		}

		internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
        {
            // Builds a selection summary that mirrors this grid's items. For example, a grid named
            // Grid1 yields the candidate name Grid1_SelectionSummary.
            SelectionSummaryNode selSummary = new SelectionSummaryNode(this, (FormDesignerPart)this.FormDesignerPart);

            selSummary.CandidateInternalName = this.InternalName + "_SelectionSummary";

            // The candidate name goes through the form designer part, which assigns the final
            // internal name before fields are added.
            this.FormDesignerPart.SetNewInternalName(selSummary);

            selSummary.GridSummaryRender = SelectionSummaryNode.GridSummaryRender_Enum.Grid;

            // One summary field is created per grid item, and it is linked to that item by name.
            foreach (IGridItem item in GridItems)
            {
	            SelectionSummaryFieldNode field = new SelectionSummaryFieldNode(selSummary, (FormDesignerPart)this.FormDesignerPart);
                field.GridFieldName = item.InternalName;
                selSummary.Children.Add(field);
            }
            return selSummary;
        }

        internal override BaseCollection<IGridVariableNode> GridVariables
        {
			get
			{
				// Starts empty so that a grid with no section child returns an empty collection
				// instead of failing.
				IEnumerable<BaseDesignerNode> nestedVariables = new List<BaseDesignerNode>();
				BaseCollection<IGridVariableNode> controlVariables = new BaseCollection<IGridVariableNode>();
                
				if (GetChildByType<FreeStyleSectionNode>() != null)
					nestedVariables = GetChildByType<FreeStyleSectionNode>().SelectElements(".//Variable");

				// Variables inside a regular Grid are skipped. A variable inside a FreeStyleGrid
				// nested within this one is kept only if the last FreeStyleGrid ancestor in the
				// list is this node.
				foreach (VariableNode variable in nestedVariables)
				{
					//If is in a table it doesn't pertain to a freestyle
					if (variable.SelectSingleElement("ancestor::Grid") == null)
					{
						var parentFreeStyles = variable.SelectElements("ancestor::FreeStyleGrid");

						//Check is it is also nested into another free style
						if (parentFreeStyles[parentFreeStyles.Count - 1] == this)
							controlVariables.Add(variable);
					}					
				}
				return controlVariables;
			}
        }

        internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables
        {
			get
			{				
				// Same filtering as GridVariables, but applied to SDT variables. The rules for
				// Grid ancestors and nested free-style grids are identical.
				IEnumerable<BaseDesignerNode> nestedVariables = new List<BaseDesignerNode>();
				BaseCollection<IGridSDTVariableNode> controlVariables = new BaseCollection<IGridSDTVariableNode>();

				if (GetChildByType<FreeStyleSectionNode>() != null)
					nestedVariables = GetChildByType<FreeStyleSectionNode>().SelectElements(".//SDTVariable");

				foreach (SDTVariableNode variable in nestedVariables)
				{
					//If is in a table it doesn't pertain to a freestyle
					if (variable.SelectSingleElement("ancestor::Grid") == null)
					{
						var parentFreeStyles = variable.SelectElements("ancestor::FreeStyleGrid");

						//Check is it is also nested into another free style
						if (parentFreeStyles[parentFreeStyles.Count - 1] == this)
							controlVariables.Add(variable);
					}
				}
				return controlVariables;
			}
        }

        internal override BaseCollection<IGridAttributeNode> GridAttributes
        {
			get
			{
				// Same ownership filter as the variable collections, applied to attributes found
				// anywhere below the section.
				IEnumerable<BaseDesignerNode> attributes = new List<BaseDesignerNode>();
				BaseCollection<IGridAttributeNode> gridVariableAttributes = new BaseCollection<IGridAttributeNode>();

				if (GetChildByType<FreeStyleSectionNode>() != null)
					attributes = GetChildByType<FreeStyleSectionNode>().SelectElements(".//Attribute");

				foreach (AttributeNode attribute in attributes)
				{
					//If is in a table it doesn't pertain to a freestyle
					if (attribute.SelectSingleElement("ancestor::Grid") == null)
					{
						var parentFreeStyles = attribute.SelectElements("ancestor::FreeStyleGrid");

						//Check is it is also nested into another free style
						if (parentFreeStyles[parentFreeStyles.Count - 1] == this)
							gridVariableAttributes.Add(attribute);
					}
				}
				return gridVariableAttributes;
			}
        }

        internal override BaseCollection<IInitialize> InGridActions
        {
            get
            {
                // Collects the row-level actions and combos whose owning grid, as reported by
                // GetGridIfIsInRowGridAction, is this node.
                BaseCollection<IInitialize> actions = new BaseCollection<IInitialize>();

                FreeStyleSectionNode section = this.GetChildByType<FreeStyleSectionNode>();
                if (section != null)
                {
                    // The XPath union returns only Action and Combo elements, which is why the
                    // else branch can treat every non-action as a ComboNode.
                    foreach (IInitialize item in section.SelectElements(".//Action | .//Combo"))
                    {

	                    if (item is ActionNode)
	                    {
		                    // Actions whose direct parent is a combo are skipped here and are not
		                    // listed separately from their combo.
		                    if (item.IParent is ComboNode)
			                    continue;
		                    ActionNode grdAction = item as ActionNode;
		                    if (this == grdAction.GetGridIfIsInRowGridAction)
			                    actions.Add(item);
	                    }
	                    else
	                    {
		                    ComboNode grdAction = item as ComboNode;
		                    if (this == grdAction.GetGridIfIsInRowGridAction)
			                    actions.Add(item);
	                    }
                    }
                    
                }

                return actions;
            }
        }

		/// <summary>
		/// Free-style grids report that they do not handle order selection in the grid.
		/// </summary>
		internal override bool HandlesOrderSelectionInGrid()
		{
			return false;			
		}

		/// <summary>
		/// Intentionally empty: a free-style grid adds no load code of its own beyond what the base
		/// class produces.
		/// </summary>
		internal override void AppendSpecificLoadCode(StringBuilder sb)
        {					
        }

        /// <summary>
        /// On refresh, each owned variable gets visibility initialization code and each owned
        /// attribute gets free-style refresh code. Both are cast to their concrete node types to
        /// reach those methods.
        /// </summary>
        internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
        {			
			foreach (IGridVariableNode var in this.GridVariables)			
				(var as VariableNode).AppendVisibilityInitializationCode(sb);	

			foreach (IGridAttributeNode attr in this.GridAttributes)
				(attr as AttributeNode).AppendFreeStyleRefreshCode(sb);
        }

		/// <summary>
		/// No check-all code is generated. This matches ShouldGenerateNewCheckAll returning false.
		/// </summary>
		internal override void GenerateCheckAllCode(StringBuilder sb)
        {
        }

        /// <summary>
        /// Free-style grids have no runtime column selection, so they contribute no markup for it.
        /// </summary>
        protected override string getRuntimeColumnSelectionWebForm(WebFormPart webFormPart)
        {
            return string.Empty;
        }

		protected override string GridWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
        {
            StringBuilder sb = new StringBuilder();
            Dictionary<string, object> props;
            bool addCheckVariable;

            // Must run first, because both the control properties and the decision to add a
            // selection checkbox cell come from it.
            GetPropertiesForGridControl(out props, out addCheckVariable);            

            // A missing Theme becomes an empty string. The literal 1 and 0 are passed to
            // BeginFreeStyleGrid unchanged.
            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginFreeStyleGrid((string)this.GetControlNameFromId("Grid"), (this.Theme != null ? this.Theme.ToString() : string.Empty),
                                                                                maxRows, this.Columns, conditions, orders, 1, 0, props));
            // When selection is possible, the row starts with a top-left aligned cell holding the
            // ItemSelected variable. The section content then goes into a second cell.
            if (addCheckVariable)
            {
                sb.Append("<TR><TD align=\"left\" valign=\"top\" >");
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable((string)this.GetVariableNameFromId("ItemSelected")));
                sb.Append("</TD><TD>");
            }
            else
                sb.Append("<TR><TD>");

            // Only section children that implement IWebFormGenerator contribute markup. Other
            // children are silently skipped.
            foreach (BaseDesignerNode node in ((BaseCollection<BaseDesignerNode>)this.GetChildByType<FreeStyleSectionNode>().Children))
            {
                if (node is IWebFormGenerator)
                    sb.Append((node as IWebFormGenerator).GetWebForm(webFormPart));
            }

            sb.Append("</TD></TR>");
                        
            // Closes the one row and the grid opened above, so the begin and end calls stay
            // balanced.
            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndFreeStyleGrid());

            return sb.ToString();
        }

		private void GetPropertiesForGridControl(out Dictionary<string, object> props, out bool addCheckVariable)          
	    {
		    bool allowDragMultiselect, multiselect, addRowNumber;
			props = new Dictionary<string, object>();
			HasMultirrow(out allowDragMultiselect, out multiselect, out addRowNumber);

	        // Multiple selection by drag and drop forces both AllowDrag and AllowDrop. Otherwise
	        // each flag is added only when its own property is set.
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

	        // The base table is named only when the grid is bound to a base table and a base
	        // transaction is known.
	        if (BaseTrn != null && this.GridType == GridType_Enum.WithBaseTable)
		        props.Add("ControlBaseTable", BaseTrn.GetFullQualifiedName(this.FormDesignerPart.Model));

            // SDT grids receive their collection under the "collection" key.
            if (this.GridType == GridType_Enum.SDTGrid)
                props.Add("collection", GetSDTCollection());

			// A checkbox cell is needed if any of the three flags from HasMultirrow is true.
			addCheckVariable = allowDragMultiselect || multiselect || addRowNumber;
		}

        /// <summary>
        /// As in the table path, there is no runtime column selection markup in the responsive
        /// path.
        /// </summary>
        protected override string GetRuntimeColumnSelectionAbstractWebForm(WebFormPart webFormPart)
        {
            return string.Empty;
        }

        protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
        {
	        StringBuilder sb = new StringBuilder();
	        Dictionary<string, object> props;
            bool addCheckVariable;

	        GetPropertiesForGridControl(out props, out addCheckVariable);

			// These keys are set with the indexer rather than Add, so they overwrite any existing
			// entry instead of throwing on a duplicate key.
			props["RenderingMode"] = "Responsive";
			// MaxCols uses the base Columns value, while the multi_columns keys carry each
			// breakpoint count. Unset breakpoints have already resolved to Columns through
			// GetDefaultValue.
			props["MaxCols"] = this.Columns;
			props["multi_columns_xs"] = this.ColumnsExtraSmall;								
			props["multi_columns_sm"] = this.ColumnsSmall;				
			props["multi_columns_md"] = this.ColumnsMedium;
			props["multi_columns_lg"] = this.ColumnsLarge;

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginGrid((string)this.GetControlNameFromId("Grid"), (this.Theme != null ? this.Theme.ToString() : string.Empty),
                                                                                maxRows, conditions, orders, props));

			// The layout nests grid, then a full-width container table, then one row. Each Begin
			// call below is matched by an End call in reverse order at the end of the method.
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTable((string)this.GetControlNameFromId("FreeStyleContainerTable"), "LanviRaTable_FullWidth"));
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());

			if (addCheckVariable)
			{
				// The checkbox cell takes its CSS class from the designer settings. Its variable
				// is rendered with labelPosition "None" so no label appears beside the checkbox.
				WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
				Dictionary<string, object> viewData = new Dictionary<string, object>();

				viewData["labelPosition"] = "None";

				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell(null, settings.CheckBoxCellFreeStyleClass));
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable((string)this.GetVariableNameFromId("ItemSelected"), null, null, null, viewData));
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
			}

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
			// The main cell holds a responsive table, and each section child that implements
			// IAbstractWebFormGenerator gets its own row and cell inside it.
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("MainFreeStyleResponsiveTable"), null));            

			foreach (BaseDesignerNode node in ((BaseCollection<BaseDesignerNode>)this.GetChildByType<FreeStyleSectionNode>().Children))
			{
				if (node is IAbstractWebFormGenerator)
				{
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
					sb.Append((node as IAbstractWebFormGenerator).GetAbstractWebForm(webFormPart));
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
				}
			}

			// Closes, in order, the responsive table, the main cell, the row, the container table
			// and the grid.
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndResponsiveTable());            
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndGrid());		
                        
			return sb.ToString();
        }

        /// <summary>
        /// A free-style grid never requests the newer check-all generation.
        /// </summary>
        public override bool ShouldGenerateNewCheckAll()
        {
            return false;
        }

        /// <summary>
        /// This method handles the specific loading of combos. 
        /// </summary>
        /// <param name="sb"></param>
        internal override void LoadComboActions(StringBuilder sb)
        {
            // Only the combos among InGridActions need load-time initialization here. Each emits
            // its Load event code with an empty first argument and null context.
            List<IInitialize> comboActions = this.InGridActions.Where(n => n is ComboNode).ToList();
			foreach (var item in comboActions)
				sb.Append(item.Initialize(string.Empty, Event_Type.Load, null, null));			
        }

        /// <summary>
        /// Lazily yields the owned variables that are either selected keys or shown in the selected
        /// grid. Because of yield, GridVariables is rebuilt on each enumeration.
        /// </summary>
        internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
        {
            foreach (IGridVariableNode iGridVariableNode in this.GridVariables)
            {
                if (iGridVariableNode.IsSelectedKey() || iGridVariableNode.ShouldShowInSelectedGrid())
                    yield return iGridVariableNode;
            }
        }

        internal override bool NeedGenerateGridKey
        {
            get
            {
                // The checks run in a fixed order. A nested grid never needs a key, even if
                // ForceMultirow is set, because the nested check comes first.
                if (IsNestedGrid)
                    return false;
                if (ForceMultirow)
                {
                    return true;
                }
                // A single conditional-confirm action that belongs to this grid is enough to
                // require a key. Actions owned by a nested Grid or another free-style grid do not
                // count.
                foreach (ActionNode item in this.SelectElements(".//Action[@Confirm = \"Conditional\"]"))
                {
                    if (PertainsToThisFreestyle(item))
                        return true;
                }
                // Without forced multirow or owned conditional actions, the decision falls to
                // whether new row selection is generated.
                return ShouldGenerateNewRowSelection();
            }
        }

        /// <summary>
        /// Applies the same ownership rule as the collection properties. The node must have no Grid
        /// ancestor, and the last FreeStyleGrid in its ancestor list must be this node.
        /// </summary>
        private bool PertainsToThisFreestyle(BaseDesignerNode node)
        {
            if (node.SelectSingleElement("ancestor::Grid") == null)
            {
                var parentFreeStyles = node.SelectElements("ancestor::FreeStyleGrid");
                if (parentFreeStyles[parentFreeStyles.Count - 1] == this)
                    return true;
            }
            return false;
        }
    }
}
