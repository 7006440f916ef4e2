/*
 * Models a free-style grid in a web panel designer and turns it into form markup and event code.
 * Grid items, such as variables, SDT variables, attributes and in-row actions, are gathered from
 * the FreeStyleSection child, and each one is kept only when no plain Grid lies above it and this
 * node is the last entry of its FreeStyleGrid ancestor selection. GetPropertiesForGridControl
 * builds the shared control properties and the row-selection flag. GridWebForm and
 * GetGridAbstractWebForm both use it, the first for table markup and the second for responsive
 * layout markup. The breakpoint column counts default to Columns and are shown only for one
 * generator setting.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using Artech.Common.Collections;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common.Errors;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects.WebPanel;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.WebPanel;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Agreements;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Udm.Framework;
using LanviRa.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Actions;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Artech.Genexus.Common.CustomTypes;
using System.Linq;
using System;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Variables;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("FreeStyleGrid", false, "LanviRa.Resources.Icons, FreeStyleGrid", typeof(LanviRa.Resources.Icons),
		InternalNameVisible = true, InternalNameDescription = "Name",
		CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	public class FreeStyleGridNode : BaseGridNode, INodeGetDefaultValue, INodeIsVisibleProperty
	{
		public FreeStyleGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
		{
		}

		/// <summary>
		/// Looks up the ActionsNode child on every access. Nothing is cached.
		/// </summary>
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

		#region Properties

		#region Override

		/// <summary>
		/// When InternalName is null or empty, the base caption is used, so the designer never
		/// shows a blank caption.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (string.IsNullOrEmpty((string)InternalName))
					return base.InternalCaption;
				else
					return (string)InternalName;
			}
		}

		#endregion

		#region Appearance

		[DefaultValue(1)]
		[Category("Appearance")]
		[NodePropertyDefinition]
		public int Columns
		{
			get { return GetPropertyValue<int>("Columns"); }
			set { SetPropertyValue("Columns", value); }
		}

		/// <summary>
		/// Each breakpoint count falls back to Columns through GetDefaultValue. For example, with
		/// Columns set to 3 and ColumnsSmall never set, ColumnsSmall resolves to 3.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("Columns")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Appearance")]
		[NodePropertyDefinition]
		public int ColumnsExtraSmall
		{
			get { return GetPropertyValue<int>("ColumnsExtraSmall"); }
			set { SetPropertyValue("ColumnsExtraSmall", value); }
		}

		[BaseDesignerNodeDefaultValueResolver("Columns")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Appearance")]
		[NodePropertyDefinition]
		public int ColumnsSmall
		{
			get { return GetPropertyValue<int>("ColumnsSmall"); }
			set { SetPropertyValue("ColumnsSmall", value); }
		}

		[BaseDesignerNodeDefaultValueResolver("Columns")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Appearance")]
		[NodePropertyDefinition]
		public int ColumnsMedium
		{
			get { return GetPropertyValue<int>("ColumnsMedium"); }
			set { SetPropertyValue("ColumnsMedium", value); }
		}

		[BaseDesignerNodeDefaultValueResolver("Columns")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Appearance")]
		[NodePropertyDefinition]
		public int ColumnsLarge
		{
			get { return GetPropertyValue<int>("ColumnsLarge"); }
			set { SetPropertyValue("ColumnsLarge", value); }
		}

		/// <summary>
		/// The designer default class is the literal "FreeStyleGrid_WPB". Both markup builders pass
		/// Theme's ToString() as the class, or an empty string when Theme is null.
		/// </summary>
		[DefaultValue("FreeStyleGrid_WPB")]
		[BaseDesignerNodeVisibleResolver("Scroll")]
		[Category("Appearance")]
		[BaseClassType(BaseClassTypesEnum.ThemeClass)]
		[NodePropertyDefinition]
		[Description("Class")]
		public override ClassType Theme
		{
			get { return (ClassType)GetClassType(this, "Theme"); }
			set { SetPropertyValue("Theme", value); }
		}

		#endregion

		#endregion

		#region Get default property value

		/// <summary>
		/// The four breakpoint properties take the current Columns value, read when they are
		/// resolved and not copied once. Any other property name goes to the base resolver.
		/// </summary>
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "ColumnsExtraSmall" ||
				propertyName == "ColumnsSmall" ||
				propertyName == "ColumnsMedium" ||
				propertyName == "ColumnsLarge")
			{
				value = GetPropertyValue<int>("Columns");
				return true;
			}
			else
			{
				value = null;
				return base.GetDefaultValue(propertyName, properties, out value);
			}
		}

		#endregion

		#region Node Methods

		/// <summary>
		/// The four breakpoint counts are visible only when the root node's WebFormGenerator equals
		/// the enum's default value. The cast assumes RootElement is a WebFormNode.
		/// </summary>
		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "ColumnsMedium" ||
				propertyName == "ColumnsSmall" ||
				propertyName == "ColumnsExtraSmall" ||
				propertyName == "ColumnsLarge")
			{
				return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator ==
					   default(WebFormGenerators_Enum);
			}
			else
			{
				return base.IsVisibleProperty(propertyName, propertyBag);
			}
		}

		/// <summary>
		/// Builds a new summary with a candidate name of InternalName plus "_SelectionSummary", for
		/// example "Products_SelectionSummary". It adds one field node per grid item, in GridItems
		/// order, each pointing at that item's internal name.
		/// </summary>
		internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
		{
			SelectionSummaryNode selectionSummaryNode = null;

			selectionSummaryNode = new SelectionSummaryNode(this, FormDesignerPart);
			selectionSummaryNode.CandidateInternalName = (string)InternalName + "_SelectionSummary";
			// SetNewInternalName is given the candidate name and runs before the render mode and
			// children are set.
			FormDesignerPart.SetNewInternalName(selectionSummaryNode);
			selectionSummaryNode.GridSummaryRender = SelectionSummaryNode.GridSummaryRender_Enum.Grid;

			foreach (IGridItem item in GridItems)
			{
				SelectionSummaryFieldNode selSummaryNode = new SelectionSummaryFieldNode(selectionSummaryNode, FormDesignerPart);
				selSummaryNode.GridFieldName = item.InternalName;
				selectionSummaryNode.Children.Add(selSummaryNode);
			}

			return selectionSummaryNode;
		}

		#endregion

		#region Externally implemented methods

		/// <summary>
		/// Builds a new collection on each access by searching every Variable below the section. A
		/// section that is absent gives an empty result.
		/// </summary>
		internal override BaseCollection<IGridVariableNode> GridVariables
		{
			get
			{
				IEnumerable<BaseDesignerNode> variableChildren = new List<BaseDesignerNode>();
				BaseCollection<IGridVariableNode> gridVariables = new BaseCollection<IGridVariableNode>();
				FreeStyleSectionNode section = GetChildByType<FreeStyleSectionNode>();
				if (section != null)
				{
					variableChildren = section.SelectElements(".//Variable");
				}

				foreach (VariableNode variable in variableChildren)
				{
					// Variables inside a nested plain Grid belong to that grid and are skipped.
					if (variable.SelectSingleElement("ancestor::Grid") == null)
					{
						IBaseCollection<BaseDesignerNode> baseElements = variable.SelectElements("ancestor::FreeStyleGrid");
						// This keeps only variables for which this node is the last FreeStyleGrid
						// ancestor in the selection. Variables whose last listed ancestor is
						// another free-style grid are left to that grid.
						if (baseElements[baseElements.Count - 1] == this)
						{
							gridVariables.Add(variable);
						}
					}
				}
				return gridVariables;
			}
		}

		/// <summary>
		/// Uses the same ownership filter as GridVariables, applied to SDTVariable elements.
		/// </summary>
		internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables
		{
			get
			{
				IEnumerable<BaseDesignerNode> sdtVariableChildren = new List<BaseDesignerNode>();
				BaseCollection<IGridSDTVariableNode> gridSDTVariables = new BaseCollection<IGridSDTVariableNode>();
				FreeStyleSectionNode section = GetChildByType<FreeStyleSectionNode>();
				if (section != null)
				{
					sdtVariableChildren = section.SelectElements(".//SDTVariable");
				}

				foreach (SDTVariableNode variable in sdtVariableChildren)
				{
					if (variable.SelectSingleElement("ancestor::Grid") == null)
					{
						IBaseCollection<BaseDesignerNode> baseElements = variable.SelectElements("ancestor::FreeStyleGrid");
						if (baseElements[baseElements.Count - 1] == this)
						{
							gridSDTVariables.Add(variable);
						}
					}
				}
				return gridSDTVariables;
			}
		}

		/// <summary>
		/// Uses the same ownership filter as GridVariables, applied to Attribute elements.
		/// </summary>
		internal override BaseCollection<IGridAttributeNode> GridAttributes
		{
			get
			{
				IEnumerable<BaseDesignerNode> attributeChildren = new List<BaseDesignerNode>();
				BaseCollection<IGridAttributeNode> gridAttributes = new BaseCollection<IGridAttributeNode>();
				FreeStyleSectionNode section = GetChildByType<FreeStyleSectionNode>();
				if (section != null)
				{
					attributeChildren = section.SelectElements(".//Attribute");
				}

				foreach (AttributeNode attr in attributeChildren)
				{
					if (attr.SelectSingleElement("ancestor::Grid") == null)
					{
						IBaseCollection<BaseDesignerNode> baseElements = attr.SelectElements("ancestor::FreeStyleGrid");
						if (baseElements[baseElements.Count - 1] == this)
						{
							gridAttributes.Add(attr);
						}
					}
				}
				return gridAttributes;
			}
		}

		/// <summary>
		/// Collects Action and Combo nodes from the section in one query. Each is kept only when
		/// its GetGridIfIsInRowGridAction is this grid.
		/// </summary>
		internal override BaseCollection<IInitialize> InGridActions
		{
			get
			{
				BaseCollection<IInitialize> actions = new BaseCollection<IInitialize>();
				FreeStyleSectionNode section = GetChildByType<FreeStyleSectionNode>();

				if (section != null)
				{
					foreach (IInitialize node in section.SelectElements(".//Action | .//Combo"))
					{
						if (node is ActionNode)
						{
							// Actions whose parent is a combo are skipped. The enclosing combo is
							// collected in their place.
							if (!(node.IParent is ComboNode))
							{
								ActionNode actionNode = node as ActionNode;
								if (this == actionNode.GetGridIfIsInRowGridAction)
									actions.Add(node);
							}
						}
						else
						{
							ComboNode combo = node as ComboNode;
							if (this == combo.GetGridIfIsInRowGridAction)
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

		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{

		}

		/// <summary>
		/// Emits visibility initialization for every owned variable, then free-style refresh code
		/// for every owned attribute. Both collections are rebuilt here on each call.
		/// </summary>
		internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
		{
			foreach (VariableNode variable in GridVariables)
				variable.AppendVisibilityInitializationCode(sb);

			foreach (AttributeNode variable in GridAttributes)
				variable.AppendFreeStyleRefreshCode(sb);
		}

		internal override void GenerateCheckAllCode(StringBuilder sb)
		{
		}

		protected override string getRuntimeColumnSelectionWebForm(WebFormPart webFormPart)
		{
			return string.Empty;
		}

		/// <summary>
		/// Writes the begin block, one table row holding the section's children, and then the end
		/// block. With row selection the row has two cells: the ItemSelected variable, then the
		/// children.
		/// </summary>
		protected override string GridWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			StringBuilder sb = new StringBuilder();

			Dictionary<string, object> props;
			bool addCheckVariable;
			GetPropertiesForGridControl(out props, out addCheckVariable);

			// The 1 and 0 arguments are fixed for every free-style grid. maxRows, conditions and
			// orders come from the caller.
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginFreeStyleGrid(
						GetControlNameFromId("Grid"),
						this.Theme != null ? this.Theme.ToString() : string.Empty,
						maxRows,
						this.Columns,
						conditions,
						orders,
						1,
						0,
						props)
						);

			if (addCheckVariable)
			{
				sb.Append("<TR><TD align=\"left\" valign=\"top\" >");
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(GetVariableNameFromId("ItemSelected")));
				sb.Append("</TD><TD>");

				// Only children that implement IWebFormGenerator produce markup, and they do so in
				// child order. Other child nodes add nothing.
				foreach (BaseDesignerNode node in GetChildByType<FreeStyleSectionNode>().Children)
				{
					if (node is IWebFormGenerator)
						sb.Append(((IWebFormGenerator)node).GetWebForm(webFormPart));
				}

				sb.Append("</TD></TR>");
			}
			else
			{
				sb.Append("<TR><TD>");

				foreach (BaseDesignerNode node in GetChildByType<FreeStyleSectionNode>().Children)
				{
					if (node is IWebFormGenerator)
						sb.Append(((IWebFormGenerator)node).GetWebForm(webFormPart));
				}

				sb.Append("</TD></TR>");
			}

			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndFreeStyleGrid());
			return sb.ToString();
		}

		/// <summary>
		/// Gathers the properties shared by both markup builders. Multiple-selection drag and drop
		/// turns on both AllowDrag and AllowDrop; otherwise each flag follows its own property.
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

			// A base-table grid gets its transaction's fully qualified name only when BaseTrn is
			// set. An SDT grid gets its collection instead. Any other grid type gets neither.
			if (GridType == GridType_Enum.WithBaseTable && BaseTrn != null)
			{
				props.Add("ControlBaseTable", BaseTrn.GetFullQualifiedName(FormDesignerPart.Model));
			}
			else if (GridType == GridType_Enum.SDTGrid)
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
		/// Builds nested responsive markup in this order: grid, a full-width table, one row holding
		/// an optional checkbox cell and a content cell, an optional pop-over row, then closing
		/// tags in reverse order.
		/// </summary>
		protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			StringBuilder sb = new StringBuilder();

			Dictionary<string, object> props;
			bool addCheckVariable;
			GetPropertiesForGridControl(out props, out addCheckVariable);
			// Indexer assignment is used, so these keys replace any existing entry instead of
			// throwing the way Dictionary.Add would on a duplicate.
			props["RenderingMode"] = "Responsive";
			props["MaxCols"] = Columns;
			props["multi_columns_xs"] = ColumnsExtraSmall;
			props["multi_columns_sm"] = ColumnsSmall;
			props["multi_columns_md"] = ColumnsMedium;
			props["multi_columns_lg"] = ColumnsLarge;

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginGrid(
						GetControlNameFromId("Grid"),
						this.Theme != null ? this.Theme.ToString() : string.Empty,
						maxRows,
						conditions,
						orders,
						props)
				);

			sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("FreeStyleContainerTable"), "LanviRaTable_FullWidth"));

			sb.Append(WebLayoutHelper.BeginTableRow());

			if (addCheckVariable)
			{
				// The checkbox cell takes its class from the designer settings. The variable's
				// label position is set to "None".
				WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
				Dictionary<string, object> variableProps = new Dictionary<string, object>();
				variableProps["labelPosition"] = "None";
				sb.Append(WebLayoutHelper.BeginTableCell("", settings.CheckBoxCellFreeStyleClass));
				sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId("ItemSelected"), null, null, default(ControlInfo), variableProps));
				sb.Append(WebLayoutHelper.EndTableCell());
			}

			sb.Append(WebLayoutHelper.BeginTableCell());

			// Each child that implements IAbstractWebFormGenerator gets its own row and cell in
			// this responsive table, so children stack vertically in child order.
			sb.Append(WebLayoutHelper.BeginResponsiveTable(default(ResponsiveSizes), GetControlNameFromId("MainFreeStyleResponsiveTable"), null));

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

			// The pop-over controls row is added only when PopOverHelper asks for it. It sits in a
			// section named "PopOverControlsContainer" with the class "LanviRaTable_Invisible".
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

			sb.Append(WebLayoutHelper.EndTable());

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndGrid());

			return sb.ToString();
		}

		public override bool ShouldGenerateNewCheckAll()
		{
			return false;
		}

		/// <summary>
		/// Of the owned in-row actions, only combos get initialization code for the Load event,
		/// appended in collection order.
		/// </summary>
		internal override void LoadComboActions(StringBuilder sb)
		{
			foreach (IInitialize loadAction in InGridActions.Where(n => n is ComboNode))
			{
				sb.Append(loadAction.Initialize(string.Empty, Event_Type.Load, null, null));
			}
		}

		/// <summary>
		/// This is a lazy iterator, so GridVariables is only rebuilt once enumeration starts. A
		/// variable is yielded when it is a selected key or is marked to show in the selected grid.
		/// </summary>
		internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
		{
			var gridNode = this;

			foreach (IGridVariableNode gridVariable in gridNode.GridVariables)
			{
				if (((IGridItem)gridVariable).IsSelectedKey() || gridVariable.ShouldShowInSelectedGrid())
					yield return gridVariable;
			}
		}

		/// <summary>
		/// The checks run in order and the first match wins. A nested grid never gets a key,
		/// ForceMultirow always gets one, and so does any owned action with Confirm set to
		/// "Conditional". Otherwise the result comes from ShouldGenerateNewRowSelection.
		/// </summary>
		internal override bool NeedGenerateGridKey
		{
			get
			{
				if (IsNestedGrid)
					return false;

				if (ForceMultirow)
					return true;

				// This query searches this node's whole subtree, not just the section.
				// PertainsToThisFreestyle therefore drops actions that belong to inner grids.
				foreach (ActionNode actionNode in SelectElements(@".//Action[@Confirm = ""Conditional""]"))
				{
					if (!PertainsToThisFreestyle(actionNode))
						continue;

					return true;
				}

				return ShouldGenerateNewRowSelection();
			}
		}

		/// <summary>
		/// Uses the same ownership rule as the grid item collections. It returns false for nodes
		/// under a plain Grid and for nodes whose last listed FreeStyleGrid ancestor is another
		/// node.
		/// </summary>
		private bool PertainsToThisFreestyle(BaseDesignerNode node)
		{
			if (node.SelectSingleElement("ancestor::Grid") == null)
			{
				IBaseCollection<BaseDesignerNode> baseElements = node.SelectElements("ancestor::FreeStyleGrid");
				if (baseElements[baseElements.Count - 1] == this)
				{
					return true;
				}
			}

			return false;
		}
		#endregion
	}
}
