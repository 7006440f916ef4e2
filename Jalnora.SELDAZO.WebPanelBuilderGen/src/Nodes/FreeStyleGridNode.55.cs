/*
 * Describes a free-style grid in the web panel designer and turns it into generated form markup,
 * either classic table-based or a responsive layout, plus event code fragments. The Columns value
 * sets how many items sit side by side, and four breakpoint counts take it as their default. Most
 * queries start from the single FreeStyleSectionNode child and keep only descendants that belong
 * to this grid rather than to a nested grid. The two form builders share
 * GetPropertiesForGridControl, which also decides whether each row gets a selection checkbox cell.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Genexus.Common.CustomTypes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Node type shown in the designer as "FreeStyleGrid", with its internal name serving as the
	/// caption property.
	/// </summary>
	[NodeDefinition("FreeStyleGrid", false, "LanviRa.Resources.Icons, FreeStyleGrid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	public class FreeStyleGridNode : BaseGridNode, INodeGetDefaultValue, INodeIsVisibleProperty
	{
		
		public FreeStyleGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart): base(parent,formDesignerPart)
		{
		}
		#region "Properties"
		/// <summary>
		/// Falls back to the base caption only when InternalName is null or empty; otherwise the
		/// node is labelled by its own name.
		/// </summary>
		public override string InternalCaption    
		{
			get
			{
				return string.IsNullOrEmpty(this.InternalName) ? base.InternalCaption : this.InternalName;
			}
		}
		[Category("Appearance")]
		[NodePropertyDefinition, DefaultValue(1)]
		public int Columns
		{
			get { return base.GetPropertyValue<int>("Columns"); }
			set { SetPropertyValue("Columns", value); }
		}


		/// <summary>
		/// Breakpoint override of the column count; its default follows Columns, and its visibility
		/// is resolved through IsVisibleProperty below.
		/// </summary>
		[Category("Appearance"), NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("Columns"), BaseDesignerNodeVisibleResolver("OnParentChange")]
		public int ColumnsExtraSmall
		{
			get { return base.GetPropertyValue<int>("ColumnsExtraSmall"); }
			set { SetPropertyValue("ColumnsExtraSmall", value); }
		}

		[Category("Appearance"), NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("Columns"), BaseDesignerNodeVisibleResolver("OnParentChange")]
		public int ColumnsSmall
		{
			get { return base.GetPropertyValue<int>("ColumnsSmall"); }
			set { SetPropertyValue("ColumnsSmall", value); }
		}

		[Category("Appearance"), NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("Columns"), BaseDesignerNodeVisibleResolver("OnParentChange")]
		public int ColumnsMedium
		{
			get { return base.GetPropertyValue<int>("ColumnsMedium"); }
			set { SetPropertyValue("ColumnsMedium", value); }
		}

		[Category("Appearance"), NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("Columns"), BaseDesignerNodeVisibleResolver("OnParentChange")]
		public int ColumnsLarge
		{
			get { return base.GetPropertyValue<int>("ColumnsLarge"); }
			set { SetPropertyValue("ColumnsLarge", value); }
		}
		
		#endregion
		/// <summary>
		/// Class applied to the rendered grid, defaulting to "FreeStyleGrid_WPB" and read back
		/// through GetClassType rather than the raw property value.
		/// </summary>
		[NodePropertyDefinition, Category("Appearance"), Description("Class"),
		DefaultValue("FreeStyleGrid_WPB"), BaseClassType(BaseClassTypesEnum.FreeStyleClass), BaseDesignerNodeVisibleResolver("Scroll")]
		public override ClassType Theme
		{
			get { return GetClassType(this, "Theme");}
			set { SetPropertyValue("Theme", value); }
		}

		#region overrides
		/// <summary>
		/// Gives all four breakpoint column properties the current Columns value as their default;
		/// for example, with Columns at 3 a request for ColumnsMedium's default yields 3 and
		/// returns true. Other names go to the base resolver.
		/// </summary>
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			if (propertyName == "ColumnsExtraSmall" || propertyName == "ColumnsSmall" || propertyName == "ColumnsMedium" || propertyName == "ColumnsLarge")
			{
				value = base.GetPropertyValue<int>("Columns");
				return true; 
			}
			return base.GetDefaultValue(propertyName, properties, out value);
		}
		/// <summary>
		/// The breakpoint counts are shown only when the root WebFormNode's WebFormGenerator equals
		/// the enum's default value; every other property defers to the base rule.
		/// </summary>
		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "ColumnsExtraSmall" || propertyName == "ColumnsSmall" || propertyName == "ColumnsMedium" || propertyName == "ColumnsLarge")
			{
				return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == default(WebFormGenerators_Enum);
			}
			return base.IsVisibleProperty(propertyName, propertyBag);
		}
		#endregion

		#region Freestyle grid Specific

		/// <summary>
		/// Builds a selection summary node named after this grid plus "_SelectionSummary" (for
		/// example "Orders" gives "Orders_SelectionSummary"). It is rendered as a grid with one
		/// summary field per grid item, in GridItems order.
		/// </summary>
		internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
		{
			SelectionSummaryNode ssn = new SelectionSummaryNode(this, FormDesignerPart);
			ssn.CandidateInternalName = this.InternalName + "_SelectionSummary";
			// The name set above is only a candidate; the form designer part assigns the final
			// internal name before the fields are added.
			this.FormDesignerPart.SetNewInternalName(ssn);
			ssn.GridSummaryRender = SelectionSummaryNode.GridSummaryRender_Enum.Grid;
			foreach (IGridItem gi in this.GridItems)
			{
				SelectionSummaryFieldNode ssfn = new SelectionSummaryFieldNode(ssn, FormDesignerPart);
				ssfn.GridFieldName = gi.InternalName;
				ssn.Children.Add(ssfn);
			}
			return ssn;
		}

		/// <summary>
		/// Collects Variable nodes anywhere under the free-style section, skipping those inside a
		/// plain Grid. Each is kept only when the last entry of its FreeStyleGrid ancestors is this
		/// node, so a variable is claimed by one free-style grid, not by every enclosing one.
		/// </summary>
		internal override BaseCollection<IGridVariableNode> GridVariables
		{
			get
			{
				IEnumerable<BaseDesignerNode> variables = new List<BaseDesignerNode>();
				BaseCollection<IGridVariableNode> coll = new BaseCollection<IGridVariableNode>();
				var child = GetChildByType<FreeStyleSectionNode>();
				if (child != null)
					variables = child.SelectElements(".//Variable");

				// When there is no section child, the loop runs over the empty list and the result
				// is an empty collection.
				foreach (VariableNode vNode in variables)
				{
					if (vNode.SelectSingleElement("ancestor::Grid") == null)
					{
						// It is outside of his grid, but we need to make sure is only for the actual grid and
						// not the closed one
						var ancestorGrids = vNode.SelectElements("ancestor::FreeStyleGrid");
						if (ancestorGrids[ancestorGrids.Count - 1] == this)
							coll.Add(vNode);
					}
				}
				return coll;
			}
		}

		/// <summary>
		/// Same ownership filter as GridVariables, applied to SDTVariable nodes.
		/// </summary>
		internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables
		{
			get
			{
				IEnumerable<BaseDesignerNode> variables = new List<BaseDesignerNode>();
				BaseCollection<IGridSDTVariableNode> coll = new BaseCollection<IGridSDTVariableNode>();
				var child = GetChildByType<FreeStyleSectionNode>();
				if (child != null)
					variables = child.SelectElements(".//SDTVariable");

				foreach (SDTVariableNode vNode in variables)
				{
					if (vNode.SelectSingleElement("ancestor::Grid") == null)
					{
						// It is outside of his grid, but we need to make sure is only for the actual grid and
						// not the closed one
						var ancestorGrids = vNode.SelectElements("ancestor::FreeStyleGrid");
						if (ancestorGrids[ancestorGrids.Count - 1] == this)
							coll.Add(vNode);
					}
				}
				return coll;
			}
		}

		/// <summary>
		/// Same ownership filter as GridVariables, applied to Attribute nodes.
		/// </summary>
		internal override BaseCollection<IGridAttributeNode> GridAttributes
		{
			get
			{
				IEnumerable<BaseDesignerNode> attributes = new List<BaseDesignerNode>();
				BaseCollection<IGridAttributeNode> coll = new BaseCollection<IGridAttributeNode>();
				var child = GetChildByType<FreeStyleSectionNode>();
				if (child != null)
					attributes = child.SelectElements(".//Attribute");

				foreach (AttributeNode aNode in attributes)
				{
					if (aNode.SelectSingleElement("ancestor::Grid") == null)
					{
						// It is outside of his grid, but we need to make sure is only for the actual grid and
						// not the closed one
						var ancestorGrids = aNode.SelectElements("ancestor::FreeStyleGrid");
						if (ancestorGrids[ancestorGrids.Count - 1] == this)
							coll.Add(aNode);
					}
				}
				return coll;
			}
		}

		/// <summary>
		/// Gathers row-level actions and combos whose GetGridIfIsInRowGridAction resolves to this
		/// grid, so actions belonging to a nested grid are left out.
		/// </summary>
		internal override BaseCollection<IInitialize> InGridActions
		{
			get
			{
				BaseCollection<IInitialize> coll = new BaseCollection<IInitialize>();
				var freeStyleChild = GetChildByType<FreeStyleSectionNode>();
				if (freeStyleChild != null)
				{
					foreach (IInitialize action in freeStyleChild.SelectElements(".//Action | .//Combo"))
					{
						if (action is ActionNode)
						{
							// An action sitting directly under a combo is skipped because the
							// combo itself is matched in the else branch, which keeps that pair
							// from being listed twice.
							if (!(action.IParent is ComboNode))
							{
								ActionNode aNode = action as ActionNode;
								if (this == aNode.GetGridIfIsInRowGridAction)
									coll.Add(action);
							}
						}
						else
						{
							ComboNode cNode = action as ComboNode;
							if (this == cNode.GetGridIfIsInRowGridAction)
								coll.Add(action);
						}
					}
				}
				return coll;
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
		/// Refresh code lists visibility setup for every owned variable first, then the free-style
		/// refresh code for every owned attribute.
		/// </summary>
		internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
		{
			foreach (VariableNode v in GridVariables)
				v.AppendVisibilityInitializationCode(sb);
			foreach (AttributeNode att in GridAttributes)
				att.AppendFreeStyleRefreshCode(sb);
		}

		internal override void GenerateCheckAllCode(StringBuilder sb)
		{
		}

		protected override string getRuntimeColumnSelectionWebForm(WebFormPart webFormPart)
		{
			return String.Empty;
		}
		
		/// <summary>
		/// Classic markup: one table row per item. An optional checkbox cell holds the ItemSelected
		/// variable, followed by one cell that concatenates the markup of every section child
		/// implementing IWebFormGenerator. Children without that interface add nothing.
		/// </summary>
		protected override string GridWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			StringBuilder sb;
			Dictionary<string, object> grdProps;
			bool addCheckVariable;
			sb = new StringBuilder();
			GetPropertiesForGridControl(out grdProps, out addCheckVariable);
			// Theme is passed as its string form, or an empty string when no class is set; Columns
			// fixes the number of items per row.
			sb.Append(WebForm.BeginFreeStyleGrid(this.GetControlNameFromId("Grid"), (this.Theme != null ? this.Theme.ToString() : string.Empty), maxRows, this.Columns, conditions, orders, 1, 0, grdProps));

			if (addCheckVariable)
			{
				sb.Append("<TR><TD align=\"left\" valign=\"top\" >");
				sb.Append(WebForm.Variable(this.GetVariableNameFromId("ItemSelected")));
				sb.Append("</TD><TD>");
			}
			else
				sb.Append("<TR><TD>");

			foreach (var child in GetChildByType<FreeStyleSectionNode>().Children)
			{
				if (child is IWebFormGenerator)
					sb.Append(((IWebFormGenerator)child).GetWebForm(webFormPart));
			}
			sb.Append("</TD></TR>");
			sb.Append(WebForm.EndFreeStyleGrid());
			return sb.ToString();
		}

		/// <summary>
		/// Fills the grid control properties shared by both form builders. Drag and drop are
		/// switched on either by the node's own flags or by multiple-selection drag and drop. Only
		/// the grid type decides whether a base table or an SDT collection is recorded.
		/// </summary>
		private void GetPropertiesForGridControl(out Dictionary<string, object> props, out bool addCheckVariable)
		{
			bool hasOrderSelection, hasMultiRowDeleteVar, hasMultiRowSelectVar;
			props = new Dictionary<string, object>();
			HasMultirrow(out hasOrderSelection, out hasMultiRowDeleteVar, out hasMultiRowSelectVar);

			if (this.AllowDrag || this.HasMultipleSelectionDragAndDrop())
				props.Add("AllowDrag", true);

			if (this.AllowDrop || this.HasMultipleSelectionDragAndDrop())
				props.Add("AllowDrop", true);

			if (this.GridType == GridType_Enum.WithBaseTable)
			{
				// A base-table grid with no transaction set simply gets no ControlBaseTable entry.
				if (this.BaseTrn != null)
					props.Add("ControlBaseTable", this.BaseTrn.GetFullQualifiedName(this.FormDesignerPart.Model));
			}

			if (this.GridType == GridType_Enum.SDTGrid)
				props.Add("collection", this.GetSDTCollection());

			// A checkbox column is needed as soon as order selection, multi-row delete or
			// multi-row select is present.
			addCheckVariable = hasOrderSelection || hasMultiRowDeleteVar || hasMultiRowSelectVar;
		}

		protected override string GetRuntimeColumnSelectionAbstractWebForm(WebFormPart webFormPart)
		{
			return String.Empty;
		}

		/// <summary>
		/// Responsive markup: the shared properties are extended with the rendering mode and the
		/// per-breakpoint column counts. Then a grid, a full-width container table and one row are
		/// opened, with the optional checkbox cell first. The section content goes in the next
		/// cell, in a responsive table with its own row and cell for each child.
		/// </summary>
		protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			StringBuilder sb;
			Dictionary<string, object> gridBuilderConfiguration;
			bool addCheckVariable;
			sb = new StringBuilder();
			GetPropertiesForGridControl(out gridBuilderConfiguration, out addCheckVariable);
			// Indexer assignment is used here, so these keys overwrite any value already present
			// instead of throwing the way Add would on a duplicate.
			gridBuilderConfiguration["RenderingMode"] = "Responsive";
			gridBuilderConfiguration["MaxCols"] = this.Columns;
			gridBuilderConfiguration["multi_columns_xs"] = this.ColumnsExtraSmall;
			gridBuilderConfiguration["multi_columns_sm"] = this.ColumnsSmall;
			gridBuilderConfiguration["multi_columns_md"] = this.ColumnsMedium;
			gridBuilderConfiguration["multi_columns_lg"] = this.ColumnsLarge;

			sb.Append(WebLayoutHelper.BeginGrid(this.GetControlNameFromId("Grid"), (this.Theme != null ? this.Theme.ToString() : string.Empty), maxRows, conditions, orders, gridBuilderConfiguration));
			sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId("FreeStyleContainerTable"), "LanviRaTable_FullWidth"));
			sb.Append(WebLayoutHelper.BeginTableRow());
			if (addCheckVariable)
			{
				WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
				Dictionary<string, object> grdProps = new Dictionary<string, object>();
				grdProps["labelPosition"] = "None";
				sb.Append(WebLayoutHelper.BeginTableCell(string.Empty, settings.CheckBoxCellFreeStyleClass));
				// The selection checkbox is emitted with its label position set to "None", so only
				// the box shows in the cell.
				sb.Append(WebLayoutHelper.Variable(this.GetVariableNameFromId("ItemSelected"), null, null, null, grdProps));
				sb.Append(WebLayoutHelper.EndTableCell());
			}
			sb.Append(WebLayoutHelper.BeginTableCell());
			sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("MainFreeStyleResponsiveTable"), null));
			foreach (var child in GetChildByType<FreeStyleSectionNode>().Children)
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

		public override bool ShouldGenerateNewCheckAll()
		{
			return false;
		}

		/// <summary>
		/// Emits load-time initialization only for the combos in InGridActions; plain actions are
		/// filtered out.
		/// </summary>
		internal override void LoadComboActions(StringBuilder sb)
		{
			foreach (IInitialize action in InGridActions.Where(n => n is ComboNode))
				sb.Append(action.Initialize(String.Empty, Event_Type.Load, null));
		}

		/// <summary>
		/// Lazily yields this grid's variables that are selected keys or that should appear in the
		/// selected-items grid, in GridVariables order.
		/// </summary>
		internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
		{
			foreach (IGridVariableNode v in this.GridVariables)
			{
				if (v.IsSelectedKey() || v.ShouldShowInSelectedGrid())
					yield return v;
			}
		}

		/// <summary>
		/// The checks run in a fixed order. A nested grid never needs a key, even if ForceMultirow
		/// is set. Forced multirow wins next. A conditionally confirmed action owned by this grid
		/// also requires one. Otherwise the new row-selection rule decides.
		/// </summary>
		internal override bool NeedGenerateGridKey
		{
			get
			{
				if (this.IsNestedGrid)
					return false;

				if (this.ForceMultirow)
					return true;

				foreach (ActionNode action in this.SelectElements(".//Action[@Confirm = \"Conditional\"]"))
				{
					bool is_for_me = false;
					is_for_me = PertainsToThisFreestyle(action);
					if (is_for_me)
						return true;
				}
				return ShouldGenerateNewRowSelection();
			}
		} 

		/// <summary>
		/// Ownership test used for conditional actions: true only when the node has no plain Grid
		/// ancestor and its last FreeStyleGrid ancestor is this node, matching the filter used by
		/// the Grid* collections.
		/// </summary>
		private bool PertainsToThisFreestyle(BaseDesignerNode node)
		{
			if (node.SelectSingleElement("ancestor::Grid") == null)
			{
				var ancestorGrids = node.SelectElements("ancestor::FreeStyleGrid");
				if (ancestorGrids[ancestorGrids.Count - 1] == this)
					return true;
			}
			return false;
		}
		#endregion
	}
}
