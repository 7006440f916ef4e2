/*
 * Models a free-style grid in the web panel designer. It stores its column counts as node
 * properties, with the four per-screen-size counts falling back to Columns, and it exposes those
 * four only when the form uses the responsive generator. It collects the variables, SDT variables,
 * attributes, actions and combos placed under its FreeStyleSection, keeping only the ones that
 * belong to this grid rather than to a nested Grid or another FreeStyleGrid. It emits markup in
 * two forms: GridWebForm builds a table-based form, and GetGridAbstractWebForm builds a responsive
 * layout. Both first call GetPropertiesForGridControl, which fills the grid control properties and
 * decides whether a selection checkbox cell is added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System.ComponentModel;
using Artech.Common.Classes.Strings;
using Artech.Genexus.Common.Expressions;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Genexus.Common.Parts.WebForm;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Helpers.PopOver;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{

	/// <summary>
	/// Registered under the node name "FreeStyleGrid"; that name is what the
	/// "ancestor::FreeStyleGrid" selections below match when they decide which grid a node belongs
	/// to.
	/// </summary>
	[NodeDefinitionAttribute("FreeStyleGrid", false, "LanviRa.Resources.Icons, FreeStyleGrid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	public class FreeStyleGridNode : BaseGridNode, INodeGetDefaultValue, INodeIsVisibleProperty
	{      
		public FreeStyleGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
		{
		}

		#region Overridden Methods

		/// <summary>
		/// Falls back to the base caption when InternalName is null or empty, so an unnamed grid
		/// still shows a caption.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (!String.IsNullOrEmpty(this.InternalName))
					return this.InternalName;
				else
					return base.InternalCaption;
			}
		}

		#endregion

		#region Properties

		/// <summary>
		/// Base column count, defaulting to 1; the four size-specific counts take this value until
		/// they are set.
		/// </summary>
		[Category("Appearance"), DefaultValue(1)]
        [NodePropertyDefinitionAttribute]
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
        /// Its default comes from GetDefaultValue, which returns Columns, and its visibility from
        /// IsVisibleProperty; the same holds for the three sibling properties.
        /// </summary>
        [Category("Appearance")]
        [NodePropertyDefinitionAttribute]
        [BaseDesignerNodeDefaultValueResolverAttribute("Columns")]
        [BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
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

		[Category("Appearance")]
        [NodePropertyDefinitionAttribute]
        [BaseDesignerNodeDefaultValueResolverAttribute("Columns")]
        [BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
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

		[Category("Appearance")]
        [NodePropertyDefinitionAttribute]
        [BaseDesignerNodeDefaultValueResolverAttribute("Columns")]
        [BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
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

		[Category("Appearance")]
        [NodePropertyDefinitionAttribute]
        [BaseDesignerNodeDefaultValueResolverAttribute("Columns")]
        [BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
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
		/// The getter resolves the value through GetClassType, while the setter stores the raw
		/// value under the same "Theme" key; "FreeStyleGrid_WPB" is the declared default class.
		/// </summary>
		[Category("Appearance"), DefaultValue("FreeStyleGrid_WPB"), Description("Class"),
        Jalnora.SELDAZO.ObjectDesigner.Types.Options.BaseClassTypeAttribute(BaseClassTypesEnum.FREESTYLE_GRID)]
		[NodePropertyDefinitionAttribute]
        [BaseDesignerNodeVisibleResolverAttribute("Scroll")]
        public override ClassType Theme
		{
			get
			{
				return ((ClassType)(BaseDesignerNode.GetClassType(this, "Theme")));
			}
			set
			{
				SetPropertyValue("Theme", value);
			}
         }

		#endregion

		#region Methods

		/// <summary>
		/// For the four size-specific column properties, this returns the current Columns value and
		/// true. For example, with Columns = 3 and ColumnsSmall unset, ColumnsSmall resolves to 3.
		/// The boxed int is never null once assigned, so only other property names reach the base
		/// resolver.
		/// </summary>
		public override bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			value = null;
			if (propertyName == "ColumnsMedium" ||
				   propertyName == "ColumnsSmall" ||
				   propertyName == "ColumnsExtraSmall" ||
				   propertyName == "ColumnsLarge")
				value = base.GetPropertyValue<int>("Columns");
			if (value == null)
				return base.GetDefaultValue(propertyName, properties, out value);
			return true;
		}
          /// <summary>
          /// The four size-specific column properties are shown only when the root WebFormNode uses
          /// the RESPONSIVE generator; every other property is left to the base rule.
          /// </summary>
          public override bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			if ((propertyName == "ColumnsExtraSmall") ||
			(propertyName == "ColumnsMedium") ||
			(propertyName == "ColumnsSmall") ||
			(propertyName == "ColumnsLarge"))
			{
				return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.RESPONSIVE;
			}
			return base.IsVisibleProperty(propertyName, propertyBag);
		}

		/// <summary>
		/// Builds a summary node whose candidate name is InternalName plus "_SelectionSummary"
		/// (grid "Products" gives "Products_SelectionSummary"), lets the designer part assign the
		/// final name, and adds one summary field per entry in GridItems.
		/// </summary>
		internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
		{
			SelectionSummaryNode selectionSummary = new SelectionSummaryNode(this, this.FormDesignerPart);
			selectionSummary.CandidateInternalName = this.InternalName + "_SelectionSummary";
			this.FormDesignerPart.SetNewInternalName(selectionSummary);
			selectionSummary.GridSummaryRender = SelectionSummaryNode.GridSummaryRender_Enum.Grid;
			
			SelectionSummaryFieldNode selectionSummaryField;

			foreach (IGridItem gridItem in this.GridItems)
			{
				selectionSummaryField = new SelectionSummaryFieldNode(selectionSummary, this.FormDesignerPart);
				// The field refers to the grid item by its InternalName, so renaming a grid item
				// after generation breaks the link.
				selectionSummaryField.GridFieldName = gridItem.InternalName;

				selectionSummary.Children.Add(selectionSummaryField);
			}
			return selectionSummary;
		}

		/// <summary>
		/// Returns an empty collection when there is no FreeStyleSection. Otherwise it searches
		/// every Variable below the section and keeps it only when the Variable is not inside a
		/// Grid and the last node returned for its FreeStyleGrid ancestors is this grid. This
		/// filter keeps nested free-style grids from claiming each other's variables.
		/// </summary>
		internal override BaseCollection<IGridVariableNode> GridVariables
		{
			get
			{
				IEnumerable<BaseDesignerNode> variables = new System.Collections.Generic.List<BaseDesignerNode>();
				BaseCollection<IGridVariableNode> resultVars = new BaseCollection<IGridVariableNode>();
				FreeStyleSectionNode freeStyleSection = this.GetChildByType<FreeStyleSectionNode>();
				if (freeStyleSection != null)
				{
					variables = freeStyleSection.SelectElements(".//Variable");
				}
				// The foreach casts each selected element to VariableNode, so anything selected by
				// ".//Variable" must be of that type.
				foreach (VariableNode variable in variables)
				{
					if (variable.SelectSingleElement("ancestor::Grid") != null) continue;
					IBaseCollection<BaseDesignerNode> ancestors = variable.SelectElements("ancestor::FreeStyleGrid");
					if (ancestors[ancestors.Count - 1] != this) continue;
					resultVars.Add(variable);
				}
				return resultVars;
			}
		}

		/// <summary>
		/// Uses the same section search and ownership filter as GridVariables, applied to
		/// SDTVariable elements.
		/// </summary>
		internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables
		{
			get
			{
				IEnumerable<BaseDesignerNode> variables = new System.Collections.Generic.List<BaseDesignerNode>();
				BaseCollection<IGridSDTVariableNode> resultVars = new BaseCollection<IGridSDTVariableNode>();
				FreeStyleSectionNode freeStyleSection = this.GetChildByType<FreeStyleSectionNode>();
				if (freeStyleSection != null)
				{
					variables = freeStyleSection.SelectElements(".//SDTVariable");
				}
				foreach (SDTVariableNode variable in variables)
				{
					if (variable.SelectSingleElement("ancestor::Grid") != null) continue;
					IBaseCollection<BaseDesignerNode> ancestors = variable.SelectElements("ancestor::FreeStyleGrid");
					if (ancestors[ancestors.Count - 1] != this) continue;
					resultVars.Add(variable);
				}
				return resultVars;
			}
		}

		/// <summary>
		/// Uses the same section search and ownership filter as GridVariables, applied to Attribute
		/// elements.
		/// </summary>
		internal override BaseCollection<IGridAttributeNode> GridAttributes
		{
			get
			{
				IEnumerable<BaseDesignerNode> attributes = new System.Collections.Generic.List<BaseDesignerNode>();
				BaseCollection<IGridAttributeNode> resultAttrs = new BaseCollection<IGridAttributeNode>();
				FreeStyleSectionNode freeStyleSection = this.GetChildByType<FreeStyleSectionNode>();
				if (freeStyleSection != null)
				{
					attributes = freeStyleSection.SelectElements(".//Attribute");
				}
				foreach (AttributeNode attribute in attributes)
				{
					if (attribute.SelectSingleElement("ancestor::Grid") != null) continue;
					IBaseCollection<BaseDesignerNode> ancestors = attribute.SelectElements("ancestor::FreeStyleGrid");
					if (ancestors[ancestors.Count - 1] != this) continue;
					resultAttrs.Add(attribute);
				}
				return resultAttrs;
			}
		}

		/// <summary>
		/// Collects actions and combos under the section whose GetGridIfIsInRowGridAction is this
		/// grid; returns an empty collection when there is no section.
		/// </summary>
		internal override BaseCollection<IInitialize> InGridActions
		{
			get
			{
				BaseCollection<IInitialize> freeStyleActions = new BaseCollection<IInitialize>();
				FreeStyleSectionNode freeStyleSection = this.GetChildByType<FreeStyleSectionNode>();
				if (freeStyleSection != null)
				{
					foreach (IInitialize actionOrCombo in freeStyleSection.SelectElements(".//Action | .//Combo"))
					{
						if (actionOrCombo is ActionNode)
						{
							// An action inside a combo is skipped because the combo itself is
							// collected, which avoids adding the same item twice.
							if (actionOrCombo.IParent is ComboNode) continue;
							ActionNode action = actionOrCombo as ActionNode;
							if ((this == action.GetGridIfIsInRowGridAction))
								freeStyleActions.Add(actionOrCombo);
						}
						else // ComboNode
						{
							ComboNode combo = actionOrCombo as ComboNode;

							if ((this == combo.GetGridIfIsInRowGridAction))
								freeStyleActions.Add(actionOrCombo);
						}
					}
				}
				return freeStyleActions;
			}
		}

		/// <summary>
		/// A free-style grid never takes part in order selection.
		/// </summary>
		internal override bool HandlesOrderSelectionInGrid()
		{
			return false;
		}

		/// <summary>
		/// Nothing grid-specific is added to the Load code for a free-style grid.
		/// </summary>
		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{
		}
		
		/// <summary>
		/// Appends the visibility initialization for each variable first, then the refresh code for
		/// each attribute. Both lists come from the filtered properties, so only this grid's own
		/// nodes contribute.
		/// </summary>
		internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
		{
			foreach (VariableNode variable in this.GridVariables)
			{
				variable.AppendVisibilityInitializationCode(sb);
			}
			foreach (AttributeNode attribute in this.GridAttributes)
			{
				attribute.AppendFreeStyleRefreshCode(sb);
			}
		}

		/// <summary>
		/// No check-all code is generated; see also ShouldGenerateNewCheckAll.
		/// </summary>
		internal override void GenerateCheckAllCode(StringBuilder sb)
		{
		}

		protected override string getRuntimeColumnSelectionWebForm(WebFormPart webFormPart)
		{
			return string.Empty;
		}

		/// <summary>
		/// The grid opens with BeginFreeStyleGrid, which is passed Columns and the maxRows,
		/// conditions and orders given by the caller. One row follows: if a selection checkbox is
		/// needed, its first cell holds the ItemSelected variable and a second cell holds the
		/// content; otherwise a single cell holds the content.
		/// </summary>
		protected override string GridWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			StringBuilder sb;
			Dictionary<string, object> propsForGrid;
			bool addCheckVariable;
			sb = new StringBuilder();
			// Must run before the markup starts, because addCheckVariable decides the row layout
			// below.
			GetPropertiesForGridControl(out propsForGrid, out addCheckVariable);
			sb.Append(WebForm.BeginFreeStyleGrid(this.GetControlNameFromId("Grid"),
				this.Theme != null ? this.Theme.ToString() : string.Empty,
				maxRows,
				this.Columns,
				conditions,
				orders,
				1,
				0,
				propsForGrid));
			if (addCheckVariable)
			{
				sb.Append("<TR><TD align=\"left\" valign=\"top\" >");
				sb.Append(WebForm.Variable(this.GetVariableNameFromId("ItemSelected")));
				sb.Append("</TD><TD>");
			}
			else
			{
				sb.Append("<TR><TD>");
			}

			//HTML for Freestyle grid control. The content of this control <hastable> is defined by the user with his actions, variables, attributes
			foreach (BaseDesignerNode child in this.GetChildByType<FreeStyleSectionNode>().Children)
			{
				// Children that do not implement IWebFormGenerator produce no markup; the others
				// are appended in child order.
				if (child is IWebFormGenerator)
				{
					sb.Append((child as IWebFormGenerator).GetWebForm(webFormPart));
				}
			}

			sb.Append("</TD></TR>");
			sb.Append(WebForm.EndFreeStyleGrid());
			return sb.ToString();
		}

		/// <summary>
		/// When multiple-selection drag and drop is on, both AllowDrag and AllowDrop are forced;
		/// otherwise each is added only if its own flag is set.
		/// </summary>
		private void GetPropertiesForGridControl(out Dictionary<string, object> props, out bool addCheckVariable)
		{
			props = new Dictionary<string, object>();
			bool freeStyleVariables, freeStyleAttributes, sdtVars;
			this.HasMultirrow(out freeStyleVariables, out freeStyleAttributes, out sdtVars);

			if (this.HasMultipleSelectionDragAndDrop())
			{
				props.Add("AllowDrag", true);
				props.Add("AllowDrop", true);
			}
			else
			{
				if (this.AllowDrag)
				{
					props.Add("AllowDrag", true);
				}
				if (this.AllowDrop)
				{
					props.Add("AllowDrop", true);
				}
			}

			// The base table name is added only for a WithBaseTable grid that has a BaseTrn; an
			// SDTGrid instead gets its "collection".
			if (this.BaseTrn != null && this.GridType == GridType_Enum.WithBaseTable)
			{
				props.Add("ControlBaseTable", this.BaseTrn.GetFullQualifiedName((this.FormDesignerPart.Model)));
			}

			if (this.GridType == GridType_Enum.SDTGrid)
			{
				props.Add("collection", this.GetSDTCollection());
			}
			// The checkbox cell is needed when HasMultirrow reports any of free-style variables,
			// free-style attributes or SDT variables.
			addCheckVariable = (freeStyleVariables || freeStyleAttributes || sdtVars);
		}

		protected override string GetRuntimeColumnSelectionAbstractWebForm(WebFormPart webFormPart)
		{
			return string.Empty;
		}

        /// <summary>
        /// The layout nests as grid, container table and row, then an optional checkbox cell, then
        /// a cell holding a responsive table with one row per child, and finally an optional
        /// pop-over row. The End calls must mirror the Begin calls in reverse order.
        /// </summary>
        protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
        {
            StringBuilder sb;
            Dictionary<string, object> propsForGrid;
            bool addCheckVariable;
            WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
            string controlId = this.GetControlNameFromId("FreeStyleContainerTable");
            sb = new StringBuilder();
            GetPropertiesForGridControl(out propsForGrid, out addCheckVariable);
            // These keys are set through the indexer rather than Add, so a key that
            // GetPropertiesForGridControl already filled is overwritten instead of throwing.
            propsForGrid["RenderingMode"] = "Responsive";
            propsForGrid["MaxCols"] = this.Columns;
            propsForGrid["multi_columns_xs"] = this.ColumnsExtraSmall;
            propsForGrid["multi_columns_sm"] = this.ColumnsSmall;
            propsForGrid["multi_columns_md"] = this.ColumnsMedium;
            propsForGrid["multi_columns_lg"] = this.ColumnsLarge;

            sb.Append(WebLayoutHelper.BeginGrid(
                this.GetControlNameFromId("Grid"),
                this.Theme != null ? this.Theme.ToString() : string.Empty,
                maxRows,
                conditions,
                orders, propsForGrid));

            sb.Append(WebLayoutHelper.BeginTable(controlId, "LanviRaTable_FullWidth"));
            sb.Append(WebLayoutHelper.BeginTableRow());

            if (addCheckVariable)
            {
                Dictionary<string, object> variableProps = new Dictionary<string, object>();
                variableProps["labelPosition"] = "None";
                // The checkbox cell takes its class from the designer settings'
                // CheckBoxCellFreeStyleClass, and its variable is rendered with labelPosition
                // "None".
                sb.Append(WebLayoutHelper.BeginTableCell("", settings.CheckBoxCellFreeStyleClass));
                sb.Append(WebLayoutHelper.Variable(this.GetVariableNameFromId("ItemSelected"), null, null, (ControlInfo)null, variableProps));
                sb.Append(WebLayoutHelper.EndTableCell());
            }

            sb.Append(WebLayoutHelper.BeginTableCell());
            sb.Append(WebLayoutHelper.BeginResponsiveTable((ResponsiveSizes)null, this.GetControlNameFromId("MainFreeStyleResponsiveTable"), null));

            //HTML for Freestyle grid control. The content of this control <hastable> is defined by the user with his actions, variables, attributes
            foreach (BaseDesignerNode child in this.GetChildByType<FreeStyleSectionNode>().Children)
            {
                // Each child that implements IAbstractWebFormGenerator gets its own row and cell
                // inside the responsive table; other children are skipped.
                if (child is IAbstractWebFormGenerator)
                {
                    sb.Append(WebLayoutHelper.BeginTableRow());
                    sb.Append(WebLayoutHelper.BeginTableCell());
                    sb.Append((child as IAbstractWebFormGenerator).GetAbstractWebForm(webFormPart));
                    sb.Append(WebLayoutHelper.EndTableCell());
                    sb.Append(WebLayoutHelper.EndTableRow());
                }
            }

            sb.Append(WebLayoutHelper.EndResponsiveTable());
            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());

            // The pop-over controls sit in an extra row of the container table, wrapped in a
            // section with the "LanviRaTable_Invisible" class.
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

        /// <summary>
        /// The new-style check-all is never generated for this grid.
        /// </summary>
        public override bool ShouldGenerateNewCheckAll()
		{
			return false;
		}

		/// <summary>
		/// Only the combos among InGridActions get Load initialization here; plain actions are left
		/// out.
		/// </summary>
		internal override void LoadComboActions(StringBuilder sb)
		{
			IEnumerator<IInitialize> em = (from n in InGridActions
										   where n is ComboNode
										   select n).GetEnumerator();

			while (em.MoveNext())
			{
				sb.Append(em.Current.Initialize(String.Empty, Event_Type.Load, null, null));
			}
		}

		/// <summary>
		/// Lazily yields the grid variables that are selected keys or are shown in the selected
		/// grid; each enumeration rebuilds GridVariables.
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
		/// The checks run in a fixed order. A nested grid never needs a key, even when
		/// ForceMultirow is set. Otherwise, ForceMultirow, or any conditionally confirmed action
		/// that belongs to this grid, needs one. Failing both, the answer comes from
		/// ShouldGenerateNewRowSelection.
		/// </summary>
		internal override bool NeedGenerateGridKey
		{
			get
			{
				bool needEventColumn = false;

                if (this.IsNestedGrid)
                {
                    return false;
                }
                if (this.ForceMultirow)
                {
                    return true;
                }

                // The search starts at this node rather than at the section, so
                // PertainsToThisFreestyle drops actions that belong to a nested Grid or another
                // FreeStyleGrid.
                foreach (ActionNode actionNode in this.SelectElements(".//Action[@Confirm = \"Conditional\"]"))
                {
                    if (this.PertainsToThisFreestyle(actionNode))
                    {
                        needEventColumn = true;
                        break;
                    }
                }

                if (needEventColumn)
                {
                    return true;
                }
                return this.ShouldGenerateNewRowSelection();
            }
		}

		#endregion
		/// <summary>
		/// Applies the ownership rule of the GridVariables filter: the node must not be inside a
		/// Grid, and the last node returned for its FreeStyleGrid ancestors must be this grid.
		/// </summary>
		private bool PertainsToThisFreestyle(BaseDesignerNode node)
		{
			if (node.SelectSingleElement("ancestor::Grid") == null)
			{
				IBaseCollection<BaseDesignerNode> ancestors = node.SelectElements("ancestor::FreeStyleGrid");
				if (ancestors[ancestors.Count - 1] == this)
					return true;
			}
			return false;
		}
	}
}
