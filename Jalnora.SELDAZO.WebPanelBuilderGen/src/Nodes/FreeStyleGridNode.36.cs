/*
 * Models a free-style grid node in the web panel designer and turns it into form markup, either as
 * classic HTML table rows or as a responsive layout. The grid's content lives in a
 * FreeStyleSectionNode child. The variable, SDT variable, attribute and in-row action collections
 * are rebuilt from that subtree on every read, keeping only nodes that belong to this grid and not
 * to a plain Grid inside it. The refresh, combo-loading and grid-key logic read those collections.
 * Both markup paths start from the same control property dictionary and then emit the section's
 * children in order.
 */
#region usings

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common;
using Jalnora.Common.Collections;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Helpers;
using Jalnora.Common.Properties;
using Jalnora.Core.UI.EDT;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Editors.Shared;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.EventBased.EventHandlers.Interfaces;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WpbGen;
using LanviRa.Resources;

#endregion



namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Designer node for a free-style grid. It turns off several standard grid features, such as
	/// standard actions, order selection, check-all and runtime column selection, and gives
	/// per-breakpoint column counts for the responsive generator.
	/// </summary>
	[NodeDefinition("FreeStyleGrid", false, "LanviRa.Resources.Icons, FreeStyleGrid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	public class FreeStyleGridNode : BaseGridNode, INodeGetDefaultValue, INodeIsVisibleProperty
	{
		/// <summary>
		/// Adds no state of its own; the parent node and designer part are handed to the base node.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public FreeStyleGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart)
		{
		}

		/// <summary>
		/// Actions for this grid come from its first ActionsNode child, or whatever GetChildByType
		/// returns when there is none.
		/// </summary>
		public override ActionsNode IWebFormActionsContainer
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.GetChildByType<ActionsNode>(); }
		}
		/// <summary>
		/// A free-style grid never asks for the standard actions subroutine, so
		/// StandardActionSubroutineCode returning null is consistent with it.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool GenerateStandardActionsSubroutine()
		{
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string StandardActionSubroutineCode()
		{
			return null;
		}

		/// <summary>
		/// Shows the internal name when it has one, for example "Products", and falls back to the
		/// base caption only when the name is null or empty.
		/// </summary>
		public override string InternalCaption
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (String.IsNullOrEmpty(this.InternalName))
					return (string)base.InternalCaption;

				else
					return (string)this.InternalName;
			}
		}

		/// <summary>
		/// Base column count. It is passed directly to the classic free-style grid markup and is
		/// the fallback default for the four breakpoint column properties below.
		/// </summary>
		[Category("Appearance")]
		[NodePropertyDefinition]
		[DefaultValue(1)]
		public int Columns
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.GetPropertyValue<int>("Columns"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { this.SetPropertyValue("Columns", value); }
		}
		/// <summary>
		/// The breakpoint column properties share the same resolvers: visibility is decided in
		/// IsVisibleProperty and the default comes from Columns through GetDefaultValue.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Appearance")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("Columns")]
		public int ColumnsExtraSmall
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.GetPropertyValue<int>("ColumnsExtraSmall");}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("ColumnsExtraSmall", value); }
		}
		[Category("Appearance")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("Columns")]
		public int ColumnsSmall
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.GetPropertyValue<int>("ColumnsSmall"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("ColumnsSmall", value);}
		}
		[Category("Appearance")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("Columns")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public int ColumnsMedium
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.GetPropertyValue<int>("ColumnsMedium"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("ColumnsMedium", value);}
		}
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("Columns")]
		[NodePropertyDefinition]
		public int ColumnsLarge
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.GetPropertyValue<int>("ColumnsLarge"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("ColumnsLarge", value);}
		}

		/// <summary>
		/// CSS class for the grid, read through GetClassType. When it is null, both markup methods
		/// pass an empty string instead.
		/// </summary>
		[NodePropertyDefinition]
		[BaseClassType(BaseClassTypesEnum.FreestyleGrid)]
		[Description("Class")]
		[Category("Appearance")]
		[DefaultValue("FreeStyleGrid_WPB")]
        [BaseDesignerNodeVisibleResolver("Scroll")]
		public override ClassType Theme
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return (ClassType)GetClassType(this, "Theme"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("Theme", value); }
		}
		/// <summary>
		/// Supplies defaults for the property grid. Each breakpoint column count defaults to the
		/// current Columns value, so with Columns = 3 an unset ColumnsMedium shows 3.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "ColumnsMedium" || propertyName == "ColumnsSmall" || propertyName == "ColumnsLarge" || propertyName == "ColumnsExtraSmall")
			{
				value = this.GetPropertyValue<int>("Columns");
				return true;
			}
			else
				value = null;
			// Any property other than the four breakpoint counts is left to the base
			// implementation, which overwrites the null assigned just above.
			return base.GetDefaultValue(propertyName, properties, out value);
		}

		/// <summary>
		/// The breakpoint counts are shown only when the root WebFormNode uses the MantonBoots
		/// generator. All other properties follow the base rules.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "ColumnsExtraSmall" || propertyName == "ColumnsSmall" || propertyName == "ColumnsMedium" || propertyName == "ColumnsLarge")
				return ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.MantonBoots);
			else
				return base.IsVisibleProperty(propertyName, propertyBag);
		}

		/// <summary>
		/// Builds a selection summary rendered as a grid, with one SelectionSummaryFieldNode for
		/// each grid item, in GridItems order.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
		{
			SelectionSummaryNode ssn;
			ssn = new SelectionSummaryNode(this, (FormDesignerPart)this.FormDesignerPart);
			// A grid named "Products" proposes "Products_SelectionSummary". SetNewInternalName is
			// called before any fields are added.
			ssn.CandidateInternalName = this.InternalName + "_SelectionSummary";
			this.FormDesignerPart.SetNewInternalName(ssn);
			ssn.GridSummaryRender = SelectionSummaryNode.GridSummaryRender_Enum.Grid;
			foreach (IGridItem gridField in this.GridItems)
			{
				SelectionSummaryFieldNode sumField;
				sumField = new SelectionSummaryFieldNode(ssn, (FormDesignerPart)this.FormDesignerPart);
				// Each summary field is linked to its grid item by the item's internal name.
				sumField.GridFieldName = gridField.InternalName;
				ssn.Children.Add(sumField);
			}
			return ssn;
		}

		/// <summary>
		/// Collects VariableNode descendants of the free-style section that belong to this grid. It
		/// returns an empty collection when there is no section.
		/// </summary>
		internal override BaseCollection<IGridVariableNode> GridVariables
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Starts as an empty list so the loop below runs zero times when there is no
				// section child.
				IEnumerable<BaseDesignerNode> vars = new List<BaseDesignerNode>();
				var query = new BaseCollection<IGridVariableNode>();

				var section = this.GetChildByType<FreeStyleSectionNode>();
				if (section != null)
					vars = section.SelectElements(".//Variable");
				foreach (VariableNode item in vars)
				{
					// Variables inside a plain Grid are left out here, because that grid handles
					// them.
					if (item.SelectSingleElement("ancestor::Grid") == null)
					{
						var ancestors = item.SelectElements("ancestor::FreeStyleGrid");
						// The variable is kept only when the last entry of its FreeStyleGrid
						// ancestor list is this node. This rule is shared with GridSDTVariables,
						// GridAttributes and PertainsToThisFreestyle.
						if (ancestors[ancestors.Count - 1] == this)
							query.Add(item);
					}
				}
				return query;
			}
		}

		/// <summary>
		/// Same selection rule as GridVariables, applied to SDTVariable elements.
		/// </summary>
		internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				IEnumerable<BaseDesignerNode> vars = new List<BaseDesignerNode>();
				var query = new BaseCollection<IGridSDTVariableNode>();

				var section = this.GetChildByType<FreeStyleSectionNode>();
				if (section != null)
					vars = section.SelectElements(".//SDTVariable");
				foreach (SDTVariableNode item in vars)
				{
					if (item.SelectSingleElement("ancestor::Grid") == null)
					{
						var ancestors = item.SelectElements("ancestor::FreeStyleGrid");
						if (ancestors[ancestors.Count - 1] == this)
							query.Add(item);
					}
				}
				return query;
			}
		}

		/// <summary>
		/// Same selection rule as GridVariables, applied to Attribute elements.
		/// </summary>
		internal override BaseCollection<IGridAttributeNode> GridAttributes
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				IEnumerable<BaseDesignerNode> vars = new List<BaseDesignerNode>();
				var query = new BaseCollection<IGridAttributeNode>();

				var section = this.GetChildByType<FreeStyleSectionNode>();
				if (section != null)
					vars = section.SelectElements(".//Attribute");
				foreach (AttributeNode item in vars)
				{
					if (item.SelectSingleElement("ancestor::Grid") == null)
					{
						var ancestors = item.SelectElements("ancestor::FreeStyleGrid");
						if (ancestors[ancestors.Count - 1] == this)
							query.Add(item);
					}
				}
				return query;
			}
		}

		/// <summary>
		/// Gathers the actions and combos in the section that resolve to this grid as their in-row
		/// grid.
		/// </summary>
		internal override BaseCollection<IInitialize> InGridActions
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				BaseCollection<IInitialize> query = new BaseCollection<IInitialize>();

				var section = this.GetChildByType<FreeStyleSectionNode>();
				if (section != null)
				{
					// One query returns both Action and Combo elements. Every element is then
					// handled as either an ActionNode or a ComboNode.
					foreach (IInitialize action in section.SelectElements(@".//Action | .//Combo"))
					{
						if (action is ActionNode)
						{
							// An action whose parent is a ComboNode is skipped, so it is
							// represented only through its combo.
							if (!(action.IParent is ComboNode))
							{
								ActionNode actionNode = action as ActionNode;
								if (this == actionNode.GetGridIfIsInRowGridAction)
									query.Add(action);
							}
						}
						else
						{
							// Anything that is not an ActionNode is treated as a ComboNode and
							// kept when its row grid is this one.
							ComboNode comboNode = action as ComboNode;
							if (this == comboNode.GetGridIfIsInRowGridAction)
								query.Add(action);
						}
					}
				}
				return query;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override bool HandlesOrderSelectionInGrid()
		{
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{
			return;
		}

		/// <summary>
		/// For the grid refresh, visibility initialization code is added for each grid variable
		/// first, and then free-style refresh code for each grid attribute.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
		{
			foreach (VariableNode gridVariable in GridVariables)
				gridVariable.AppendVisibilityInitializationCode(sb);
			foreach (AttributeNode gridAttribute in GridAttributes)
				gridAttribute.AppendFreeStyleRefreshCode(sb);
			return;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void GenerateCheckAllCode(StringBuilder sb)
		{
			return;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override string getRuntimeColumnSelectionWebForm(WebFormPart webFormPart)
		{
			string content = string.Empty;
			return content;
		}

		/// <summary>
		/// Classic HTML form. A single table row wraps the section's children, and a leading cell
		/// holds the row-selection variable when one is needed.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override string GridWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			StringBuilder sb = new StringBuilder();
			Dictionary<string, object> props;
			bool addCheckVariable;
			// The drag/drop, base table and collection properties are shared with
			// GetGridAbstractWebForm, together with the row-selection flag.
			GetPropertiesForGridControl(out props, out addCheckVariable);

			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginFreeStyleGrid(GetControlNameFromId("Grid"), Theme != null ? Theme.ToString() : String.Empty, maxRows, Columns, conditions, orders, 1, 0, props));
			// With row selection, the "ItemSelected" variable gets its own top-left cell and the
			// content goes in a second cell. Without it, the content takes the only cell.
			if (addCheckVariable)
			{
				sb.Append("<TR><TD align=\"left\" valign=\"top\" >");
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(GetVariableNameFromId("ItemSelected")));
				sb.Append("</TD><TD>");
				// The section child must exist here, because its Children are read directly. Only
				// children that implement IWebFormGenerator add markup.
				foreach (BaseDesignerNode child in base.GetChildByType<FreeStyleSectionNode>().Children)
				{
					if (child is IWebFormGenerator)
						sb.Append(((IWebFormGenerator)child).GetWebForm(webFormPart));
				}
				sb.Append("</TD></TR>");
			}
			else
			{
				sb.Append("<TR><TD>");
				foreach (BaseDesignerNode child in base.GetChildByType<FreeStyleSectionNode>().Children)
				{
					if (child is IWebFormGenerator)
						sb.Append(((IWebFormGenerator)child).GetWebForm(webFormPart));
				}
				sb.Append("</TD></TR>");
			}
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndFreeStyleGrid());
			return sb.ToString();
		}

		/// <summary>
		/// Builds the control properties shared by both markup paths. Keys are added only when
		/// their condition holds.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void GetPropertiesForGridControl(out Dictionary<string, object> props, out bool addCheckVariable)
		{
			props = new Dictionary<string, object>();
			// Multiple-selection drag and drop sets both AllowDrag and AllowDrop. Otherwise each
			// key follows its own flag.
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
			// ControlBaseTable needs both a base transaction and the WithBaseTable grid type. The
			// collection key is added only for SDT grids.
			if (BaseTrn != null && GridType == GridType_Enum.WithBaseTable)
				props.Add("ControlBaseTable", BaseTrn.GetFullQualifiedName(this.FormDesignerPart.Model));
			if (GridType == GridType_Enum.SDTGrid)
				props.Add("collection", GetSDTCollection());
			// The row-selection flag decides whether the ItemSelected variable cell is emitted.
			addCheckVariable = ShouldIncludeRowSelection();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override string GetRuntimeColumnSelectionAbstractWebForm(WebFormPart webFormPart)
		{
			string content = string.Empty;
			return content;
		}

		/// <summary>
		/// Responsive layout: grid, then a full-width table with one row holding an optional
		/// checkbox cell and a cell containing a responsive table. After that row comes an optional
		/// pop-over row.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			StringBuilder sb = new StringBuilder();
			Dictionary<string, object> props;
			bool addCheckVariable;
			GetPropertiesForGridControl(out props, out addCheckVariable);

			// The indexer is used so these keys are set even if the shared dictionary already
			// holds them. Each breakpoint count is taken from its own property.
			props["RenderingMode"] = "Responsive";
			props["MaxCols"] = Columns;
			props["multi_columns_xs"] = ColumnsExtraSmall;
			props["multi_columns_sm"] = ColumnsSmall;
			props["multi_columns_md"] = ColumnsMedium;
			props["multi_columns_lg"] = ColumnsLarge;

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginGrid(GetControlNameFromId("Grid"), Theme != null ? Theme.ToString() : String.Empty, maxRows, conditions, orders, props));
			sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("FreeStyleContainerTable"), "LanviRaTable_FullWidth"));
			sb.Append(WebLayoutHelper.BeginTableRow());

			// The selection variable is emitted with labelPosition "None", in a cell whose class
			// comes from the web panel designer settings.
			if (addCheckVariable)
			{
				WebPanelDesignerSettings settingNode = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();

				Dictionary<string, object> props2 = new Dictionary<string, object>();
				props2["labelPosition"] = "None";

				sb.Append(WebLayoutHelper.BeginTableCell("", settingNode.CheckBoxCellFreeStyleClass));
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable(
					(string)GetVariableNameFromId("ItemSelected"),
					null, null, null, props2));
				sb.Append(WebLayoutHelper.EndTableCell());
			}

			sb.Append(WebLayoutHelper.BeginTableCell());
			sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("MainFreeStyleResponsiveTable"), null));

			// Each child of the section that implements IAbstractWebFormGenerator gets its own row
			// and cell, so children stack vertically in their original order.
			foreach (BaseDesignerNode column in base.GetChildByType<FreeStyleSectionNode>().Children)
			{
				if (column is IAbstractWebFormGenerator)
				{
					sb.Append(WebLayoutHelper.BeginTableRow());
					sb.Append(WebLayoutHelper.BeginTableCell());
					sb.Append(((IAbstractWebFormGenerator)column).GetAbstractWebForm(webFormPart));
					sb.Append(WebLayoutHelper.EndTableCell());
					sb.Append(WebLayoutHelper.EndTableRow());
				}
			}

			sb.Append(WebLayoutHelper.EndResponsiveTable());
			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());

			// Pop-over controls are placed in an invisible section in an extra row, only when
			// PopOverHelper reports that this grid needs them.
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

			// The table is closed before the grid, reversing the opening order.
			sb.Append(WebLayoutHelper.EndTable());
			sb.Append(WebLayoutHelper.EndGrid());
			return sb.ToString();
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool ShouldGenerateNewCheckAll()
		{
			return false;
		}
		/// <summary>
		/// Emits Load-event initialization code only for the combos among InGridActions. In-row
		/// actions that are not combos are ignored here.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void LoadComboActions(StringBuilder sb)
		{
			foreach (IInitialize n in InGridActions.Where(n => n is ComboNode))
			{
				sb.Append(n.Initialize(String.Empty, Event_Type.Load, null));
			}
		}
		/// <summary>
		/// Lazily yields the grid variables that are a selected key or are shown in the selected
		/// grid. GridVariables is recomputed each time the result is enumerated.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
		{
			foreach (VariableNode item in GridVariables)
			{
				if (item.IsSelectedKey() || item.ShouldShowInSelectedGrid())
					yield return item;
			}
		}
		/// <summary>
		/// Decides whether a grid key is needed. The checks run in order and the first match wins,
		/// so a nested grid returns false even when ForceMultirow is set.
		/// </summary>
		internal override bool NeedGenerateGridKey
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (this.IsNestedGrid) return false;
				if (ForceMultirow) return true;
				// Any action with Confirm = "Conditional" in this node's subtree needs the key,
				// but only if it belongs to this grid and not to an inner grid.
				var actionsConditional = this.SelectElements(@".//Action[@Confirm = ""Conditional""]");
				foreach (ActionNode action in actionsConditional)
				{
					if (PertainsToThisFreestyle(action))
						return true;
				}
				// When nothing above matched, the answer comes from the new row selection setting.
				return ShouldGenerateNewRowSelection();
			}
		}
		/// <summary>
		/// True only when the node has no plain Grid ancestor and the last entry of its
		/// FreeStyleGrid ancestor list is this grid. This matches the rule used by the grid
		/// collection properties.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool PertainsToThisFreestyle(BaseDesignerNode node)
		{
			if (node.SelectSingleElement("ancestor::Grid") == null)
			{
				var ancestors = node.SelectElements("ancestor::FreeStyleGrid");
				if (ancestors[ancestors.Count - 1] == this)
					return true;
			}
			return false;
		}
	}
}
