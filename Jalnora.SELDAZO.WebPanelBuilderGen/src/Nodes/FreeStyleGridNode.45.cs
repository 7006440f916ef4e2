/*
 * Models a free-style grid in a web panel designer and turns it into form markup and event code.
 * The per-breakpoint column counts fall back to Columns and are shown only when the root form uses
 * the free-style layout generator. GridVariables, GridSDTVariables, GridAttributes, InGridActions
 * and NeedGenerateGridKey all walk the FreeStyleSection child and apply the same ownership rule:
 * the element must have no Grid ancestor, and its last FreeStyleGrid ancestor must be this node.
 * GridWebForm builds the classic table markup and GetGridAbstractWebForm builds the responsive
 * markup. Both first call GetPropertiesForGridControl, so drag, drop, base table and row-selection
 * settings stay the same in both outputs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Common.Collections;
using Jalnora.Common.Helpers.Structure;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using System.Collections;
using Jalnora.Common.Helpers;
using Jalnora.SELDAZO.Common.Actions;
using Jalnora.Common.Diagnostics;
using Jalnora.SELDAZO.Common.Pattern;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("FreeStyleGrid", false, "LanviRa.Resources.Icons, FreeStyleGrid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	public class FreeStyleGridNode : BaseGridNode, INodeGetDefaultValue, INodeIsVisibleProperty
	{
		public FreeStyleGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart) { }

		/// <summary>
		/// Returns the ActionsNode child, or whatever GetChildByType gives when there is none.
		/// </summary>
		public override ActionsNode IWebFormActionsContainer
		{
			get { return GetChildByType<ActionsNode>(); }
		}

		/// <summary>
		/// A free-style grid gets no standard actions subroutine, so StandardActionSubroutineCode
		/// has nothing to return.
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
			// An empty or null InternalName falls back to the base caption, so the node always
			// shows some caption.
			get { return string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName; }
		}

		[Category("Appearance")]
		[NodePropertyDefinition]
		[DefaultValue(1)]
		public int Columns
		{
			get { return GetPropertyValue<int>("Columns"); }
			set { SetPropertyValue("Columns", value); }
		}
		/// <summary>
		/// The four breakpoint counts have no fixed default. GetDefaultValue copies Columns into
		/// each one, and IsVisibleProperty hides them unless the form uses FreeStyleLayout.
		/// </summary>
		[Category("Appearance")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("Columns")]
		public int ColumnsExtraSmall
		{
			get { return GetPropertyValue<int>("ColumnsExtraSmall"); }
			set { SetPropertyValue("ColumnsExtraSmall", value); }
		}
		[Category("Appearance")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("Columns")]
		public int ColumnsSmall
		{
			get { return GetPropertyValue<int>("ColumnsSmall"); }
			set { SetPropertyValue("ColumnsSmall", value); }
		}
		[Category("Appearance")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("Columns")]
		public int ColumnsMedium
		{
			get { return GetPropertyValue<int>("ColumnsMedium"); }
			set { SetPropertyValue("ColumnsMedium", value); }
		}
		[Category("Appearance")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("Columns")]
		public int ColumnsLarge
		{
			get { return GetPropertyValue<int>("ColumnsLarge"); }
			set { SetPropertyValue("ColumnsLarge", value); }
		}

		[Category("Appearance")]
		[Description("Class")]
		[BaseClassType(ObjectDesigner.Types.Options.BaseClassTypesEnum.FreeStyleGrid)]
		[BaseDesignerNodeVisibleResolver("Scroll")]
		[NodePropertyDefinition]
		[DefaultValue("FreeStyleGrid_WPB")]
		public override ObjectDesigner.Types.ClassType Theme
		{
			get { return GetClassType(this, "Theme"); }
			set { SetPropertyValue("Theme", value); }
		}

		public override bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			// For example, with Columns set to 3 and ColumnsSmall never set, ColumnsSmall resolves
			// to 3.
			switch (propertyName)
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
			// A matched breakpoint name always leaves a boxed int in value, which is never null,
			// so this returns true. Any other name goes to the base class, which overwrites value.
			return value != null ? true : base.GetDefaultValue(propertyName, properties, out value);
		}

		public override bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "ColumnsExtraSmall":
				case "ColumnsSmall":
				case "ColumnsMedium":
				case "ColumnsLarge":
					// Visibility depends on the generator of the root WebFormNode, not on this
					// node, so switching the form's generator shows or hides all four properties
					// together.
					return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.FreeStyleLayout;
				default:
					return base.IsVisibleProperty(propertyName, propertyBag);
			}
		}

		internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
		{
			// Builds a Grid-rendered selection summary holding one field per grid item, each
			// linked by the item's InternalName.
			SelectionSummaryNode selectionSummaryNode = new SelectionSummaryNode(this, FormDesignerPart);
			// The candidate name is passed through FormDesignerPart.SetNewInternalName before the
			// node is used.
			selectionSummaryNode.CandidateInternalName = InternalName + "_SelectionSummary";
			FormDesignerPart.SetNewInternalName(selectionSummaryNode);
			selectionSummaryNode.GridSummaryRender = SelectionSummaryNode.GridSummaryRender_Enum.Grid;
			// The enumerator is walked by hand and disposed in the finally block, which amounts to
			// a foreach over GridItems.
			IEnumerator<IGridItem> gridItems = GridItems.GetEnumerator();
			try
			{
				while (gridItems.MoveNext())
				{
					IGridItem item = gridItems.Current;
					SelectionSummaryFieldNode sumField = new SelectionSummaryFieldNode(selectionSummaryNode, FormDesignerPart);
					sumField.GridFieldName = item.InternalName;
					selectionSummaryNode.Children.Add(sumField);
				}
			}
			finally
			{
				if (gridItems != null) gridItems.Dispose();
			}

			return selectionSummaryNode;
		}

		internal override BaseCollection<IGridVariableNode> GridVariables
		{
			get
			{
				// Starting from an empty list makes the loop below a no-op when there is no
				// FreeStyleSection child, so an empty collection is returned.
				IEnumerable<BaseDesignerNode> nodes = new List<BaseDesignerNode>();
				BaseCollection<IGridVariableNode> grids = new BaseCollection<IGridVariableNode>();
				FreeStyleSectionNode freeStyleSectionNode = GetChildByType<FreeStyleSectionNode>();
				if (freeStyleSectionNode != null)
					nodes = freeStyleSectionNode.SelectElements(".//Variable");

				foreach (VariableNode variableNode in nodes)
				{
					// Variables inside a regular Grid nested in this free-style grid belong to
					// that grid and are skipped.
					if (variableNode.SelectSingleElement("ancestor::Grid") == null)
					{
						IBaseCollection<BaseDesignerNode> parentFreeStyles = variableNode.SelectElements("ancestor::FreeStyleGrid");
						// Only variables whose last matched FreeStyleGrid ancestor is this node
						// are kept, which leaves variables of a nested free-style grid to that
						// grid.
						if (parentFreeStyles[parentFreeStyles.Count - 1] == this)
							grids.Add(variableNode);
					}
				}
				return grids;
			}
		}

		internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables
		{
			get
			{
				// Same selection and ownership rule as GridVariables, applied to SDTVariable
				// elements.
				IEnumerable<BaseDesignerNode> nodes = new List<BaseDesignerNode>();
				BaseCollection<IGridSDTVariableNode> grids = new BaseCollection<IGridSDTVariableNode>();
				FreeStyleSectionNode freeStyleSectionNode = GetChildByType<FreeStyleSectionNode>();
				if (freeStyleSectionNode != null)
					nodes = freeStyleSectionNode.SelectElements(".//SDTVariable");

				foreach (SDTVariableNode variableNode in nodes)
				{
					if (variableNode.SelectSingleElement("ancestor::Grid") == null)
					{
						IBaseCollection<BaseDesignerNode> parentFreeStyles = variableNode.SelectElements("ancestor::FreeStyleGrid");
						if (parentFreeStyles[parentFreeStyles.Count - 1] == this)
							grids.Add(variableNode);
					}
				}
				return grids;
			}
		}

		internal override BaseCollection<IGridAttributeNode> GridAttributes
		{
			get
			{
				// Same selection and ownership rule as GridVariables, applied to Attribute
				// elements.
				IEnumerable<BaseDesignerNode> nodes = new List<BaseDesignerNode>();
				BaseCollection<IGridAttributeNode> grids = new BaseCollection<IGridAttributeNode>();
				FreeStyleSectionNode freeStyleSectionNode = GetChildByType<FreeStyleSectionNode>();
				if (freeStyleSectionNode != null)
					nodes = freeStyleSectionNode.SelectElements(".//Attribute");

				foreach (AttributeNode attributeNode in nodes)
				{
					if (attributeNode.SelectSingleElement("ancestor::Grid") == null)
					{
						IBaseCollection<BaseDesignerNode> parentFreeStyles = attributeNode.SelectElements("ancestor::FreeStyleGrid");
						if (parentFreeStyles[parentFreeStyles.Count - 1] == this)
							grids.Add(attributeNode);
					}
				}
				return grids;
			}
		}
		internal override BaseCollection<IInitialize> InGridActions
		{
			get
			{
				BaseCollection<IInitialize> actions = new BaseCollection<IInitialize>();
				FreeStyleSectionNode freeStyleSectionNode = GetChildByType<FreeStyleSectionNode>();
				if (freeStyleSectionNode != null)
				{
					// Both actions and combos are selected in one query, and each kind is checked
					// against this grid through its own GetGridIfIsInRowGridAction.
					foreach (IInitialize node in freeStyleSectionNode.SelectElements(".//Action | .//Combo"))
					{
						ActionNode actionNode = node as ActionNode;
						if (actionNode != null)
						{
							// An action whose parent is a combo is skipped here; the combo itself
							// is matched in the else branch, so its inner actions are not listed
							// on their own.
							if (actionNode.IParent is ComboNode) continue;
							if (this == actionNode.GetGridIfIsInRowGridAction)
								actions.Add(node);
						}
						else
						{
							ComboNode comboActionNode = node as ComboNode;
							if (this == comboActionNode.GetGridIfIsInRowGridAction)
								actions.Add(node);
						}
					}
				}
				return actions;
			}
		}

		internal override bool HandlesOrderSelectionInGrid()
		{
			return false;
		}
		internal override void AppendSpecificLoadCode(StringBuilder sb) { }
		internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
		{
			// Refresh code is emitted in two passes: visibility initialization for each owned
			// variable first, then free-style refresh code for each owned attribute.
			foreach (VariableNode variable in GridVariables)
			{
				variable.AppendVisibilityInitializationCode(sb);
			}
			foreach (AttributeNode attribute in GridAttributes)
			{
				attribute.AppendFreeStyleRefreshCode(sb);
			}
		}


		internal override void GenerateCheckAllCode(StringBuilder sb) { }

		protected override string getRuntimeColumnSelectionWebForm(WebFormPart webFormPart)
		{
			return string.Empty;
		}
		protected override string GridWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			StringBuilder sb = new StringBuilder();

			// addCheckVariable is filled by GetPropertiesForGridControl from
			// ShouldIncludeRowSelection and decides whether the row gets a leading checkbox cell.
			bool addCheckVariable;
			Dictionary<string, object> props;
			GetPropertiesForGridControl(out props, out addCheckVariable);

			// Theme falls back to an empty string when unset, and Columns supplies the column
			// count of the classic grid.
			sb.Append(WebForm.BeginFreeStyleGrid(GetControlNameFromId("Grid"), Theme != null ? Theme.ToString() : String.Empty, maxRows, Columns, conditions, orders, 1, 0, props));
			if (addCheckVariable)
			{
				// With row selection, the ItemSelected variable sits in its own left, top-aligned
				// cell, and the content goes into the following cell.
				sb.Append("<TR><TD align=\"left\" valign=\"top\" >");
				sb.Append(WebForm.Variable(GetVariableNameFromId("ItemSelected")));
				sb.Append("</TD><TD>");
			}
			else
				sb.Append("<TR><TD>");

			// Requires a FreeStyleSection child. Only children that implement IWebFormGenerator
			// add markup, and they go in child order into one cell.
			foreach (BaseDesignerNode node in GetChildByType<FreeStyleSectionNode>().Children)
				if (node is IWebFormGenerator)
					sb.Append(((IWebFormGenerator)node).GetWebForm(webFormPart));
			sb.Append("</TD></TR>");

			sb.Append(WebForm.EndFreeStyleGrid());
			return sb.ToString();
		}

		private void GetPropertiesForGridControl(out Dictionary<string, object> props, out bool addCheckVariable)
		{
			props = new Dictionary<string, object>();


			//Controls drag  & drop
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

			//Sets the grid CollectionControl
			if (BaseTrn != null && GridType == GridType_Enum.WithBaseTable)
				props.Add("ControlBaseTable", BaseTrn.GetFullQualifiedName(FormDesignerPart.Model));
			// SDT grids are bound to the collection from GetSDTCollection instead of a base table.
			if (GridType == GridType_Enum.SDTGrid)
				props.Add("collection", GetSDTCollection());

			addCheckVariable = ShouldIncludeRowSelection();

		}

		protected override string GetRuntimeColumnSelectionAbstractWebForm(WebFormPart webFormPart)
		{
			return string.Empty;
		}

		protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			StringBuilder sb = new StringBuilder();

			Dictionary<string,object> props;
			bool addCheckVariable;
			GetPropertiesForGridControl(out props, out addCheckVariable);
			// Indexer assignment overwrites any key already present. The breakpoint values go
			// through the default resolution, so with Columns 2 and no ColumnsSmall set,
			// multi_columns_sm is 2.
			props["RenderingMode"] = "Responsive";
			props["MaxCols"] = Columns;
			props["multi_columns_xs"] = ColumnsExtraSmall;
			props["multi_columns_sm"] = ColumnsSmall;
			props["multi_columns_md"] = ColumnsMedium;
			props["multi_columns_lg"] = ColumnsLarge;

			sb.Append(WebLayoutHelper.BeginGrid(GetControlNameFromId("Grid"), Theme != null ? Theme.ToString() : String.Empty, maxRows, conditions, orders, props));
			// Layout nesting: grid, then a full-width container table, then one row holding an
			// optional checkbox cell and a cell with the responsive content table.
			sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("FreeStyleContainerTable"), "LanviRaTable_FullWidth"));
			sb.Append(WebLayoutHelper.BeginTableRow());
			if (addCheckVariable)
			{
				WebPanelDesignerSettings config = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
				Dictionary<string, object> variableProperties = new Dictionary<string, object>();
				// The selection checkbox is rendered without a label, in a cell styled by
				// CheckBoxCellFreeStyleClass from the designer settings.
				variableProperties["labelPosition"] = "None";
				sb.Append(WebLayoutHelper.BeginTableCell("", config.CheckBoxCellFreeStyleClass));
				sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId("ItemSelected"), null, null, null, variableProperties));
				sb.Append(WebLayoutHelper.EndTableCell());
			}

			sb.Append(WebLayoutHelper.BeginTableCell());
			sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("MainFreeStyleResponsiveTable"), null));
			// Each abstract-generator child gets its own row and cell inside the responsive table,
			// so children stack vertically in child order.
			foreach (BaseDesignerNode node in GetChildByType<FreeStyleSectionNode>().Children)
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

			// Pop-over controls go in an extra row after the content row, wrapped in a section
			// with the invisible table class.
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

		internal override void LoadComboActions(StringBuilder sb)
		{

			// Only combos are initialized here, each with the Load event and an empty string
			// argument; plain in-grid actions are left out.
			foreach (IInitialize combo in InGridActions.Where((n) => { return n is ComboNode; }))
			{
				sb.Append(combo.Initialize(String.Empty, Event_Type.Load));
			}
		}
		internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
		{
			// Evaluated lazily: a variable is yielded when it is a selected key or is shown in the
			// selected grid.
			foreach (IGridVariableNode variable in GridVariables)
			{
				if (variable.IsSelectedKey() || variable.ShouldShowInSelectedGrid())
					yield return variable;
			}
		}
		internal override bool NeedGenerateGridKey
		{
			get
			{
				// The order of checks matters: a nested grid never needs a key, even when
				// ForceMultirow is set.
				if (IsNestedGrid)
					return false;
				if (ForceMultirow)
					return true;

				// Any action with conditional confirmation that belongs to this free-style grid
				// needs a grid key; the first match returns at once.
				IEnumerator<BaseDesignerNode> en = SelectElements(".//Action[@Confirm = \"Conditional\"]").GetEnumerator();
				try
				{
					while (en.MoveNext())
					{
						ActionNode action = (ActionNode)en.Current;
						if (PertainsToThisFreestyle(action))
						{
							return true;
						}
					}
				}
				finally
				{
					if (en != null) en.Dispose();
				}

				// With no such action, the answer depends on whether new row selection is
				// generated.
				return ShouldGenerateNewRowSelection();
			}
		}

		private bool PertainsToThisFreestyle(BaseDesignerNode node)
		{
			// Applies the ownership rule used by the collection properties: no Grid ancestor, and
			// the last matched FreeStyleGrid ancestor is this node.
			if (node.SelectSingleElement("ancestor::Grid") == null)
			{
				IBaseCollection<BaseDesignerNode> parentFreeStyles = node.SelectElements("ancestor::FreeStyleGrid");
				if (parentFreeStyles[parentFreeStyles.Count - 1] == this)
					return true;
			}
			return false;
		}
	}
}
