/*
 * Represents a free-style grid in the form designer: it stores column counts per screen size,
 * gathers the variables, attributes, actions and combos under its FreeStyleSectionNode child that
 * belong to this grid, and renders itself as markup. Two render paths exist: GridWebForm builds
 * classic table markup through the WebForm helper, and GetGridAbstractWebForm builds responsive
 * layout markup through WebLayoutHelper. Both start from GetPropertiesForGridControl and then walk
 * the section's children. Both dereference the FreeStyleSectionNode child without a check, so that
 * child must exist before either is called. Refresh and load code is built from the same
 * GridVariables, GridAttributes and InGridActions collections.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.Common.Collections;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.Common.Properties;
using System.ComponentModel;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common.Helpers;
using System;
using Jalnora.SELDAZO.Common.Helpers.PopOver;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("FreeStyleGrid", false, "LanviRa.Resources.Icons, FreeStyleGrid", typeof(LanviRa.Resources.Icons),
	InternalNameVisible=true,
	InternalNameDescription = "Name",
	CaptionProperties="InternalName",
	ManagesChildrenSet = true)]
	public class FreeStyleGridNode : BaseGridNode, INodeGetDefaultValue, INodeIsVisibleProperty
	{ 
		#region Constructor

		public FreeStyleGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
		{
		}
		#endregion
		public override ActionsNode IWebFormActionsContainer
		{
			get
			{
				return GetChildByType<ActionsNode>();
			}
		}

		/// <summary>
		/// Together with StandardActionSubroutineCode returning null, this grid contributes no
		/// standard actions subroutine.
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
		/// Uses the base caption when InternalName is null or empty; a grid named "Products" shows
		/// "Products".
		/// </summary>
		public override string InternalCaption
		{
			get { 
				if (string.IsNullOrEmpty(InternalName))
					return base.InternalCaption;
				return InternalName;
			}
		}
			
		#region Properties

		/// <summary>
		/// Used as the column count in classic markup and as MaxCols in responsive markup.
		/// </summary>
		[Category("Appearance")]
		[NodePropertyDefinition]
		[DefaultValue(1)]
		public int Columns
		{
			get
			{
				return GetPropertyValue<int>("Columns");
			}

			set
			{
				SetPropertyValue("Columns", value);
			}
		}

		/// <summary>
		/// GetDefaultValue below gives each per-size count the current Columns value as its
		/// default, so with Columns = 3 an unset ColumnsExtraSmall defaults to 3.
		/// </summary>
		[Category("Appearance")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("Columns")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public int ColumnsExtraSmall
		{
			get
			{
				return GetPropertyValue<int>("ColumnsExtraSmall");
			}

			set
			{
				SetPropertyValue("ColumnsExtraSmall", value);
			}
		}

		[Category("Appearance")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("Columns")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public int ColumnsSmall
		{
			get
			{
				return GetPropertyValue<int>("ColumnsSmall");
			}

			set
			{
				SetPropertyValue("ColumnsSmall", value);
			}
		}

		[Category("Appearance")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("Columns")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public int ColumnsMedium
		{
			get
			{
				return GetPropertyValue<int>("ColumnsMedium");
			}

			set
			{
				SetPropertyValue("ColumnsMedium", value);
			}
		}

		[Category("Appearance")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("Columns")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public int ColumnsLarge
		{
			get
			{
				return GetPropertyValue<int>("ColumnsLarge");
			}

			set
			{
				SetPropertyValue("ColumnsLarge", value);
			}
		}

		/// <summary>
		/// Read through GetClassType rather than GetPropertyValue; when null, both render paths
		/// pass an empty class name.
		/// </summary>
		[BaseClassType(BaseClassTypesEnum.WebPanel2)]
		[Description("Class")]
		[NodePropertyDefinition]
		[DefaultValue("FreeStyleGrid_WPB")]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("Scroll")]
		public override ClassType Theme
		{
			get
			{
				return GetClassType(this, "Theme");
			}
			set
			{
				SetPropertyValue("Theme", value);
			}
		}
		#endregion

		/// <summary>
		/// All four per-size properties default to the live Columns value and report true; every
		/// other name goes to the base resolver.
		/// </summary>
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{	
			if(propertyName == "ColumnsExtraSmall" || propertyName == "ColumnsLarge" || propertyName == "ColumnsMedium" || propertyName == "ColumnsSmall")
			{
				value = GetPropertyValue<int>("Columns");
				return true;
			}
			return base.GetDefaultValue(propertyName, properties, out value);
		}

		/// <summary>
		/// The four per-size properties are shown only when the root WebFormNode uses the
		/// WebPanelBuilder generator; other names defer to the base.
		/// </summary>
		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "ColumnsMedium" || propertyName == "ColumnsExtraSmall" || propertyName == "ColumnsSmall" || propertyName == "ColumnsLarge")
			{
				return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WebPanelBuilder;
			}
			return base.IsVisibleProperty(propertyName, propertyBag);
		}


		#region Overriden methods

		/// <summary>
		/// Creates a grid-rendered summary named from this grid, such as
		/// "Products_SelectionSummary" for a grid named "Products", and lets SetNewInternalName
		/// assign the final name. It then adds one summary field per grid item, linked by the
		/// item's InternalName.
		/// </summary>
		internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
		{
			SelectionSummaryNode summaryNode = new SelectionSummaryNode(this, FormDesignerPart);
			summaryNode.CandidateInternalName = this.InternalName + "_SelectionSummary";
			this.FormDesignerPart.SetNewInternalName(summaryNode);
			summaryNode.GridSummaryRender = SelectionSummaryNode.GridSummaryRender_Enum.Grid;
			foreach (IGridItem item in GridItems)
			{
				SelectionSummaryFieldNode summaryfieldNode;
				summaryfieldNode = new SelectionSummaryFieldNode(summaryNode, FormDesignerPart);
				summaryfieldNode.GridFieldName = item.InternalName;
				summaryNode.Children.Add(summaryfieldNode);

			}
			return summaryNode;
		}

		/// <summary>
		/// Searches every Variable below the section, at any depth, and keeps only those that
		/// belong to this free-style grid.
		/// </summary>
		internal override BaseCollection<IGridVariableNode> GridVariables
		{
			get
			{
				IEnumerable<BaseDesignerNode> selectedVariables = new List<BaseDesignerNode>();
				BaseCollection<IGridVariableNode> variables = new BaseCollection<IGridVariableNode>();
				FreeStyleSectionNode section = GetChildByType<FreeStyleSectionNode>();
				if (section != null)
				{
					selectedVariables = section.SelectElements(".//Variable");
				}
				foreach (VariableNode variable in selectedVariables)
				{
					// A variable inside a nested Grid belongs to that grid, so it is skipped here.
					if (variable.SelectSingleElement("ancestor::Grid") == null)
					{
						// Inside nested free-style grids, a variable is kept only when this node
						// is the last entry in its FreeStyleGrid ancestor list, so only one of
						// those grids claims it.
						IBaseCollection<BaseDesignerNode> parents = variable.SelectElements("ancestor::FreeStyleGrid");
						if (parents[parents.Count - 1] == this)
							variables.Add(variable);
					}
				}
				return variables;
			}
		}

		/// <summary>
		/// Applies the same ownership rules as GridVariables, but to SDTVariable elements.
		/// </summary>
		internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables
		{
			get
			{
				IEnumerable<BaseDesignerNode> selectedVariables = new List<BaseDesignerNode>();
				BaseCollection<IGridSDTVariableNode> variables = new BaseCollection<IGridSDTVariableNode>();
				FreeStyleSectionNode section = GetChildByType<FreeStyleSectionNode>();
				if (section != null)
				{
					selectedVariables = section.SelectElements(".//SDTVariable");
				}
				foreach (SDTVariableNode variable in selectedVariables)
				{
					if (variable.SelectSingleElement("ancestor::Grid") == null)
					{
						IBaseCollection<BaseDesignerNode> parents = variable.SelectElements("ancestor::FreeStyleGrid");
						if (parents[parents.Count - 1] == this)
							variables.Add(variable);
					}
				}
				return variables;
			}
		}

		/// <summary>
		/// Applies the same ownership rules as GridVariables, but to Attribute elements.
		/// </summary>
		internal override BaseCollection<IGridAttributeNode> GridAttributes
		{
			get
			{
				IEnumerable<BaseDesignerNode> selectedAttributes = new List<BaseDesignerNode>();
				BaseCollection<IGridAttributeNode> attributes = new BaseCollection<IGridAttributeNode>();

				FreeStyleSectionNode section = GetChildByType<FreeStyleSectionNode>();
				if (section != null)
				{
					selectedAttributes = section.SelectElements(".//Attribute");
				}
				foreach (AttributeNode attr in selectedAttributes)
				{
					if (attr.SelectSingleElement("ancestor::Grid") == null)
					{
						IBaseCollection<BaseDesignerNode> parents = attr.SelectElements("ancestor::FreeStyleGrid");
						if (parents[parents.Count - 1] == this)
							attributes.Add(attr);
					}
				}
				return attributes;
			}
		}

		/// <summary>
		/// Gathers actions and combos anywhere under the section and keeps those whose
		/// GetGridIfIsInRowGridAction is this grid.
		/// </summary>
		internal override BaseCollection<IInitialize> InGridActions
		{
			get
			{
				BaseCollection<IInitialize> outActions = new BaseCollection<IInitialize>();

				FreeStyleSectionNode section = GetChildByType<FreeStyleSectionNode>();
				if (section != null)
				{
					foreach (IInitialize action in section.SelectElements(".//Action | .//Combo"))
					{
						if (action is ActionNode)
						{
							// An Action whose parent is a Combo is skipped; the Combo itself is
							// matched by the ".//Combo" part of the query and is checked in the
							// else branch.
							if (!(action.IParent is ComboNode))
							{
								ActionNode fAction = action as ActionNode;
								if (this == fAction.GetGridIfIsInRowGridAction)
								{
									outActions.Add(action);
								}
							}
						}
						else
						{
							ComboNode cAction = action as ComboNode;
							if (this == cAction.GetGridIfIsInRowGridAction)
							{
								outActions.Add(action);
							}
						}
					}
				}
				
				return outActions;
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
		/// Variables emit visibility initialization first, and then attributes emit their
		/// free-style refresh code.
		/// </summary>
		internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
		{
			foreach (VariableNode variable in GridVariables)
				variable.AppendVisibilityInitializationCode(sb);

			foreach (AttributeNode attribute in GridAttributes)
				attribute.AppendFreeStyleRefreshCode(sb);
		}

		internal override void GenerateCheckAllCode(StringBuilder sb)
		{
		}

		protected override string getRuntimeColumnSelectionWebForm(WebFormPart webFormPart)
		{
			return string.Empty;
		}

		/// <summary>
		/// Builds one table row. It has an optional leading cell for the ItemSelected checkbox,
		/// followed by a cell holding the markup of each child of the section.
		/// </summary>
		protected override string GridWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			StringBuilder sb = new StringBuilder();

			Dictionary<string, object> props;
			bool addCheckVariable;

			GetPropertiesForGridControl(out props, out addCheckVariable);

			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginFreeStyleGrid(GetControlNameFromId("Grid"), Theme != null ? Theme.ToString() : string.Empty,
				 maxRows, this.Columns,
				 conditions, orders, 1, 0, props));

			// Both branches leave exactly one TD open for the content, which is closed after the
			// children loop.
			if (addCheckVariable)
			{
				sb.Append("<TR><TD align=\"left\" valign=\"top\" >");
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(GetVariableNameFromId("ItemSelected")));
				sb.Append("</TD><TD>");
			}
			else
			{
				sb.Append("<TR><TD>");
			}

			// Children that do not implement IWebFormGenerator add nothing.
			foreach (BaseDesignerNode node in GetChildByType<FreeStyleSectionNode>().Children)
			{
				if (node is IWebFormGenerator)
					sb.Append((node as IWebFormGenerator).GetWebForm(webFormPart));
			}
			sb.Append("</TD></TR>");

			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndFreeStyleGrid());

			return sb.ToString();
		}

		/// <summary>
		/// When multiple-selection drag and drop applies, AllowDrag and AllowDrop are both set
		/// whatever the individual flags say. ControlBaseTable is set only for base-table grids
		/// that have a BaseTrn, and collection is set only for SDT grids. addCheckVariable tells
		/// callers whether to add the row-selection checkbox cell.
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
				{
					props.Add("AllowDrag", true);
				}
				if (AllowDrop)
				{
					props.Add("AllowDrop", true);
				}
			}

			if (BaseTrn != null && GridType == BaseGridNode.GridType_Enum.WithBaseTable)
				props.Add("ControlBaseTable", BaseTrn.GetFullQualifiedName(this.FormDesignerPart.Model));

			if (GridType == BaseGridNode.GridType_Enum.SDTGrid)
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
		/// The nesting is: grid, then container table, then a row with an optional checkbox cell
		/// and a content cell. The content cell holds a responsive table with one row per child. An
		/// optional pop-over row follows before the table and the grid close.
		/// </summary>
		protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			StringBuilder sb = new StringBuilder();

			Dictionary<string, object> props;
			bool addCheckVariable;

			GetPropertiesForGridControl(out props, out addCheckVariable);

			// Indexer assignments add these keys or overwrite existing ones without throwing on
			// duplicates.
			props["RenderingMode"] = "Responsive";
			props["MaxCols"] = Columns;
			props["multi_columns_xs"] = ColumnsExtraSmall;
			props["multi_columns_sm"] = ColumnsSmall;
			props["multi_columns_md"] = ColumnsMedium;
			props["multi_columns_lg"] = ColumnsLarge;
			sb.Append(WebLayoutHelper.BeginGrid(GetControlNameFromId("Grid"), Theme != null ? Theme.ToString() : string.Empty, maxRows, conditions, orders, props));

			sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("FreeStyleContainerTable"), "LanviRaTable_FullWidth"));
			sb.Append(WebLayoutHelper.BeginTableRow());

			// Places the checkbox in its own cell, styled by the CheckBoxCellFreeStyleClass
			// setting, with its label hidden.
			if (addCheckVariable)
			{
				WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
				Dictionary<string, object> variableProps = new Dictionary<string, object>();
				variableProps["labelPosition"] = "None";
				sb.Append(WebLayoutHelper.BeginTableCell("", settings.CheckBoxCellFreeStyleClass));
				sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId("ItemSelected"), null, null, (ControlInfo)null, variableProps));
				sb.Append(WebLayoutHelper.EndTableCell());
			}

			sb.Append(WebLayoutHelper.BeginTableCell());
			sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("MainFreeStyleResponsiveTable"), null));

			// Each child gets its own row and cell, so children stack vertically. Children that do
			// not implement IAbstractWebFormGenerator are left out.
			foreach (BaseDesignerNode node in GetChildByType<FreeStyleSectionNode>().Children)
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

			sb.Append(WebLayoutHelper.EndResponsiveTable());
			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());

			//Aca se debe generar los popover
			if (PopOverHelper.ShouldGeneratePopOverControls(this))
			{
				// The pop-over row comes after the main content row and inside the container
				// table. Its controls are wrapped in a section that uses the invisible table
				// class.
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
		/// This grid generates no new check-all code, and GenerateCheckAllCode is empty as well.
		/// </summary>
		public override bool ShouldGenerateNewCheckAll()
		{
			return false;
		}

		/// <summary>
		/// Only combos from InGridActions are initialized here, each for the Load event.
		/// </summary>
		internal override void LoadComboActions(StringBuilder sb)
		{
			foreach (IInitialize node in InGridActions.Where(n => n is ComboNode))
				sb.Append(node.Initialize(string.Empty, Event_Type.Load, null));
		}

		/// <summary>
		/// Keeps the grid variables that are selected keys or are marked to show in the selected
		/// grid. The cast assumes each one also implements IGridItem.
		/// </summary>
		internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
		{
			return GridVariables.Where(n => ((IGridItem)n).IsSelectedKey() || n.ShouldShowInSelectedGrid());

		}

		/// <summary>
		/// The checks run in order: a nested grid never needs a key, even when ForceMultirow is
		/// set. Otherwise a forced multirow grid needs one, and so does a grid owning any action
		/// with Confirm = "Conditional". If none of these apply, the result comes from
		/// ShouldGenerateNewRowSelection.
		/// </summary>
		internal override bool NeedGenerateGridKey
		{
			get
			{
				if (IsNestedGrid)
					return false;

				if (ForceMultirow)
					return true;

				// The query starts at this node and also reaches actions in nested grids, so
				// ownership is checked one action at a time.
				foreach (ActionNode action in SelectElements(".//Action[@Confirm = \"Conditional\"]"))
				{
					if (PertainsToThisFreestyle(action))
						return true;
				}

				return ShouldGenerateNewRowSelection();
			}
		}

		/// <summary>
		/// Uses the same ownership rule as the grid item collections: the node has no Grid
		/// ancestor, and this node is the last entry in its FreeStyleGrid ancestor list.
		/// </summary>
		private bool PertainsToThisFreestyle(BaseDesignerNode node)
		{
			if (node.SelectSingleElement("ancestor::Grid") == null)
			{
				IBaseCollection<BaseDesignerNode> parents = node.SelectElements("ancestor::FreeStyleGrid");
				if (parents[parents.Count - 1] == this)
					return true;
			}
			return false;
		}

		#endregion
	}
}
