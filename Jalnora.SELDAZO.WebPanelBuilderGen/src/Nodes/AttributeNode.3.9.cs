/*
 * Builds the web-form markup and the form variables for one attribute placed in a designer tree,
 * either as a grid column or as a field in an attributes section. GetAbstractWebForm picks the
 * layout from the node's direct parent, fills a property dictionary and hands it to
 * WebLayoutHelper. GetVariables lazily yields the attribute's data variables, then optional
 * description variables, then standalone client-side variables. Each of those variables is gated
 * by a property that inspects the enclosing grid. The filter and order checks walk up to the
 * nearest grid node and search its filter or order children, and AppendColumnHeaderInitialization
 * writes one assignment line for the column header class.
 */
using System;

using System.Collections.Generic;

using System.Linq;

using System.Text;

using Jalnora.Core;

using Jalnora.Common.Util;

using Jalnora.Common.Diagnostics;

using Jalnora.Common.Collections;

using Jalnora.Genexus.Common.Objects;

using Jalnora.Genexus.Common.Types;

using Jalnora.Genexus.Common.Parts;

using Jalnora.Genexus.Common.Types.Grid;

using Jalnora.SELDAZO.Common;

using Jalnora.SELDAZO.Common.Report;

using Jalnora.SELDAZO.Common.Helpers;

using Jalnora.SELDAZO.ObjectDesigner;

using Jalnora.SELDAZO.ObjectDesigner.UDM;

using Jalnora.SELDAZO.ObjectDesigner.Interop;

using Jalnora.SELDAZO.ObjectDesigner.Generator;

using Jalnora.SELDAZO.ObjectDesigner.Associations;

using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

using LanviRa.Resources;

using Jalnora.SELDAZO.Common.CommonGenerationHelpers;

using Jalnora.Architecture.Common.Objects;

 

 

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes

{

	// The keys passed to NameGenerator further down (GridKey, AggregationVariable,
	// RowSelectionVariable, SelectionSummaryVariable, ColumnsFilterSection) match names declared
	// in these ControlDef and VariableDef attributes, so a rename must change both places.
	[NodeDefinitionAttribute("Attribute",false, "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameReadonly = true, CaptionProperties = "Attribute", ImageProperties="ElementRelativePosition: Visible:Required" )]

	[ControlDef("ContextHelpImage", ControlType_Enum.Rendered, ControlVisibilityType_Enum.Exported, "{InternalName}_att_ContextHelpImage", true)]

	[ControlDef("RightText", ControlType_Enum.Rendered, ControlVisibilityType_Enum.Exported, "{InternalName}_var_RightText", true)]

	[ControlDef("LeftText", ControlType_Enum.Rendered, ControlVisibilityType_Enum.Exported, "{InternalName}_var_LeftText", true)]

	[ControlDef("ColumnsFilterSection", ControlType_Enum.Rendered, ControlVisibilityType_Enum.Exported, "{InternalName}_ColumnsFilterSection", true)]

	[ControlDef("GridSettingsContainer", ControlType_Enum.Rendered, ControlVisibilityType_Enum.Exported, "{InternalName}_GridSettingsContainer", true)]

	[ControlDef("TableContainer", ControlType_Enum.Rendered, ControlVisibilityType_Enum.Exported, "Table_Container_{InternalName}", true)]

	[ControlDef("Label", ControlType_Enum.Rendered, ControlVisibilityType_Enum.Exported, "TextBlock_var_{InternalName}", true)]

	[ControlDef("RequiredTextBlock", ControlType_Enum.Rendered, ControlVisibilityType_Enum.Exported, "TextBlock_var_Required_{InternalName}", true)]

	[ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.Rendered, ControlVisibilityType_Enum.Exported, "RunTimeSelection_TextBlock_{InternalName}", true)]

	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Exported, "IsVisible_{InternalName}", true)]

	[VariableDef("GridKey", VariableVisibilityType_Enum.Exported, "GridKey_{InternalName}", true)]

	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Exported, "S_{InternalName}", true)]

	[VariableDef("AggregationVariable", VariableVisibilityType_Enum.Exported, "Aggregation_{InternalName}", true)]

	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Exported, "SelectionSummary_{InternalName}", true)]

	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(LanviRa.Resources.Icons))]

	[IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]

	public partial class AttributeNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands, IDataItem, ICustomizableColumn, IStandardGridDataColumn, IStandardGridColumn

	{

		// Returns grid-column markup when the direct parent is a GridColumnsNode and
		// attributes-section markup otherwise. Only the section branch uses the label position and
		// width.
		public string GetAbstractWebForm(WebFormPart webFormPart, string labelPosition, string labelWidth)

		{

			if (this.Parent is GridColumnsNode)

			{

				return GetResponsiveWebFormGrid();

			}

			else

			{

				return GetResponsiveWebFormAttributesSection(labelPosition, labelWidth);

			}

		}



		// Forwards null label position and width to the three-argument overload.
		public string GetAbstractWebForm(WebFormPart webFormPart)

		{

			return GetAbstractWebForm(webFormPart, null, null);

		}



		private string GetResponsiveWebFormAttributesSection(string labelPosition, string labelWidth)

		{

			Dictionary<string, object> dictionary = GetPropertiesForAttributesSectionAttribute();

			// The label settings are written into the same dictionary, so they reach
			// WebLayoutHelper.Attribute together with the section properties.
			WebFormHelper.SetLabelPositionProperty(labelPosition, labelWidth, dictionary);

			// A null Theme is passed as an empty string.
			string style = WebLayoutHelper.Attribute(this.Attribute.GetFullyQualifiedName(Part.Language), Theme != null ? Theme.ToString() : string.Empty, this.Description, null, dictionary);

			return style;

		}



		private string GetResponsiveWebFormGrid()

		{

			Dictionary<string, object> dictionary = GetPropertiesForGridAttribute();

			// The ordering flag is true only when the grid orders on column title, an order exists
			// for this attribute, and the root part's settings enable TwoTierWebFormMenuPage.
			// Because of short-circuiting, the cast of HierarchyRoot is evaluated only when the
			// first test holds. The resulting class list is joined with single spaces.
			dictionary["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(ParentGrid, ShouldGenerateOrderOnColumnTitle() && ((FormDesignerPart)this.HierarchyRoot).GetSettingsProperties<WebPanelDesignerSettings>().TwoTierWebFormMenuPage, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge));

			dictionary["ColVisible"] = this.Visible;

			 

			return WebLayoutHelper.SimpleGridAttribute(this.Attribute.GetFullyQualifiedName(Part.Language), Theme != null ? Theme.ToString() : string.Empty, this.Description, null, dictionary);

		}



		internal bool DetailedSectionFilterExistsForAttribute()

		{

			BaseGridNode grid = this.GetParent<BaseGridNode>();

			// Searches every Variable element under the nearest grid's FiltersNode for the
			// attribute's grid filter variable shown in Detailed mode. A missing grid or filters
			// node ends the null-conditional chain in null, so the result is false.
			return grid?.GetChildByType<FiltersNode>()?.SelectElements<VariableNode>(".//Variable").FirstOrDefault(v => v.VariableName.Equals(this.Attribute.GridFilterVariableName()) && v.DisplayInGrid == FilterDisplayIn_Enum.Detailed) != null; 

		}



		internal bool ColumnFilterExistsForAttribute()

		{

			BaseGridNode grid = this.GetParent<BaseGridNode>();

			// Same search as the detailed check, but it matches filters displayed in the Column
			// mode.
			return grid?.GetChildByType<FiltersNode>()?.SelectElements(".//Variable").FirstOrDefault(v => (v as VariableNode).VariableName.Equals(this.Attribute.GridFilterVariableName()) && (v as VariableNode).DisplayInGrid == FilterDisplayIn_Enum.Column) != null;

		}



		internal bool OrderExistsForAttribute()

		{

			BaseGridNode grid = this.GetParent<BaseGridNode>();

			// Only SimpleOrderNode children of the grid's OrdersNode are considered, matched by
			// AttributeName against this node's Attribute.
			return grid?.GetChildByType<OrdersNode>()?.GetChildrenByType<SimpleOrderNode>().FirstOrDefault(s => s.AttributeName.Equals(this.Attribute)) != null;

		}



		private bool ShouldGenerateOrderOnColumnTitle()

		{

			// This looks up GridNode rather than BaseGridNode, so a grid of another BaseGridNode
			// kind never orders on column title here.
			GridNode grid = this.GetParent<GridNode>();

			if (grid != null && grid.OrderOnColumnTitle)

			{

				return this.OrderExistsForAttribute();

			}



			return false;

		}



		// As an iterator, nothing runs until the result is enumerated. If the attribute's domain
		// has a class service for the language, that class decides the data presentation location;
		// otherwise the location stays Server.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)

		{

			Jalnora.Genexus.Common.Objects.Attribute attribute = this.Attribute.GetAttribute();

			DomainBehaviour domainBehaviour = varPart.CreateDomainBehaviour();

			 

			string dataClass;

			PresentationLayer_Enum backEndDataPresentation = PresentationLayer_Enum.Server;

 

			if (domainBehaviour.GetClassService(attribute.Domain, varPart.Language, out dataClass))

			{

				backEndDataPresentation = LoaderUtil.GetDataPresentationLocation(varPart.Language, dataClass);

			}

 

			FormVariable formVar;

 

			// The main data variables get novalue() as their default, while the description
			// variables below get an empty string.
			foreach (FormVariable fVar in GenerationUtil.GetFormVariables(varPart, attribute, novalue(), "Data", IsMultirowGridData, backEndDataPresentation))

			{

				yield return fVar;

			}

 

			if (RequireStandardHTMLDescription)

			{

				Jalnora.Genexus.Common.Objects.Attribute descAttr = this.Attribute.GetDescriptionAttribute();

 

				// A fresh DomainBehaviour is created for the description attribute's domain
				// lookup, and dataClass is reset before the out call.
				domainBehaviour = varPart.CreateDomainBehaviour();

 

				 

				dataClass = string.Empty;

				PresentationLayer_Enum descriptionBackEndDataPresenation = PresentationLayer_Enum.Server;

 

				if (domainBehaviour.GetClassService(descAttr.Domain, varPart.Language, out dataClass))

				{

					descriptionBackEndDataPresenation = LoaderUtil.GetDataPresentationLocation(varPart.Language, dataClass);

				}

 

				foreach (FormVariable fVar in GenerationUtil.GetFormVariables(varPart, descAttr, string.Empty, "Data", IsMultirowGridData, descriptionBackEndDataPresenation))

				{

					yield return fVar;

				}

			}

 

			if (NeedShowGridKey)

			{

				// Every extra variable follows the same pattern: it is standalone, uses client
				// presentation, and has its name reassigned after GetFormVariable. The grid key,
				// aggregation and row-selection variables are boolean, the selection summary is
				// character, and the visibility variable is integer.
				Variable v = new Variable("boolean", GridKeyVariableName);

				v.IsStandAlone = true;

				formVar = v.GetFormVariable(varPart, false, PresentationLayer_Enum.Client);

				formVar.Name = GridKeyVariableName;

				yield return formVar;

			}

 

			if (NeedsAggregationVariable)

			{

				Variable av = new Variable("boolean", AggregationVariableName);

				av.IsStandAlone = true;

				formVar = av.GetFormVariable(varPart, false, PresentationLayer_Enum.Client);

				formVar.Name = AggregationVariableName;

				yield return formVar;

			}

 

			if (GenerateRowSelectionVariable)

			{

				Variable av = new Variable("boolean", GridRowSelectionVariableName);

				av.IsStandAlone = true;

				formVar = av.GetFormVariable(varPart, false, PresentationLayer_Enum.Client);

				formVar.Name = GridRowSelectionVariableName;

				yield return formVar;

			}

 

			if (NeedsSelectionSummaryVariable)

			{

				Variable av = new Variable("character", SelectionSummaryVariableName);

				av.IsStandAlone = true;

				formVar = av.GetFormVariable(varPart, false, PresentationLayer_Enum.Client);

				formVar.Name = SelectionSummaryVariableName;

				yield return formVar;

			}

 

			if (NeedsIsVisibleVariable())

			{

				Variable av = new Variable("integer", this.IsVisibleVariableName);

				av.IsStandAlone = true;

				formVar = av.GetFormVariable(varPart, false, PresentationLayer_Enum.Client);

				formVar.Name = this.IsVisibleVariableName;

				yield return formVar;

			}

		}



		public string DescriptionLayout

		{

			get { return this.Description; }

		}



		// True only when the node sits under a MultipleSelectionNode whose child grid lists this
		// node among its GridAttributes.
		private bool IsMultirowGridData

		{

			get

			{

				BaseGridNode grid;

				MultipleSelectionNode multipleSelection = GetParentOfType<MultipleSelectionNode>(this);

				if (multipleSelection != null)

				{

					grid = multipleSelection.GetChildByType<BaseGridNode>();

				}

				else

				{

					return false;

				}

				if (grid != null)

					return grid.GridAttributes.Contains(this);

				return false;

			}

		}



		internal bool NeedShowGridKey

		{

			get

			{

				// The key decision belongs to NeedsShowGridKeyInGrid, and it is reached only when
				// the nearest grid lists this node as a grid attribute.
				BaseGridNode parent = this.GetParent<BaseGridNode>();

				if (parent != null && parent.GridAttributes.Contains(this))

					return NeedsShowGridKeyInGrid(parent);

				return false;

			}

		}



		public string GridKeyVariableName

		{

			get { return NameGenerator.VariableNameFor(this, "GridKey"); }

		}



		public IncludeAggregation_Enum GetEffectiveIncludeAggregation()

		{

			// The configured aggregation applies only to a grid column whose attribute loads as a
			// NUMERIC attribute. A character column, a null Attribute, or a load that yields no
			// Attribute all fall back to Computed.
			if ((this.Parent is GridColumnsNode) && ((Attribute != null) && ((GeneratedKBObject.Load(Attribute, this.Part.Language) as Jalnora.Genexus.Common.Objects.Attribute)?.Type == Jalnora.Genexus.Common.eDBType.NUMERIC)))

				return this.IncludeAggregation;

			else

				return IncludeAggregation_Enum.Computed;

		}



		public string AggregationVariableName

		{

			get { return NameGenerator.VariableNameFor(this, "AggregationVariable"); }

		}



		public string GridRowSelectionVariableName

		{

			get { return NameGenerator.VariableNameFor(this, "RowSelectionVariable"); }

		}



		public string SelectionSummaryVariableName

		{

			get { return NameGenerator.VariableNameFor(this, "SelectionSummaryVariable"); }

		}



		public Dictionary<string, object> GetPropertiesForGridControl()

		{

			return this.GetPropertiesForGridAttribute();

		}



		public bool GenerateRowSelectionVariable

		{

			get

			{

				BaseGridNode parent = this.GetParent<BaseGridNode>();

				if (parent != null)

					return parent.GridAttributes.Contains(this) && parent.GenerateMultiselect() && this.Attribute != WebPanelGenerator.RowPostionAttribute;

				return false;

			}

		}



		private bool NeedsIsVisibleVariable()

		{

			GridNode grid = this.GetParent<GridNode>();

			// All three must hold: the GridNode allows runtime column selection, this column
			// allows it, and the grid supports column visibility.
			if ((grid != null)&&(grid.AllowRuntimeColumnSelection))

				return this.AllowRuntimeColumnSelection && grid.SupportsColumnVisibility;

			return false;

		}



		public bool IsSelectedKey()

		{

			return this.SelectedKey;

		}



		public string GetColumnFiltersSectionControlName()

		{

			return NameGenerator.ControlNameFor(this, "ColumnsFilterSection");

		}



		internal void AppendColumnHeaderInitialization(StringBuilder sb)

		{

			string att;

			List<string> classes;



			att = this.Attribute.GetFullyQualifiedName(Part.Language);

			// Non-responsive forms pass an ordering flag that also requires
			// TwoTierWebFormMenuPage. The responsive branch passes the ordering result alone,
			// unlike GetResponsiveWebFormGrid.
			if (WebFormGenerator != WebFormGenerators_Enum.Responsive)

			{

				classes = WebLayoutHelper.GetHTMLColumnClasses(ShouldGenerateOrderOnColumnTitle() && ((FormDesignerPart)this.HierarchyRoot).GetSettingsProperties<WebPanelDesignerSettings>().TwoTierWebFormMenuPage);

			}

			else

			{

				classes = WebLayoutHelper.GetResponsiveColumnClasses(ParentGrid, ShouldGenerateOrderOnColumnTitle(), ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);

			}

			

			

			// Each class is wrapped in single quotes and joined with + !" " +. For example,
			// classes a and b on attribute X give X.ColumnHeaderClass = 'a' + !" " + 'b', and an
			// empty class list leaves nothing after the equals sign.
			sb.AppendLine(att + ".ColumnHeaderClass = " + string.Join(" + !\" \" + ", classes.Select(x=>$"'{x}'").ToArray()));

		}

	}

}
