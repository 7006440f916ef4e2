/*
 * Describes a free-style grid in the web panel designer and produces the code and markup generated
 * for it. All content lives under the grid's FreeStyleSectionNode child. The getters for
 * variables, SDT variables and attributes query that section and keep only the items that are not
 * inside a Grid and whose last FreeStyleGrid ancestor is this node. The load and refresh code and
 * the grid key decision are built from those filtered sets. GetPropertiesForGridControl builds one
 * property dictionary that both markup renderers use: the classic WebForm table and the responsive
 * abstract layout. Standard actions, order selection, column selection and both check-all variants
 * are switched off by returning false, null, empty strings or doing nothing.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Common.Collections;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System.Text;
using System.Collections.Generic;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common;
using Jalnora.Architecture.UI.Framework.Packages;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The node is registered under the element name "FreeStyleGrid". The XPath queries below
	/// ("ancestor::FreeStyleGrid") match on that same name, so renaming it would change which items
	/// each grid claims.
	/// </summary>
	[NodeDefinition("FreeStyleGrid", false, "LanviRa.Resources.Icons, FreeStyleGrid",typeof(LanviRa.Resources.Icons),
		InternalNameVisible = true, InternalNameDescription = "Name",
		CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	public class FreeStyleGridNode : BaseGridNode, INodeGetDefaultValue, INodeIsVisibleProperty
	{
		#region Constructor

		[MethodImpl(MethodImplOptions.NoInlining)]
		public FreeStyleGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
		{
		}

		#endregion

		#region Properties

		/// <summary>
		/// Returns the ActionsNode child as located by GetChildByType, rather than searching deeper
		/// in the tree.
		/// </summary>
		public override ActionsNode IWebFormActionsContainer
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.GetChildByType<ActionsNode>(); }
		}
		#endregion

		#region Methods

		#region Generate standard actions logic
		/// <summary>
		/// Gets a value indicating whether this <see cref="BaseDesignerNode"/> 
		/// leads to generation of the a standard action subroutine or not.
		/// </summary>
		/// <returns>A <see langword="bool"/> value indicating whether to generate 
		/// a standard action subroutine.</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool GenerateStandardActionsSubroutine()
		{
			// FreeStyle Grids do not manage/generate any standard actions.
			return false;
		}

		/// <summary>
		/// Used to get the generated code for a node that leads to generation of a standard action subroutine.
		/// If the node do not lead to generation of the subroutine the implementation should return null, but the
		/// method GenerateStandardActionsSubroutine should return false...
		/// </summary>
		/// <returns>Generated code.</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string StandardActionSubroutineCode()
		{
			// FreeStyle Grids do not manage/generate any standard actions.
			return null;
		}

		#endregion

		public override string InternalCaption
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get {
				// Falls back to the base caption only when InternalName is null or empty. For
				// example, InternalName "Products" gives the caption "Products", and "" gives the
				// base caption.
				if (string.IsNullOrEmpty(this.InternalName))
				{
					return (base.InternalCaption);
				}
				return (this.InternalName);
			}
		}

		#region Properties for the property grid

		/// <summary>
		/// The getter reads through GetClassType and the setter writes through SetPropertyValue
		/// under the same key, "Theme". Both strings must match, or a value that is set will never
		/// be read back. The declared default class is "FreeStyleGrid_WPB".
		/// </summary>
		[NodePropertyDefinition]
		[Description("Class")]
		[BaseDesignerNodeVisibleResolver("Scroll")]
		[DefaultValue("FreeStyleGrid_WPB")]
		[BaseClassType(BaseClassTypesEnum.FreeStyleGrid)]
		[Category("Appearance")]
		public override ClassType Theme
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return (ClassType)BaseDesignerNode.GetClassType(this, "Theme"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { this.SetPropertyValue("Theme", value); }
		}

		#endregion

		#region INodeGetDefaultValue

		/// <summary>
		/// Retrieve de default value for the property.
		/// </summary>
		/// <param name="propertyName">Property Name</param>
		/// <param name="properties">The <see cref="IPropertyBag"/> object which provides access to the current properties of the node.</param>
		/// <param name="value">The default value.</param>
		/// <returns>true if the node default value is valid, false otherwise.</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// Adds no grid-specific defaults; every property name is resolved by the base
			// implementation.
			return (base.GetDefaultValue(propertyName, properties, out value));
		}
		#endregion

		#region INodeIsVisibleProperty

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Visibility is decided entirely by the base class.
			return (base.IsVisibleProperty(propertyName, propertyBag));
		}
		#endregion

		#endregion

		#region GridSection

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override IContentPageProperties GetContentPageProperties()
		{
			// The free-style section supplies the content page properties. The result may be null,
			// which the collection getters below guard against.
			return this.GetChildByType<FreeStyleSectionNode>();
		}
		#endregion

		#region Grid overriden properties

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
		{
			// Builds a new summary node but does not add it to this node's Children. The candidate
			// name is derived from the grid name, e.g. "Grid1" gives "Grid1_SelectionSummary", and
			// it is then passed to SetNewInternalName on the part.
			SelectionSummaryNode selectionSummaryNode = new SelectionSummaryNode(this, this.FormDesignerPart);
			selectionSummaryNode.CandidateInternalName = this.InternalName + "_SelectionSummary";
			this.FormDesignerPart.SetNewInternalName(selectionSummaryNode);
			selectionSummaryNode.GridSummaryRender = SelectionSummaryNode.GridSummaryRender_Enum.Grid;
			// Adds one summary field per grid item, in GridItems order, each linked to the item by
			// its InternalName.
			foreach (IGridItem gridItem in this.GridItems)
			{
				SelectionSummaryFieldNode gridSummaryFieldNode = new SelectionSummaryFieldNode(selectionSummaryNode, this.FormDesignerPart);
				gridSummaryFieldNode.GridFieldName = gridItem.InternalName;
				selectionSummaryNode.Children.Add(gridSummaryFieldNode);
			}
			return selectionSummaryNode;
		}

		/// <summary>
		/// Variables of the grid
		/// </summary>
		internal override BaseCollection<IGridVariableNode> GridVariables
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get {
				// Starts from an empty list so that a grid without a section yields an empty
				// collection instead of failing in the loop.
				IEnumerable<BaseDesignerNode> xpathVariables = new List<BaseDesignerNode>();
				BaseCollection<IGridVariableNode> gridVariables = new BaseCollection<IGridVariableNode>();
				var freeStyleSection = this.GetChildByType<FreeStyleSectionNode>();
				if (freeStyleSection != null)
					xpathVariables = freeStyleSection.SelectElements(".//Variable");
				// Items under the section always have this grid as an ancestor, so the ancestor
				// list has at least one entry. A variable inside a Grid is skipped. A variable
				// whose last listed FreeStyleGrid ancestor is another grid belongs to that grid,
				// not this one.
				foreach (VariableNode variable in xpathVariables)
				{
					if (variable.SelectSingleElement("ancestor::Grid") == null)
					{
						IBaseCollection<BaseDesignerNode> ancestorFreeStyleGrids = variable.SelectElements("ancestor::FreeStyleGrid");
						if (ancestorFreeStyleGrids[ancestorFreeStyleGrids.Count - 1] == this)
						{
							gridVariables.Add(variable);
						}
					}
				}
				return gridVariables;
			}
		}

		/// <summary>
		/// SDT Variables of the grid
		/// </summary>
		internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get {
				// Same filtering as GridVariables, applied to SDTVariable elements.
				IEnumerable<BaseDesignerNode> xpathVariables = new List<BaseDesignerNode>();
				BaseCollection<IGridSDTVariableNode> gridSDTVariables = new BaseCollection<IGridSDTVariableNode>();
				var freeStyleSection = this.GetChildByType<FreeStyleSectionNode>();
				if (freeStyleSection != null)
					xpathVariables = freeStyleSection.SelectElements(".//SDTVariable");
				foreach (SDTVariableNode variable in xpathVariables)
				{
					if (variable.SelectSingleElement("ancestor::Grid") == null)
					{
						IBaseCollection<BaseDesignerNode> ancestorFreeStyleGrids = variable.SelectElements("ancestor::FreeStyleGrid");
						if (ancestorFreeStyleGrids[ancestorFreeStyleGrids.Count - 1] == this)
						{
							gridSDTVariables.Add(variable);
						}
					}
				}
				return gridSDTVariables;
			}
		}

		/// <summary>
		/// Attributes of the grid
		/// </summary>
		internal override BaseCollection<IGridAttributeNode> GridAttributes
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get {
				// Same filtering as GridVariables, applied to Attribute elements.
				IEnumerable<BaseDesignerNode> xpathAttributes = new List<BaseDesignerNode>();
				BaseCollection<IGridAttributeNode> gridAttributes = new BaseCollection<IGridAttributeNode>();
				var freeStyleSection = this.GetChildByType<FreeStyleSectionNode>();
				if (freeStyleSection != null)
					xpathAttributes = freeStyleSection.SelectElements(".//Attribute");
				foreach (AttributeNode attribute in xpathAttributes)
				{
					if (attribute.SelectSingleElement("ancestor::Grid") == null)
					{
						IBaseCollection<BaseDesignerNode> ancestorFreeStyleGrids = attribute.SelectElements("ancestor::FreeStyleGrid");
						if (ancestorFreeStyleGrids[ancestorFreeStyleGrids.Count - 1] == this)
						{
							gridAttributes.Add(attribute);
						}
					}
				}
				return gridAttributes;
			}
		}

		/// <summary>
		/// Actions in the grid
		/// </summary>
		internal override BaseCollection<IInitialize> InGridActions
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// A new collection is built on every read, so repeated use in one generation pass
				// repeats the XPath search.
				BaseCollection<IInitialize> inGridActions = new BaseCollection<IInitialize>();
				var freeStyleSection = this.GetChildByType<FreeStyleSectionNode>();
				if (freeStyleSection != null)
				{
					// The XPath union returns both actions and combos. The else branch assumes
					// that any element that is not an ActionNode is a ComboNode.
					foreach (IInitialize inGridAction in freeStyleSection.SelectElements(".//Action | .//Combo"))
					{
						if (inGridAction is ActionNode)
						{
							// An action whose parent is a combo is skipped here, because the combo
							// itself is collected in the else branch.
							if (!(inGridAction.IParent is ComboNode))
							{
								ActionNode action = inGridAction as ActionNode;
								// Ownership is decided by the item's own
								// GetGridIfIsInRowGridAction, not by the ancestor filter used for
								// variables.
								if (this == action.GetGridIfIsInRowGridAction)
								{
									inGridActions.Add(inGridAction);
								}
							}
						}
						else
						{
							ComboNode combo = inGridAction as ComboNode;
							if (this == combo.GetGridIfIsInRowGridAction)
							{
								inGridActions.Add(inGridAction);
							}
						}
					}
				}
				return inGridActions;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override bool HandlesOrderSelectionInGrid()
		{
			// Free-style grids never emit order selection logic.
			return false;
		}

		/// <summary>
		/// No grid-specific load code is added.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
		{
			// Variable visibility initialization is appended before the attribute refresh code, so
			// the generated refresh event keeps that order.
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
		/// Deprecated check-all code is never generated for this grid.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void GenerateDeprecatedCheckAllCode(StringBuilder sb)
		{
		}

		#endregion

		#region WebForm default generation

		/// <summary>
		/// Create a WebFormPart and render grid structure to get columns selection control
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override string getRuntimeColumnSelectionWebForm(WebFormPart webFormPart)
		{
			// Web Free Style grids does not support ToggleActive
			return string.Empty;
		}

		/// <summary>
		/// Create a WebFormPart and render grid structure withOUT toggle active grid 
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override string GridWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			// Classic WebForm rendering uses a single table row. The row has an optional selection
			// cell followed by one cell that holds all the section content.
			StringBuilder sb = new StringBuilder();

			bool addCheckVariable;
			Dictionary<string, object> properties;
			// Drag/drop, data source and row selection settings are shared with
			// GetGridAbstractWebForm through this helper.
			GetPropertiesForGridControl(out properties, out addCheckVariable);

			// The section is dereferenced for Columns without a null check, so this renderer
			// requires the FreeStyleSectionNode child to exist.
			FreeStyleSectionNode section = this.GetChildByType<FreeStyleSectionNode>();

			sb.Append(WebForm.BeginFreeStyleGrid(
				this.GetControlNameFromId("Grid"),
				(this.Theme != null) ? this.Theme.ToString() : string.Empty,
				maxRows,
				section.Columns,
				conditions,
				orders,
				1,
				0,
				properties
			));

			// With row selection on, the "ItemSelected" variable gets its own left-aligned,
			// top-aligned cell, and the content cell follows it. Otherwise only the content cell
			// is opened. Both paths are closed by the same "</TD></TR>".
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

			// Only children that implement IWebFormGenerator contribute markup; other children are
			// skipped without output.
			foreach (BaseDesignerNode child in this.GetChildByType<FreeStyleSectionNode>().Children)
			{
				if (child is IWebFormGenerator)
					sb.Append(((IWebFormGenerator)child).GetWebForm(webFormPart));
			}
			sb.Append("</TD></TR>");

			sb.Append(WebForm.EndFreeStyleGrid());
			return sb.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void GetPropertiesForGridControl(out Dictionary<string, object> props, out bool addCheckVariable)
		{
			// Keys are added only when they apply, so the dictionary may be empty.
			props = new Dictionary<string, object>();

			// Multiple-selection drag and drop forces both flags on. Otherwise each flag is copied
			// on its own; for example, AllowDrag true with AllowDrop false adds only "AllowDrag".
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

			// A base-table grid needs both BaseTrn and the WithBaseTable type to get
			// "ControlBaseTable". An SDT grid gets "collection" instead. Any other case adds no
			// data-source key.
			if (BaseTrn != null && this.GridType == GridType_Enum.WithBaseTable)
			{
				props.Add("ControlBaseTable", BaseTrn.GetFullQualifiedName(this.FormDesignerPart.Model));
			}
			else if (this.GridType == GridType_Enum.SDTGrid)
			{
				props.Add("collection", GetSDTCollection());
			}
			// This out value decides whether both renderers emit the "ItemSelected" selection
			// cell.
			addCheckVariable = ShouldIncludeRowSelection();
		}

		#endregion

		#region WebFormStandard default generation

		/// <summary>
		/// Create a WebFormPart and render grid structure to get columns selection control
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override string GetRuntimeColumnSelectionAbstractWebForm(WebFormPart webFormPart)
		{
			// Web Free Style grids does not support ToggleActive
			return string.Empty;
		}

		/// <summary>
		/// Create a WebFormPart and render grid structure withOUT toggle active grid 
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			// The responsive renderer nests a container table inside the grid. Its single row
			// holds the optional selection cell and a content cell with a responsive table. An
			// optional row for pop-over controls follows.
			StringBuilder sb = new StringBuilder();

			bool addCheckVariable;
			Dictionary<string, object> properties;
			GetPropertiesForGridControl(out properties, out addCheckVariable);

			FreeStyleSectionNode section = this.GetChildByType<FreeStyleSectionNode>();

			// These keys are assigned by indexer after the shared properties are built, so they
			// add to or replace those entries. The per-size column counts are copied unchanged
			// from the section.
			properties["RenderingMode"] = "Responsive";
			properties["MaxCols"] = section.Columns;
			properties["multi_columns_xs"] = section.ColumnsExtraSmall;
			properties["multi_columns_sm"] = section.ColumnsSmall;
			properties["multi_columns_md"] = section.ColumnsMedium;
			properties["multi_columns_lg"] = section.ColumnsLarge;
			// Paging properties are added last, so they see all entries set above.
			ContentPagePropertiesBasicFunctions.AddPagingModeProperties(this, properties);

			sb.Append(WebLayoutHelper.BeginGrid(
				this.GetControlNameFromId("Grid"),
				(this.Theme != null) ? this.Theme.ToString() : string.Empty,
				maxRows,
				conditions,
				orders,
			   properties
			));

			// The container table's name is derived from this grid's control id.
			sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId("FreeStyleContainerTable"), "LanviRaTable_FullWidth"));
			sb.Append(WebLayoutHelper.BeginTableRow());

			if (addCheckVariable)
			{
				// The check box cell's class comes from the designer settings of the part.
				WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
				Dictionary<string, object> variableProperties = new Dictionary<string, object>();
				// A label position of "None" keeps the selection check box without a caption.
				variableProperties["labelPosition"] = "None";
				sb.Append(WebLayoutHelper.BeginTableCell("", settings.CheckBoxCellFreeStyleClass));
				sb.Append(WebLayoutHelper.Variable((string)this.GetVariableNameFromId("ItemSelected"), null, null, null, variableProperties));
				sb.Append(WebLayoutHelper.EndTableCell());
			}

			sb.Append(WebLayoutHelper.BeginTableCell());
			// Each IAbstractWebFormGenerator child gets its own row and cell inside the responsive
			// table. Children that do not implement it add nothing.
			sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("MainFreeStyleResponsiveTable"), null));

			foreach (BaseDesignerNode child in this.GetChildByType<FreeStyleSectionNode>().Children)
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

			// The closing calls run in the reverse order of the opening calls above: responsive
			// table, then cell, then row.
			sb.Append(WebLayoutHelper.EndResponsiveTable());
			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());

			// Render popoverControls
			if (PopOverHelper.ShouldGeneratePopOverControls(this))
			{
				// Pop-over controls get their own row after the content row. That row sits in a
				// section styled "LanviRaTable_Invisible", which keeps them outside the
				// per-item content.
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell("", ""));
				sb.AppendLine(WebLayoutHelper.BeginSection("PopOverControlsContainer", "LanviRaTable_Invisible"));

				sb.Append(PopOverHelper.GetAbstractPopOverControls(this, this.FormDesignerPart.Model));

				sb.AppendLine(WebLayoutHelper.EndSection());
				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.EndTableRow());
			}

			// The container table is closed before the grid, matching the order in which they were
			// opened.
			sb.Append(WebLayoutHelper.EndTable());
			sb.Append(WebLayoutHelper.EndGrid());

			return sb.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool ShouldGenerateNewCheckAll()
		{
			// The newer check-all generation is also off for free-style grids.
			return false;
		}

		#endregion

		#region Load Combo Actions
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void LoadComboActions(StringBuilder sb)
		{
			// Only combos among the in-grid actions are initialized here. Each one is given an
			// empty string and the Load event type, and the results are appended in collection
			// order.
			foreach (IInitialize inGridAction in InGridActions.Where(n => n is ComboNode))
			{
				sb.Append(inGridAction.Initialize(String.Empty, Event_Type.Load));
			}
		}
		#endregion

		#region NestedGrid

		/// <summary>
		/// Returns the multirow sdt variables of the grid
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
		{
			// This is a deferred iterator, so GridVariables is read only when the caller
			// enumerates the result.
			foreach (IGridVariableNode variable in this.GridVariables)
			{
				// A variable qualifies if it is the selected key or is shown in the selected grid;
				// either condition is enough.
				if (variable.IsSelectedKey() || variable.ShouldShowInSelectedGrid())
				{
					yield return variable;
				}
			}
		}

		internal override bool NeedGenerateGridKey
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// The checks run in a fixed order. A nested grid never needs a key, even when
				// ForceMultirow is set.
				if (IsNestedGrid)
				{
					return false;
				}

				if (ForceMultirow)
				{
					return true;
				}

				// Only actions whose Confirm attribute is "Conditional" are inspected, and the
				// first one that belongs to this grid settles the result as true.
				foreach (ActionNode action in SelectElements(".//Action[@Confirm = \"Conditional\"]"))
				{
					// We only consider the Conditional Actions that pertain to this specific FreeStyle
					if (this.PertainsToThisFreestyle(action))
					{
						return true;
					}
				}
				// When no earlier rule applies, the answer comes from the new row selection
				// setting.
				return ShouldGenerateNewRowSelection();
			}
		}		

		/// <summary>
		/// Returns true if the Node pertains to this FreeStyle (meaning that it is not withing a nested FreeStyle)
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool PertainsToThisFreestyle(BaseDesignerNode node)
		{
			// This applies the same ownership rule as the collection getters. A node inside a Grid
			// never pertains to this grid. Otherwise the last FreeStyleGrid ancestor in the result
			// must be this node.
			if (node.SelectSingleElement("ancestor::Grid") == null)
			{
				IBaseCollection<BaseDesignerNode> ancestorFreeStyleGrids = node.SelectElements("ancestor::FreeStyleGrid");
				if (ancestorFreeStyleGrids[ancestorFreeStyleGrids.Count - 1] == this)
					return true;
			}
			return false;
		}

		#endregion
	}
}
