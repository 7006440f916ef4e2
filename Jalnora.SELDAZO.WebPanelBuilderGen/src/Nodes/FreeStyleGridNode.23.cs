/*
 * Builds a free-style grid node for a web panel designer and turns its FreeStyleSectionNode child
 * into generated web form markup and event code. The variable, SDT variable, attribute and in-row
 * action collections come from XPath-style searches under that section. Each search keeps only the
 * nodes that belong to this grid and not to a nested Grid or FreeStyleGrid. GridWebForm and
 * GetGridAbstractWebForm produce a classic table layout and a responsive layout. Both share
 * GetPropertiesForGridControl for drag-and-drop, base table, SDT collection and row-selection
 * settings. Several base hooks return false, null or empty, so this grid emits no standard-actions
 * subroutine, check-all code or runtime column selection.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Text;
using Artech.Common.Collections;
using Artech.Common.Framework.Property;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.WebPanel;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Design;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;

using ControlInfo = Artech.Genexus.Common.Helpers.ControlInfo;
using WebStringHelper = Artech.Genexus.Common.Helpers.WebStringHelper;
using WebForm = Artech.Genexus.Common.Helpers.WebForm;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Patterns.ConditionalVisibility;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Menus;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.GridNodes;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Artech.Common.Collections.Dynamics;
#endregion

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The element name FreeStyleGrid given here is the same string that the
	/// ancestor::FreeStyleGrid queries below compare against.
	/// </summary>
	[
		NodeDefinition("FreeStyleGrid", false, "LanviRa.Resources.Icons, FreeStyleGrid", typeof (Icons), InternalNameVisible = true,
			InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)
	]
	public class FreeStyleGridNode : BaseGridNode, INodeGetDefaultValue, INodeIsVisibleProperty
	{
		public FreeStyleGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart)
		{
		}

        /// <summary>
        /// Actions are taken from the first ActionsNode child of the grid itself, not from the
        /// section.
        /// </summary>
        public override ActionsNode IWebFormActionsContainer
        {
            get
            {
                return GetChildByType<ActionsNode>();
            }
        }

        /// <summary>
        /// Solo cuando explicitamente sea solicitado, el concrete obj desde el target lo indicará (si solo se llama al RefreshControls y no se pic el 'checkall', no se genera)
        /// </summary>
        /// <returns></returns>
        public override bool GenerateStandardActionsSubroutine()
        {
            // Returning false keeps the standard actions subroutine out of this grid's generated
            // code, which matches StandardActionSubroutineCode returning null.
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
				// Falls back to the base caption only when InternalName is null or empty; a grid
				// named "Orders" shows "Orders".
				return string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName;
			}
		}

		[
			NodePropertyDefinition,
			Category("Appearance"),
			Description("Class"),
			DefaultValue("FreeStyleGrid_WPB"),
			BaseClassType(BaseClassTypesEnum.Free),
			BaseDesignerNodeVisibleResolver("Scroll")
		]
		public override ClassType Theme
		{
			get
			{
                // Getter and setter both go through the "Theme" property key, so renaming one side
                // without the other would lose the stored class.
                return BaseDesignerNode.GetClassType(this, "Theme");
			}
			set
			{
				((Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode)this).SetPropertyValue("Theme", value);
			}
		}

		/// <summary>
		/// Verifies if the <paramref name="propertyName"/> has a default value and returns it on the value out variable.
		/// </summary>
		/// <param name="propertyName">the name of the property to test for default value.</param>
		/// <param name="properties">a collection of property values, to be used as a context to obtain the default value, if it depends from other property values.</param>
		/// <param name="value">the default value of the property that was tested. Null if the method returns false.</param>
		/// <returns>true, if there is a default value, false otherwise.</returns>
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// No free-style specific defaults are added; every property's default is decided by
			// the base grid node.
			return base.GetDefaultValue(propertyName, properties, out value);
		}

        public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            return base.IsVisibleProperty(propertyName, propertyBag);
        }

        public override IContentPageProperties GetContentPageProperties()
        {
            // Content page properties come from the FreeStyleSectionNode child, the same node that
            // supplies columns and contents for the markup below.
            return ((Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode)this).GetChildByType<FreeStyleSectionNode>();
        }

		internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
		{
			SelectionSummaryNode summaryNode = new SelectionSummaryNode(this, (FormDesignerPart) this.FormDesignerPart);
			// For a grid named "Orders" the candidate name is "Orders_SelectionSummary";
			// SetNewInternalName is then given the node to assign its actual name.
			summaryNode.CandidateInternalName = InternalName + "_SelectionSummary";
			FormDesignerPart.SetNewInternalName(summaryNode);
			summaryNode.GridSummaryRender = SelectionSummaryNode.GridSummaryRender_Enum.Grid;

			// One summary field is added per grid item, in GridItems order, each pointing back to
			// the item by its internal name.
			foreach (IGridItem item in GridItems)
			{
				SelectionSummaryFieldNode fieldNum = new SelectionSummaryFieldNode(summaryNode, (FormDesignerPart) this.FormDesignerPart)
				{
					GridFieldName = item.InternalName
				};

				summaryNode.Children.Add(fieldNum);
			}
			return summaryNode;
		}

        #region COPADOS DEL GRID

        internal override BaseCollection<IGridVariableNode> GridVariables
		{
			get
			{
				// Starting from an empty list means a grid with no section returns an empty
				// collection instead of failing in the loop.
				IEnumerable<BaseDesignerNode> nodes = new List<BaseDesignerNode>();
				BaseCollection<IGridVariableNode> variablesInThisGrid = new BaseCollection<IGridVariableNode>();
                FreeStyleSectionNode sectionChild = GetChildByType<FreeStyleSectionNode>();
                if (sectionChild != null)
                    nodes = sectionChild.SelectElements(".//Variable");
				// Each ".//Variable" match is cast to VariableNode; the search reaches every
				// depth, including inside nested grids, so the test below must filter. The casts
				// to object force a reference comparison, so any == operator defined on the node
				// types is not used. Any Grid ancestor excludes the variable outright.
				foreach (VariableNode node in nodes)
				{
                    //Este if tiene que estar para resolver correctamente el caso en que haya un freestyle dentro de otro freestyle.
                    //De lo contrario los atributos de ambos quedan vinculados al freestyle más interno. Esto en 13h2 causaba problemas.
                    if (node.SelectSingleElement("ancestor::Grid") == null && (object)node.SelectElements("ancestor::FreeStyleGrid").Last() == (object)this)
						variablesInThisGrid.Add(node);
				}
				return variablesInThisGrid;
			}
		}

		/// <summary>
		/// Same selection and ownership test as GridVariables, applied to SDTVariable elements.
		/// </summary>
		internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables
		{
			get
			{
				IEnumerable<BaseDesignerNode> nodes = new List<BaseDesignerNode>();
				BaseCollection<IGridSDTVariableNode> variablesInThisGrid = new BaseCollection<IGridSDTVariableNode>();
                FreeStyleSectionNode sectionChild = GetChildByType<FreeStyleSectionNode>();
                if (sectionChild != null)
                    nodes = sectionChild.SelectElements(".//SDTVariable");
				foreach (SDTVariableNode node in nodes)
				{
                    //Este if tiene que estar para resolver correctamente el caso en que haya un freestyle dentro de otro freestyle.
                    //De lo contrario los atributos de ambos quedan vinculados al freestyle más interno. Esto en 13h2 causaba problemas.
                    if (node.SelectSingleElement("ancestor::Grid") == null && (object)node.SelectElements("ancestor::FreeStyleGrid").Last() == (object)this)
						variablesInThisGrid.Add(node);
				}
				return variablesInThisGrid;
			}
		}

		/// <summary>
		/// Same selection and ownership test as GridVariables, applied to Attribute elements.
		/// </summary>
		internal override BaseCollection<IGridAttributeNode> GridAttributes
		{
			get
			{
				IEnumerable<BaseDesignerNode> nodes = new List<BaseDesignerNode>();
				BaseCollection<IGridAttributeNode> variablesInThisGrid = new BaseCollection<IGridAttributeNode>();
                FreeStyleSectionNode sectionChild = GetChildByType<FreeStyleSectionNode>();
                if (sectionChild != null)
                    nodes = sectionChild.SelectElements(".//Attribute");
                foreach (AttributeNode node in nodes)
				{
                    //Este if tiene que estar para resolver correctamente el caso en que haya un freestyle dentro de otro freestyle.
                    //De lo contrario los atributos de ambos quedan vinculados al freestyle más interno. Esto en 13h2 causaba problemas.
                    if (node.SelectSingleElement("ancestor::Grid") == null && (object)node.SelectElements("ancestor::FreeStyleGrid").Last() == (object)this)
						variablesInThisGrid.Add(node);
				}
				return variablesInThisGrid;
			}
		}

		internal override BaseCollection<IInitialize> InGridActions
		{
			get
			{
				var actions = new BaseCollection<IInitialize>();
                FreeStyleSectionNode sectionChild = GetChildByType<FreeStyleSectionNode>();
                if (sectionChild != null)
				{
                    // The union path returns both Action and ActionGroup nodes, each handled as
                    // IInitialize; an element that is not an ActionNode is treated as an
                    // ActionGroupNode.
                    foreach (IInitialize initNode in sectionChild.SelectElements(".//Action | .//ActionGroup"))
					{
						var action = initNode as ActionNode;
						if (action != null)
						{
							if (initNode.IParent is ActionGroupNode)
								continue; //acciones dentro de un actiongroupnode, se va a ocupar el actiongroupnode.
							
							// An action is kept only when the grid its row action resolves to is
							// this node, so actions of nested grids or outside row scope are left
							// out.
							if (this == action.GetGridIfIsInRowGridAction)
								actions.Add(initNode);
						}
						else
						{
							var actionGroup = initNode as ActionGroupNode;
							if (this == actionGroup.GetGridIfIsInRowGridAction)
								actions.Add(initNode);
						}
					}
                }
				return actions;
			}
		}

		/// <summary>
		/// Indicates if the node takes care of setting the order and selection variables for the grid.
		/// </summary>
		/// <returns></returns>
		internal override bool HandlesOrderSelectionInGrid()
		{
			return false;
		}
        #endregion

		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{
		}

		internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
		{
			// Variable visibility initialization is appended before attribute refresh code, both
			// in collection order.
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
		/// Produces nothing; with ShouldGenerateNewCheckAll also returning false, this node
		/// contributes no check-all code of either kind.
		/// </summary>
		internal override void GenerateDeprecatedCheckAllCode(StringBuilder sb)
		{
		}

		/// <summary>
		/// The free-style grid offers no runtime column selection, so its form fragment is empty
		/// here and in the abstract form.
		/// </summary>
		protected override string getRuntimeColumnSelectionWebForm(WebFormPart webFormPart)
		{
			return string.Empty;
		}

		protected override string GridWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			StringBuilder sb = new StringBuilder();
			Dictionary<string, object> gridProps;
			bool addCheckVariable;
			// Requires a FreeStyleSectionNode child, since section.Columns is read without a null
			// check.
			GetPropertiesForGridControl(out gridProps, out addCheckVariable);

			FreeStyleSectionNode section = base.GetChildByType<FreeStyleSectionNode>();
			sb.Append(WebForm.BeginFreeStyleGrid(GetControlNameFromId("Grid"), (Theme == null) ? string.Empty : Theme.ToString(), maxRows, section.Columns, conditions, orders, 1, 0, gridProps));

			// With row selection on, the ItemSelected checkbox gets its own left, top-aligned cell
			// and the contents open a second cell; otherwise the contents open the row's only
			// cell. Either way, one closing cell and row follow the children.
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

			// All section children that can render a web form are concatenated into that single
			// cell; other children are skipped.
			foreach (BaseDesignerNode node in base.GetChildByType<FreeStyleSectionNode>().Children)
			{
				if (node is IWebFormGenerator)
				{
					sb.Append(((IWebFormGenerator) node).GetWebForm(webFormPart));
				}
			}
			sb.Append("</TD></TR>");

			sb.Append(WebForm.EndFreeStyleGrid());
			return sb.ToString();
		}

		private void GetPropertiesForGridControl(out Dictionary<string, object> props, out bool addCheckVariable)
		{
			props = new Dictionary<string, object>();
			// Multiple-selection drag and drop forces both flags on; otherwise each follows its
			// own property, e.g. AllowDrag true and AllowDrop false yields only "AllowDrag".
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

			// The base table entry is added only for a grid with a base table and a base
			// transaction set; an SDT grid gets its collection instead.
			if (BaseTrn != null && GridType == BaseGridNode.GridType_Enum.WithBaseTable)
				props.Add("ControlBaseTable", BaseTrn.GetFullQualifiedName(FormDesignerPart.Model));

			if (GridType == BaseGridNode.GridType_Enum.SDTGrid)
				props.Add("collection", GetSDTCollection());

			addCheckVariable = ShouldIncludeRowSelection();
		}

		protected override string GetRuntimeColumnSelectionAbstractWebForm(WebFormPart webFormPart)
		{
			return string.Empty;
		}

		protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			StringBuilder output = new StringBuilder();
			Dictionary<string, object> responsiveProperties;
			bool addCheckVariable;
			GetPropertiesForGridControl(out responsiveProperties, out addCheckVariable);

			FreeStyleSectionNode section = this.GetChildByType<FreeStyleSectionNode>();

			// The indexer sets or replaces keys, so these entries coexist with those from
			// GetPropertiesForGridControl without the duplicate-key exception that Add would
			// raise.
			responsiveProperties["RenderingMode"] = "Responsive";
            responsiveProperties["MaxCols"] = section.Columns;
			responsiveProperties["multi_columns_xs"] = section.ColumnsExtraSmall;
			responsiveProperties["multi_columns_sm"] = section.ColumnsSmall;
			responsiveProperties["multi_columns_md"] = section.ColumnsMedium;
            responsiveProperties["multi_columns_lg"] = section.ColumnsLarge;

			// Paging entries go into the same dictionary and must be added before BeginGrid
			// receives it.
			ContentPagePropertiesBasicFunctions.AddPagingModeProperties(this, responsiveProperties);

			output.Append(WebLayoutHelper.BeginGrid(this.GetControlNameFromId("Grid"),
				(this.Theme == null) ? string.Empty : this.Theme.ToString(), maxRows, conditions, orders, responsiveProperties));

			// Layout nests grid, then a full-width container table, then one row with an optional
			// checkbox cell and a content cell.
			output.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId("FreeStyleContainerTable"), "LanviRaTable_FullWidth"));
			output.Append(WebLayoutHelper.BeginTableRow());

			if (addCheckVariable)
			{
				var settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
				var props = new Dictionary<string, object>();
				// The checkbox is placed with no label, and its cell class comes from the designer
				// settings.
				props["labelPosition"] = "None";

				output.Append(WebLayoutHelper.BeginTableCell("", settings.CheckBoxCellFreeStyleClass));
				output.Append(WebLayoutHelper.Variable(this.GetVariableNameFromId("ItemSelected"), null, null, null, props));
				output.Append(WebLayoutHelper.EndTableCell());
			}

			output.Append(WebLayoutHelper.BeginTableCell());
			output.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("MainFreeStyleResponsiveTable"), null));

			// Unlike the classic form, each child rendering an abstract form gets its own row and
			// cell in the responsive table.
			foreach (BaseDesignerNode node in section.Children)
			{
				if (node is IAbstractWebFormGenerator)
				{
					output.Append(WebLayoutHelper.BeginTableRow());
					output.Append(WebLayoutHelper.BeginTableCell());
					output.Append(((IAbstractWebFormGenerator)node).GetAbstractWebForm(webFormPart));
					output.Append(WebLayoutHelper.EndTableCell());
					output.Append(WebLayoutHelper.EndTableRow());
				}
			}

			output.Append(WebLayoutHelper.EndResponsiveTable());
			output.Append(WebLayoutHelper.EndTableCell());
			output.Append(WebLayoutHelper.EndTableRow());

			// Pop-over controls, when required, are added as a further row inside an invisible
			// section in the container table.
			if (PopOverHelper.ShouldGeneratePopOverControls(this))
			{
				output.Append(WebLayoutHelper.BeginTableRow());
				output.Append(WebLayoutHelper.BeginTableCell("", ""));
				output.AppendLine(WebLayoutHelper.BeginSection("PopOverControlsContainer", "LanviRaTable_Invisible"));
				output.Append(PopOverHelper.GetAbstractPopOverControls(this, this.FormDesignerPart.Model));
				output.AppendLine(WebLayoutHelper.EndSection());
				output.Append(WebLayoutHelper.EndTableCell());
				output.Append(WebLayoutHelper.EndTableRow());
			}

			// Closing tags follow the reverse order of opening: the container table, then the
			// grid.
			output.Append(WebLayoutHelper.EndTable());
			output.Append(WebLayoutHelper.EndGrid());
			return output.ToString();
		}

		public override bool ShouldGenerateNewCheckAll()
		{
			return false;
		}

		internal override void LoadComboActions(StringBuilder sb)
		{
			// Only action groups get load-time initialization, each with an empty prefix and the
			// Load event, appended in order.
			foreach (IInitialize node in InGridActions.Where(n => n is ActionGroupNode))
			{
				sb.Append(node.Initialize(string.Empty, Event_Type.Load, null, null));
			}
		}

		/// <summary>
		/// Runs lazily: GridVariables is read on enumeration and yields variables that are selected
		/// keys or shown in the selected grid.
		/// </summary>
		internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
		{
			foreach (IGridVariableNode variableNode in GridVariables)
			{
				if (variableNode.IsSelectedKey() || variableNode.ShouldShowInSelectedGrid())
					yield return variableNode;
			}
		}

		/// <summary>
		/// Decision order: a nested grid never needs a key; ForceMultirow forces one; next, any
		/// conditionally confirmed action owned by this grid; last, new row selection. A
		/// conditional action sitting only in a nested free-style grid is skipped and the row
		/// selection check decides.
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

				bool needKey = false;

				// The search starts at the grid node, not the section, so conditional actions
				// under any child are considered; the loop stops at the first owned one.
				foreach (ActionNode action in base.SelectElements(".//Action[@Confirm = \"Conditional\"]"))
				{
					if (!PertainsToThisFreestyle(action))
						continue;

					needKey = true;
					break;
				}

				if (needKey)
					return true;

				return ShouldGenerateNewRowSelection();
			}
		}

		/// <summary>
		/// Same ownership test as the collection getters repeat inline; keeping them identical
		/// keeps the grid key and collections covering the same nodes.
		/// </summary>
		private bool PertainsToThisFreestyle(BaseDesignerNode node)
		{
			//Este if tiene que estar para resolver correctamente el caso en que haya un freestyle dentro de otro freestyle.
			//De lo contrario los atributos de ambos quedan vinculados al freestyle más interno. Esto en 13h2 causaba problemas.
			return (node.SelectSingleElement("ancestor::Grid") == null && (object)node.SelectElements("ancestor::FreeStyleGrid").Last() == (object)this);
		}
	}
}
