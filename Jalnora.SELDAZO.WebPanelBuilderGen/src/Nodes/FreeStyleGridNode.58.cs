/*
 * Models a free-style grid control in a web panel designer and generates its markup. It keeps
 * per-breakpoint column counts that default to Columns and are visible only under the default web
 * form generator. It collects the variables, SDT variables, attributes and in-row actions inside
 * its FreeStyleSection that belong to this grid. It renders either a classic table-based web form
 * or a responsive abstract layout. Both renderers call GetPropertiesForGridControl for drag/drop,
 * base table and collection properties, and to decide whether a selection checkbox cell comes
 * before the content. Membership checks go through PertainsToThisFreestyle.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Runtime.CompilerServices;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Helpers;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Artech.Genexus.Common.Helpers;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common;
using Artech.Architecture.Common.Objects;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Registers the node under the "FreeStyleGrid" element name, which the XPath queries below
	/// ("ancestor::FreeStyleGrid") match against; the caption comes from InternalName.
	/// </summary>
	[NodeDefinition("FreeStyleGrid", false, "LanviRa.Resources.Icons, FreeStyleGrid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	public class FreeStyleGridNode: BaseGridNode, INodeGetDefaultValue, INodeIsVisibleProperty
	{
		///<summary>
		/// Handles Columns GeneXus property
		///</summary>
		#region Columns
		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue(1)]
		public int Columns
		{
			// Stored through the property bag; GetDefaultValue reads this value as the default for
			// the four breakpoint properties below.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<int>("Columns"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("Columns", value); }
		}
		#endregion


		///<summary>
		///Handles ColumnsExtraSmall GeneXus property
		///</summary>
		#region ColumnsExtraSmall
		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("Columns")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public int ColumnsExtraSmall
		{
			// Both the attribute resolver and GetDefaultValue take this default from Columns;
			// visibility is decided in IsVisibleProperty.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<int>("ColumnsExtraSmall"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("ColumnsExtraSmall", value); }
		}
		#endregion


		///<summary>
		/// Handles ColumnsSmall GeneXus property
		///</summary>
		#region ColumnsSmall
		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("Columns")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public int ColumnsSmall
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<int>("ColumnsSmall"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("ColumnsSmall", value); }
		}
		#endregion


		///<summary>
		/// Handles ColumnsMedium GeneXus property
		///</summary>
		#region ColumnsMedium
		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("Columns")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public int ColumnsMedium
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<int>("ColumnsMedium"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("ColumnsMedium", value); }
		}
		#endregion


		///<summary>
		/// Handles ColumnsLarge GeneXus property
		///</summary>
		#region ColumnsLarge
		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("Columns")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public int ColumnsLarge
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<int>("ColumnsLarge"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("ColumnsLarge", value); }
		}
		#endregion


		///<summary>
		/// Handles Class GeneXus property
		///</summary>
		#region Class
		[BaseClassType(BaseClassTypesEnum.FreeStyleGrid)]
		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue("FreeStyleGrid_WPB")]
		[BaseDesignerNodeVisibleResolver("Scroll")]
		[Description("Class")]
		public override ClassType Theme
		{
			// Unlike the other properties, reading goes through BaseDesignerNode.GetClassType,
			// while writing stores the ClassType directly in the bag.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return BaseDesignerNode.GetClassType(this, "Theme"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("Theme", value); }
		}
		#endregion


		///<summary>
		///Constructor
		///</summary>
		#region FreeStyleGridNode
		[MethodImpl(MethodImplOptions.NoInlining)]
		public FreeStyleGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
		{
		}
		#endregion

		public override string InternalCaption
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// A null or empty InternalName falls back to the base caption, so an unnamed grid
				// still shows a label.
				if (string.IsNullOrEmpty(InternalName))
					return base.InternalCaption;
				return InternalName;
			}
		}

		///<summary>
		///Property default value
		///</summary>
		#region DefaultValue
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool GetDefaultValue(String propertyName, IPropertyBag properties, out Object value)
		{
			// Each of the four breakpoint properties defaults to the current Columns value.
			if (propertyName == "ColumnsExtraSmall" || propertyName == "ColumnsSmall" ||
			propertyName == "ColumnsMedium" || propertyName == "ColumnsLarge")
			{
				value = GetPropertyValue<int>("Columns");
				// The int is boxed into value and is never null, so these four names return true
				// here and never reach the base call.
				if (value != null)
					return true;
			}
			// Every other property name uses the inherited default handling.
			return base.GetDefaultValue(propertyName, properties, out value);
		}
		#endregion

		///<summary>
		///Property visibility
		///</summary>
		#region Visibility
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "ColumnsExtraSmall" || propertyName == "ColumnsSmall" ||
				propertyName == "ColumnsMedium" || propertyName == "ColumnsLarge")
			{
				// The breakpoint column settings are shown only when the root web form uses the
				// Default generator; every other property name falls through to the base rule.
				bool showFreeStyleOptions = (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Default;
				return showFreeStyleOptions;
			}

			return base.IsVisibleProperty(propertyName, propertyBag);
		}
		#endregion
		#region Overrides
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
		{
			SelectionSummaryNode sn = new SelectionSummaryNode(this, this.FormDesignerPart);
			// A grid named "Orders" proposes "Orders_SelectionSummary"; SetNewInternalName then
			// assigns the node's actual name from that candidate.
			sn.CandidateInternalName = InternalName + "_SelectionSummary";
			FormDesignerPart.SetNewInternalName(sn);
			sn.GridSummaryRender = SelectionSummaryNode.GridSummaryRender_Enum.Grid;

			// Adds one summary field per grid item, linked by the item's internal name.
			foreach (IGridItem child in this.GridItems)
			{
				SelectionSummaryFieldNode field = new SelectionSummaryFieldNode(sn, this.FormDesignerPart);
				field.GridFieldName = child.InternalName;
				sn.Children.Add(field);
			}

			return sn;
		}

		internal override BaseCollection<IGridVariableNode> GridVariables
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Starting from an empty list means a grid without a FreeStyleSection returns an
				// empty collection rather than failing.
				IEnumerable<BaseDesignerNode> nodes = new List<BaseDesignerNode>();
				BaseCollection<IGridVariableNode> variables = new BaseCollection<IGridVariableNode>();
				FreeStyleSectionNode section = GetChildByType<FreeStyleSectionNode>();
				if (section != null)
					nodes = section.SelectElements(".//Variable");

				// ".//Variable" matches at any depth, including inside nested grids, so each match
				// is filtered through PertainsToThisFreestyle.
				foreach (VariableNode variable in nodes)
				{
					if (PertainsToThisFreestyle(variable))
						variables.Add((IGridVariableNode)variable);
				}
				return variables;
			}
		}

		internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				IEnumerable<BaseDesignerNode> nodes = new List<BaseDesignerNode>();
				BaseCollection<IGridSDTVariableNode> variables = new BaseCollection<IGridSDTVariableNode>();
				FreeStyleSectionNode section = GetChildByType<FreeStyleSectionNode>();
				if (section != null)
					nodes = section.SelectElements(".//SDTVariable");

				// Same selection and filtering as GridVariables, applied to SDT variables.
				foreach (SDTVariableNode variable in nodes)
				{
					if (PertainsToThisFreestyle(variable))
						variables.Add((IGridSDTVariableNode)variable);
				}
				return variables;
			}
		}

		internal override BaseCollection<IGridAttributeNode> GridAttributes
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				IEnumerable<BaseDesignerNode> nodes = new List<BaseDesignerNode>();
				BaseCollection<IGridAttributeNode> attributes = new BaseCollection<IGridAttributeNode>();
				FreeStyleSectionNode section = GetChildByType<FreeStyleSectionNode>();
				if (section != null)
					nodes = section.SelectElements(".//Attribute");

				// Same selection and filtering as GridVariables, applied to attributes.
				foreach (AttributeNode attribute in nodes)
				{
					if (PertainsToThisFreestyle(attribute))
						attributes.Add((IGridAttributeNode)attribute);
				}
				return attributes;
			}
		}

		internal override BaseCollection<IInitialize> InGridActions
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				BaseCollection<IInitialize> actions = new BaseCollection<IInitialize>();
				FreeStyleSectionNode section = GetChildByType<FreeStyleSectionNode>();
				if (section != null)
				{
					// One query selects both actions and combos.
					foreach (IInitialize node in section.SelectElements(".//Action | .//Combo"))
					{
						if (node is ActionNode)
						{
							// An action whose parent is a combo is left out because it is reached
							// through that combo. Only actions whose in-row grid is this grid are
							// kept.
							if (!(node.IParent is ComboNode) && this == (node as ActionNode).GetGridIfIsInRowGridAction)
								actions.Add(node);
						}
						else
						{
							// A combo is kept only when its in-row grid is this grid.
							if (this == (node as ComboNode).GetGridIfIsInRowGridAction)
								actions.Add(node);
						}
					}
				}
				return actions;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override bool HandlesOrderSelectionInGrid()
		{
			// Order selection is not handled inside a free-style grid.
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
		{
			// Refresh code emits visibility initialization for every variable first, then
			// free-style refresh code for every attribute.
			foreach (VariableNode variable in GridVariables)
				variable.AppendVisibilityInitializationCode(sb);

			foreach (AttributeNode attribute in GridAttributes)
				attribute.AppendFreeStyleRefreshCode(sb);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void GenerateCheckAllCode(StringBuilder sb)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override string getRuntimeColumnSelectionWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			// No runtime column selection form is produced for this grid type.
			return string.Empty;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override string GridWebForm(WebFormPart webFormPart, string orders, string conditions, Int32 maxRows)
		{
			StringBuilder stb = new StringBuilder();

			Dictionary<string, object> props;
			bool addCheckVaribale;
			// The same property set also drives GetGridAbstractWebForm, so changes here affect
			// both renderers.
			GetPropertiesForGridControl(out props, out addCheckVaribale);

			// A null Theme yields an empty class name; maxRows and Columns are passed as nullable
			// ints.
			stb.Append(WebForm.BeginFreeStyleGrid(GetControlNameFromId("Grid"), Theme != null ? Theme.ToString() : string.Empty, (int?)maxRows, (int?)Columns, conditions, orders, 1, 0, props));

			// When selection is needed, the ItemSelected variable gets its own first cell and the
			// content goes into a second cell. Otherwise there is a single cell.
			if (addCheckVaribale)
			{
				stb.Append("<TR><TD align=\"left\" valign=\"top\" >");
				stb.Append(WebForm.Variable(GetVariableNameFromId("ItemSelected")));
				stb.Append("</TD><TD>");
			}
			else
			{
				stb.Append("<TR><TD>");
			}

			// Children that do not implement IWebFormGenerator contribute no markup.
			foreach (BaseDesignerNode child in this.GetChildByType<FreeStyleSectionNode>().Children)
			{
				if (child is IWebFormGenerator)
				{
					stb.Append((child as IWebFormGenerator).GetWebForm(webFormPart));
				}
			}

			// Closes whichever cell was opened last in the branch above.
			stb.Append("</TD></TR>");

			stb.Append(WebForm.EndFreeStyleGrid());

			return stb.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void GetPropertiesForGridControl(out Dictionary<string, object> props, out bool addCheckVariable)
		{
			// A new dictionary is built on each call, so the Add calls below cannot hit duplicate
			// keys, and callers can change it freely.
			props = new Dictionary<string, object>();

			bool hasMultirow, hasEditableAttributes, hasEditableVariables;
			// Any of the three flags returned here later forces the ItemSelected checkbox.
			HasMultirrow(out hasMultirow, out hasEditableAttributes, out hasEditableVariables);

			// Multiple-selection drag and drop turns on both drag and drop. Otherwise each flag
			// follows its own property.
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

			// The base table name is set only for grids of type WithBaseTable that have a base
			// transaction.
			if (BaseTrn != null && GridType == GridType_Enum.WithBaseTable)
			{
				props.Add("ControlBaseTable", BaseTrn.GetFullQualifiedName(FormDesignerPart.Model));
			}

			// SDT grids bind to their collection instead.
			if (GridType == GridType_Enum.SDTGrid)
			{
				props.Add("collection", GetSDTCollection());
			}

			addCheckVariable = hasMultirow || hasEditableAttributes || hasEditableVariables;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override string GetRuntimeColumnSelectionAbstractWebForm(WebFormPart webFormPart)
		{
			return string.Empty;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, Int32 maxRows)
		{
			StringBuilder stb = new StringBuilder();

			Dictionary<string, object> tableProps;
			bool addSelectedControl;
			GetPropertiesForGridControl(out tableProps, out addSelectedControl);

			// Indexer assignment overwrites any key of the same name from the shared properties.
			// If Columns is 3 and the breakpoint values come from GetDefaultValue, MaxCols and all
			// four multi_columns_* keys become 3.
			tableProps["RenderingMode"] = "Responsive";
			tableProps["MaxCols"] = Columns;
			tableProps["multi_columns_xs"] = ColumnsExtraSmall;
			tableProps["multi_columns_sm"] = ColumnsSmall;
			tableProps["multi_columns_md"] = ColumnsMedium;
			tableProps["multi_columns_lg"] = ColumnsLarge;

			stb.Append(WebLayoutHelper.BeginGrid(GetControlNameFromId("Grid"), Theme != null ? Theme.ToString() : string.Empty, (int?)maxRows, conditions, orders, tableProps));

			stb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("FreeStyleContainerTable"), "LanviRaTable_FullWidth"));

			stb.Append(WebLayoutHelper.BeginTableRow());

			if (addSelectedControl)
			{
				// tableProps is reused from here on as the properties of the checkbox variable,
				// with its label hidden. The cell class comes from the designer settings.
				WebPanelDesignerSettings webPanelDesignerSettings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

				tableProps = new Dictionary<string, object>();
				tableProps["labelPosition"] = "None";
				stb.Append(WebLayoutHelper.BeginTableCell("", webPanelDesignerSettings.CheckBoxCellFreeStyleClass));
				stb.Append(WebLayoutHelper.Variable(GetVariableNameFromId("ItemSelected"), null, null, null, tableProps));
				stb.Append(WebLayoutHelper.EndTableCell());
			}

			// The content cell holds a responsive table with one row and one cell for each child
			// that implements IAbstractWebFormGenerator.
			stb.Append(WebLayoutHelper.BeginTableCell());

			stb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("MainFreeStyleResponsiveTable"), null));

			foreach (BaseDesignerNode child in GetChildByType<FreeStyleSectionNode>().Children)
			{
				if (child is IAbstractWebFormGenerator)
				{
					stb.Append(WebLayoutHelper.BeginTableRow());
					stb.Append(WebLayoutHelper.BeginTableCell());
					stb.Append((child as IAbstractWebFormGenerator).GetAbstractWebForm(webFormPart));
					stb.Append(WebLayoutHelper.EndTableCell());
					stb.Append(WebLayoutHelper.EndTableRow());
				}
			}
			// The closing calls mirror the opening calls in reverse order: responsive table, cell,
			// row, container table, grid.
			stb.Append(WebLayoutHelper.EndResponsiveTable());

			stb.Append(WebLayoutHelper.EndTableCell());

			stb.Append(WebLayoutHelper.EndTableRow());

			stb.Append(WebLayoutHelper.EndTable());

			stb.Append(WebLayoutHelper.EndGrid());

			return stb.ToString();
		}
		#endregion

		#region Overrides for Web Panel
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool ShouldGenerateNewCheckAll()
		{
			// This grid never asks for the new check-all generation.
			return false;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void LoadComboActions(StringBuilder sb)
		{
			// Only the combo entries of InGridActions are initialized, with an empty string and
			// the Load event type.
			foreach (IInitialize oacn in InGridActions.Where(n => n is ComboNode))
			{
				sb.Append(oacn.Initialize(String.Empty, Event_Type.Load));
			}
		}
		#endregion

		#region Overrides for grid actions
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
		{
			// Lazy: each enumeration recomputes GridVariables and yields the variables that are a
			// selected key or should appear in the selected grid.
			foreach (IGridVariableNode variableNode in GridVariables)
#pragma warning disable RECS0024
				if (variableNode.IsSelectedKey() || variableNode.ShouldShowInSelectedGrid())
#pragma warning restore RECS0024
					yield return variableNode;
		}
		#endregion

		internal override bool NeedGenerateGridKey
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Nested grids never generate a key, even if ForceMultirow is set.
				if (IsNestedGrid)
					return false;

				if (ForceMultirow)
					return true;

				// The query runs from the grid node itself. Any action with Conditional
				// confirmation that belongs to this grid requires a key.
				foreach (ActionNode actionNode in SelectElements(".//Action[@Confirm = \"Conditional\"]"))
				{
					if (PertainsToThisFreestyle(actionNode))
						return true;
				}

				// Otherwise the answer comes from ShouldGenerateNewRowSelection.
				return ShouldGenerateNewRowSelection();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool PertainsToThisFreestyle(BaseDesignerNode node)
		{
			// Nodes with any Grid ancestor are excluded. Otherwise the node belongs here only when
			// the last element of its FreeStyleGrid ancestor list is this grid.
			if (node.SelectSingleElement("ancestor::Grid") == null)
			{
				IBaseCollection<BaseDesignerNode> grids = node.SelectElements("ancestor::FreeStyleGrid");
				if (grids[grids.Count - 1] == this)
					return true;
			}

			return false;
		}
	}
}
