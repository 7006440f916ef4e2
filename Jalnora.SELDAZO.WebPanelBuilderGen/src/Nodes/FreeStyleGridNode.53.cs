/*
 * Models a free-style grid in a web panel designer tree and turns it into generated web form
 * markup and event code. The grid's content lives under a single FreeStyleSectionNode child. The
 * GridVariables, GridSDTVariables, GridAttributes and InGridActions properties search that section
 * and keep only the nodes that belong to this grid and not to a standard Grid or another
 * FreeStyleGrid nested inside it. The refresh-code, combo-loading and key-generation members then
 * work from those filtered lists. GridWebForm and GetGridAbstractWebForm share
 * GetPropertiesForGridControl for control properties and the optional row-selection checkbox cell.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.ComponentModel;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.Entities;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Nodes.Calculations;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.WebForms;
using Artech.Genexus.Common.Resources;
using Jalnora.SELDAZO.Common.Nodes;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.SDT.WebService;
using Jalnora.SELDAZO.Common.Helpers.SDT.GuidedPanelSearch.CompositeFirstView;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Designer node for a free-style grid, whose caption is its internal name. Its column count
	/// can be split by screen size.
	/// </summary>
	[NodeDefinition("FreeStyleGrid", false, "LanviRa.Resources.Icons, FreeStyleGrid", typeof(Icons),
	    InternalNameVisible = true,
	    InternalNameDescription = "Name",
	    CaptionProperties = "InternalName")]
	public class FreeStyleGridNode : BaseGridNode, INodeGetDefaultValue, INodeIsVisibleProperty
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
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
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName;
			}
		}
		/// <summary>
		/// Column count used by both renderers; it is also the default for each per-size column
		/// property below.
		/// </summary>
		[NodePropertyDefinition, Category("Appearance"), DefaultValue(1)] public int Columns
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<int>("Columns"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { this.SetPropertyValue("Columns", value); }
		}
		/// <summary>
		/// Per-size column counts are visible only under the BootstrapV3 generator (see
		/// IsVisibleProperty). Until set, they take their value from Columns through
		/// GetDefaultValue.
		/// </summary>
		[NodePropertyDefinition, Category("Appearance"), BaseDesignerNodeVisibleResolver("OnParentChange"), BaseDesignerNodeDefaultValueResolver("Columns")] public int ColumnsExtraSmall
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<int>("ColumnsExtraSmall"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { this.SetPropertyValue("ColumnsExtraSmall", value); }
		}
		[NodePropertyDefinition, Category("Appearance"), BaseDesignerNodeVisibleResolver("OnParentChange"), BaseDesignerNodeDefaultValueResolver("Columns")] public int ColumnsSmall
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<int>("ColumnsSmall"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { this.SetPropertyValue("ColumnsSmall", value); }
		}

		[NodePropertyDefinition, Category("Appearance"), BaseDesignerNodeVisibleResolver("OnParentChange"), BaseDesignerNodeDefaultValueResolver("Columns")] public int ColumnsMedium
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<int>("ColumnsMedium"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { this.SetPropertyValue("ColumnsMedium", value); }
		}
		[NodePropertyDefinition, Category("Appearance"), BaseDesignerNodeVisibleResolver("OnParentChange"), BaseDesignerNodeDefaultValueResolver("Columns")] public int ColumnsLarge
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<int>("ColumnsLarge"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { this.SetPropertyValue("ColumnsLarge", value); }
		}



		/// <summary>
		/// The style class defaults to "FreeStyleGrid_WPB". Both renderers pass an empty string
		/// when Theme is null.
		/// </summary>
		[NodePropertyDefinition, Category("Appearance"), DefaultValue("FreeStyleGrid_WPB")]
		[BaseDesignerNodeVisibleResolver("Scroll")]
		[Description("Class")]
		[BaseClassType(Jalnora.SELDAZO.ObjectDesigner.Types.Options.BaseClassTypesEnum.FreeStyleGrid)]
		public override ClassType Theme
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return (ClassType)(GetClassType(this, "Theme")); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("Theme", value); }
		}

		/// <summary>
		/// Supplies defaults for the four per-size column properties from the current Columns
		/// value. For example, with Columns = 3 and ColumnsSmall never set, ColumnsSmall reads 3.
		/// Other property names go to the base class, whose result is returned unchanged.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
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
					// This return skips the final "return true", so the base class decides whether
					// a default exists.
					return base.GetDefaultValue(propertyName, properties, out value);
			}
			return true;
		}


		/// <summary>
		/// The four per-size column properties are visible only when the root web form node uses
		/// the BootstrapV3 generator. Every other property follows the base rules.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
			{
			switch (propertyName)
				{
				case "ColumnsExtraSmall":
				case "ColumnsSmall":
				case "ColumnsMedium":
				case "ColumnsLarge":
					return ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.BootstrapV3) ? true : false;
				default:
					return base.IsVisibleProperty(propertyName, propertyBag);
				}
			}

		
		/// <summary>
		/// Builds a selection summary rendered as a grid, with one field node per grid item, each
		/// pointing at that item by its internal name.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
		{
			SelectionSummaryNode node = new SelectionSummaryNode(this, this.FormDesignerPart);
			// For a grid named "Products" the candidate becomes "Products_SelectionSummary". It
			// must be set before SetNewInternalName receives the node.
			node.CandidateInternalName = this.InternalName + "_SelectionSummary";
			this.FormDesignerPart.SetNewInternalName(node);
			node.GridSummaryRender = SelectionSummaryNode.GridSummaryRender_Enum.Grid;

			foreach (IGridItem gridItem in this.GridItems)
			{
				SelectionSummaryFieldNode fieldNode = new SelectionSummaryFieldNode(node, this.FormDesignerPart);
				fieldNode.GridFieldName = gridItem.InternalName;
				node.Children.Add(fieldNode);
			}

			return node;
		}
		
		/// <summary>
		/// Collects the Variable nodes in the free-style section that belong to this grid. A grid
		/// with no section yields an empty collection, because the empty list stands in for the
		/// search result.
		/// </summary>
		internal override BaseCollection<IGridVariableNode> GridVariables
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				IEnumerable<BaseDesignerNode> variables = new List<BaseDesignerNode>();
				BaseCollection<IGridVariableNode> gridVariables = new BaseCollection<IGridVariableNode>();
				FreeStyleSectionNode sectionNode = this.GetChildByType<FreeStyleSectionNode>();
				if (sectionNode != null)
				{
					variables = sectionNode.SelectElements(".//Variable");
				}

				foreach (VariableNode variable in variables)
				{
					// Skips variables placed inside a standard Grid; that grid owns them.
					if (variable.SelectSingleElement("ancestor::Grid") != null) continue;
					var collection = variable.SelectElements("ancestor::FreeStyleGrid");
					// Keeps the variable only if the last FreeStyleGrid in its ancestor selection
					// is this node. This stops a variable inside a nested free-style grid from
					// being listed by the outer one too.
					if (collection.ElementAt(collection.Count - 1) != this) continue;
						gridVariables.Add(variable);
				}
				return gridVariables;
			}
		}
		
		/// <summary>
		/// Same ownership filtering as GridVariables, applied to SDTVariable nodes.
		/// </summary>
		internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get 
			{ 
				IEnumerable<BaseDesignerNode> variables = new List<BaseDesignerNode>();
				BaseCollection<IGridSDTVariableNode> gridSDTVariables = new BaseCollection<IGridSDTVariableNode>();
				FreeStyleSectionNode sectionNode = this.GetChildByType<FreeStyleSectionNode>();
				if (sectionNode != null)
				{
					variables = sectionNode.SelectElements(".//SDTVariable");
				}
				
				foreach (SDTVariableNode variable in variables)
				{
					if (variable.SelectSingleElement("ancestor::Grid") != null) continue;
					var collection = variable.SelectElements("ancestor::FreeStyleGrid");
					if (collection.ElementAt(collection.Count - 1) != this) continue;
						gridSDTVariables.Add(variable);
				}
				return gridSDTVariables;
			}
		}

		/// <summary>
		/// Same ownership filtering as GridVariables, applied to Attribute nodes.
		/// </summary>
		internal override BaseCollection<IGridAttributeNode> GridAttributes
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				IEnumerable<BaseDesignerNode> attributes = new List<BaseDesignerNode>();
				BaseCollection<IGridAttributeNode> gridAttributes = new BaseCollection<IGridAttributeNode>();
				FreeStyleSectionNode sectionNode = this.GetChildByType<FreeStyleSectionNode>();
				if (sectionNode != null)
				{
					attributes = sectionNode.SelectElements(".//Attribute");
				}

				foreach (AttributeNode attribute in attributes)
				{
					if (attribute.SelectSingleElement("ancestor::Grid") != null) continue;
					var collection = attribute.SelectElements("ancestor::FreeStyleGrid");
					if (collection.ElementAt(collection.Count - 1) != this) continue;
					gridAttributes.Add(attribute);
				}
				return gridAttributes;
			}
		}

		/// <summary>
		/// Gathers the actions and combos in this grid's rows. Each item is kept only when its
		/// GetGridIfIsInRowGridAction resolves to this grid. With no section, the result is empty.
		/// </summary>
		internal override BaseCollection<IInitialize> InGridActions
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				BaseCollection<IInitialize> actions = new BaseCollection<IInitialize>();
				FreeStyleSectionNode rootFreeStyle = this.GetChildByType<FreeStyleSectionNode>();

				if (rootFreeStyle != null)
				{
					 var colits = rootFreeStyle.SelectElements(".//Action | .//Combo");

					 
					foreach (IInitialize node in colits)
					{
						if (node is ActionNode)
						{
							ActionNode act = (node as ActionNode);
							// An action whose parent is a combo is not listed on its own; the
							// combo that holds it is listed instead.
							if (!(node.IParent is ComboNode))
								{
									if (this == ((ActionNode)node).GetGridIfIsInRowGridAction) actions.Add(node);
							}
						}
						else
						{
							ComboNode cbx = (node as ComboNode);
							if (this == ((ComboNode)node).GetGridIfIsInRowGridAction) actions.Add(node);
					}
				}
				}
				return actions;
			}
		}
		
		/// <summary>
		/// A free-style grid never handles order selection itself.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override bool HandlesOrderSelectionInGrid()
		{
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{
		}

		/// <summary>
		/// Refresh code is written for all owned variables first (visibility initialization), then
		/// for all owned attributes (free-style refresh). The output keeps that order.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
		{
			foreach (VariableNode var in GridVariables)
			{
				var.AppendVisibilityInitializationCode(sb);
			}
			foreach (AttributeNode attribute in GridAttributes)
			{
				attribute.AppendFreeStyleRefreshCode(sb);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void GenerateCheckAllCode(StringBuilder sb)
		{
		}

		// WebForm/AbstractWebForm

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override string getRuntimeColumnSelectionWebForm(WebFormPart webFormPart)
		{
			return string.Empty;
		}

		/// <summary>
		/// Emits the classic web form: a free-style grid wrapper holding one table row. When row
		/// selection is needed, the first cell holds the ItemSelected checkbox variable and the
		/// second cell holds the markup of every child of the section that can generate a web form.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override string GridWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			StringBuilder sb = new StringBuilder();

			Dictionary<string, object> props;
			bool addCheckVariable;
			GetPropertiesForGridControl(out props, out addCheckVariable);
			
			sb.Append(WebForm.BeginFreeStyleGrid(GetControlNameFromId("Grid"), Theme != null ? Theme.ToString() : string.Empty, maxRows, this.Columns, conditions, orders, 1, 0, props)); 
			if (addCheckVariable)
			{
				// The checkbox cell is closed and the content cell opened here, so the single
				// closing "</TD></TR>" after the loop fits both branches.
				sb.Append("<TR><TD align=\"left\" valign=\"top\" >");
				sb.Append(WebForm.Variable(GetVariableNameFromId("ItemSelected")));
				sb.Append("</TD><TD>");
			}
			else
			{
				sb.Append("<TR><TD>");
			}

			foreach (BaseDesignerNode child in (this.GetChildByType<FreeStyleSectionNode>()).Children)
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
		/// Builds the grid control properties shared by both renderers and decides whether a
		/// row-selection checkbox is needed. The Add calls rely on each key being added at most
		/// once along any path.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void GetPropertiesForGridControl(out Dictionary<string, object> props, out bool addCheckVariable)
		{
			props = new Dictionary<string, object>();
			bool allowDrag, allowMove, allowDelete;
			HasMultirrow(out allowDrag, out allowMove, out allowDelete);
			// Multiple-selection drag and drop turns on both AllowDrag and AllowDrop, whatever the
			// individual AllowDrag and AllowDrop settings are.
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

			// ControlBaseTable is added only when a base transaction exists and the grid type is
			// WithBaseTable. SDT grids get their collection instead.
			if (this.BaseTrn != null)
			{
				if (this.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
				{
					props.Add("ControlBaseTable", this.BaseTrn.GetFullQualifiedName(this.FormDesignerPart.Model));
				}
			}
			if (this.GridType == BaseGridNode.GridType_Enum.SDTGrid)
			{
					props.Add("collection", this.GetSDTCollection());
			}
			// Any one multirow capability is enough for the checkbox. For example, allowMove
			// false, allowDelete true and allowDrag false still gives true.
			addCheckVariable = allowMove || allowDelete || allowDrag;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override string GetRuntimeColumnSelectionAbstractWebForm(WebFormPart webFormPart)
		{
			return string.Empty;
		}

		/// <summary>
		/// Emits the responsive layout. The grid holds a full-width table with one row, an optional
		/// checkbox cell, and a cell with a responsive table that puts each abstract-web-form child
		/// in its own row. The End calls close these in reverse order and must stay matched with
		/// the Begin calls.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			StringBuilder sb = new StringBuilder();

			// The empty dictionary created here is replaced by the one GetPropertiesForGridControl
			// returns.
			Dictionary<string, object> props =  new Dictionary<string, object>();
			bool addCheckVariable;
			GetPropertiesForGridControl(out props, out addCheckVariable);
			
			// Indexer assignments add or overwrite, so these keys never fail as duplicates of the
			// shared properties.
			props["RenderingMode"] = "Responsive";
			props["MaxCols"] = this.Columns;
			props["multi_columns_xs"] = this.ColumnsExtraSmall;
			props["multi_columns_sm"] = this.ColumnsSmall;
			props["multi_columns_md"] = this.ColumnsMedium;
			props["multi_columns_lg"] = this.ColumnsLarge;
			sb.Append(WebLayoutHelper.BeginGrid(GetControlNameFromId("Grid"), Theme != null ? Theme.ToString() : string.Empty, maxRows, conditions, orders, props));
			sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("FreeStyleContainerTable"), "LanviRaTable_FullWidth"));
			sb.Append(WebLayoutHelper.BeginTableRow());
			if (addCheckVariable)
			{
				// The checkbox cell's CSS class comes from the designer settings, and the variable
				// is rendered with no label.
				WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
				Dictionary<string, object> variableProps = new Dictionary<string, object>();
				variableProps["labelPosition"] = "None";
				sb.Append(WebLayoutHelper.BeginTableCell("", settings.CheckBoxCellFreeStyleClass));
				sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId("ItemSelected"), null, null, null, variableProps));
				sb.Append(WebLayoutHelper.EndTableCell());
			}
			sb.Append(WebLayoutHelper.BeginTableCell());
			sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("MainFreeStyleResponsiveTable"), null));
			
			foreach(BaseDesignerNode child in this.GetChildByType<FreeStyleSectionNode>().Children)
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
			sb.Append(WebLayoutHelper.EndTable());
			sb.Append(WebLayoutHelper.EndGrid());
			return sb.ToString();
		}
		
		/// <summary>
		/// A free-style grid never asks for the newer check-all generation.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool ShouldGenerateNewCheckAll()
		{
			return false;
		}

		/// <summary>
		/// Writes Load-event initialization for the combos in this grid's rows only. Plain actions
		/// from InGridActions are filtered out.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void LoadComboActions(StringBuilder sb)
		{
			foreach (IInitialize node in InGridActions.Where(n => n is ComboNode))
			{
				sb.Append(node.Initialize(string.Empty, Event_Type.Load, null, null));
			}
		}

		/// <summary>
		/// Yields lazily the owned variables that are a selected key or shown in the selected grid.
		/// Each enumeration recomputes GridVariables.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
		{
			foreach (var var in this.GridVariables)
					{
				if (var.IsSelectedKey() || var.ShouldShowInSelectedGrid())
				{
					yield return var;
				}
					}
				}

		/// <summary>
		/// Decision order matters. A nested grid never needs a key, even when ForceMultirow is set.
		/// Otherwise a forced multirow, or an action with conditional confirmation owned by this
		/// grid, gives true. Failing those, ShouldGenerateNewRowSelection decides.
		/// </summary>
		internal override bool NeedGenerateGridKey
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (this.IsNestedGrid)
				{
					return false;
				}
				if (this.ForceMultirow)
				{
					return true;
				}
				// The search covers every descendant action, including those in nested grids, so
				// PertainsToThisFreestyle filters them by ownership.
				foreach (ActionNode action in this.SelectElements(".//Action[@Confirm = \"Conditional\"]"))
					{
					if (PertainsToThisFreestyle(action))
						{
						return true;
						}
					}

				return ShouldGenerateNewRowSelection();
				}
		}
		
		/// <summary>
		/// Ownership test matching the one used by the grid collection properties: not inside a
		/// standard Grid, and this node is the last FreeStyleGrid in the node's ancestor selection.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool PertainsToThisFreestyle(BaseDesignerNode node)
		{
			if (node.SelectSingleElement("ancestor::Grid") == null)
				{
				var collection = node.SelectElements("ancestor::FreeStyleGrid");
				if (collection.ElementAt(collection.Count - 1) == this)
					{
					return true;
				}
			}
			return false;
		}
	}
}
