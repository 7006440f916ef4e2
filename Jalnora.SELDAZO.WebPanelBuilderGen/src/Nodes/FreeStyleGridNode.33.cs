/*
 * Describes a free-style grid in the web panel designer and turns it into web form markup in two
 * forms: a classic table built with WebForm and a responsive layout built with WebLayoutHelper.
 * Variables, SDT variables, attributes and in-row actions are collected from the
 * FreeStyleSectionNode child. Each of them is kept only when it is not inside a Grid and this node
 * is the last FreeStyleGrid ancestor found for it. Both markup builders get their grid-control
 * properties from GetPropertiesForGridControl before they emit anything. Many base hooks are
 * overridden to return false, null or empty, so the free-style grid leaves out those generated
 * parts.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Registers the node under the "FreeStyleGrid" element name with its icon resource. The
	/// designer caption is taken from InternalName, and ManagesChildrenSet marks the node as one
	/// that handles its own child set.
	/// </summary>
	[NodeDefinition("FreeStyleGrid",
                    false,
                    "LanviRa.Resources.Icons, FreeStyleGrid",
                    typeof(Icons),
                    InternalNameVisible = true,
                    InternalNameDescription = "Name",
                    CaptionProperties = "InternalName",
                    ManagesChildrenSet = true)]
    public class FreeStyleGridNode : BaseGridNode, INodeGetDefaultValue, INodeIsVisibleProperty
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public FreeStyleGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart)
		{
		}
		/// <summary>
		/// The actions container is looked up among the direct children by type each time it is
		/// read, so it follows edits to the tree.
		/// </summary>
		public override ActionsNode IWebFormActionsContainer
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
                return GetChildByType<ActionsNode>();
			}
		}
		/// <summary>
		/// Returning false here, together with the null code below, means no standard-actions
		/// subroutine is emitted for this grid.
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

		public override string InternalCaption
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				string result;
				// Falls back to the base caption when no internal name is set, whether the name is
				// null or empty, so the designer still shows a label.
				if (string.IsNullOrEmpty(this.InternalName))
				{
					result = base.InternalCaption;
				}
				else
				{
					result = this.InternalName;
				}
				return result;
			}
		}
		/// <summary>
		/// The theme is stored in the node's property bag under "Theme". The getter casts the class
		/// type that BaseDesignerNode resolves for that key.
		/// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition, DefaultValue("FreeStyleGrid_WPB"), BaseClassType(BaseClassTypesEnum.WebFreeStyleControl), Category("Appearance"), BaseDesignerNodeVisibleResolver("Scroll"), Description("Class")]
		public override ClassType Theme
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return (ClassType)BaseDesignerNode.GetClassType(this, "Theme");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("Theme", value);
			}
		}
		/// <summary>
		/// Pure pass-through to the base default-value lookup; it exists only so the node exposes
		/// the INodeGetDefaultValue contract.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			return base.GetDefaultValue(propertyName, properties, out value);
		}
		/// <summary>
		/// Pure pass-through to the base visibility rule, kept so the node satisfies
		/// INodeIsVisibleProperty.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			return base.IsVisibleProperty(propertyName, propertyBag);
		}
		/// <summary>
		/// Content-page settings, such as column counts and paging, live on the free-style section
		/// child, which serves as the IContentPageProperties source.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override IContentPageProperties GetContentPageProperties()
		{
			return GetChildByType<FreeStyleSectionNode>();
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
		{
            // The summary is created as a child of this grid.
            SelectionSummaryNode selectionSummary = new SelectionSummaryNode(this, this.FormDesignerPart);
			// The candidate name is built from the grid name, for example "Products" becomes
			// "Products_SelectionSummary". The final name is then assigned through the form
			// designer part.
			selectionSummary.CandidateInternalName = this.InternalName + "_SelectionSummary";
			this.FormDesignerPart.SetNewInternalName(selectionSummary);
            selectionSummary.GridSummaryRender = SelectionSummaryNode.GridSummaryRender_Enum.Grid;
			// Adds one summary field per grid item, linked only by the item's internal name, so
			// renaming an item later breaks the link.
			foreach (IGridItem allGridItem in this.GridItems)
			{
				SelectionSummaryFieldNode item = new SelectionSummaryFieldNode(selectionSummary, this.FormDesignerPart);
				item.GridFieldName = allGridItem.InternalName;
				selectionSummary.Children.Add(item);
			}
			return selectionSummary;
		}
		internal override Jalnora.Common.Collections.BaseCollection<IGridVariableNode> GridVariables
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Starts as an empty list, so when there is no section child the loop below adds
				// nothing and an empty collection is returned.
				IEnumerable<BaseDesignerNode> enumerable = new List<BaseDesignerNode>();
				Jalnora.Common.Collections.BaseCollection<IGridVariableNode> baseCollection = new Jalnora.Common.Collections.BaseCollection<IGridVariableNode>();
                FreeStyleSectionNode child = GetChildByType<FreeStyleSectionNode>();
				if (child != null)
				{
					enumerable = child.SelectElements(".//Variable");
				}
				foreach (VariableNode variable in enumerable)
				{
					// Skips variables that sit inside a regular Grid nested in the section,
					// because that grid reports them itself.
					if (variable.SelectSingleElement("ancestor::Grid") == null)
					{
						Jalnora.Common.Collections.IBaseCollection<BaseDesignerNode> baseCollection2 = variable.SelectElements("ancestor::FreeStyleGrid");
						// Only the last FreeStyleGrid ancestor in the returned list may claim the
						// variable, so with nested free-style grids each variable is reported by
						// exactly one of them.
						if (baseCollection2[baseCollection2.Count - 1] == this)
						{
							baseCollection.Add(variable);
						}
					}
				}
				return baseCollection;
			}
		}
		/// <summary>
		/// Applies the same section search and ownership rule as GridVariables, but to SDTVariable
		/// elements.
		/// </summary>
		internal override Jalnora.Common.Collections.BaseCollection<IGridSDTVariableNode> GridSDTVariables
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				IEnumerable<BaseDesignerNode> enumerable = new List<BaseDesignerNode>();
				Jalnora.Common.Collections.BaseCollection<IGridSDTVariableNode> baseCollection = new Jalnora.Common.Collections.BaseCollection<IGridSDTVariableNode>();
                FreeStyleSectionNode child = GetChildByType<FreeStyleSectionNode>();
				if (child != null)
				{
					enumerable = child.SelectElements(".//SDTVariable");
				}
				foreach (SDTVariableNode sdtvariable in enumerable)
				{
					if (sdtvariable.SelectSingleElement("ancestor::Grid") == null)
					{
						Jalnora.Common.Collections.IBaseCollection<BaseDesignerNode> baseCollection2 = sdtvariable.SelectElements("ancestor::FreeStyleGrid");
						if (baseCollection2[baseCollection2.Count - 1] == this)
						{
							baseCollection.Add(sdtvariable);
						}
					}
				}
				return baseCollection;
			}
		}
		/// <summary>
		/// Applies the same section search and ownership rule as GridVariables, but to Attribute
		/// elements.
		/// </summary>
		internal override Jalnora.Common.Collections.BaseCollection<IGridAttributeNode> GridAttributes
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				IEnumerable<BaseDesignerNode> enumerable = new List<BaseDesignerNode>();
				Jalnora.Common.Collections.BaseCollection<IGridAttributeNode> baseCollection = new Jalnora.Common.Collections.BaseCollection<IGridAttributeNode>();
                FreeStyleSectionNode child = GetChildByType<FreeStyleSectionNode>();
				if (child != null)
				{
					enumerable = child.SelectElements(".//Attribute");
				}
				foreach (AttributeNode attribute in enumerable)
				{
					if (attribute.SelectSingleElement("ancestor::Grid") == null)
					{
						Jalnora.Common.Collections.IBaseCollection<BaseDesignerNode> baseCollection2 = attribute.SelectElements("ancestor::FreeStyleGrid");
						if (baseCollection2[baseCollection2.Count - 1] == this)
						{
							baseCollection.Add(attribute);
						}
					}
				}
				return baseCollection;
			}
		}

		internal override Jalnora.Common.Collections.BaseCollection<IInitialize> InGridActions
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				Jalnora.Common.Collections.BaseCollection<IInitialize> baseCollection = new Jalnora.Common.Collections.BaseCollection<IInitialize>();
                FreeStyleSectionNode child = GetChildByType<FreeStyleSectionNode>();
				if (child != null)
				{
                    // One query collects both actions and combos below the section. They are told
                    // apart by type in the branches that follow.
                    foreach (IInitialize action in child.SelectElements(".//Action | .//Combo"))
                    {
                        if (action is ActionNode)
                        {
                            // Actions whose parent is a combo are skipped, so a combo's entries
                            // are represented only by the combo itself.
                            if (!(action.IParent is ComboNode))
                            {
                                ActionNode actionNode = action as ActionNode;
                                // Ownership is decided by the action's own row-grid lookup rather
                                // than by the ancestor rule used for variables.
                                if (this == actionNode.GetGridIfIsInRowGridAction)
                                {
                                    baseCollection.Add(action);
                                }
                            }
                        }
                        else
                        {
                            ComboNode comboNode = action as ComboNode;
                            if (this == comboNode.GetGridIfIsInRowGridAction)
                            {
                                baseCollection.Add(action);
                            }
                        }
                    }
				}
                return baseCollection;
			}
		}
        /// <summary>
        /// Order selection inside the grid is not handled for free-style grids.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override bool HandlesOrderSelectionInGrid()
		{
			return false;
		}
		/// <summary>
		/// Free-style grids add no grid-specific load code.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{
		}
		/// <summary>
		/// Visibility setup for the owned variables is written first, followed by the free-style
		/// refresh code of each owned attribute. Both sets are re-queried through the properties
		/// above on every call.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
		{
            foreach (VariableNode freestyleGridVariable in GridVariables)
            {
                freestyleGridVariable.AppendVisibilityInitializationCode(sb);
            }
            foreach (AttributeNode gridAttribute in GridAttributes)
			{
                gridAttribute.AppendFreeStyleRefreshCode(sb);
			}
		}
		/// <summary>
		/// Emits nothing; the deprecated check-all code does not apply here.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void GenerateDeprecatedCheckAllCode(StringBuilder sb)
		{
		}
		/// <summary>
		/// No runtime column selection markup is produced, and the same holds for the abstract
		/// variant below.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override string getRuntimeColumnSelectionWebForm(WebFormPart webFormPart)
		{
			return string.Empty;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
        protected override string GridWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
            StringBuilder sb = new StringBuilder();
            Dictionary<string, object> customValues;
            bool addCheckVariable;
            // Drag, drop, base-table and collection settings are gathered first so they can be
            // passed as custom values when the grid opens.
            this.GetPropertiesForGridControl(out customValues, out addCheckVariable);
            FreeStyleSectionNode section = base.GetChildByType<FreeStyleSectionNode>();
            // Opens the classic grid using the control name derived from "Grid", the theme text
            // (empty when unset), the row limit, and the section's column count.
            sb.Append(WebForm.BeginFreeStyleGrid(this.GetControlNameFromId("Grid"), (base.Theme != null) ? base.Theme.ToString() : string.Empty, new int?(maxRows), new int?(section.Columns), conditions, orders, new int?(1), new int?(0), customValues));
            // With row selection, the row starts with a top-left aligned cell holding the
            // ItemSelected checkbox variable, followed by a second cell for the content. Without
            // it, a single cell is opened.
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
            // Only children that can produce web form markup are rendered, in child order; any
            // other child type is silently left out.
            foreach (BaseDesignerNode child in this.GetChildByType<FreeStyleSectionNode>().Children)
            {
                if (child is IWebFormGenerator)
                {
                    sb.Append((child as IWebFormGenerator).GetWebForm(webFormPart));
                }
            }
            // Closes whichever cell was opened last in either branch, then closes the grid.
            sb.Append("</TD></TR>");
            sb.Append(WebForm.EndFreeStyleGrid());
            return sb.ToString();
		}
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void GetPropertiesForGridControl(out Dictionary<string, object> props, out bool addCheckVariable)
        {
            // Each key is added at most once on every path through this method, so Add cannot hit
            // a duplicate. Callers that change keys afterwards use the indexer instead.
            props = new Dictionary<string, object>();
            // Multiple-selection drag and drop forces both flags on. Otherwise AllowDrag and
            // AllowDrop are set independently, for example drag only.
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
            // The base table is written only for base-table grids that actually have a
            // transaction, using its fully qualified name in the model.
            if (this.BaseTrn != null && this.GridType == GridType_Enum.WithBaseTable)
            {
                props.Add("ControlBaseTable", this.BaseTrn.GetFullQualifiedName(this.FormDesignerPart.Model));
            }
            if (this.GridType == GridType_Enum.SDTGrid)
            {
                props.Add("collection", this.GetSDTCollection());
            }
            // Row selection is reported through the out flag so each markup builder can decide
            // where to place the checkbox.
            addCheckVariable = this.ShouldIncludeRowSelection();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
		protected override string GetRuntimeColumnSelectionAbstractWebForm(WebFormPart webFormPart)
		{
			return string.Empty;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
        protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			StringBuilder stringBuilder = new StringBuilder();
			Dictionary<string, object> customValues;
			bool addCheckVariable;
			this.GetPropertiesForGridControl(out customValues, out addCheckVariable);
            FreeStyleSectionNode child = GetChildByType<FreeStyleSectionNode>();
            // The indexer is used so that these responsive settings overwrite any existing key
            // instead of throwing. MaxCols comes from the section's column count, and each
            // multi_columns entry carries the count for one screen-size class.
            customValues["RenderingMode"] = "Responsive";
            customValues["MaxCols"] = child.Columns;
            customValues["multi_columns_xs"] = child.ColumnsExtraSmall;
            customValues["multi_columns_sm"] = child.ColumnsSmall;
            customValues["multi_columns_md"] = child.ColumnsMedium;
            customValues["multi_columns_lg"] = child.ColumnsLarge;
            // Paging-mode values are merged into the same dictionary before the grid is opened, so
            // they become part of the grid's custom values.
            ContentPagePropertiesBasicFunctions.AddPagingModeProperties(this, customValues);
            stringBuilder.Append(WebLayoutHelper.BeginGrid(this.GetControlNameFromId("Grid"),
                this.Theme != null ? this.Theme.ToString() : string.Empty,
                maxRows,
                conditions,
                orders,
                customValues));
            // Structure produced: grid > full-width table > row holding an optional checkbox cell
            // and a content cell > responsive table with one row per child.
            stringBuilder.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId("FreeStyleContainerTable"), "LanviRaTable_FullWidth"));
            stringBuilder.Append(WebLayoutHelper.BeginTableRow());
            if (addCheckVariable)
            {
                // The checkbox cell takes its CSS class from the web panel designer settings, and
                // its label is suppressed with labelPosition None.
                WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                Dictionary<string, object> variableProperties = new Dictionary<string, object>();
                variableProperties["labelPosition"] = "None";
                stringBuilder.Append(WebLayoutHelper.BeginTableCell("", settings.CheckBoxCellFreeStyleClass));
                stringBuilder.Append(WebLayoutHelper.Variable(this.GetVariableNameFromId("ItemSelected"), null, null, null, variableProperties));
                stringBuilder.Append(WebLayoutHelper.EndTableCell());
            }
            stringBuilder.Append(WebLayoutHelper.BeginTableCell());
            stringBuilder.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("MainFreeStyleResponsiveTable"), null));
            // Each child that can produce abstract web form markup gets its own row and cell
            // inside the responsive table. Other children are skipped.
            foreach (BaseDesignerNode child2 in this.GetChildByType<FreeStyleSectionNode>().Children)
            {
                if (child2 is IAbstractWebFormGenerator)
                {
                    stringBuilder.Append(WebLayoutHelper.BeginTableRow());
                    stringBuilder.Append(WebLayoutHelper.BeginTableCell());
                    stringBuilder.Append((child2 as IAbstractWebFormGenerator).GetAbstractWebForm(webFormPart));
                    stringBuilder.Append(WebLayoutHelper.EndTableCell());
                    stringBuilder.Append(WebLayoutHelper.EndTableRow());
                }
            }
            stringBuilder.Append(WebLayoutHelper.EndResponsiveTable());
            stringBuilder.Append(WebLayoutHelper.EndTableCell());
            stringBuilder.Append(WebLayoutHelper.EndTableRow());
			// When pop-over controls are needed, they go in an extra row of the container table,
			// wrapped in a section with the invisible table class.
			if (PopOverHelper.ShouldGeneratePopOverControls(this))
			{
                stringBuilder.Append(WebLayoutHelper.BeginTableRow());
                stringBuilder.Append(WebLayoutHelper.BeginTableCell("", ""));
				stringBuilder.AppendLine(WebLayoutHelper.BeginSection("PopOverControlsContainer", "LanviRaTable_Invisible"));
                stringBuilder.Append(PopOverHelper.GetAbstractPopOverControls(this, this.FormDesignerPart.Model));
				stringBuilder.AppendLine(WebLayoutHelper.EndSection());
                stringBuilder.Append(WebLayoutHelper.EndTableCell());
                stringBuilder.Append(WebLayoutHelper.EndTableRow());
			}
            // The table is closed before the grid because the End calls must mirror the Begin
            // calls in reverse order.
            stringBuilder.Append(WebLayoutHelper.EndTable());
            stringBuilder.Append(WebLayoutHelper.EndGrid());
			return stringBuilder.ToString();
        }

        /// <summary>
        /// The newer check-all generation is turned off for free-style grids.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool ShouldGenerateNewCheckAll()
        {
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void LoadComboActions(StringBuilder sb)
        {
            // Only combos among the owned in-row items are initialized. Each one's Load-event code
            // is appended with an empty string and a null argument.
            foreach (IInitialize current in InGridActions.Where(n => n is ComboNode))
            {
                sb.Append(current.Initialize(string.Empty, Event_Type.Load, null));
            }
        }

        /// <summary>
        /// This is a lazy iterator, so GridVariables is queried only when enumeration starts. It
        /// yields variables that are selected keys or are shown in the selected grid.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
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

        internal override bool NeedGenerateGridKey
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // The checks run in a fixed order. A nested grid never needs a key, even when
                // ForceMultirow is set. Otherwise ForceMultirow alone is enough.
                if (IsNestedGrid)
                {
                    return false;
                }
                if (ForceMultirow)
                {
                    return true;
                }
                // Any conditionally confirmed action anywhere below this node requires a key, but
                // only if it belongs to this grid and not to a nested Grid or inner free-style
                // grid.
                foreach (ActionNode node in SelectElements(".//Action[@Confirm = \"Conditional\"]"))
                {
                    if (PertainsToThisFreestyle(node))
                    {
                        return true;
                    }
                }
                // If none of the earlier checks apply, the result depends on whether the new row
                // selection is generated.
                return ShouldGenerateNewRowSelection();
            }
        }

        /// <summary>
        /// Uses the same ownership rule as the collection properties: the node must not be inside a
        /// Grid, and this node must be the last FreeStyleGrid ancestor returned.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool PertainsToThisFreestyle(BaseDesignerNode node)
        {
            if (node.SelectSingleElement("ancestor::Grid") == null)
            {
                var ancestorFreestyles = node.SelectElements("ancestor::FreeStyleGrid");
                if (ancestorFreestyles[ancestorFreestyles.Count - 1] == this)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
