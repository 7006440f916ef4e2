/*
 * Designer node for a free-style grid, whose rows are laid out by the children of one
 * FreeStyleSectionNode instead of by columns. The grid-item collections search that section for
 * variables, SDT variables, attributes and in-row actions. They keep only items that sit inside no
 * Grid and whose last FreeStyleGrid ancestor is this node, and the base grid's load, refresh and
 * key code consumes them. GridWebForm and GetGridAbstractWebForm render table-based and responsive
 * markup. Both rely on GetPropertiesForGridControl for control properties and for whether a
 * row-selection checkbox is added. Several base hooks return false, null or empty here.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Common.Properties;
using Jalnora.Common.Objects;
using Jalnora.Common.Collections;
using Jalnora.Elderen.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common;
using Jalnora.Elderen.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.Elderen.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.LayoutGeneration;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Elderen.Common.CustomTypes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Grid node whose caption is taken from InternalName when one is set, falling back to the
	/// BaseGridNode caption otherwise.
	/// </summary>
	[NodeDefinition("FreeStyleGrid", false, "LanviRa.Resources.Icons, FreeStyleGrid", typeof(LanviRa.Resources.Icons), InternalNameVisible=true, InternalNameDescription="Name", CaptionProperties= "InternalName", ManagesChildrenSet = true)]
	public class FreeStyleGridNode : BaseGridNode, INodeGetDefaultValue, INodeIsVisibleProperty
	{
		public FreeStyleGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart):base(parent, formDesignerPart){}

		/// <summary>
		/// Returns the ActionsNode child; it can be null when no such child exists, as the section
		/// lookups below also allow.
		/// </summary>
		public override ActionsNode IWebFormActionsContainer 
		{ 
            get { return GetChildByType<ActionsNode>();}
		}
		/// <summary>
		/// Returning false means no standard actions subroutine is generated, so
		/// StandardActionSubroutineCode below has nothing to supply.
		/// </summary>
		public override bool GenerateStandardActionsSubroutine() { 
            return false;
		}
		public override string StandardActionSubroutineCode() { 
            return null;
		}

		public override string InternalCaption
		{
			get
			{
				// A null or empty InternalName falls back to the base caption rather than showing
				// a blank one.
				if (string.IsNullOrEmpty(InternalName))
				{
					return base.InternalCaption;
				}
				return InternalName;
			}
		}


		/// <summary>
		/// The value is stored under the "Theme" property key and read back through GetClassType; a
		/// missing value defaults to "FreeStyleGrid_WPB".
		/// </summary>
		[NodePropertyDefinition]
		[BaseClassType(BaseClassTypesEnum.FreeStyleGridList | BaseClassTypesEnum.FreeStyleGrid)]
		[BaseDesignerNodeVisibleResolver("Scroll")]
		[DefaultValue("FreeStyleGrid_WPB")]
		[Category("Appearance")]
		[Description("Class")]
		public override ClassType Theme { get { return (ClassType)GetClassType(this, "Theme");} set { SetPropertyValue("Theme", value);} }
		/// <summary>
		/// Only delegates to the base implementation.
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
		/// Content page settings such as columns and paging live on the FreeStyleSectionNode child;
		/// null is returned when there is none.
		/// </summary>
		public override IContentPageProperties GetContentPageProperties()
		{
			return GetChildByType<FreeStyleSectionNode>();
		}

		/// <summary>
		/// Builds a grid-rendered selection summary with one field per grid item, each field
		/// pointing at the item by InternalName. For a grid named "Orders" the candidate name is
		/// "Orders_SelectionSummary", which SetNewInternalName then settles.
		/// </summary>
		internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
		{
			SelectionSummaryNode sns = new SelectionSummaryNode(this, FormDesignerPart);
			sns.CandidateInternalName = InternalName + "_SelectionSummary";
			FormDesignerPart.SetNewInternalName(sns);
			sns.GridSummaryRender = SelectionSummaryNode.GridSummaryRender_Enum.Grid;
			foreach (IGridItem item in GridItems)
			{
				var fld = new SelectionSummaryFieldNode(sns, FormDesignerPart);
				fld.GridFieldName = item.InternalName;
				sns.Children.Add(fld);
			}
			return sns;
		}

		/// <summary>
		/// Variables found anywhere under the section, minus those inside a nested Grid and those
		/// whose last FreeStyleGrid ancestor is another free-style grid. Last() cannot run empty
		/// here because every match lies under this node. The collection is rebuilt on every read.
		/// </summary>
		internal override BaseCollection<IGridVariableNode> GridVariables
		{
			get
			{
				IEnumerable<BaseDesignerNode> allVariables = new List<BaseDesignerNode>();
				BaseCollection<IGridVariableNode> pavs = new BaseCollection<IGridVariableNode>();
				FreeStyleSectionNode fssn = GetChildByType<FreeStyleSectionNode>();
				if (fssn != null)
				{
					allVariables = fssn.SelectElements(".//Variable");
				}

				foreach (VariableNode variableNode in allVariables)
				{
					if (variableNode.SelectSingleElement("ancestor::Grid") == null)
					{
						BaseDesignerNode lastFsParent = variableNode.SelectElements("ancestor::FreeStyleGrid").Last();
						if(lastFsParent == this)
						{
							pavs.Add(variableNode);
						}
					}
				}
				return pavs;
			}
		}
		/// <summary>
		/// Same filter as GridVariables, applied to SDTVariable elements.
		/// </summary>
		internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables
		{
			get{
				IEnumerable<BaseDesignerNode> allVariables = new List<BaseDesignerNode>();
				BaseCollection<IGridSDTVariableNode> pavs = new BaseCollection<IGridSDTVariableNode>();
				FreeStyleSectionNode fssn = GetChildByType<FreeStyleSectionNode>();
				if (fssn != null)
				{
					allVariables = fssn.SelectElements(".//SDTVariable");
				}

				foreach (SDTVariableNode variableNode in allVariables)
				{
					if (variableNode.SelectSingleElement("ancestor::Grid") == null)
					{
						BaseDesignerNode lastFsParent = variableNode.SelectElements("ancestor::FreeStyleGrid").Last();
						if(lastFsParent == this)
						{
							pavs.Add(variableNode);
						}
					}
				}
				return pavs;
			}
		}
		/// <summary>
		/// Same filter as GridVariables, applied to Attribute elements.
		/// </summary>
		internal override BaseCollection<IGridAttributeNode> GridAttributes
        {
            get {
				IEnumerable<BaseDesignerNode> allAttributes = new List<BaseDesignerNode>();
				BaseCollection<IGridAttributeNode> pavs = new BaseCollection<IGridAttributeNode>();
				FreeStyleSectionNode fssn = GetChildByType<FreeStyleSectionNode>();
				if (fssn != null)
				{
					allAttributes = fssn.SelectElements(".//Attribute");
				}

				foreach (AttributeNode attrNode in allAttributes)
				{
					if (attrNode.SelectSingleElement("ancestor::Grid") == null)
					{
						BaseDesignerNode lastFsParent = attrNode.SelectElements("ancestor::FreeStyleGrid").Last();
						if(lastFsParent == this)
						{
							pavs.Add(attrNode);
						}
					}
				}
				return pavs;
			}
		}

		/// <summary>
		/// Collects ActionGroups, plus Actions not directly inside an ActionGroup, whose
		/// GetGridIfIsInRowGridAction is this grid. Grouped actions are reached through their
		/// group.
		/// </summary>
		internal override BaseCollection<IInitialize> InGridActions
		{
			get {
				BaseCollection<IInitialize> pavs = new BaseCollection<IInitialize>();
				FreeStyleSectionNode fssn = GetChildByType<FreeStyleSectionNode>();
				if (fssn != null)
				{
					foreach (IInitialize node in fssn.SelectElements(".//Action | .//ActionGroup"))
					{
						if (node is ActionNode)
						{
							if (!(node.IParent is ActionGroupNode))
							{
								ActionNode aux = node as ActionNode;
								if (this == aux.GetGridIfIsInRowGridAction)
									pavs.Add(node);
							}
						}
						else
						{
							ActionGroupNode aux = node as ActionGroupNode;
							if (this == aux.GetGridIfIsInRowGridAction)
								pavs.Add(node);
						}
					}
				}
				return pavs;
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
        /// On refresh, each grid variable emits its visibility initialization code and each grid
        /// attribute emits its free-style refresh code. The casts assume the collections hold only
        /// VariableNode and AttributeNode, which the filters above produce.
        /// </summary>
        internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
        {
			foreach (IGridVariableNode variable in GridVariables)
			{
				((VariableNode)variable).AppendVisibilityInitializationCode(sb);
			}
			foreach (IGridAttributeNode attr in GridAttributes)
			{
				((AttributeNode)attr).AppendFreeStyleRefreshCode(sb);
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
		/// Emits the grid as one table row between BeginFreeStyleGrid and EndFreeStyleGrid. With
		/// row selection, a left/top-aligned cell holds the ItemSelected checkbox and a second cell
		/// holds the section children. Otherwise a single cell holds them. The section node is
		/// dereferenced without a null check, so this requires a FreeStyleSectionNode child.
		/// </summary>
		protected override string GridWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			StringBuilder sb = new StringBuilder();
			Dictionary<string, object> txt_props;
			bool addCheckVariable;
			GetPropertiesForGridControl(out txt_props, out addCheckVariable);
			FreeStyleSectionNode freeStyleSectionNode = GetChildByType<FreeStyleSectionNode>();
			sb.Append(Jalnora.Elderen.Common.Helpers.WebForm.BeginFreeStyleGrid(this.GetControlNameFromId("Grid"), Theme != null ? Theme.ToString() : string.Empty, maxRows, freeStyleSectionNode.Columns, conditions, orders, 1, 0, txt_props));
			if (addCheckVariable)
			{
				sb.Append("<TR><TD align=\"left\" valign=\"top\" >");
				sb.Append(Jalnora.Elderen.Common.Helpers.WebForm.Variable(GetVariableNameFromId("ItemSelected")));
				sb.Append("</TD><TD>");
				// Only children implementing IWebFormGenerator produce markup; the rest are
				// skipped silently.
				foreach (BaseDesignerNode child in GetChildByType<FreeStyleSectionNode>().Children)
				{
					if (child is IWebFormGenerator)
					{
						sb.Append(((IWebFormGenerator)child).GetWebForm(webFormPart));
					}
				}
				sb.Append("</TD></TR>");
			}
			else
			{
				sb.Append("<TR><TD>");
				foreach (BaseDesignerNode child in GetChildByType<FreeStyleSectionNode>().Children)
				{
					if (child is IWebFormGenerator)
					{
						sb.Append(((IWebFormGenerator)child).GetWebForm(webFormPart));
					}
				}
				sb.Append("</TD></TR>");
			}
			sb.Append(Jalnora.Elderen.Common.Helpers.WebForm.EndFreeStyleGrid());
			return sb.ToString();
		}

		/// <summary>
		/// Multiple-selection drag-and-drop forces both AllowDrag and AllowDrop; otherwise each is
		/// added only when its own flag is set. ControlBaseTable is added only for a WithBaseTable
		/// grid with a BaseTrn, and collection only for an SDTGrid. Each key is added at most once
		/// per path, so Dictionary.Add never meets a duplicate.
		/// </summary>
		private void GetPropertiesForGridControl(out Dictionary<string, object> props, out bool addCheckVariable)
		{
			props = new Dictionary<string, object>();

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

			if (BaseTrn != null && GridType == GridType_Enum.WithBaseTable)
			{
				props.Add("ControlBaseTable", BaseTrn.GetFullQualifiedName(FormDesignerPart.Model));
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

		protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			StringBuilder sb = new StringBuilder();
			Dictionary<string, object> sectionProperties;
			bool addCheckVariable;
			GetPropertiesForGridControl(out sectionProperties, out addCheckVariable);
			FreeStyleSectionNode freeStyleSectionNode = GetChildByType<FreeStyleSectionNode>();

			// The indexer is used so these responsive-only settings can be set alongside the keys
			// GetPropertiesForGridControl added. The four breakpoint column counts come from the
			// section.
			sectionProperties["RenderingMode"] = "Responsive";
			sectionProperties["MaxCols"] = freeStyleSectionNode.Columns;
			sectionProperties["multi_columns_xs"] = freeStyleSectionNode.ColumnsExtraSmall;
			sectionProperties["multi_columns_sm"] = freeStyleSectionNode.ColumnsSmall;
			sectionProperties["multi_columns_md"] = freeStyleSectionNode.ColumnsMedium;
			sectionProperties["multi_columns_lg"] = freeStyleSectionNode.ColumnsLarge;
			ContentPagePropertiesBasicFunctions.AddPagingModeProperties(this, sectionProperties);

			// Layout nesting: grid, then container table, then one row. That row has an optional
			// checkbox cell and a cell holding a responsive table with one row per child.
			sb.Append(WebLayoutHelper.BeginGrid(this.GetControlNameFromId("Grid"), Theme != null ? Theme.ToString() : string.Empty, maxRows, conditions, orders, sectionProperties));
			sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("FreeStyleContainerTable"), "LanviRaTable_FullWidth"));
			sb.Append(WebLayoutHelper.BeginTableRow());
			if (addCheckVariable)
			{
				// The checkbox cell takes its CSS class from the web panel designer settings, and
				// labelPosition "None" renders the variable without a label.
				WebPanelDesignerSettings wpSetting = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
				Dictionary<string, object> sectionLabelProps = new Dictionary<string, object>();
				sectionLabelProps["labelPosition"] = "None";
				sb.Append(WebLayoutHelper.BeginTableCell("", wpSetting.CheckBoxCellFreeStyleClass));
				sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId("ItemSelected"), null, null, null, sectionLabelProps));
				sb.Append(WebLayoutHelper.EndTableCell());
			}
			sb.Append(WebLayoutHelper.BeginTableCell());
			sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("MainFreeStyleResponsiveTable"), null));
			// Only IAbstractWebFormGenerator children are rendered, each wrapped in its own row
			// and cell.
			foreach (BaseDesignerNode child in GetChildByType<FreeStyleSectionNode>().Children)
				if (child is IAbstractWebFormGenerator)
				{
					sb.Append(WebLayoutHelper.BeginTableRow());
					sb.Append(WebLayoutHelper.BeginTableCell());
					sb.Append(((IAbstractWebFormGenerator)child).GetAbstractWebForm(webFormPart));
					sb.Append(WebLayoutHelper.EndTableCell());
					sb.Append(WebLayoutHelper.EndTableRow());
				}
			sb.Append(WebLayoutHelper.EndResponsiveTable());
			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());

			// Pop-over controls, when needed, go in an extra row inside an invisible section so
			// they are present in the layout without being shown.
			if (PopOverHelper.ShouldGeneratePopOverControls(this))
			{
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell("", ""));
				sb.AppendLine(WebLayoutHelper.BeginSection("PopOverControlsContainer", "LanviRaTable_Invisible"));
				sb.Append(PopOverHelper.GetAbstractPopOverControls(this, FormDesignerPart.Model));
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
		/// Only the ActionGroupNode entries of InGridActions are initialized for the Load event;
		/// plain actions are skipped.
		/// </summary>
		internal override void LoadComboActions(StringBuilder sb)
		{
			foreach (IInitialize action in InGridActions.Where(n => n is ActionGroupNode))
			{
				sb.Append(action.Initialize(string.Empty, Event_Type.Load));
			}
		}

		/// <summary>
		/// Lazy iterator: it yields variables that are a selected key or are shown in the selected
		/// grid. It recomputes GridVariables each time it is enumerated.
		/// </summary>
		internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
		{
			foreach (IGridVariableNode variable in GridVariables)
			{
				if (variable.IsSelectedKey() || variable.ShouldShowInSelectedGrid())
				{
					yield return variable;
				}
			}
		}

		/// <summary>
		/// Checks run in order. A nested grid never needs a key, even with ForceMultirow.
		/// ForceMultirow needs one. So does any Action with Confirm="Conditional" that belongs to
		/// this free-style grid, or new row selection.
		/// </summary>
		internal override bool NeedGenerateGridKey
		{
			get
			{
				if (IsNestedGrid) return false;
				if (ForceMultirow)
					return true;
				foreach (ActionNode node in SelectElements(".//Action[@Confirm = \"Conditional\"]"))
				{
					if (!this.PertainsToThisFreestyle(node))
						continue;
					return true;
				}
				if (this.ShouldGenerateNewRowSelection()) return true;
				return false;
			}
		}

		/// <summary>
		/// Same ownership rule as the grid-item collections: the node must be inside no Grid, and
		/// the last FreeStyleGrid ancestor must be this node.
		/// </summary>
		private bool PertainsToThisFreestyle(BaseDesignerNode node)
		{
			if (node.SelectSingleElement("ancestor::Grid") == null
			    && node.SelectElements("ancestor::FreeStyleGrid").Last() == this)
			{
				return true;
			}
			return false;
		}
	}
}
