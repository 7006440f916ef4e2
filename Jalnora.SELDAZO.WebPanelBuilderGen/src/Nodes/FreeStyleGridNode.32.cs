/*
 * Turns a free-style grid's designer content into generated grid code and markup. The collection
 * properties gather variables, SDT variables, attributes, actions and combos found under the
 * FreeStyleSection child that have no Grid ancestor and whose last FreeStyleGrid ancestor is this
 * node. Those collections feed the refresh code, the combo load code, the multirow variable list
 * and the grid key decision. Two markup paths, a table-based web form and a responsive abstract
 * web form, both start from the property dictionary built by GetPropertiesForGridControl. Both
 * paths read section columns without a null check, so they expect a FreeStyleSection child to
 * exist.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Linq;

using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Design;

using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.Links;
using Jalnora.Common.Properties;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Common.References;
using Jalnora.Architecture.Common.Objects;

using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.Attributes;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Compatibility;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Types.User;
using Jalnora.Genexus.Common.Outline;
using Jalnora.Genexus.Common.Search;
using Jalnora.Genexus.Common.Strategies;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.PropertiesProviders;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Module;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ESP;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Parts.Prototype;
using Jalnora.SELDAZO.ObjectDesigner.Parts.Services.WebForm;
using Jalnora.SELDAZO.ObjectDesigner.Parts.Services.WebForm.DesignPropertiesProviders;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.Selectors;

using LanviRa.Collections;
using LanviRa.Resources;
using Form = Jalnora.SELDAZO.ObjectDesigner.UDM.Form;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The designer caption is taken from InternalName, which is exposed to the user under the
	/// label "Name".
	/// </summary>
	[NodeDefinition("FreeStyleGrid", false, "LanviRa.Resources.Icons, FreeStyleGrid", typeof(Icons),
		InternalNameDescription = "Name",
		InternalNameVisible = true,
		CaptionProperties = "InternalName",
		ManagesChildrenSet = true)]
	public class FreeStyleGridNode : BaseGridNode, INodeGetDefaultValue, INodeIsVisibleProperty
	{
		public FreeStyleGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart)
		{

		}

		public override ActionsNode IWebFormActionsContainer 
		{
			// The actions container is whichever ActionsNode child GetChildByType returns, or null
			// when the grid has none.
			get { return base.GetChildByType<ActionsNode>(); }
		}

        public override bool GenerateStandardActionsSubroutine()
        {
            // Returning false means no standard actions subroutine is generated, which matches the
            // null code returned below.
            return false;
        }

        public override string StandardActionSubroutineCode()
        {
            // Null is consistent with GenerateStandardActionsSubroutine returning false.
            return null;
        }

		public override string InternalCaption
        {
            get
            {
                // Falls back to the base caption only when InternalName is null or empty, so a
                // grid named "Products" shows "Products".
                return (string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName);
            }
        }


        /// <summary>
        /// The class defaults to "FreeStyleGrid_WPB"; the getter resolves it through GetClassType
        /// and the setter stores it under the "Theme" key read by that getter.
        /// </summary>
        [Category("Appearance")]
		[Description("Class")]
		[DefaultValue("FreeStyleGrid_WPB")]
		[BaseClassType(BaseClassTypesEnum.DesignSystemBasic)]
		[BaseDesignerNodeVisibleResolver("Scroll")]
		[NodePropertyDefinition]
		public override ClassType Theme
		{
			get { return (ClassType)GetClassType(this, "Theme"); }
			set { SetPropertyValue("Theme", value); }
		}

		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// Adds nothing to the base default lookup.
			return base.GetDefaultValue(propertyName, properties, out value);
		}

        public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
			// Visibility decisions are left entirely to the base class.
			return base.IsVisibleProperty(propertyName, propertyBag);
		}






		//OVERRIDES FROM Grid

		public override IContentPageProperties GetContentPageProperties()
		{
			// Paging and content page settings live on the FreeStyleSection child, so this returns
			// null when the section is missing.
			return GetChildByType<FreeStyleSectionNode>();
		}

		/// <summary>
		/// Builds a grid-rendered selection summary with one field per grid item; for a grid named
		/// "Orders" with items A and B, the candidate name is "Orders_SelectionSummary" and two
		/// field nodes link to A and B by name.
		/// </summary>
		internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
		{
			SelectionSummaryNode selectionSumNode = new 
				SelectionSummaryNode(this, (FormDesignerPart)this.FormDesignerPart);

			selectionSumNode.CandidateInternalName = this.InternalName + "_SelectionSummary";
			// The candidate name goes through SetNewInternalName before any fields are added to
			// the summary.
			FormDesignerPart.SetNewInternalName(selectionSumNode);
			selectionSumNode.GridSummaryRender = SelectionSummaryNode.GridSummaryRender_Enum.Grid;

			foreach (IGridItem item in this.GridItems)
			{
				SelectionSummaryFieldNode summaryNode = new 
					SelectionSummaryFieldNode(selectionSumNode, (FormDesignerPart)this.FormDesignerPart);

				summaryNode.GridFieldName = item.InternalName;

				selectionSumNode.Children.Add(summaryNode);
			}

			return selectionSumNode;
		}

		/// <summary>
		/// Only variables under the FreeStyleSection count; with no section the query is skipped
		/// and the result stays empty.
		/// </summary>
		internal override BaseCollection<IGridVariableNode> GridVariables
		{
			get
			{
				IEnumerable<BaseDesignerNode> variables = new 
					List<BaseDesignerNode>();
				BaseCollection<IGridVariableNode> res = 
					new BaseCollection<IGridVariableNode>();

				FreeStyleSectionNode section = 
					base.GetChildByType<FreeStyleSectionNode>();

				// se considera toda aquella variable que este contenida dentro de un freestyle section y que no pertenezca a 
				// a una grilla.
				if (section != null)
					variables = section.SelectElements(".//Variable");


				// Every element matched by ".//Variable" is cast to VariableNode, so anything else
				// with that element name would throw here.
				foreach (VariableNode vn in variables)
				{
					// Variables inside a nested Grid belong to that grid and are excluded.
					if (vn.SelectSingleElement("ancestor::Grid") == null) 
					{
						// si esta dentro de un freestyle entonces se agrega (PUEDE SER QUE ESTE DENTRO DE UNO PERO 
						// QUE NO SEA EL PROPIETARIO)
						IBaseCollection<BaseDesignerNode> localGrids = vn.SelectElements("ancestor::FreeStyleGrid");
						// The ancestor list contains at least this node, since the section is its
						// child, so Count - 1 is a valid index; when another FreeStyleGrid is the
						// last entry, that grid owns the variable instead.
						if (localGrids[localGrids.Count - 1] == this)
							res.Add(vn as IGridVariableNode);
					}
				}

				return res;
			}
		}

		// copy-paste de arriba, devuelve variables SDT
		internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables
		{
			get
			{
			IEnumerable<BaseDesignerNode> variables = 
				new List<BaseDesignerNode>();
			BaseCollection<IGridSDTVariableNode> res = 
				new BaseCollection<IGridSDTVariableNode>();

				FreeStyleSectionNode section = base.GetChildByType<FreeStyleSectionNode>();
				// se considera toda aquella variable que este contenida dentro de un freestyle section y que no pertenezca a 
				// a una grilla.
				if (section != null)
					variables = section.SelectElements(".//SDTVariable");

				// Every match of ".//SDTVariable" must be an SDTVariableNode or the cast throws.
				foreach (SDTVariableNode vn in variables)
				{
					if (vn.SelectSingleElement("ancestor::Grid") == null) 
					{
						// si esta dentro de un freestyle entonces se agrega (PUEDE SER QUE ESTE DENTRO DE UNO PERO 
						// QUE NO SEA EL PROPIETARIO)
						IBaseCollection<BaseDesignerNode> localGrids = vn.SelectElements("ancestor::FreeStyleGrid");
						// Only variables whose last FreeStyleGrid ancestor is this node are added,
						// so a variable in another free-style grid is left to that grid.
						if (localGrids[localGrids.Count - 1] == this)
							res.Add(vn as IGridSDTVariableNode);
					}
				}

				return res;
			}
		}

		/// <summary>
		/// Collects attributes with the same ownership filter; AppendSpecificGridRefreshCode uses
		/// these to emit refresh code for each one.
		/// </summary>
		internal override BaseCollection<IGridAttributeNode> GridAttributes
		{
			get
			{
				IEnumerable<BaseDesignerNode> attributes = new 
					List<BaseDesignerNode>();
				BaseCollection<IGridAttributeNode> res = 
					new BaseCollection<IGridAttributeNode>();

				FreeStyleSectionNode section = 
					base.GetChildByType<FreeStyleSectionNode>();
				// se considera toda aquella variable que este contenida dentro de un freestyle section y que no pertenezca a 
				// a una grilla.
				if (section != null)
					attributes = section.SelectElements(".//Attribute");

				// sacamos los atributos que estan dentro de una grilla 

				foreach (AttributeNode an in attributes)
				{
					if (an.SelectSingleElement("ancestor::Grid") == null)
					{
						// The last FreeStyleGrid ancestor decides ownership, as in GridVariables.
						IBaseCollection<BaseDesignerNode> localGrids = an.SelectElements("ancestor::FreeStyleGrid");
						if (localGrids[localGrids.Count - 1] == this)
							res.Add(an as IGridAttributeNode);
					}
				}

				return res;
			}
		}

		/// <summary>
		/// Collects in-row actions and combos under the section that report this node from
		/// GetGridIfIsInRowGridAction.
		/// </summary>
		internal override BaseCollection<IInitialize> InGridActions
		{
			get
			{
				BaseCollection<IInitialize> people = 
					new BaseCollection<IInitialize>();

				FreeStyleSectionNode section = 
					base.GetChildByType<FreeStyleSectionNode>();

				if (section != null)
				{
					// A single query returns both actions and combos, so each node is classified
					// by its type below.
					foreach (IInitialize node in section.SelectElements(".//Action | .//Combo"))
					{
						// si son actions verificar que no sean combo hijos
						if (node is ActionNode)
						{
							// si pertenece a un freestyle grid que no sea el local
							if (!(node.IParent is ComboNode))
							{
								ActionNode acNode = node as ActionNode;
								if (this == acNode.GetGridIfIsInRowGridAction)
									people.Add(node);
							}
						}
						else
						{
							// Every non-action result of the query is treated as a ComboNode.
							ComboNode comboNode = node as ComboNode;

							if (this == comboNode.GetGridIfIsInRowGridAction)
								people.Add(node);
						}
					}
				}

				return people;
			}
		}

		internal override bool HandlesOrderSelectionInGrid()
		{
			return false;
		}

		/// <summary>
		/// Generates the specific code of a grid
		/// </summary>
		/// <param name="sb">text where to add the code</param>
		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{

		}

		/// <summary>
		/// Generates the specific code of a grid
		/// </summary>
		/// <param name="sb">text where to add the code</param>
		internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
		{
			// agrega las initializations de las variables de datos
			foreach (VariableNode variable in GridVariables)
                variable.AppendVisibilityInitializationCode(sb);
            
			// agrega las initializaciones de los atributos
			foreach (AttributeNode attribute in GridAttributes)
				attribute.AppendFreeStyleRefreshCode(sb);
		}

		/// <summary>
		/// Produces no deprecated check-all code for this grid type.
		/// </summary>
		internal override void GenerateDeprecatedCheckAllCode(StringBuilder sb)
		{
 
		}

		protected override string getRuntimeColumnSelectionWebForm(WebFormPart webFormPart)
		{
			// Runtime column selection has no markup in a free-style grid.
			return string.Empty;
		}

		/// <summary>
		/// Emits table-based markup: a free-style grid opening, one row whose optional first cell
		/// holds the row selection checkbox, a content cell with the markup of each section child,
		/// then the closing tags.
		/// </summary>
		protected override string GridWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			StringBuilder sb = new StringBuilder();

			Dictionary<string, object> props;
			bool addCheckVariable;
			GetPropertiesForGridControl(out props, out addCheckVariable);

			FreeStyleSectionNode section = GetChildByType<FreeStyleSectionNode>();

			// The Theme string is empty when no class is set; columns come from the section and
			// the drag, drop, base table and collection settings travel in props.
			sb.Append(WebForm.BeginFreeStyleGrid(GetControlNameFromId("Grid"), 
												  Theme == null ? string.Empty : Theme.ToString(), 
										 		  maxRows,
												  section.Columns,
												  conditions,
												  orders,
												  1,
												  0,
												  props));

			// When row selection applies, the ItemSelected variable sits in its own left cell
			// before the content cell opens.
			if (addCheckVariable)
			{
				sb.Append("<TR><TD align=\"left\" valign=\"top\" >");

				sb.Append(WebForm.Variable(GetVariableNameFromId("ItemSelected")));

				sb.Append("</TD><TD>");
			}
			else
			{
				sb.Append("<TR><TD>");
			}

			// Children that do not implement IWebFormGenerator produce no markup and are skipped.
			foreach (BaseDesignerNode node in GetChildByType<FreeStyleSectionNode>().Children)
			{
				if (node is IWebFormGenerator)
					sb.Append((node as IWebFormGenerator).GetWebForm(webFormPart));
			}
			
			// freestyle grid end table
			sb.Append("</TD></TR>");

			// Must follow the closing cell and row so the generated tags stay nested correctly.
			sb.Append(WebForm.EndFreeStyleGrid());

			return sb.ToString();
		}

		/// <summary>
		/// Builds the grid control properties shared by both markup paths and reports whether a row
		/// selection checkbox is needed.
		/// </summary>
		private void GetPropertiesForGridControl(out Dictionary<string, object> props, out bool addCheckVariable)
		{
			props = new Dictionary<string, object>();
			
			// Multiple-selection drag and drop forces both AllowDrag and AllowDrop; otherwise each
			// flag is added on its own, so no key is added twice.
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

			// The base table name is added only for grids with a base table and a known
			// transaction.
			if (BaseTrn != null && GridType == GridType_Enum.WithBaseTable)
			{
				props.Add("ControlBaseTable", BaseTrn.GetFullQualifiedName(FormDesignerPart.Model));
			}

			// SDT grids take their rows from the collection returned by GetSDTCollection.
			if (GridType == GridType_Enum.SDTGrid)
			{
				props.Add("collection", GetSDTCollection());
			}

			// This flag decides whether both markup paths emit the ItemSelected checkbox cell.
			addCheckVariable = ShouldIncludeRowSelection();
		}

		protected override string GetRuntimeColumnSelectionAbstractWebForm(WebFormPart webFormPart)
		{
			return string.Empty;
		}

		/// <summary>
		/// Emits responsive markup nested as grid, full-width table, row, optional checkbox cell,
		/// content cell and responsive table with one row per generating child, then an optional
		/// popover row; the End calls mirror the Begin calls in reverse order.
		/// </summary>
		protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			StringBuilder sb = new StringBuilder();

			Dictionary<string, object> responsiveProps;
			bool addCheckVariable;
			GetPropertiesForGridControl(out responsiveProps, out addCheckVariable);

			FreeStyleSectionNode section = GetChildByType<FreeStyleSectionNode>();

			// Indexer assignment is used here, so these keys overwrite any entries already in the
			// dictionary instead of throwing on duplicates.
			responsiveProps["RenderingMode"] = "Responsive";
			// Column counts per screen size come from the section, for example columns large 3 and
			// extra small 1.
			responsiveProps["MaxCols"] = section.Columns;
			responsiveProps["multi_columns_xs"] = section.ColumnsExtraSmall;
			responsiveProps["multi_columns_sm"] = section.ColumnsSmall;
			responsiveProps["multi_columns_md"] = section.ColumnsMedium;
			responsiveProps["multi_columns_lg"] = section.ColumnsLarge;
			ContentPagePropertiesBasicFunctions.AddPagingModeProperties(this, responsiveProps);

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginGrid(GetControlNameFromId("Grid"), 
													Theme == null ? string.Empty : Theme.ToString(), 
													maxRows,
													conditions, 
													orders, 													
													responsiveProps));

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTable(GetControlNameFromId("FreeStyleContainerTable"), "LanviRaTable_FullWidth")); // Add Table Content
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow()); //Add Table Row Content

			if (addCheckVariable)
			{
				// The settings supply the CSS class for the checkbox cell, and labelPosition None
				// leaves the checkbox without a label.
				WebPanelDesignerSettings outputSettings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

				Dictionary<string, object> abstractPlacementProps = new Dictionary<string, object>();

				abstractPlacementProps["labelPosition"] = "None";

				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell("", outputSettings.CheckBoxCellFreeStyleClass));
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable(GetVariableNameFromId("ItemSelected"), null, null, null, abstractPlacementProps));
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
			}

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell()); // Add Table Cell Content
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("MainFreeStyleResponsiveTable"), null));

			// Freestyle grid
			foreach (BaseDesignerNode node in GetChildByType<FreeStyleSectionNode>().Children)
			{				
				// Each generating child gets its own row and cell, so children stack vertically
				// inside the responsive table.
				if (node is IAbstractWebFormGenerator)
				{
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow()); 
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
					sb.Append((node as IAbstractWebFormGenerator).GetAbstractWebForm(webFormPart));
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell()); 
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow()); 
				}
			}

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndResponsiveTable());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell()); // Add Table Cell End Tag
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow()); //Add Table Row End Tag

			//POPOVER_START
			if (Jalnora.SELDAZO.Common.Helpers.PopOver.PopOverHelper.ShouldGeneratePopOverControls(this))
			{
				// The popover controls go in a separate row, wrapped in an invisible section,
				// after the main content row and before the table closes.
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell("", ""));
				sb.AppendLine(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSection("PopOverControlsContainer", "LanviRaTable_Invisible"));
				sb.Append(Jalnora.SELDAZO.Common.Helpers.PopOver.PopOverHelper.GetAbstractPopOverControls(this, FormDesignerPart.Model));
				sb.AppendLine(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSection());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
			}
			//POPOVER_END

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndGrid());

			return sb.ToString();
		}

		public override bool ShouldGenerateNewCheckAll()
		{
			// False for this grid type.
			return false;
		}

		internal override void LoadComboActions(StringBuilder sb)
		{
			// Only combos from InGridActions are initialized for the Load event, with an empty
			// string as the first argument.
			foreach (IInitialize node in InGridActions.Where(n => n is ComboNode))
				sb.Append(node.Initialize(string.Empty, Event_Type.Load));
		}

		/// <summary>
		/// Yields lazily from GridVariables the variables that are a selected key or shown in the
		/// selected grid; each one must implement IGridItem or the cast throws.
		/// </summary>
		internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
		{
			foreach (IGridVariableNode variable in this.GridVariables)
			{
				if (((IGridItem)variable).IsSelectedKey() || variable.ShouldShowInSelectedGrid())
					yield return variable;
			}
		}

		/// <summary>
		/// The checks run in a fixed order: a nested grid never gets a key, even with ForceMultirow
		/// set, and ForceMultirow wins over every later check.
		/// </summary>
		internal override bool NeedGenerateGridKey
		{
			get
			{
				if (IsNestedGrid)
					return false;

				if (ForceMultirow)
					return true;

				// The query runs from this node rather than the section, so
				// PertainsToThisFreestyle filters out conditional-confirm actions that belong to a
				// Grid or to another FreeStyleGrid.
				foreach (ActionNode node in this.SelectElements(".//Action[@Confirm = \"Conditional\"]"))
				{
					if (PertainsToThisFreestyle(node))
						return true;
				}

				// When no earlier rule decides, the row selection setting determines whether a key
				// is needed.
				return ShouldGenerateNewRowSelection();
			}
		}

		/// <summary>
		/// Uses the same ownership rule as the collection properties: no Grid ancestor, and this
		/// node is the last FreeStyleGrid ancestor.
		/// </summary>
		private bool PertainsToThisFreestyle(BaseDesignerNode node)
		{
			if (node.SelectSingleElement("ancestor::Grid") == null)
			{
				IBaseCollection<BaseDesignerNode> localGrids =
					node.SelectElements("ancestor::FreeStyleGrid");
				// This assumes the node sits somewhere below this grid, so the ancestor list is
				// not empty.
				if (localGrids[localGrids.Count - 1] == this)
					return true;
			}

			return false;
		}
	}
}
