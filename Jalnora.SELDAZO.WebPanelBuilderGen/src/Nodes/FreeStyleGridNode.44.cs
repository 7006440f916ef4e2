/*
 * Models a free-style grid node in the web panel designer and turns it into form markup. It holds
 * an overall column count plus four per-breakpoint counts, which take their default from it and
 * are shown only under the Bootstrap responsive generator. The collector properties walk the
 * FreeStyleSection child and keep only elements that belong to this grid rather than to an inner
 * Grid or an inner free-style grid. GridWebForm and GetGridAbstractWebForm both start from
 * GetPropertiesForGridControl and then wrap the section's children in grid and table markup.
 * Refresh, combo-load and grid-key code reuse those same collectors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Artech.Architecture.UI.Framework.Attributes;
using Artech.Architecture.UI.Framework.Services;
using Artech.Core.InputValidation;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Properties;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Artech.K2B.Helpers;
using Artech.Common.Framework.Properties;
using Artech.Common.Helpers.TypeConverters;
using Jalnora.SELDAZO.ObjectDesigner.Exceptions;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.LanguageIntelligence;
using Artech.Common.Helpers.Structure;
using Jalnora.SELDAZO.LanguageIntelligence.BaseImplementation;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Genexus.Common.Parts.WebForm;
using Jalnora.SELDAZO.ObjectDesigner.PostLoad;
using System.Collections;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Layers;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SD;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.BindingManager;
using Artech.Genexus.Common.CustomTypes;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Validators;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.FreeStyleGrid;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Layout;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Grid;
using Artech.Common.Collections;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The definition name "FreeStyleGrid" is the same string the XPath queries below use in
	/// ancestor::FreeStyleGrid, so the two must stay in step.
	/// </summary>
	[NodeDefinition("FreeStyleGrid", false, "LanviRa.Resources.Icons, FreeStyleGrid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	public class FreeStyleGridNode : BaseGridNode, INodeGetDefaultValue, INodeIsVisibleProperty
	{
		#region Constructor

		[MethodImpl(MethodImplOptions.NoInlining)]
		public FreeStyleGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
		{ }

		#endregion

		/// <summary>
		/// The actions container is looked up among this node's children by its type.
		/// </summary>
		public override ActionsNode IWebFormActionsContainer
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetChildByType<ActionsNode>(); }
		}

		#region Jalnora.SELDAZO.ObjectDesigner.IStandardActionsSubroutineContainer interface implementation

		/// <summary>
		/// This grid emits no standard actions subroutine, so StandardActionSubroutineCode below
		/// has no code to supply and returns null.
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

		#endregion

		/// <summary>
		/// Falls back to the base caption when InternalName is null or empty, so an unnamed grid
		/// still shows a caption.
		/// </summary>
		public override string InternalCaption
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (System.String.IsNullOrEmpty(InternalName))
				{
					return base.InternalCaption;
				}
				return InternalName;
			}
		}

		#region Properties

		#region Category Appeareance Properties

		/// <summary>
		/// Base column count, defaulting to 1. The four breakpoint properties below inherit it
		/// through GetDefaultValue.
		/// </summary>
		[Category("Appearance")]
		[NodePropertyDefinition()]
		[DefaultValue(1)]
		public int Columns
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<int>("Columns"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("Columns", value); }
		}

		/// <summary>
		/// Defaults to Columns through GetDefaultValue, and IsVisibleProperty shows it only under
		/// the Bootstrap responsive generator. The same holds for the Small, Medium and Large
		/// counts.
		/// </summary>
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("Columns")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition()]
		public int ColumnsExtraSmall
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<int>("ColumnsExtraSmall"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("ColumnsExtraSmall", value); }
		}

		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("Columns")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition()]
		public int ColumnsSmall
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<int>("ColumnsSmall"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("ColumnsSmall", value); }
		}

		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("Columns")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition()]
		public int ColumnsMedium
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<int>("ColumnsMedium"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("ColumnsMedium", value); }
		}

		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("Columns")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition()]
		public int ColumnsLarge
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<int>("ColumnsLarge"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("ColumnsLarge", value); }
		}

		/// <summary>
		/// The getter resolves through GetClassType rather than reading the raw property, with
		/// "FreeStyleGrid_WPB" as the declared default class.
		/// </summary>
		[BaseClassType(BaseClassTypesEnum.FreeStyleGridWPB)]
		[Category("Appearance")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("Scroll")]
		[DefaultValue("FreeStyleGrid_WPB")]
		[Description("Class")]
		public override ClassType Theme
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return (ClassType)GetClassType(this, "Theme");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("Theme", value); }
		}

		#endregion

		#endregion
		#region INodeGetDefaultValue Members

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			// GetPropertyValue<int> returns a boxed int, so value is non-null for each of the four
			// breakpoint names and the method returns true there. For example, with Columns = 3, a
			// request for "ColumnsMedium" yields 3. Any other name reaches the base
			// implementation.
			value = null;

			if (propertyName == "ColumnsExtraSmall" || propertyName == "ColumnsSmall" || propertyName == "ColumnsMedium" || propertyName == "ColumnsLarge")
				value = GetPropertyValue<int>("Columns");

			if (value != null)
				return true;

			return base.GetDefaultValue(propertyName, properties, out value);
		}

		#endregion

		#region INodeIsVisibleProperty Members

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			// Assumes the designer's root element is a WebFormNode. Under any generator other than
			// BootstrapResponsiveGenerator the breakpoint counts are hidden, because only the
			// responsive output reads them.
			if (propertyName == "ColumnsExtraSmall" || propertyName == "ColumnsSmall" || propertyName == "ColumnsMedium" || propertyName == "ColumnsLarge")
				return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.BootstrapResponsiveGenerator;
			else
				return base.IsVisibleProperty(propertyName, propertyBag);
		}

		#endregion
		#region Abstract methods & properties

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
		{
			// The candidate name is the grid name plus a suffix: "Products" becomes
			// "Products_SelectionSummary". SetNewInternalName then assigns the final name before
			// any children are added.
			SelectionSummaryNode ssn = new SelectionSummaryNode(this, FormDesignerPart);
			ssn.CandidateInternalName = InternalName + "_SelectionSummary";
			FormDesignerPart.SetNewInternalName(ssn);
			ssn.GridSummaryRender = SelectionSummaryNode.GridSummaryRender_Enum.Grid;

			// Adds one summary field per grid item, in GridItems order, linked to the item by its
			// InternalName.
			foreach (IGridItem item in this.GridItems)
			{
				SelectionSummaryFieldNode ssfn = new SelectionSummaryFieldNode(ssn, FormDesignerPart);
				ssfn.GridFieldName = item.InternalName;
				ssn.Children.Add(ssfn);
			}

			return ssn;
		}

		internal override BaseCollection<IGridVariableNode> GridVariables
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Starts with an empty list, so a grid without a FreeStyleSection child yields an
				// empty collection rather than failing.
				BaseCollection<IGridVariableNode> nodes = new BaseCollection<IGridVariableNode>();
				IEnumerable<BaseDesignerNode> variables = new List<BaseDesignerNode>();
				FreeStyleSectionNode section = GetChildByType<FreeStyleSectionNode>();

				if (section != null)
					variables = section.SelectElements(".//Variable");
				foreach (VariableNode node in variables)
				{
					// Skips variables that sit inside any standard Grid, since that grid owns
					// them. Of the remaining free-style grid ancestors, the last entry is taken as
					// the innermost one and must be this node. So a variable in grid B nested
					// inside grid A is collected by B only.
					if (node.SelectSingleElement("ancestor::Grid") == null)
					{
						var fullGridPath = node.SelectElements("ancestor::FreeStyleGrid");

						if (fullGridPath[fullGridPath.Count - 1] == this)
							nodes.Add(node);
					}
				}
				return nodes;
			}
		}

		internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Same ownership filter as GridVariables, applied to SDTVariable elements.
				BaseCollection<IGridSDTVariableNode> nodes = new BaseCollection<IGridSDTVariableNode>();
				IEnumerable<BaseDesignerNode> variables = new List<BaseDesignerNode>();
				FreeStyleSectionNode section = GetChildByType<FreeStyleSectionNode>();

				if (section != null)
					variables = section.SelectElements(".//SDTVariable");
				foreach (SDTVariableNode node in variables)
				{
					if (node.SelectSingleElement("ancestor::Grid") == null)
					{
						var fullGridPath = node.SelectElements("ancestor::FreeStyleGrid");

						if (fullGridPath[fullGridPath.Count - 1] == this)
							nodes.Add(node);
					}
				}
				return nodes;
			}
		}

		internal override BaseCollection<IGridAttributeNode> GridAttributes
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Same ownership filter as GridVariables, applied to Attribute elements.
				BaseCollection<IGridAttributeNode> nodes = new BaseCollection<IGridAttributeNode>();
				IEnumerable<BaseDesignerNode> variables = new List<BaseDesignerNode>();
				FreeStyleSectionNode section = GetChildByType<FreeStyleSectionNode>();

				if (section != null)
					variables = section.SelectElements(".//Attribute");
				foreach (AttributeNode node in variables)
				{
					if (node.SelectSingleElement("ancestor::Grid") == null)
					{
						var fullGridPath = node.SelectElements("ancestor::FreeStyleGrid");

						if (fullGridPath[fullGridPath.Count - 1] == this)
							nodes.Add(node);
					}
				}
				return nodes;
			}
		}

		internal override BaseCollection<IInitialize> InGridActions
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				BaseCollection<IInitialize> initialize = new BaseCollection<IInitialize>();
				Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Layers.FreeStyleSectionNode section = GetChildByType<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Layers.FreeStyleSectionNode>();
				if (section != null)
				{
					// Actions whose parent is a ComboNode are left out, and the combo itself is
					// collected instead. Each kept element must report this grid as its in-row
					// grid.
					foreach (IInitialize node in section.SelectElements(".//Action | .//Combo"))
					{
						if (node is ActionNode)
						{
							if (!(node.IParent is ComboNode))
							{
								var actionNode = node as ActionNode;
								if (this == actionNode.GetGridIfIsInRowGridAction)
									initialize.Add(node);
							}
						}
						else
						{
							ComboNode cbn = node as ComboNode;
							if (this == cbn.GetGridIfIsInRowGridAction)
								initialize.Add(node);
						}
					}
				}
				return initialize;
			}
		}
		#endregion

		#region Code Block API methods

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override bool HandlesOrderSelectionInGrid()
		{
			return false;
		}

		/// <summary>
		/// Adds no grid-specific load code for this grid type.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{

		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
		{
			// Variable visibility initialization is emitted first, then the free-style refresh
			// code of each attribute. Both loops use the ownership-filtered collectors, so nested
			// grids' fields are not refreshed here.
			foreach (VariableNode var in GridVariables)
				var.AppendVisibilityInitializationCode(sb);
			foreach (AttributeNode attr in GridAttributes)
				attr.AppendFreeStyleRefreshCode(sb);
		}

		/// <summary>
		/// Contributes no check-all code.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void GenerateCheckAllCode(StringBuilder sb)
		{

		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override string getRuntimeColumnSelectionWebForm(WebFormPart webFormPart)
		{
			// Returns an empty string, so no runtime column selection markup is emitted in either
			// output.
			return string.Empty;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override string GridWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			StringBuilder sb;
			Dictionary<string, object> props;
			bool addCheckVariable;

			sb = new StringBuilder();
			GetPropertiesForGridControl(out props, out addCheckVariable);
			// Passes the control name built from "Grid", the theme text (empty when none is set),
			// maxRows, Columns, conditions and orders, plus the properties from
			// GetPropertiesForGridControl.
			sb.Append(WebForm.BeginFreeStyleGrid(
				GetControlNameFromId("Grid"),
				base.Theme != null ? base.Theme.ToString() : string.Empty,
				maxRows,
				Columns,
				conditions,
				orders,
				1,
				0,
				props
				));
			// With row selection, the ItemSelected variable gets its own leading cell and the
			// content goes into a second cell. Otherwise the content fills one cell. Either way
			// the row is closed once after the loop.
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
			// Unlike the collectors, this assumes a FreeStyleSection child exists. Its children
			// are emitted in order, and those that do not implement IWebFormGenerator are skipped.
			foreach (var item in this.GetChildByType<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Layers.FreeStyleSectionNode>().Children)
			{
				if (item is IWebFormGenerator)
					sb.Append(((IWebFormGenerator)item).GetWebForm(webFormPart));
			}
			sb.Append("</TD></TR>");
			sb.Append(WebForm.EndFreeStyleGrid());
			return sb.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void GetPropertiesForGridControl(out Dictionary<string, object> props, out bool addCheckVariable)
		{
			// Multiple-selection drag and drop turns on both AllowDrag and AllowDrop whatever the
			// node's own flags are; otherwise each flag is added on its own. A base table name is
			// added only when a base transaction is set and the grid type is WithBaseTable. The
			// collection entry is added only for SDT grids.
			props = new Dictionary<string, object>();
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
			if (BaseTrn != null && GridType == BaseGridNode.GridType_Enum.WithBaseTable)
				props.Add("ControlBaseTable", BaseTrn.GetFullQualifiedName(FormDesignerPart.Model));
			if (GridType == BaseGridNode.GridType_Enum.SDTGrid)
				props.Add("collection", GetSDTCollection());
			addCheckVariable = ShouldIncludeRowSelection();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override string GetRuntimeColumnSelectionAbstractWebForm(WebFormPart webFormPart)
		{
			return string.Empty;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			StringBuilder sb;
			Dictionary<string, object> props;
			bool addCheckVariable;

			sb = new StringBuilder();
			GetPropertiesForGridControl(out props, out addCheckVariable);
			// Uses indexer assignment so these keys are set or overwritten without the
			// duplicate-key exception Add would raise. With Columns = 3 and no breakpoint values
			// set, the multi_columns entries read 3 through the defaults.
			props["RenderingMode"] = "Responsive";
			props["MaxCols"] = Columns;
			props["multi_columns_xs"] = ColumnsExtraSmall;
			props["multi_columns_sm"] = ColumnsSmall;
			props["multi_columns_md"] = ColumnsMedium;
			props["multi_columns_lg"] = ColumnsLarge;

			sb.Append(WebLayoutHelper.BeginGrid(
				GetControlNameFromId("Grid"),
				base.Theme != null ? base.Theme.ToString() : string.Empty,
				maxRows,
				conditions,
				orders,
				props));
			// The nesting is grid, then container table, then one row holding an optional checkbox
			// cell and a content cell, and inside that a responsive table. Each closing call below
			// mirrors an opening call, so steps must be added or removed in pairs.
			sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("FreeStyleContainerTable"), "LanviRaTable_FullWidth"));
			sb.Append(WebLayoutHelper.BeginTableRow());
			if (addCheckVariable)
			{
				// The checkbox cell takes its class from the designer settings, and labelPosition
				// "None" renders the selection variable with no label.
				WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
				Dictionary<string, object> variableProps = new Dictionary<string, object>();
				variableProps["labelPosition"] = "None";
				sb.Append(WebLayoutHelper.BeginTableCell(string.Empty, settings.CheckBoxCellFreeStyleClass));
				sb.Append(WebLayoutHelper.Variable(this.GetVariableNameFromId("ItemSelected"), null, null, null, variableProps));
				sb.Append(WebLayoutHelper.EndTableCell());
			}
			sb.Append(WebLayoutHelper.BeginTableCell());
			sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("MainFreeStyleResponsiveTable"), null));
			// Each abstract-form child gets its own row and cell inside the responsive table, so
			// children stack vertically in section order.
			foreach (var item in this.GetChildByType<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Layers.FreeStyleSectionNode>().Children)
			{
				if (item is IAbstractWebFormGenerator)
				{
					sb.Append(WebLayoutHelper.BeginTableRow());
					sb.Append(WebLayoutHelper.BeginTableCell());
					sb.Append(((IAbstractWebFormGenerator)item).GetAbstractWebForm(webFormPart));
					sb.Append(WebLayoutHelper.EndTableCell());
					sb.Append(WebLayoutHelper.EndTableRow());
				}
			}
			sb.Append(WebLayoutHelper.EndResponsiveTable());
			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());
			// When pop-over controls are needed, they go in an extra row of the container table,
			// inside a section with the invisible table class, after the content row and before
			// the table closes.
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
			sb.Append(WebLayoutHelper.EndGrid());
			return sb.ToString();
		}

		/// <summary>
		/// Never generates the newer check-all control for this grid type.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool ShouldGenerateNewCheckAll()
		{
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void LoadComboActions(StringBuilder sb)
		{
			// Only combos from InGridActions are initialized, each with the Load event, and their
			// code is appended in collection order.
			foreach (var combo in this.InGridActions.Where(n => n is ComboNode))
			{
				sb.Append(combo.Initialize(string.Empty, Event_Type.Load, null, default(int?)));
			}
		}
		#endregion

		#region IMultirowPropertiesOwner
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
		{
			// Evaluated lazily, so GridVariables is rebuilt each time the result is enumerated. A
			// variable is kept when it is a selected key or is shown in the selected grid.
			foreach (IGridVariableNode variable in GridVariables)
			{
				if (variable.IsSelectedKey() || variable.ShouldShowInSelectedGrid())
					yield return variable;
			}
		}
		#endregion

		#region Freestyle GridKey
		internal override bool NeedGenerateGridKey
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// The checks run in order: a nested grid never gets a key, even with ForceMultirow
				// set, and ForceMultirow settles it before any action scan.
				if (base.IsNestedGrid)
				{
					return false;
				}

				if (this.ForceMultirow)
				{
					return true;
				}

				bool ret = false;

				// Searches from this node rather than from the section, then filters by ownership.
				// The first matching conditional-confirm action is enough to require the key, so
				// the loop stops there. Without such an action, the row-selection check decides.
				foreach (ActionNode action in base.SelectElements(".//Action[@Confirm = \"Conditional\"]"))
				{
					if (PertainsToThisFreestyle(action))
					{
						ret = true;
						break;
					}
				}

				if (ret)
				{
					return true;
				}

				return ShouldGenerateNewRowSelection();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool PertainsToThisFreestyle(BaseDesignerNode node)
		{
			// Same ownership rule as the collectors. It expects the node to have at least one
			// FreeStyleGrid ancestor, because the innermost entry is read by index.
			if (node.SelectSingleElement("ancestor::Grid") == null)
			{
				var fullGridPath = node.SelectElements("ancestor::FreeStyleGrid");

				if (fullGridPath[fullGridPath.Count - 1] == this)
					return true;
			}
			return false;
		}
		#endregion
	}
}
