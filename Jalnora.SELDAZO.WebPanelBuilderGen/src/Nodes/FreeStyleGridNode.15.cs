/*
 * Designer node for a free-style grid. It gathers variables, SDT variables, attributes and actions
 * from its FreeStyleSectionNode child, and keeps only those with no Grid ancestor whose last
 * FreeStyleGrid ancestor is this node. It uses them to emit refresh, load and combo-action code.
 * It renders two markups: a table-based web form through WebForm.BeginFreeStyleGrid and a
 * responsive abstract layout through WebLayoutHelper. Both take their props from
 * GetPropertiesForGridControl, and both add an ItemSelected check cell when row selection is
 * included. Several base hooks are overridden to return false, null or an empty string, or to do
 * nothing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Artech.Udm.Framework;
using Artech.Common;
using Artech.Common.Collections;
using Artech.Common.Helpers.Structure;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Resources;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Common.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Artech.Common.Helpers.IO;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.CustomTypes;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.WebPanelBuilderGen.ExtendProperties;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common.ExtendProperties;
using Jalnora.SELDAZO.Common.Helpers.Attachments;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("FreeStyleGrid", false, "LanviRa.Resources.Icons, FreeStyleGrid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	public class FreeStyleGridNode : BaseGridNode, INodeGetDefaultValue, INodeIsVisibleProperty
	{
		public FreeStyleGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
		{
		}

		public override ActionsNode IWebFormActionsContainer
		{
			get { return GetChildByType<ActionsNode>(); }
		}

		public override bool GenerateStandardActionsSubroutine()
		{
			return false;
		}
		public override string StandardActionSubroutineCode()
		{
			return null;
		}

		/// <summary>
		/// Falls back to the base caption when InternalName is null or empty, so an unnamed grid
		/// still shows a caption.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				return string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName;
			}
		}

		/// <summary>
		/// The getter and setter both use the key "Theme", so renaming one without the other would
		/// break the round trip.
		/// </summary>
		[DefaultValue("FreeStyleGrid_WPB")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Scroll")]
		[Category("Appearance")]
		[Description("Class")]
		[BaseClassType(BaseClassTypesEnum.GridClass)]
		public override ClassType Theme
		{
			get { return GetClassType(this, "Theme"); }
			set { SetPropertyValue("Theme", value); }
		}

		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			return base.GetDefaultValue(propertyName, properties, out value);
		}

		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			return base.IsVisibleProperty(propertyName, propertyBag);
		}

		/// <summary>
		/// The FreeStyleSectionNode child is what supplies the content page properties for this
		/// grid.
		/// </summary>
		public override IContentPageProperties GetContentPageProperties()
		{
			return this.GetChildByType<FreeStyleSectionNode>();
		}

		/// <summary>
		/// Builds one SelectionSummaryFieldNode per grid item, in GridItems order, each pointing at
		/// its item by InternalName. For example, a grid named "Orders" with items A and B yields a
		/// summary with candidate name "Orders_SelectionSummary" and fields A and B.
		/// </summary>
		internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
		{
			SelectionSummaryNode newSelectionSummaryRowNode = new SelectionSummaryNode(this, (FormDesignerPart)this.FormDesignerPart);
			newSelectionSummaryRowNode.CandidateInternalName = InternalName + "_SelectionSummary";
			// The candidate name is set first so that SetNewInternalName sees it.
			FormDesignerPart.SetNewInternalName(newSelectionSummaryRowNode);
			
			newSelectionSummaryRowNode.GridSummaryRender = SelectionSummaryNode.GridSummaryRender_Enum.Grid;
			foreach (IGridItem gridItem in this.GridItems)
			{
				SelectionSummaryFieldNode selectionSummaryFieldNode = new SelectionSummaryFieldNode(newSelectionSummaryRowNode, (FormDesignerPart)this.FormDesignerPart);
				selectionSummaryFieldNode.GridFieldName = gridItem.InternalName;
				newSelectionSummaryRowNode.Children.Add(selectionSummaryFieldNode);
			}
			return newSelectionSummaryRowNode;
		}

		/// <summary>
		/// Starts from an empty list, so the loop runs zero times when there is no section child. A
		/// variable is kept only if it has no Grid ancestor and the last entry of its FreeStyleGrid
		/// ancestors is this node.
		/// </summary>
		internal override BaseCollection<IGridVariableNode> GridVariables
		{
			get
			{
				IEnumerable<BaseDesignerNode> variables = new List<BaseDesignerNode>();
				BaseCollection<IGridVariableNode> ret = new BaseCollection<IGridVariableNode>();
				FreeStyleSectionNode freeStyleSectionNode = GetChildByType<FreeStyleSectionNode>();
				if (freeStyleSectionNode != null)
				{
					variables = freeStyleSectionNode.SelectElements(".//Variable");
				}

				// Each matched element is cast to VariableNode; any other type found by
				// ".//Variable" would throw InvalidCastException.
				foreach (VariableNode variableNode in variables)
				{
					if (variableNode.SelectSingleElement("ancestor::Grid") == null
					    && variableNode.SelectElements("ancestor::FreeStyleGrid").Last() == this)
					{
						ret.Add(variableNode);
					}
				}

				return ret;
			}
		}

		/// <summary>
		/// Applies the same ancestor filter as GridVariables, but to SDTVariable elements.
		/// </summary>
		internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables
		{
			get
			{
				IEnumerable<BaseDesignerNode> variables = new List<BaseDesignerNode>();
				BaseCollection<IGridSDTVariableNode> ret = new BaseCollection<IGridSDTVariableNode>();
				FreeStyleSectionNode freeStyleSectionNode = GetChildByType<FreeStyleSectionNode>();
				if (freeStyleSectionNode != null)
				{
					variables = freeStyleSectionNode.SelectElements(".//SDTVariable");
				}

				foreach (SDTVariableNode variableNode in variables)
				{
					if (variableNode.SelectSingleElement("ancestor::Grid") == null && variableNode.SelectElements("ancestor::FreeStyleGrid").Last() == this)
					{
						ret.Add(variableNode);
					}
				}

				return ret;
			}
		}

		/// <summary>
		/// Applies the same ancestor filter as GridVariables, but to Attribute elements.
		/// </summary>
		internal override BaseCollection<IGridAttributeNode> GridAttributes
		{
			get
			{
				IEnumerable<BaseDesignerNode> attributes = new List<BaseDesignerNode>();
				BaseCollection<IGridAttributeNode> ret = new BaseCollection<IGridAttributeNode>();
				FreeStyleSectionNode freeStyleSectionNode = GetChildByType<FreeStyleSectionNode>();
				if (freeStyleSectionNode != null)
				{
					attributes = freeStyleSectionNode.SelectElements(".//Attribute");
				}

				foreach (AttributeNode attributeNode in attributes)
				{
					if (attributeNode.SelectSingleElement("ancestor::Grid") == null
					    && attributeNode.SelectElements("ancestor::FreeStyleGrid").Last() == this)
					{
						ret.Add(attributeNode as IGridAttributeNode);
					}
				}

				return ret;
			}
		}

		/// <summary>
		/// Actions whose parent is an ActionGroupNode are skipped, because their group is collected
		/// instead. Each action or group is kept only when its GetGridIfIsInRowGridAction is this
		/// grid.
		/// </summary>
		internal override BaseCollection<IInitialize> InGridActions
		{
			get
			{
				BaseCollection<IInitialize> inGridActions = new BaseCollection<IInitialize>();
				FreeStyleSectionNode freeStyleSectionNode = GetChildByType<FreeStyleSectionNode>();
				if (freeStyleSectionNode != null)
				{
					IEnumerable<BaseDesignerNode> actions = freeStyleSectionNode.SelectElements(".//Action | .//ActionGroup");
					foreach (IInitialize action in actions)
					{
						if (action is ActionNode)
						{
							if (!(action.IParent is ActionGroupNode))
							{
								ActionNode actionNode = (ActionNode) action;
								if (this == actionNode.GetGridIfIsInRowGridAction)
								{
									inGridActions.Add(action);
								}
							}
						}
						else
						{
							// Anything that is not an ActionNode is cast to ActionGroupNode, which
							// relies on the XPath union matching only those two element kinds.
							ActionGroupNode actionGroupNode = (ActionGroupNode) action;
							if (this == actionGroupNode.GetGridIfIsInRowGridAction)
							{
								inGridActions.Add(action);
							}
						}
					}
				}

				return inGridActions;
			}
		}

		internal override bool HandlesOrderSelectionInGrid()
		{
			return false;
		}

		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{
			//Nothing specific for FreeStyle grid.
		}

		/// <summary>
		/// Visibility initialization for every variable is emitted first, then the free-style
		/// refresh code for every attribute.
		/// </summary>
		internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
		{
			foreach (VariableNode variableNode in GridVariables)
			{
				variableNode.AppendVisibilityInitializationCode(sb);
			}
			
			foreach (AttributeNode attribute in GridAttributes)
			{
				attribute.AppendFreeStyleRefreshCode(sb);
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
		/// The section child is dereferenced here without a null check, so one must exist when this
		/// form is generated.
		/// </summary>
		protected override string GridWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			StringBuilder sb = new StringBuilder();
			Dictionary<string, object> props;
			bool addCheckVariable;
			GetPropertiesForGridControl(out props, out addCheckVariable);
			FreeStyleSectionNode freeStyleSectionNode = GetChildByType<FreeStyleSectionNode>();
			sb.Append(
				Genexus.Common.Helpers.WebForm.BeginFreeStyleGrid(GetControlNameFromId("Grid"), Theme != null ? Theme.ToString() : string.Empty, maxRows,
				                                                  freeStyleSectionNode.Columns,
				                                                  conditions, orders, 1, 0, props));
			// With a check variable, the row gets two cells: the ItemSelected variable first, then
			// all the content. Otherwise the row has a single content cell.
			if (addCheckVariable)
			{
				sb.Append("<TR><TD align=\"left\" valign=\"top\" >");
				sb.Append(Genexus.Common.Helpers.WebForm.Variable(GetVariableNameFromId("ItemSelected")));
				sb.Append("</TD><TD>");
				// Only children that implement IWebFormGenerator add markup; other children are
				// passed over.
				foreach (BaseDesignerNode child in GetChildByType<FreeStyleSectionNode>().Children)
				{
					if (child is IWebFormGenerator)
					{
						sb.Append(((IWebFormGenerator) child).GetWebForm(webFormPart));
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
						sb.Append(((IWebFormGenerator) child).GetWebForm(webFormPart));
					}
				}
				sb.Append("</TD></TR>");
			}

			sb.Append(Genexus.Common.Helpers.WebForm.EndFreeStyleGrid());
			return sb.ToString();
		}

		/// <summary>
		/// Keys the caller does not find in props mean the feature is off. AllowDrag and AllowDrop
		/// are only ever added with the value true.
		/// </summary>
		private void GetPropertiesForGridControl(out Dictionary<string, object> props, out bool addCheckVariable)
		{
			props = new Dictionary<string, object>();
			// Multiple-selection drag and drop turns on both drag and drop, whatever the
			// individual AllowDrag and AllowDrop flags say.
			if (HasMultipleSelectionDragAndDrop())
			{
				//Multiple selection Drag and drop.
				props.Add("AllowDrag", true);
				props.Add("AllowDrop", true);
			}
			else
			{
				// Each branch adds a key at most once, so Dictionary.Add never meets a duplicate
				// here.
				if (AllowDrag)
				{
					props.Add("AllowDrag", true);
				}

				if (AllowDrop)
				{
					props.Add("AllowDrop", true);
				}
			}

			// ControlBaseTable needs both a base transaction and the WithBaseTable grid type. A
			// base transaction on an SDT grid is ignored.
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

		/// <summary>
		/// Reuses the props from GetPropertiesForGridControl and adds the responsive rendering
		/// settings. The nesting is Grid, then FreeStyleContainerTable, then a row holding an
		/// optional check cell and a cell with a responsive table. The popover controls may follow
		/// in a second row.
		/// </summary>
		protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			StringBuilder sb = new StringBuilder();
			Dictionary<string, object> props;
			bool addCheckVariable;
			FreeStyleSectionNode freeStyleSectionNode;
			WebPanelDesignerSettings settings;
			Dictionary<string, object> columnsPropertiesBag;
			GetPropertiesForGridControl(out props, out addCheckVariable);
			freeStyleSectionNode = GetChildByType<FreeStyleSectionNode>();
			// Indexer assignment replaces any existing key instead of throwing, unlike the Add
			// calls used in GetPropertiesForGridControl.
			props["RenderingMode"] = "Responsive";
			props["MaxCols"] = freeStyleSectionNode.Columns;
			// Column counts for each breakpoint (xs, sm, md, lg) are copied from the section,
			// alongside MaxCols.
			props["multi_columns_xs"] = freeStyleSectionNode.ColumnsExtraSmall;
			props["multi_columns_sm"] = freeStyleSectionNode.ColumnsSmall;
			props["multi_columns_md"] = freeStyleSectionNode.ColumnsMedium;
			props["multi_columns_lg"] = freeStyleSectionNode.ColumnsLarge;
			ContentPagePropertiesBasicFunctions.AddPagingModeProperties(this, props);
			// Unique properties are considered only for grids bound to a base table.
			if (GridType == GridType_Enum.WithBaseTable)
			{
				UniqueHelper.AddUniquePropertyIfNeeded(Unique, props);
			}

			sb.Append(WebLayoutHelper.BeginGrid(GetControlNameFromId("Grid"), Theme != null ? Theme.ToString() : string.Empty, maxRows, 
				conditions, orders, props));
			sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("FreeStyleContainerTable"), "LanviRaTable_FullWidth"));
			sb.Append(WebLayoutHelper.BeginTableRow());
			if (addCheckVariable)
			{
				// Settings are read only when the check cell is needed, for its free-style cell
				// class. The label is hidden through labelPosition "None".
				settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
				columnsPropertiesBag = new Dictionary<string, object>();
				columnsPropertiesBag["labelPosition"] = "None";
				sb.Append(WebLayoutHelper.BeginTableCell(string.Empty,
				                                              settings.CheckBoxCellFreeStyleClass));
				sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId("ItemSelected"), null, null, null, columnsPropertiesBag));
				sb.Append(WebLayoutHelper.EndTableCell());
			}

			sb.Append(WebLayoutHelper.BeginTableCell());
			sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("MainFreeStyleResponsiveTable"), null));
			// Each IAbstractWebFormGenerator child gets its own row and cell inside the responsive
			// table, so the children stack vertically.
			foreach (BaseDesignerNode child in GetChildByType<FreeStyleSectionNode>().Children)
			{
				if (child is IAbstractWebFormGenerator)
				{
					sb.Append(WebLayoutHelper.BeginTableRow());
					sb.Append(WebLayoutHelper.BeginTableCell());
					sb.Append(((IAbstractWebFormGenerator) child).GetAbstractWebForm(webFormPart));
					sb.Append(WebLayoutHelper.EndTableCell());
					sb.Append(WebLayoutHelper.EndTableRow());
				}
			}

			sb.Append(WebLayoutHelper.EndResponsiveTable());
			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());
			// The popover row holds its controls inside a section named PopOverControlsContainer
			// with class LanviRaTable_Invisible.
			if (PopOverHelper.ShouldGeneratePopOverControls(this))
			{
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell(string.Empty, string.Empty));
				sb.AppendLine(WebLayoutHelper.BeginSection("PopOverControlsContainer", "LanviRaTable_Invisible"));
				sb.Append(PopOverHelper.GetAbstractPopOverControls(this, FormDesignerPart.Model));
				sb.AppendLine(WebLayoutHelper.EndSection());
				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.EndTableRow());
			}

			// Closing happens in the reverse order of opening: the container table first, then the
			// grid.
			sb.Append(WebLayoutHelper.EndTable());
			sb.Append(WebLayoutHelper.EndGrid());
			return sb.ToString();
		}

		public override bool ShouldGenerateNewCheckAll()
		{
			return false;
		}

		/// <summary>
		/// Only the ActionGroupNode entries of InGridActions are initialized, for the Load event.
		/// Single actions are left out.
		/// </summary>
		internal override void LoadComboActions(StringBuilder sb)
		{
			foreach (IInitialize actionGroup in InGridActions.Where(n => n is ActionGroupNode))
			{
				sb.Append(actionGroup.Initialize(string.Empty, Event_Type.Load, null));
			}
		}

		/// <summary>
		/// Lazily yields the variables that are a selected key or shown in the selected grid.
		/// GridVariables is rebuilt on each enumeration.
		/// </summary>
		internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
		{
			foreach (IGridVariableNode variable in GridVariables)
			{
				if (((IGridItem)variable).IsSelectedKey() || variable.ShouldShowInSelectedGrid())
				{
					yield return variable;
				}
			}
		}

		/// <summary>
		/// The checks run in order. A nested grid never needs a key, even with ForceMultirow set.
		/// ForceMultirow then forces one. Next, any conditional-confirm action belonging to this
		/// grid forces one. Otherwise ShouldGenerateNewRowSelection decides. For example, a
		/// non-nested grid without ForceMultirow but with a conditional-confirm action of its own
		/// returns true.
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
				
				// Searching from this node also reaches actions of nested grids, so
				// PertainsToThisFreestyle filters them out.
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
		/// Uses the same ancestor test as the collection getters: no Grid ancestor, and this node
		/// as the last FreeStyleGrid ancestor.
		/// </summary>
		private bool PertainsToThisFreestyle(BaseDesignerNode node)
		{
			if ((node.SelectSingleElement("ancestor::Grid") == null)
			    && node.SelectElements("ancestor::FreeStyleGrid").Last() == this)
			{
				return true;
			}

			return false;
		}
	}
}
