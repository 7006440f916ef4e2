/*
 * Models a free-style grid in the web panel designer and turns it into form markup. Its collection
 * properties search the FreeStyleSection child. Each keeps only the nodes that have no Grid
 * ancestor and whose last listed FreeStyleGrid ancestor is this node. GridWebForm writes classic
 * table markup and GetGridAbstractWebForm writes a responsive layout. Both first call
 * GetPropertiesForGridControl for the control properties and to learn whether an ItemSelected
 * checkbox cell goes before the section's children. The four breakpoint column counts fall back to
 * Columns through GetDefaultValue. IsVisibleProperty shows them only when the root form's
 * generator is NONE.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Managers;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Collections;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.WebFormDescription;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("FreeStyleGrid", false, "LanviRa.Resources.Icons, FreeStyleGrid", typeof(Icons),
		InternalNameVisible = true, InternalNameDescription = "Name",
		CaptionProperties = "InternalName")]

	public class FreeStyleGridNode : BaseGridNode, INodeGetDefaultValue, INodeIsVisibleProperty
	{
		public FreeStyleGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
		{ }

		public override string InternalCaption
		{
			get
			{
				// A null or empty InternalName falls back to the base caption, so an unnamed grid
				// still shows a caption.
				if (string.IsNullOrEmpty(this.InternalName))
					return base.InternalCaption;
				else
					return this.InternalName;
			}
		}

		/// <summary>
		/// When not set, GetDefaultValue returns the current Columns value, so with Columns = 3
		/// this reads 3. The same holds for the other three breakpoint properties.
		/// </summary>
		[NodePropertyDefinition()]
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("Columns")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public int ColumnsExtraSmall
		{
			get { return GetPropertyValue<int>("ColumnsExtraSmall"); }
			set { SetPropertyValue("ColumnsExtraSmall", value); }
		}

		[NodePropertyDefinition()]
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("Columns")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public int ColumnsSmall
		{
			get { return GetPropertyValue<int>("ColumnsSmall"); }
			set { SetPropertyValue("ColumnsSmall", value); }
		}

		[NodePropertyDefinition()]
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("Columns")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public int ColumnsMedium
		{
			get { return GetPropertyValue<int>("ColumnsMedium"); }
			set { SetPropertyValue("ColumnsMedium", value); }
		}

		[NodePropertyDefinition()]
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("Columns")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public int ColumnsLarge
		{
			get { return GetPropertyValue<int>("ColumnsLarge"); }
			set { SetPropertyValue("ColumnsLarge", value); }
		}

		[NodePropertyDefinition()]
		[Category("Appearance")]
		[DefaultValue(1)]
		public int Columns
		{
			get { return GetPropertyValue<int>("Columns"); }
			set { SetPropertyValue("Columns", value); }
		}

		[NodePropertyDefinition()]
		[Category("Appearance")]
		[DefaultValue("FreeStyleGrid_WPB")]
		[Description("Class")]
		[BaseClassType(BaseClassTypesEnum.GridTheme)]
		[BaseDesignerNodeVisibleResolver("Scroll")]
		public override ClassType Theme
		{
			// Read through GetClassType rather than GetPropertyValue, unlike the other properties
			// here, while the setter stores it like any other property.
			get { return ((ClassType)GetClassType(this, "Theme"));}
			set { SetPropertyValue("Theme", value); }
		}

		/// <summary>
		/// Each of the four breakpoint names gets Columns as a boxed int. That value is never null,
		/// so those names always return true here. Every other name gets null and is passed to the
		/// base resolver.
		/// </summary>
		public override bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			switch(propertyName)
			{
				case "ColumnsExtraSmall":
				case "ColumnsSmall":
				case "ColumnsMedium":
				case "ColumnsLarge":
					value = GetPropertyValue<int>("Columns");
					break;
				default:
					value = null;
					break;
			}

			if (value != null)
				return true;

			return base.GetDefaultValue(propertyName, properties, out value);
		}

		public override bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "ColumnsExtraSmall":
				case "ColumnsSmall":
				case "ColumnsMedium":
				case "ColumnsLarge":
					// The breakpoint properties are offered only when the root web form node's
					// generator is NONE. For any other generator they stay hidden but keep their
					// values.
					return ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.NONE);
				default:
					return base.IsVisibleProperty(propertyName, propertyBag);
			}
		}

		/// <summary>
		/// Builds a grid-rendered selection summary with one field node per grid item, each
		/// pointing at the item's InternalName. For a grid named Grid1 the candidate name is
		/// "Grid1_SelectionSummary" before SetNewInternalName runs.
		/// </summary>
		internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
		{
			SelectionSummaryNode summaryNode = new SelectionSummaryNode(this, this.FormDesignerPart);
			summaryNode.CandidateInternalName = this.InternalName + "_SelectionSummary";
			this.FormDesignerPart.SetNewInternalName(summaryNode);
			summaryNode.GridSummaryRender = SelectionSummaryNode.GridSummaryRender_Enum.Grid;

			foreach (IGridItem gridItem in this.GridItems)
			{
				SelectionSummaryFieldNode gridItemSummaryNode = new SelectionSummaryFieldNode(summaryNode, this.FormDesignerPart);
				gridItemSummaryNode.GridFieldName = gridItem.InternalName;
				summaryNode.Children.Add(gridItemSummaryNode);
			}

			return summaryNode;
		}

		internal override BaseCollection<IGridVariableNode> GridVariables
		{
			get
			{
                // Starts as an empty list, so a grid without a FreeStyleSection child yields an
                // empty collection instead of failing.
                IEnumerable<BaseDesignerNode> varNodes = new List<BaseDesignerNode>();
                BaseCollection<IGridVariableNode> gridVars = new BaseCollection<IGridVariableNode>();
                FreeStyleSectionNode sectionNode = GetChildByType<FreeStyleSectionNode>();
                if (sectionNode != null)
                    varNodes = sectionNode.SelectElements(".//Variable");
                
                foreach (VariableNode var in varNodes)
				{                    
                    //Ignore Grid in grid
                    if (var.SelectSingleElement("ancestor::Grid") != null)
						continue;

					//Only return those that pertain to current grid
					var freeStyleGrids = var.SelectElements("ancestor::FreeStyleGrid");
					// Only a variable whose last listed FreeStyleGrid ancestor is this node is
					// kept. Variables that belong to another free-style grid are left to that
					// grid.
					if (freeStyleGrids[freeStyleGrids.Count - 1] == this)
						gridVars.Add(var);
				}
				return gridVars;
			}
		}

		internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables
		{
			get
			{
                // Same selection rule as GridVariables, applied to SDTVariable elements.
                IEnumerable<BaseDesignerNode> varNodes = new List<BaseDesignerNode>();
                BaseCollection<IGridSDTVariableNode> gridVars = new BaseCollection<IGridSDTVariableNode>();
                FreeStyleSectionNode sectionNode = GetChildByType<FreeStyleSectionNode>();
                if (sectionNode != null)
                    varNodes = sectionNode.SelectElements(".//SDTVariable");

                foreach (SDTVariableNode var in varNodes)
				{
                    //Ignore Grid in grid
					if (var.SelectSingleElement("ancestor::Grid") != null)
						continue;

					//Only return those that pertain to current grid
					var freeStyleGrids = var.SelectElements("ancestor::FreeStyleGrid");
					if (freeStyleGrids[freeStyleGrids.Count - 1] == this)
						gridVars.Add(var);
				}
				return gridVars;
			}
		}

		internal override BaseCollection<IGridAttributeNode> GridAttributes
		{
			get
			{
                // Same selection rule as GridVariables, applied to Attribute elements.
                IEnumerable<BaseDesignerNode> varNodes = new List<BaseDesignerNode>();
                BaseCollection<IGridAttributeNode> gridVars = new BaseCollection<IGridAttributeNode>();
                FreeStyleSectionNode sectionNode = GetChildByType<FreeStyleSectionNode>();

                if (sectionNode != null)
                    varNodes = sectionNode.SelectElements(".//Attribute");

                foreach (AttributeNode var in varNodes)
				{
                    //Ignore Grid in grid
                    if (var.SelectSingleElement("ancestor::Grid") != null)
						continue;

					//Only return those that pertain to current grid
					var freeStyleGrids = var.SelectElements("ancestor::FreeStyleGrid");
					if (freeStyleGrids[freeStyleGrids.Count - 1] == this)
						gridVars.Add(var);
				}
				return gridVars;
			}
		}

		internal override BaseCollection<IInitialize> InGridActions
		{
			get
			{
				BaseCollection<IInitialize> inGridActions = new BaseCollection<IInitialize>();
				FreeStyleSectionNode sectionNode = GetChildByType<FreeStyleSectionNode>();
				if (sectionNode != null)
				{
					// Actions and combos are both collected. Each must report this grid from
					// GetGridIfIsInRowGridAction.
					foreach (IInitialize node in sectionNode.SelectElements(".//Action | .//Combo"))
					{
						if (node is ActionNode)
						{
							// An action whose parent is a combo is skipped, because the combo
							// itself is added instead.
							if (!(node.IParent is ComboNode))
							{
								ActionNode actionNode = node as ActionNode;
								if (this == actionNode.GetGridIfIsInRowGridAction)
									inGridActions.Add(node);
							}
						}
						else
						{
							var comboNode = node as ComboNode;
							if (this == comboNode.GetGridIfIsInRowGridAction)
								inGridActions.Add(node);
						}
					}
				}
				return inGridActions;
			}
		}

		#region ASP.NET Specific

		internal override bool HandlesOrderSelectionInGrid()
		{
			return false;
		}

		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{
		}

		/// <summary>
		/// Variable visibility initialization is written before the attributes' free-style refresh
		/// code.
		/// </summary>
		internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
		{
			foreach (VariableNode item in GridVariables)
				item.AppendVisibilityInitializationCode(sb);

			foreach (AttributeNode item in GridAttributes)
				item.AppendFreeStyleRefreshCode(sb);
		}        

		internal override void GenerateCheckAllCode(StringBuilder sb)
		{
		}

		protected override string getRuntimeColumnSelectionWebForm(WebFormPart webFormPart)
		{
			return string.Empty;
		}

		protected override string GridWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			Dictionary<string, object> props;
			bool addCheckVariable;
			StringBuilder sb = new StringBuilder();
			GetPropertiesForGridControl(out props, out addCheckVariable);
			// The grid is opened with the plain Columns count, and the breakpoint properties are
			// not used in this classic form. A null Theme gives an empty class name.
			sb.Append(Genexus.Common.Helpers.WebForm.BeginFreeStyleGrid((string)this.GetControlNameFromId("Grid"), Theme != null ? Theme.ToString() : string.Empty, maxRows, Columns, conditions, orders, 1, 0, props));
			// With a checkbox, the row starts with a left-aligned cell holding the ItemSelected
			// variable and then opens a second cell for the content. Both branches leave one TD
			// open for the single closing tag after the loop.
			if (addCheckVariable)
			{
				sb.Append("<TR><TD align=\"left\" valign=\"top\" >");
				sb.Append(Genexus.Common.Helpers.WebForm.Variable((string)this.GetVariableNameFromId("ItemSelected")));
				sb.Append("</TD><TD>");
			}
			else
			{
				sb.Append("<TR><TD>");
			}
			foreach (var node in this.GetChildByType<FreeStyleSectionNode>().Children)
			{
				// Only children that implement IWebFormGenerator add markup, and they are
				// concatenated into the same cell.
				if (node is IWebFormGenerator)
					sb.Append((node as IWebFormGenerator).GetWebForm(webFormPart));
			}
			sb.Append("</TD></TR>");
			sb.Append(Genexus.Common.Helpers.WebForm.EndFreeStyleGrid());
			return sb.ToString();
		}

		#endregion

		#region Drag and Drop

        /// <summary>
        /// Supplies the control properties that both markup methods share. It also reports whether
        /// a selection checkbox column is needed.
        /// </summary>
        private void GetPropertiesForGridControl(out Dictionary<string, object> props, out bool addCheckVariable)
        {
            bool hasRelatedCheckAll, hasCheckBox, hasMultirow;

            props = new Dictionary<string, object>();

            HasMultirrow(out hasRelatedCheckAll, out hasCheckBox, out hasMultirow);

            // Multiple-selection drag and drop turns on both AllowDrag and AllowDrop. Otherwise
            // each flag is added only when its own property is set.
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

            // The base table is written only for grids of type WithBaseTable that also have a base
            // transaction. A base transaction on any other grid type is ignored.
            if (this.BaseTrn != null && this.GridType == GridType_Enum.WithBaseTable)
                props.Add("ControlBaseTable", this.BaseTrn.GetFullQualifiedName(this.FormDesignerPart.Model));

            if (this.GridType == GridType_Enum.SDTGrid)
                props.Add("collection", this.GetSDTCollection());

            // Any one of the three flags from HasMultirrow is enough to add the checkbox column.
            addCheckVariable = hasRelatedCheckAll || hasCheckBox || hasMultirow;
        }
       

		#endregion

		#region Overrides

		protected override string GetRuntimeColumnSelectionAbstractWebForm(Genexus.Common.Parts.WebFormPart webFormPart)
		{
			return string.Empty;
		}

		protected override string GetGridAbstractWebForm(Genexus.Common.Parts.WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			StringBuilder sb = new StringBuilder();

			Dictionary<string, object> controlProps;
			bool addCheckVariable;
			this.GetPropertiesForGridControl(out controlProps, out addCheckVariable);
			// The shared properties get responsive keys added. The breakpoint values go through
			// their getters, so any unset one equals Columns.
			controlProps["RenderingMode"] = "Responsive";
			controlProps["MaxCols"] = this.Columns;
			controlProps["multi_columns_xs"] = ColumnsExtraSmall;
			controlProps["multi_columns_sm"] = ColumnsSmall;
			controlProps["multi_columns_md"] = ColumnsMedium;
			controlProps["multi_columns_lg"] = ColumnsLarge;

			sb.Append(WebLayoutHelper.BeginGrid((string)this.GetControlNameFromId("Grid"), this.Theme != null ? this.Theme.ToString() : string.Empty, maxRows, conditions, orders, controlProps));

			// The outer full-width container table holds one row that is shared by the optional
			// checkbox cell and the content cell.
			sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId("FreeStyleContainerTable"), "LanviRaTable_FullWidth"));
			sb.Append(WebLayoutHelper.BeginTableRow());

			if (addCheckVariable)
			{
				WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

				Dictionary<string, object> responsiveTableProps = new Dictionary<string, object>();
				// The checkbox variable is rendered without a label.
				responsiveTableProps["labelPosition"] = "None";

				sb.Append(WebLayoutHelper.BeginTableCell("", settings.CheckBoxCellFreeStyleClass));
				sb.Append(WebLayoutHelper.Variable((string)this.GetVariableNameFromId("ItemSelected"), null, null, null, responsiveTableProps));
				sb.Append(WebLayoutHelper.EndTableCell());
			}

			sb.Append(WebLayoutHelper.BeginTableCell());
			sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("MainFreeStyleResponsiveTable"), null));

			// Each IAbstractWebFormGenerator child gets its own row and cell inside the responsive
			// table. Children that don't implement it are skipped.
			foreach (var node in this.GetChildByType<FreeStyleSectionNode>().Children)
			{
				if (node is IAbstractWebFormGenerator)
				{
					sb.Append(WebLayoutHelper.BeginTableRow());
					sb.Append(WebLayoutHelper.BeginTableCell());
					sb.Append((node as IAbstractWebFormGenerator).GetAbstractWebForm(webFormPart));
					sb.Append(WebLayoutHelper.EndTableCell());
					sb.Append(WebLayoutHelper.EndTableRow());
				}
			}

			// Closes the responsive table, cell, row, container table and grid in the reverse of
			// the order they were opened.
			sb.Append(WebLayoutHelper.EndResponsiveTable());
			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.EndTable());
			sb.Append(WebLayoutHelper.EndGrid());

			return sb.ToString();
		}

		#endregion

		public override bool ShouldGenerateNewCheckAll()
		{
			return false;
		}

		internal override void LoadComboActions(StringBuilder sb)
		{
			//Load event of combos is activated
			foreach (IInitialize n in InGridActions.Where(n => n is ComboNode))
			{
				sb.Append(n.Initialize(string.Empty, Event_Type.Load, null));
			}
		}

		internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
		{
			// Evaluated lazily. Each yielded variable is one of GridVariables that is a selected
			// key or shown in the selected grid.
			FreeStyleGridNode node = this;
			foreach (IGridVariableNode n in node.GridVariables)
			{
				if (n.IsSelectedKey() || n.ShouldShowInSelectedGrid())
					yield return n;
			}
		}

		internal override bool NeedGenerateGridKey
		{
			get
			{
				// A nested grid never needs a key, even when ForceMultirow is set, because this
				// check runs first.
				if (IsNestedGrid)
					return false;
				if (ForceMultirow)
					return true;
				//Conditional checkboxes need it
				var actionNodes = this.SelectElements(".//Action[@Confirm = \"Conditional\"]");
				foreach (ActionNode node in actionNodes)
				{
					if (PertainsToThisFreestyle(node))
						return true;
				}

				//Row Selection
				return this.ShouldGenerateNewRowSelection();
			}
		}

		/// <summary>
		/// Applies the same membership rule as the grid collections. The node must have no Grid
		/// ancestor, and its last listed FreeStyleGrid ancestor must be this node.
		/// </summary>
		private bool PertainsToThisFreestyle(BaseDesignerNode node)
		{
			if (node.SelectSingleElement("ancestor::Grid") == null)
			{
				//Only return those that pertain to current grid
				var freeStyleGrids = node.SelectElements("ancestor::FreeStyleGrid");
				if (freeStyleGrids[freeStyleGrids.Count - 1] == this)
					return true;
			}
			return false;
		}

	}

}
