/*
 * Represents a free-style grid in the web panel designer and generates its web form output. It
 * holds the column-count properties for each screen size and supplies their defaults and
 * visibility. It gathers the variables, SDT variables, attributes, actions and combos under its
 * free-style section that belong to it rather than to a nested grid. The collection properties
 * rebuild their result on every read by selecting descendants and then filtering them by ancestry.
 * GridWebForm and GetGridAbstractWebForm both start from GetPropertiesForGridControl, which
 * decides the control properties and whether a selection checkbox cell comes before the content.
 */
using Jalnora.Common.Collections;
using Jalnora.Common.Helpers;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Udm.Framework;
using LanviRa.Resources;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common;
using WebLayoutHelper = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("FreeStyleGrid", false, "LanviRa.Resources.Icons, FreeStyleGrid", typeof (Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	public class FreeStyleGridNode : BaseGridNode, INodeGetDefaultValue, INodeIsVisibleProperty
	{
		public FreeStyleGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart)
		{
		}

		public override string InternalCaption
		{
			get
			{
				// Falls back to the base caption when no internal name is set, whether it is null
				// or empty.
				if (string.IsNullOrEmpty(InternalName))
				{
					return base.InternalCaption;
				}
				return InternalName;
			}
		}

		/// <summary>
		/// Base column count, default 1. The four size-specific counts take this value as their
		/// default through GetDefaultValue.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(1)]
		[Category("Appearance")]
		public int Columns
		{
			get
			{
				return base.GetPropertyValue<int>("Columns");
			}
			set
			{
				SetPropertyValue("Columns", value);
			}
		}

		/// <summary>
		/// The default and visibility of this size-specific count are resolved by GetDefaultValue
		/// and IsVisibleProperty below, like the other three sizes.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("Columns")]
		[NodePropertyDefinition]
		[Category("Appearance")]
		public int ColumnsExtraSmall
		{
			get
			{
				return base.GetPropertyValue<int>("ColumnsExtraSmall");
			}
			set
			{
				SetPropertyValue("ColumnsExtraSmall", value);
			}
		}

		[BaseDesignerNodeDefaultValueResolver("Columns")]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		public int ColumnsSmall
		{
			get
			{
				return base.GetPropertyValue<int>("ColumnsSmall");
			}
			set
			{
				SetPropertyValue("ColumnsSmall", value);
			}
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("Columns")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Appearance")]
		public int ColumnsMedium
		{
			get
			{
				return base.GetPropertyValue<int>("ColumnsMedium");
			}
			set
			{
				SetPropertyValue("ColumnsMedium", value);
			}
		}

		[BaseDesignerNodeDefaultValueResolver("Columns")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Appearance")]
		public int ColumnsLarge
		{
			get
			{
				return base.GetPropertyValue<int>("ColumnsLarge");
			}
			set
			{
				SetPropertyValue("ColumnsLarge", value);
			}
		}

		/// <summary>
		/// CSS class of the grid. Its visibility resolver is keyed on "Scroll", and the getter
		/// resolves the value through BaseDesignerNode.GetClassType rather than reading the raw
		/// property.
		/// </summary>
		[DefaultValue("FreeStyleGrid_WPB")]
		[BaseClassType(BaseClassTypesEnum.FreeStyleGrid)]
		[Category("Appearance")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Scroll")]
		[Description("Class")]
		public override ClassType Theme
		{
			get
			{
				return BaseDesignerNode.GetClassType(this, "Theme");
			}
			set
			{
				SetPropertyValue("Theme", value);
			}
		}

		/// <summary>
		/// For the four size-specific counts, the default is the current Columns value. Because
		/// that value is a boxed int and never null, the method returns true without consulting the
		/// base. For example, with Columns = 3 an unset ColumnsMedium defaults to 3. Every other
		/// name goes to the base implementation.
		/// </summary>
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			if (propertyName == "ColumnsExtraSmall" || propertyName == "ColumnsSmall" || propertyName == "ColumnsMedium" || propertyName == "ColumnsLarge")
			{
				value = base.GetPropertyValue<int>("Columns");
			}
			if (value != null)
			{
				return true;
			}
			return base.GetDefaultValue(propertyName, properties, out value);
		}

		/// <summary>
		/// The size-specific counts are shown only when the root WebFormNode's WebFormGenerator
		/// equals the enum's default value. All other properties use the base rule.
		/// </summary>
		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "ColumnsExtraSmall" || propertyName == "ColumnsSmall" || propertyName == "ColumnsMedium" || propertyName == "ColumnsLarge")
			{
				return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == default(WebFormGenerators_Enum);
			}
			return base.IsVisibleProperty(propertyName, propertyBag);
		}

		/// <summary>
		/// Builds a selection summary rendered as a grid. Its candidate name is this grid's
		/// InternalName plus "_SelectionSummary", and FormDesignerPart.SetNewInternalName is
		/// applied to it. The summary gets one field per entry in GridItems, each holding that
		/// item's InternalName.
		/// </summary>
		internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
		{
			SelectionSummaryNode selectionSummaryNode = new SelectionSummaryNode(this, FormDesignerPart);
			selectionSummaryNode.CandidateInternalName = InternalName + "_SelectionSummary";
			FormDesignerPart.SetNewInternalName(selectionSummaryNode);
			selectionSummaryNode.GridSummaryRender = SelectionSummaryNode.GridSummaryRender_Enum.Grid;
			foreach (IGridItem current in GridItems)
			{
				SelectionSummaryFieldNode selectionSummaryFieldNode = new SelectionSummaryFieldNode(selectionSummaryNode, FormDesignerPart);
				selectionSummaryFieldNode.GridFieldName = current.InternalName;
				selectionSummaryNode.Children.Add(selectionSummaryFieldNode);
			}
			return selectionSummaryNode;
		}

		/// <summary>
		/// Variables owned by this grid, rebuilt on every read. With no FreeStyleSection child the
		/// result is empty. A variable is kept only if it has no Grid ancestor and the last
		/// FreeStyleGrid ancestor returned is this node, so a free-style grid nested inside this
		/// one keeps its own variables.
		/// </summary>
		internal override BaseCollection<IGridVariableNode> GridVariables
		{
			get
			{
				IEnumerable<BaseDesignerNode> enumerable = new List<BaseDesignerNode>();
				BaseCollection<IGridVariableNode> baseCollection = new BaseCollection<IGridVariableNode>();
				FreeStyleSectionNode childByType = base.GetChildByType<FreeStyleSectionNode>();
				if ((object) childByType != null)
				{
					enumerable = childByType.SelectElements(".//Variable");
				}
				foreach (VariableNode variableNode in enumerable)
				{
					if (variableNode.SelectSingleElement("ancestor::Grid") == null)
					{
						IBaseCollection<BaseDesignerNode> baseCollection2 = variableNode.SelectElements("ancestor::FreeStyleGrid");
						if (baseCollection2[baseCollection2.Count - 1] == this)
						{
							baseCollection.Add(variableNode);
						}
					}
				}
				return baseCollection;
			}
		}

		/// <summary>
		/// SDT variables owned by this grid. They are filtered with the same ancestry test as
		/// GridVariables.
		/// </summary>
		internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables
		{
			get
			{
				IEnumerable<BaseDesignerNode> enumerable = new List<BaseDesignerNode>();
				BaseCollection<IGridSDTVariableNode> baseCollection = new BaseCollection<IGridSDTVariableNode>();
				FreeStyleSectionNode childByType = base.GetChildByType<FreeStyleSectionNode>();
				if ((object) childByType != null)
				{
					enumerable = childByType.SelectElements(".//SDTVariable");
				}
				foreach (SDTVariableNode sdtVariableNode in enumerable)
				{
					if (sdtVariableNode.SelectSingleElement("ancestor::Grid") == null)
					{
						IBaseCollection<BaseDesignerNode> baseCollection2 = sdtVariableNode.SelectElements("ancestor::FreeStyleGrid");
						if (baseCollection2[baseCollection2.Count - 1] == this)
						{
							baseCollection.Add(sdtVariableNode);
						}
					}
				}
				return baseCollection;
			}
		}

		/// <summary>
		/// Attributes owned by this grid. They are filtered with the same ancestry test as
		/// GridVariables.
		/// </summary>
		internal override BaseCollection<IGridAttributeNode> GridAttributes
		{
			get
			{
				IEnumerable<BaseDesignerNode> enumerable = new List<BaseDesignerNode>();
				BaseCollection<IGridAttributeNode> baseCollection = new BaseCollection<IGridAttributeNode>();
				FreeStyleSectionNode childByType = base.GetChildByType<FreeStyleSectionNode>();
				if ((object) childByType != null)
				{
					enumerable = childByType.SelectElements(".//Attribute");
				}
				foreach (AttributeNode attributeNode in enumerable)
				{
					if (attributeNode.SelectSingleElement("ancestor::Grid") == null)
					{
						IBaseCollection<BaseDesignerNode> baseCollection2 = attributeNode.SelectElements("ancestor::FreeStyleGrid");
						if (baseCollection2[baseCollection2.Count - 1] == this)
						{
							baseCollection.Add(attributeNode);
						}
					}
				}
				return baseCollection;
			}
		}

		/// <summary>
		/// Actions and combos whose GetGridIfIsInRowGridAction returns this grid. An action whose
		/// IParent is a ComboNode is skipped, so the combo itself is the element collected.
		/// </summary>
		internal override BaseCollection<IInitialize> InGridActions
		{
			get
			{
				BaseCollection<IInitialize> baseCollection = new BaseCollection<IInitialize>();
				FreeStyleSectionNode childByType = base.GetChildByType<FreeStyleSectionNode>();
				if ((object) childByType != null)
				{
					foreach (IInitialize initialize in childByType.SelectElements(".//Action | .//Combo"))
					{
						if (initialize is ActionNode)
						{
							if (!(initialize.IParent is ComboNode))
							{
								ActionNode actionNode = initialize as ActionNode;
								if (this == actionNode.GetGridIfIsInRowGridAction)
								{
									baseCollection.Add(initialize);
								}
							}
						}
						else
						{
							ComboNode comboNode = initialize as ComboNode;
							if (this == comboNode.GetGridIfIsInRowGridAction)
							{
								baseCollection.Add(initialize);
							}
						}
					}
				}
				return baseCollection;
			}
		}

		internal override bool HandlesOrderSelectionInGrid()
		{
			return false;
		}

		/// <summary>
		/// This grid adds no load code of its own.
		/// </summary>
		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{
		}

		/// <summary>
		/// On refresh, visibility initialization code is emitted for the owned variables first,
		/// then free-style refresh code for the owned attributes.
		/// </summary>
		internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
		{
			foreach (VariableNode variableNode in GridVariables)
			{
				variableNode.AppendVisibilityInitializationCode(sb);
			}
			foreach (AttributeNode attributeNode in GridAttributes)
			{
				attributeNode.AppendFreeStyleRefreshCode(sb);
			}
		}

		internal override void GenerateCheckAllCode(StringBuilder sb)
		{
		}

		/// <summary>
		/// Runtime column selection produces no markup for a free-style grid.
		/// </summary>
		protected override string getRuntimeColumnSelectionWebForm(WebFormPart webFormPart)
		{
			return string.Empty;
		}

		/// <summary>
		/// Emits the table-based form. The grid is opened with Columns as its column count and a
		/// null Theme becomes an empty class. Everything goes into a single row: an optional cell
		/// holding the ItemSelected variable, then one cell with the markup of every child of the
		/// FreeStyleSection that implements IWebFormGenerator. The section child is dereferenced
		/// directly, so it must exist when this form is generated.
		/// </summary>
		protected override string GridWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			StringBuilder stringBuilder = new StringBuilder();
			Dictionary<string, object> properties;
			bool addCheckVariable;
			GetPropertiesForGridControl(out properties, out addCheckVariable);
			stringBuilder.Append(WebForm.BeginFreeStyleGrid(GetControlNameFromId("Grid"), Theme != null ? Theme.ToString() : string.Empty, maxRows, Columns, conditions, orders, 1, 0, properties));
			if (addCheckVariable)
			{
				stringBuilder.Append("<TR><TD align=\"left\" valign=\"top\" >");
				stringBuilder.Append(WebForm.Variable(GetVariableNameFromId("ItemSelected")));
				stringBuilder.Append("</TD><TD>");
			}
			else
			{
				stringBuilder.Append("<TR><TD>");
			}
			foreach (BaseDesignerNode baseDesignerNode in ((BaseCollection<BaseDesignerNode>)base.GetChildByType<FreeStyleSectionNode>().Children))
			{
				if (baseDesignerNode is IWebFormGenerator)
				{
					stringBuilder.Append(((IWebFormGenerator)baseDesignerNode).GetWebForm(webFormPart));
				}
			}
			stringBuilder.Append("</TD></TR>");
			stringBuilder.Append(WebForm.EndFreeStyleGrid());
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Gathers the grid control properties. Multiple-selection drag and drop sets both
		/// AllowDrag and AllowDrop; otherwise each one follows its own flag. ControlBaseTable is
		/// added only for WithBaseTable grids that have a BaseTrn, and collection only for SDT
		/// grids. addCheckVariable is true when any of the three HasMultirrow outputs is true.
		/// </summary>
		private void GetPropertiesForGridControl(out Dictionary<string, object> props, out bool addCheckVariable)
		{
			bool flag;
			bool flag2;
			bool flag3;
			props = new Dictionary<string, object>();
			HasMultirrow(out flag, out flag2, out flag3);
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
			{
				props.Add("ControlBaseTable", BaseTrn.GetFullQualifiedName(FormDesignerPart.Model));
			}
			if (GridType == BaseGridNode.GridType_Enum.SDTGrid)
			{
				props.Add("collection", GetSDTCollection());
			}
			addCheckVariable = (flag || flag2 || flag3);
		}

		/// <summary>
		/// The abstract layout likewise has no runtime column selection markup.
		/// </summary>
		protected override string GetRuntimeColumnSelectionAbstractWebForm(WebFormPart webFormPart)
		{
			return string.Empty;
		}

		/// <summary>
		/// Emits the responsive layout. It reuses the shared control properties and sets the
		/// rendering mode and the per-size column counts through the indexer, which replaces any
		/// existing key instead of throwing. For example, with Columns = 2 and no size overrides,
		/// MaxCols and all four multi_columns entries are 2.
		/// </summary>
		protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			StringBuilder stringBuilder = new StringBuilder();
			Dictionary<string, object> properties;
			bool addCheckVariable;
			GetPropertiesForGridControl(out properties, out addCheckVariable);
			properties["RenderingMode"] = "Responsive";
			properties["MaxCols"] = Columns;
			properties["multi_columns_xs"] = ColumnsExtraSmall;
			properties["multi_columns_sm"] = ColumnsSmall;
			properties["multi_columns_md"] = ColumnsMedium;
			properties["multi_columns_lg"] = ColumnsLarge;
			stringBuilder.Append(WebLayoutHelper.BeginGrid(GetControlNameFromId("Grid"), Theme != null ? Theme.ToString() : string.Empty, maxRows, conditions, orders, properties));
			// A full-width container table sits inside the grid. Its first row holds the optional
			// checkbox cell, with the label hidden and the cell class taken from the designer
			// settings, followed by the content cell.
			stringBuilder.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("FreeStyleContainerTable"), "LanviRaTable_FullWidth"));
			stringBuilder.Append(WebLayoutHelper.BeginTableRow());
			if (addCheckVariable)
			{
				WebPanelDesignerSettings settingsProperties = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
				Dictionary<string, object> variableProperties = new Dictionary<string, object>();
				variableProperties["labelPosition"] = "None";
				stringBuilder.Append(WebLayoutHelper.BeginTableCell("", settingsProperties.CheckBoxCellFreeStyleClass));
				stringBuilder.Append(WebLayoutHelper.Variable(GetVariableNameFromId("ItemSelected"), null, null, null, variableProperties));
				stringBuilder.Append(WebLayoutHelper.EndTableCell());
			}
			stringBuilder.Append(WebLayoutHelper.BeginTableCell());
			// Each child that implements IAbstractWebFormGenerator gets its own row and cell in
			// the responsive table; other children produce nothing.
			stringBuilder.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("MainFreeStyleResponsiveTable"), null));
			foreach (BaseDesignerNode baseDesignerNode in ((BaseCollection<BaseDesignerNode>)base.GetChildByType<FreeStyleSectionNode>().Children))
			{
				if (baseDesignerNode is IAbstractWebFormGenerator)
				{
					stringBuilder.Append(WebLayoutHelper.BeginTableRow());
					stringBuilder.Append(WebLayoutHelper.BeginTableCell());
					stringBuilder.Append(((IAbstractWebFormGenerator)baseDesignerNode).GetAbstractWebForm(webFormPart));
					stringBuilder.Append(WebLayoutHelper.EndTableCell());
					stringBuilder.Append(WebLayoutHelper.EndTableRow());
				}
			}
			stringBuilder.Append(WebLayoutHelper.EndResponsiveTable());
			stringBuilder.Append(WebLayoutHelper.EndTableCell());
			stringBuilder.Append(WebLayoutHelper.EndTableRow());
			// When PopOverHelper reports that pop-over controls are needed, they go into an extra
			// row inside a section with the invisible table class. The table and grid are then
			// closed in the reverse order of opening.
			if (PopOverHelper.ShouldGeneratePopOverControls((IPopOverGenerator)this))
			{
				stringBuilder.Append(WebLayoutHelper.BeginTableRow());
				stringBuilder.Append(WebLayoutHelper.BeginTableCell("", ""));
				stringBuilder.AppendLine(WebLayoutHelper.BeginSection("PopOverControlsContainer", "LanviRaTable_Invisible"));
				stringBuilder.Append(PopOverHelper.GetAbstractPopOverControls((IPopOverGenerator)this, FormDesignerPart.Model));
				stringBuilder.AppendLine(WebLayoutHelper.EndSection());
				stringBuilder.Append(WebLayoutHelper.EndTableCell());
				stringBuilder.Append(WebLayoutHelper.EndTableRow());
			}
			stringBuilder.Append(WebLayoutHelper.EndTable());
			stringBuilder.Append(WebLayoutHelper.EndGrid());
			return stringBuilder.ToString();
		}

		/// <summary>
		/// A free-style grid never asks for the newer check-all generation, and
		/// GenerateCheckAllCode above emits nothing.
		/// </summary>
		public override bool ShouldGenerateNewCheckAll()
		{
			return false;
		}

		/// <summary>
		/// Initializes every combo owned by this grid for the Load event. Owned actions that are
		/// not combos are not initialized here.
		/// </summary>
		internal override void LoadComboActions(StringBuilder sb)
		{
			foreach (IInitialize current in InGridActions.Where(n => n is ComboNode))
			{
				sb.Append(current.Initialize(string.Empty, Event_Type.Load, null, null));
			}
		}

		/// <summary>
		/// Lazily yields the owned variables that are selected keys or are shown in the selected
		/// grid. GridVariables is evaluated only when enumeration starts.
		/// </summary>
		internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
		{
			foreach (IGridVariableNode gridVariableNode in GridVariables)
			{
				if (gridVariableNode.IsSelectedKey() || gridVariableNode.ShouldShowInSelectedGrid())
				{
					yield return gridVariableNode;
				}
			}
		}

		/// <summary>
		/// The checks run in priority order. A nested grid never needs a key, even if ForceMultirow
		/// is set. Otherwise ForceMultirow, or any owned action with conditional confirmation, is
		/// enough. Failing both, the answer comes from ShouldGenerateNewRowSelection.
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
				foreach (ActionNode actionNode in base.SelectElements(".//Action[@Confirm = \"Conditional\"]"))
				{
					if (PertainsToThisFreestyle(actionNode))
					{
						return true;
					}
				}
				return ShouldGenerateNewRowSelection();
			}
		}

		/// <summary>
		/// Same ownership test as the collection properties: no Grid ancestor, and the last
		/// FreeStyleGrid ancestor returned is this node. Callers pass descendants of this grid, so
		/// that ancestor list always contains at least this node.
		/// </summary>
		private bool PertainsToThisFreestyle(BaseDesignerNode node)
		{
			if (node.SelectSingleElement("ancestor::Grid") == null)
			{
				IBaseCollection<BaseDesignerNode> baseCollection = node.SelectElements("ancestor::FreeStyleGrid");
				if (baseCollection[baseCollection.Count - 1] == this)
				{
					return true;
				}
			}
			return false;
		}
	}
}
