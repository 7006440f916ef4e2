/*
 * Designer node for a free-style grid, whose row layout comes from a child FreeStyleSectionNode
 * rather than from fixed columns. Its properties keep a base column count plus per-breakpoint
 * counts that default to it and are shown only for MasterPage forms. The grid-item getters search
 * the section for variables, SDT variables, attributes, actions and combos, keeping those that are
 * not inside a Grid and whose last FreeStyleGrid ancestor is this node; refresh code, selection
 * summary and key decisions consume those lists. Two renderers, classic and abstract responsive,
 * share GetPropertiesForGridControl and wrap the section's children in grid markup.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinitionAttribute
					("FreeStyleGrid",
					 false,
					 @"LanviRa.Resources.Icons, FreeStyleGrid",
					 typeof (LanviRa.Resources.Icons),
					 InternalNameVisible = true,
					 InternalNameDescription = "Name",
					 CaptionProperties = "InternalName"
					)]
	public class FreeStyleGridNode : BaseGridNode, INodeGetDefaultValue, INodeIsVisibleProperty
	{
		public FreeStyleGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
				: base(parent, formDesignerPart)
		{
		}

		/// <summary>
		/// Shows the internal name when one is set; an empty or null name falls back to the base
		/// caption.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (string.IsNullOrEmpty(InternalName))
				{
					return base.InternalCaption;
				}
				else
				{
					return base.InternalName; 
				}
			}
		}

		#region Properties

		/// <summary>
		/// Base column count: the classic renderer passes it straight through, and the four
		/// breakpoint counts inherit it when they have no stored value.
		/// </summary>
		[NodePropertyDefinition()]
		[Category("Appearance")]
		[DefaultValue(1)]
		public int Columns
		{
			get { return base.GetPropertyValue<int>("Columns"); }
			set{ base.SetPropertyValue("Columns", value); }
		}
	 
		/// <summary>
		/// With nothing stored, GetDefaultValue supplies Columns, so Columns = 3 makes this read 3
		/// until the user changes it; the same holds for the other three breakpoint properties.
		/// </summary>
		[NodePropertyDefinition()]
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("Columns")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public int ColumnsExtraSmall
		{
			get { return base.GetPropertyValue<int>("ColumnsExtraSmall"); }
			set{ base.SetPropertyValue("ColumnsExtraSmall", value); }
		}
 
		[NodePropertyDefinition()]
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("Columns")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public int ColumnsSmall
		{
			get { return base.GetPropertyValue<int>("ColumnsSmall"); }
			set{ base.SetPropertyValue("ColumnsSmall", value); }
		}
 		[NodePropertyDefinition()]
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("Columns")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public int ColumnsMedium
		{
			get { return base.GetPropertyValue<int>("ColumnsMedium"); }
			set{ base.SetPropertyValue("ColumnsMedium", value); }
		}
 		[NodePropertyDefinition()]
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("Columns")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public int ColumnsLarge
		{
			get { return base.GetPropertyValue<int>("ColumnsLarge"); }
			set{ base.SetPropertyValue("ColumnsLarge", value); }
		}

        /// <summary>
        /// Read through GetClassType, not GetPropertyValue; both renderers treat a null result as
        /// an empty class name.
        /// </summary>
        [NodePropertyDefinition()]
		[Category("Appearance")]
		[BaseClassType(BaseClassTypesEnum.FreeStyleGrid)]
		[BaseDesignerNodeVisibleResolver("Scroll")]
		[DefaultValue(@"FreeStyleGrid_WPB")]
		[Description("Class")]
		public override ClassType Theme
		{
			get { return (ClassType) GetClassType(this, "Theme"); }
			set{ base.SetPropertyValue("Theme", value); }
		}

		#endregion

		#region Overrides


		/// <summary>
		/// Returns true for the four breakpoint properties with the current Columns value, e.g.
		/// Columns = 4 gives ColumnsMedium = 4.
		/// </summary>
		public override bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			switch(propertyName)
			{
				case "ColumnsMedium":
				case "ColumnsSmall":
				case "ColumnsExtraSmall":
				case "ColumnsLarge":
					value = base.GetPropertyValue<int>("Columns");
					return true;
				default:
					// Other names get value cleared first, since an out parameter must be assigned
					// on every path; the base call then decides the real default.
					value = null;
					break;
			} 
			return base.GetDefaultValue(propertyName, properties, out value);
		}

		/// <summary>
		/// The four breakpoint counts are visible only when the root form node's WebFormGenerator
		/// is MasterPage; every other property uses the base rule.
		/// </summary>
		public override bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			switch(propertyName)
			{
				case "ColumnsMedium":
				case "ColumnsSmall":
				case "ColumnsExtraSmall":
				case "ColumnsLarge":
					return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.MasterPage;
				default:
					break;
			}
			return base.IsVisibleProperty(propertyName, propertyBag);
		}

		#endregion 

		#region Selection Node

		/// <summary>
		/// Builds a grid-rendered summary with one field per grid item, each field linked to its
		/// item by InternalName; the candidate name is passed to SetNewInternalName before the
		/// fields are added.
		/// </summary>
		internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
		{
			SelectionSummaryNode selectionSummaryNode = new SelectionSummaryNode(this, base.FormDesignerPart);
			selectionSummaryNode.CandidateInternalName = InternalName + "_SelectionSummary";
			FormDesignerPart.SetNewInternalName(selectionSummaryNode);
			selectionSummaryNode.GridSummaryRender = SelectionSummaryNode.GridSummaryRender_Enum.Grid;
			foreach (IGridItem gridItem in GridItems)
			{
				SelectionSummaryFieldNode selectionSummaryFieldNode = new SelectionSummaryFieldNode(selectionSummaryNode, FormDesignerPart);
				selectionSummaryFieldNode.GridFieldName = gridItem.InternalName;
				selectionSummaryNode.Children.Add(selectionSummaryFieldNode);
			}
			return selectionSummaryNode;
		}

		#endregion

		#region Grid Items

		internal override BaseCollection<IGridVariableNode> GridVariables
		{
			get
			{
				// Starts as an empty list so that a grid with no free-style section yields an
				// empty collection instead of failing in the loop.
				IEnumerable<BaseDesignerNode> variables = new List<BaseDesignerNode>();
				BaseCollection<IGridVariableNode> retVal = new BaseCollection<IGridVariableNode>();

				var freestyleSelected = base.GetChildByType<FreeStyleSectionNode>();
				if (freestyleSelected != null)
				{
					variables = freestyleSelected.SelectElements(".//Variable");
				}
				foreach (VariableNode vNode in variables)
				{
					// Elements inside a standard Grid nested in the section belong to that grid,
					// so they are skipped.
					if (vNode.SelectSingleElement("ancestor::Grid") == null)
					{
						var grid = vNode.SelectElements("ancestor::FreeStyleGrid");
						// This node is an ancestor of everything in its own section, so the
						// ancestor list holds at least one entry; requiring this node to be the
						// last entry leaves out elements claimed by a free-style grid nested
						// inside this one.
						if(grid[grid.Count-1] == this)
							retVal.Add(vNode);
					}
				}
				
				return retVal;
			}
		}

		/// <summary>
		/// Same section search and ownership filter as GridVariables, applied to SDT variables.
		/// </summary>
		internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables
		{
			get
			{
				IEnumerable<BaseDesignerNode> sdtVariables = new List<BaseDesignerNode>();
				BaseCollection<IGridSDTVariableNode> sdtRetVal = new BaseCollection<IGridSDTVariableNode>();

				var freestyleSelected = base.GetChildByType<FreeStyleSectionNode>();
				if (freestyleSelected != null)
				{
					sdtVariables = freestyleSelected.SelectElements(".//SDTVariable");
				}
				foreach (SDTVariableNode sdtNode in sdtVariables)
				{
					if (sdtNode.SelectSingleElement("ancestor::Grid") == null)
					{
						var grid = sdtNode.SelectElements("ancestor::FreeStyleGrid");
						if (grid[grid.Count - 1] == this)
							sdtRetVal.Add(sdtNode);
					}
				}
				
				return sdtRetVal;
			}
		}

		/// <summary>
		/// Same section search and ownership filter as GridVariables, applied to attributes.
		/// </summary>
		internal override BaseCollection<IGridAttributeNode> GridAttributes
		{
			get
			{
				IEnumerable<BaseDesignerNode> attributes = new List<BaseDesignerNode>();
				BaseCollection<IGridAttributeNode> retVal = new BaseCollection<IGridAttributeNode>();

				var freestyleSelected = base.GetChildByType<FreeStyleSectionNode>();
				if (freestyleSelected != null)
				{
					attributes = freestyleSelected.SelectElements(".//Attribute");
				}
				foreach (AttributeNode aNode in attributes)
				{
					if (aNode.SelectSingleElement("ancestor::Grid") == null)
					{
						var grid = aNode.SelectElements("ancestor::FreeStyleGrid");
						if (grid[grid.Count - 1] == this)
							retVal.Add(aNode);
					}
				}
				
				return retVal;
			}
		}

		/// <summary>
		/// Collects the actions and combos of the section that are row actions of this grid, as
		/// decided by each node's GetGridIfIsInRowGridAction.
		/// </summary>
		internal override BaseCollection<IInitialize> InGridActions
		{
			get
			{
				BaseCollection<IInitialize> retVal = new BaseCollection<IInitialize>();

				FreeStyleSectionNode freestyleSection = base.GetChildByType<FreeStyleSectionNode>();
				if (freestyleSection != null)
				{
					foreach (IInitialize actionOrCombo in freestyleSection.SelectElements(".//Action | .//Combo"))
					{
						if (actionOrCombo is ActionNode)
						{
							// An action inside a combo is not added by itself; the enclosing combo
							// is reached by the same query and is added in its place.
							if (!(actionOrCombo.IParent is ComboNode))
							{
								ActionNode actionNode = actionOrCombo as ActionNode;

								if (this == actionNode.GetGridIfIsInRowGridAction)
								{
									retVal.Add(actionOrCombo);
								}
							}

						}
						else
						{
							// estoy segura que es un combo porque solo me fije si era un action si NO estaba adentro de un combo
							ComboNode comboNode = actionOrCombo as ComboNode;
							if (this == comboNode.GetGridIfIsInRowGridAction)
							{
								retVal.Add(actionOrCombo);
							}
						}
					}
				}
				return retVal;
			}
		}

		/// <summary>
		/// Free-style grids report that they do not handle order selection in the grid.
		/// </summary>
		internal override bool HandlesOrderSelectionInGrid()
		{
			return false;
		}

		#endregion

		#region Code Generation

		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{
			//this should be empty, but is here to maintain compatibility with other frameworks
		}

		/// <summary>
		/// Emits visibility initialization for every owned variable first, then the free-style
		/// refresh code of every owned attribute, each appended to sb in collection order.
		/// </summary>
		internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
		{
			foreach (VariableNode srcNode in GridVariables)
			{
				srcNode.AppendVisibilityInitializationCode(sb);
			}

			foreach (AttributeNode attNode in this.GridAttributes)
			{
				attNode.AppendFreeStyleRefreshCode(sb);
			}
		}

		internal override void GenerateCheckAllCode(StringBuilder sb)
		{
			//this should be empty, but is here to maintain compatibility with other frameworks
		}

		/// <summary>
		/// No runtime column selection is produced for this grid, so the form gets an empty string.
		/// </summary>
		protected override string getRuntimeColumnSelectionWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			return sb.ToString();
		}

		/// <summary>
		/// Classic form: begins the grid, writes one row holding the section's children, optionally
		/// preceded by a selection checkbox cell, and closes the grid.
		/// </summary>
		protected override string GridWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			StringBuilder sb = new StringBuilder();
			Dictionary<string, object> props;
			bool addCheckVariable;
			GetPropertiesForGridControl(out props, out addCheckVariable);
			// The grid name is derived from the "Grid" id, Theme becomes an empty string when
			// null, and the fixed arguments 1 and 0 are passed alongside Columns.
			sb.Append(WebForm.BeginFreeStyleGrid(base.GetControlNameFromId("Grid"), (this.Theme != null ? this.Theme.ToString() : string.Empty), maxRows, this.Columns, conditions, orders, 1, 0, props));
			// When any multi-row case applies, the ItemSelected variable sits in a left,
			// top-aligned cell before the content cell; children that are not IWebFormGenerator
			// are skipped in both branches.
			if (addCheckVariable)
			{
				sb.Append("<TR><TD align=\"left\" valign=\"top\" >");
				sb.Append(WebForm.Variable(base.GetVariableNameFromId("ItemSelected")));
				sb.Append("</TD><TD>");
				foreach (BaseDesignerNode n in base.GetChildByType<FreeStyleSectionNode>().Children)
				{
					if (!(n is IWebFormGenerator)) continue;
					sb.Append(((IWebFormGenerator)n).GetWebForm(webFormPart));
				}
				sb.Append("</TD></TR>");
			}
			else
			{
				sb.Append("<TR><TD>");
				foreach (BaseDesignerNode n in base.GetChildByType<FreeStyleSectionNode>().Children)
				{
					if (!(n is IWebFormGenerator)) continue;
					sb.Append(((IWebFormGenerator)n).GetWebForm(webFormPart));
				}
				sb.Append("</TD></TR>");
			}
			sb.Append(WebForm.EndFreeStyleGrid());
			return sb.ToString();
		}

		/// <summary>
		/// Builds the control properties shared by both renderers and reports whether a selection
		/// checkbox is needed.
		/// </summary>
		private void GetPropertiesForGridControl(out Dictionary<string, object> props, out bool addCheckVariable)
		{ 
			bool shouldAddCheckForSDT, shouldAddCheckForTable, shouldAddCheckForAttributes;
			props = new Dictionary<string, object>();
			HasMultirrow(out shouldAddCheckForSDT, out shouldAddCheckForTable, out shouldAddCheckForAttributes);
			// Drag-and-drop multiple selection sets both AllowDrag and AllowDrop regardless of the
			// individual flags; otherwise each flag adds its own key.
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
			
			// ControlBaseTable is added only for a base-table grid that also has a base
			// transaction, using its fully qualified name in the model.
			if(GridType == GridType_Enum.WithBaseTable)
			{
				if (BaseTrn != null)
				{
					props.Add("ControlBaseTable", BaseTrn.GetFullQualifiedName(FormDesignerPart.Model));
				}
			}
			// SDT grids bind to the collection returned by GetSDTCollection.
			if (GridType == GridType_Enum.SDTGrid) //here we handle the case for SDT grids
			{
				props.Add("collection", GetSDTCollection());				
			} 

			//Queda true si cualquier tipo de multi_regilla (SDT, Tabla, funcion)
			addCheckVariable = shouldAddCheckForSDT || shouldAddCheckForTable || shouldAddCheckForAttributes;
		}

		protected override string GetRuntimeColumnSelectionAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			return sb.ToString();
		}


		/// <summary>
		/// Abstract responsive form: the grid contains a full-width table with one row, an optional
		/// checkbox cell, and a cell holding a responsive table with one row per child.
		/// </summary>
		protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			StringBuilder sb = new StringBuilder();

			Dictionary<string, object> props;
			bool addCheckVariable;
			GetPropertiesForGridControl(out props, out addCheckVariable);

			// Indexer assignment adds or overwrites these keys after the shared properties, so
			// with Columns = 3 and no breakpoint overrides MaxCols and all four multi_columns
			// values become 3.
			props["RenderingMode"] = "Responsive";
			props["MaxCols"] = this.Columns;
			props["multi_columns_xs"] = this.ColumnsExtraSmall;
			props["multi_columns_sm"] = this.ColumnsSmall;
			props["multi_columns_md"] = this.ColumnsMedium;
			props["multi_columns_lg"] = this.ColumnsLarge;
			sb.Append(WebLayoutHelper.BeginGrid(this.GetControlNameFromId("Grid"), this.Theme != null ? this.Theme.ToString() : string.Empty, maxRows, conditions, orders, props));
			sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId("FreeStyleContainerTable"), "LanviRaTable_FullWidth"));
			sb.Append(WebLayoutHelper.BeginTableRow());
			// The checkbox cell takes its width class from the web panel designer settings, and
			// its label is hidden through labelPosition "None".
			if (addCheckVariable)
			{
				var webPanelSettings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
				Dictionary<string, object> extraProperties = new Dictionary<string, object>();
				extraProperties["labelPosition"] = "None";
				string widthClass = webPanelSettings.CheckBoxCellFreeStyleClass;
				sb.Append(WebLayoutHelper.BeginTableCell(string.Empty, widthClass));
				sb.Append(WebLayoutHelper.Variable(this.GetVariableNameFromId("ItemSelected"), null, null, null, extraProperties));
				sb.Append(WebLayoutHelper.EndTableCell());
			}
			sb.Append(WebLayoutHelper.BeginTableCell());
			sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("MainFreeStyleResponsiveTable"), null));
			// Each child implementing IAbstractWebFormGenerator gets its own row and cell; other
			// children produce nothing.
			foreach (BaseDesignerNode n in base.GetChildByType<FreeStyleSectionNode>().Children)
			{
				if (!(n is IAbstractWebFormGenerator)) continue;
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(((IAbstractWebFormGenerator)n).GetAbstractWebForm(webFormPart));
				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.EndTableRow());
			}
			sb.Append(WebLayoutHelper.EndResponsiveTable());
			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.EndTable());
			sb.Append(WebLayoutHelper.EndGrid());
			return sb.ToString();
		}

		/// <summary>
		/// Free-style grids report that they do not generate the new check-all code.
		/// </summary>
		public override bool ShouldGenerateNewCheckAll()
		{
			return false;
		}

		#endregion

		#region Magic Methods

		/// <summary>
		/// Only combos from InGridActions are initialized here, each for the Load event with an
		/// empty first argument; plain actions are not touched.
		/// </summary>
		internal override void LoadComboActions(StringBuilder sb)
		{
			foreach (IInitialize item in InGridActions.Where(n => n is ComboNode))
			{
				sb.Append(item.Initialize(string.Empty, Event_Type.Load, null, null));
			}
		}

		/// <summary>
		/// Yields variables that are a selected key or are shown in the selected grid; the iterator
		/// is lazy, so GridVariables is read when enumeration starts.
		/// </summary>
		internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
		{
			foreach (IGridVariableNode variable in this.GridVariables)
			{
				if (variable.IsSelectedKey() || variable.ShouldShowInSelectedGrid())
					yield return variable;
			}
		}

		/// <summary>
		/// Nested grids never need a key and ForceMultirow always does; otherwise a key is needed
		/// when an owned action has Confirm set to Conditional or ShouldGenerateNewRowSelection
		/// returns true.
		/// </summary>
		internal override bool NeedGenerateGridKey
		{
			get
			{
				if (IsNestedGrid)
					return false;

				if (ForceMultirow)
					return true;

				bool retVal = false;

				// The query covers this node's whole subtree, nested grids included, so each hit
				// is filtered by ownership and the loop stops at the first owned one.
				var actionsThatHasSelAutomatica = this.SelectElements(".//Action[@Confirm = \"Conditional\"]");
				foreach (ActionNode actionSelAutomatica in actionsThatHasSelAutomatica)
				{
					if (PertainsToThisFreestyle(actionSelAutomatica))
					{
						retVal = true;
						break;
					}
				}
				return (retVal || ShouldGenerateNewRowSelection());
			}
		}

		/// <summary>
		/// Same ownership rule as the grid-item getters: not inside a Grid, and this node is the
		/// last FreeStyleGrid ancestor returned.
		/// </summary>
		private bool PertainsToThisFreestyle(BaseDesignerNode node)
		{
			if (node.SelectSingleElement("ancestor::Grid")==null)
			{
				var grid = node.SelectElements("ancestor::FreeStyleGrid");
				if (grid[grid.Count - 1] == this)
					return true;
			}
			return false;
		}

		#endregion
	}
}
