/*
 * Static helpers that edit a grid node tree in the form designer. They switch the selection
 * summary on or off, add order and filter children, check whether a filter already exists, and
 * change how a grid renders. To change the render, a node of the new grid type is built, the old
 * grid's non-default properties are copied to it, and it replaces the old node at the same
 * position under the same parent. The old grid's content and auxiliary children are then moved
 * into it. All state lives in the nodes passed in, and the class holds no fields.
 */
using System;
using System.Linq;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Services
{
	public static class GridActionsService
	{
		/// <summary>
		/// Sets the flag and points ResponsiveLayoutObject at the given layout first, then lets
		/// SetContentLayout build or drop the summary child; a null content layout therefore
		/// enables the flag but removes any existing summary node.
		/// </summary>
		public static void EnableGridSelectionSummary(BaseGridNode grid, WebPanel layout, KBObjectReference selectionSummaryContentLayout)
		{
			grid.GenerateSelectionSummary = true;
			grid.ResponsiveLayoutObject = new KBObjectReference(layout);
			SetContentLayout(grid, selectionSummaryContentLayout);
		}

		public static void DisableGridSelectionSummary(BaseGridNode grid)
		{
			grid.GenerateSelectionSummary = false;
			// ResponsiveLayoutObject is reset only when the cached layout it refers to supports a
			// selection summary; any other layout reference is left in place.
			if (LayoutObjectCache.GetLayoutObject(grid.ResponsiveLayoutObject.EntityKey, grid.Model).SupportsSelectionSummary)
				grid.Attributes.ResetProperty("ResponsiveLayoutObject");
			var selectionSummaryChild = grid.GetChildByType<SelectionSummaryNode>();
			if (selectionSummaryChild != null)
				grid.RemoveChild(selectionSummaryChild);
		}

		/// <summary>
		/// A non-null layout reuses the existing SelectionSummaryNode or creates one; a null layout
		/// removes any existing one, so the grid ends with at most the one node found or created
		/// here.
		/// </summary>
		static void SetContentLayout(BaseGridNode grid, KBObjectReference selectionSummaryContentLayout)
		{
			if (selectionSummaryContentLayout != null)
			{
				var selectionSummary = grid.GetChildByType<SelectionSummaryNode>();
				if (selectionSummary == null)
				{
					selectionSummary = new SelectionSummaryNode(grid, grid.FormDesignerPart);
					grid.AddNewChild(selectionSummary);
				}
				selectionSummary.DynamicLayout = selectionSummaryContentLayout;
				selectionSummary.GridSummaryRender = SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout;
				// Runs after both DynamicLayout and the render mode are set, so the content is
				// rebuilt from the new layout.
				selectionSummary.UpdateLayoutContent();
			}
			else
			{
				var selectionSummaryChild = grid.GetChildByType<SelectionSummaryNode>();
				if (selectionSummaryChild != null)
					grid.RemoveChild(selectionSummaryChild);
			}
		}


		/// <summary>
		/// Only rebuilds the summary child from the layout's SelectionSummaryContentLayout; the
		/// GenerateSelectionSummary flag and ResponsiveLayoutObject are not changed here.
		/// </summary>
		public static void GenerateSelectionSummary(Common.LayoutObject selectedLayout, BaseGridNode grid)
		{
			SetContentLayout(grid, selectedLayout.SelectionSummaryContentLayout);
		}

		/// <summary>
		/// Creates the OrdersNode on first use. Each call appends a new SimpleOrderNode without
		/// looking for an existing order on the same attribute; OrderExistsForAtrtibute is the
		/// separate check for that.
		/// </summary>
		public static void AddSimpleOrderForAttribute(BaseGridNode baseGridNode, KBObjectReference attribute)
		{
			var orderNode = baseGridNode.GetChildByType<OrdersNode>();
			if (orderNode == null)
			{
				orderNode = new OrdersNode(baseGridNode, baseGridNode.FormDesignerPart);
				baseGridNode.AddNewChild(orderNode);
			}
			var simpleOrderNode = new SimpleOrderNode(orderNode, orderNode.FormDesignerPart){Attribute = attribute};
			orderNode.AddNewChild(simpleOrderNode);

		}

		/// <summary>
		/// The node must be an AttributeNode or VariableNode, or GetBasedOnReference throws. It
		/// must also have a BaseGridNode ancestor, which receives the FiltersNode.
		/// </summary>
		public static void AddFilterForColumn(BaseDesignerNode node, FilterDisplayIn_Enum displayIn)
		{
			BasedOnReference basedOnReference = GetBasedOnReference(node);
			var gridNode = node.GetParent<BaseGridNode>();
			var filtersNode = gridNode.GetChildByType<FiltersNode>();
			if (filtersNode == null)
			{
				filtersNode = new FiltersNode(gridNode, node.FormDesignerPart);
				gridNode.AddNewChild(filtersNode);
			}
			var variableNode = new VariableNode(filtersNode, filtersNode.FormDesignerPart);
			variableNode.BasedOn = basedOnReference;
            // Date and DateTime bases both get the Date filter type; any other base keeps the
            // VariableNode's default type.
            if(variableNode.BasedOn.IsDate(variableNode.Model) || variableNode.BasedOn.IsDateTime(variableNode.Model))
                variableNode.Type = FilterType.Date;
			variableNode.DisplayIn = displayIn;
			// Links the filter back to its column by the column's internal name.
			variableNode.AssociatedColumn = node.InternalName;
			// Grids with a base table and Folder grids get no explicit condition; every other grid
			// type gets an empty ConditionType bound to the designer part's KB object.
			if (gridNode.GridType != BaseGridNode.GridType_Enum.WithBaseTable && gridNode.GridType != BaseGridNode.GridType_Enum.Folder)
				variableNode.Condition = new ConditionType(node.FormDesignerPart.KBObject, string.Empty);
			filtersNode.AddNewChild(variableNode);
		}

		/// <summary>
		/// An attribute column yields its attribute's key, and a variable column reuses the object
		/// key of its own BasedOn reference.
		/// </summary>
		static BasedOnReference GetBasedOnReference(BaseDesignerNode node)
		{
			var attributeNode = node as AttributeNode;
			if (attributeNode != null)
				return new BasedOnReference(attributeNode.Attribute.EntityKey);
			var variableNode = node as VariableNode;
			if (variableNode != null)
				return new BasedOnReference(variableNode.BasedOn.ObjKey);
			throw new System.Exception("Cannot get based on for " + node.Name + " - " + node.InternalName);
		}

		/// <summary>
		/// Any display location other than DetailedSection counts as a column filter. Node types
		/// other than attribute or variable report false rather than throwing.
		/// </summary>
		public static bool FilterExists(BaseDesignerNode node, FilterDisplayIn_Enum displayIn)
		{
			var attributeNode = node as AttributeNode;
			if (attributeNode != null)
			{
				if (displayIn != FilterDisplayIn_Enum.DetailedSection)
					return attributeNode.ColumnFilterExistsForAttribute();
				else
					return attributeNode.DetailedSectionFilterExistsForAttribute();
			}
			var variableNode = node as VariableNode;
			if (variableNode != null)
			{
				if (displayIn != FilterDisplayIn_Enum.DetailedSection)
					return variableNode.ColumnFilterExistsForVariable();
				else
					return variableNode.DetailedSectionFilterExistsForVariable();
			}
			return false;
		}

		/// <summary>
		/// When the requested render matches the current one, only dynamic layout grids do
		/// anything: they swap in the new layout on their LayoutContentNode if both exist. A
		/// different render rebuilds the grid, e.g. a GridNode asked for DynamicLayout goes to
		/// ConvertToLayoutGrid.
		/// </summary>
		public static void ChangeGridLayout(BaseGridNode grid, KBObjectReference dynamicLayoutObject, GridRenderEnum gridRenderEnum)
		{
			GridRenderEnum currentGridRender = GetCurrentGridRender(grid);

			if (currentGridRender == gridRenderEnum)
			{
				if (currentGridRender != GridRenderEnum.Grid && currentGridRender != GridRenderEnum.FreeStyleGrid)
				{
					if (dynamicLayoutObject != null)
					{
						var layoutGrid = grid.GetChildByType<LayoutContentNode>();
						if (layoutGrid != null)
						{
							layoutGrid.DynamicLayout = dynamicLayoutObject;
							layoutGrid.OnDynamicLayoutChanged();
						}
					}
				}//Do not do anything if they are the same type and they arent a dynamic layout.
			}
			else
			{
				if (gridRenderEnum == GridRenderEnum.FreeStyleGrid)
					ConvertToFreeStyleGrid(grid);
				else if (gridRenderEnum == GridRenderEnum.Grid)
					ConvertToStandardGrid(grid);
				else
					ConvertToLayoutGrid(grid, dynamicLayoutObject);
			}
		}

		/// <summary>
		/// Parent and index are saved before removal so the new grid lands at the old grid's
		/// position. Content is then pulled from the detached old grid into a new GridColumnsNode.
		/// </summary>
		private static void ConvertToStandardGrid(BaseGridNode grid)
		{
			var standardGrid = new GridNode(grid.Parent, grid.FormDesignerPart);
			CopyGridProperties(grid, standardGrid);
			var auxParent = grid.Parent;
			var auxIndex = grid.Index;
			grid.Parent.RemoveChild(grid);
			auxParent.AddNewChild(standardGrid, auxIndex, true);
			var gridColumns = new GridColumnsNode(standardGrid, standardGrid.FormDesignerPart);
			standardGrid.AddNewChild(gridColumns);
			AddContentChildren(grid, gridColumns);

			CopyNonContentChildren(grid, standardGrid);
		}

		/// <summary>
		/// Same replace-in-place steps as the standard conversion, but content goes into an
		/// AttributesNode nested under a FreeStyleSectionNode.
		/// </summary>
		private static void ConvertToFreeStyleGrid(BaseGridNode grid)
		{
			var freeStyleGrid = new FreeStyleGridNode(grid.Parent, grid.FormDesignerPart);
			CopyGridProperties(grid, freeStyleGrid);

			var gridAux = grid.Parent;
			var indexAux = grid.Index;
			grid.Parent.RemoveChild(grid);
			gridAux.AddNewChild(freeStyleGrid, indexAux, true);

			var freeStyleSection = new FreeStyleSectionNode(freeStyleGrid, freeStyleGrid.FormDesignerPart);
			freeStyleGrid.AddNewChild(freeStyleSection);
			var attributes = new AttributesNode(freeStyleSection, freeStyleSection.FormDesignerPart);
			freeStyleSection.AddNewChild(attributes);
			AddContentChildren(grid, attributes);

			CopyNonContentChildren(grid, freeStyleGrid);
		}

		/// <summary>
		/// Same replace-in-place steps, with a LayoutContentNode as the content holder;
		/// selectedKBObj becomes its dynamic layout.
		/// </summary>
		private static void ConvertToLayoutGrid(BaseGridNode grid, KBObjectReference selectedKBObj)
		{
			var layoutGrid = new LayoutGridNode(grid.Parent, grid.FormDesignerPart);
			CopyGridProperties(grid, layoutGrid);

			var gridAux = grid.Parent;
			var indexAux = grid.Index;
			grid.Parent.RemoveChild(grid);
			gridAux.AddNewChild(layoutGrid, indexAux, true);

			var layoutContent = new LayoutContentNode(layoutGrid, layoutGrid.FormDesignerPart);
			layoutGrid.AddNewChild(layoutContent);
			// The default variable source follows the old grid's data type: WithBaseTable maps to
			// Attribute, SDTGrid maps to SDT, and every other type maps to Variable.
			if (grid.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
				layoutContent.DefaultSource = DynamicLayoutVariableSourceEnum.Attribute;
			else if (grid.GridType == BaseGridNode.GridType_Enum.SDTGrid)
				layoutContent.DefaultSource = DynamicLayoutVariableSourceEnum.SDT;
            else
				layoutContent.DefaultSource = DynamicLayoutVariableSourceEnum.Variable;

			layoutContent.DynamicLayout = selectedKBObj;
			// Called after DefaultSource and DynamicLayout are set, so the layout change is
			// handled with the source already chosen.
			layoutContent.OnDynamicLayoutChanged();

			CopyNonContentChildren(grid, layoutGrid);
		}

		/// <summary>
		/// Copies the four paging settings by value, then re-adds each filters, orders, actions,
		/// attributes and selection summary child the old grid has. Any of them that are missing
		/// are skipped.
		/// </summary>
		private static void CopyNonContentChildren(BaseGridNode grid, BaseGridNode targetGrid)
		{
			targetGrid.GetContentPageProperties().Page = grid.GetContentPageProperties().Page;
			targetGrid.GetContentPageProperties().PageOptions = grid.GetContentPageProperties().PageOptions;
			targetGrid.GetContentPageProperties().PagingMode = grid.GetContentPageProperties().PagingMode;
			targetGrid.GetContentPageProperties().ScrollBar = grid.GetContentPageProperties().ScrollBar;
			var filters = grid.GetChildByType<FiltersNode>();
			if (filters != null)
				targetGrid.AddNewChild(filters);
			var orders = grid.GetChildByType<OrdersNode>();
			if (orders != null)
				targetGrid.AddNewChild(orders);
			var actions = grid.GetChildByType<ActionsNode>();
			if (actions != null)
				targetGrid.AddNewChild(actions);
			var attributes = grid.GetChildByType<AttributesNode>();
			if (attributes != null)
				targetGrid.AddNewChild(attributes);
			var summary = grid.GetChildByType<SelectionSummaryNode>();
			if (summary != null)
				targetGrid.AddNewChild(summary);
		}

		/// <summary>
		/// Nodes that are already of the target kind are re-added as they are. Other entries in
		/// GridVariables get a new VariableNode that copies the base, description, internal name,
		/// load and visibility settings, including the four screen-size flags.
		/// </summary>
		private static void AddContentChildren(BaseGridNode originalGrid, BaseDesignerNode contentContainer)
		{
			foreach (var child in originalGrid.GridVariables)
			{
				if (child is VariableNode)
					contentContainer.AddNewChild(child as VariableNode);
				else
				{
					var newVariable = new VariableNode(contentContainer, contentContainer.FormDesignerPart);
					newVariable.BasedOn = child.BasedOn;
					newVariable.Description = child.Description;
					newVariable.ShowInSelectedGrid = child.ShouldShowInSelectedGrid();
					newVariable.InternalName = child.InternalName;
					newVariable.LoadFromAttribute = child.ShouldLoadFromAttribute();
                    newVariable.ShowInExtraSmall = child.ShowInExtraSmall;
                    newVariable.ShowInSmall = child.ShowInSmall;
                    newVariable.ShowInMedium = child.ShowInMedium;
                    newVariable.ShowInLarge = child.ShowInLarge;
					contentContainer.AddNewChild(newVariable);
				}
			}
			foreach (var child in originalGrid.GridAttributes)
			{
				if (child is AttributeNode)
					contentContainer.AddNewChild(child as AttributeNode);
				else
				{
					// Entries in GridAttributes that are not AttributeNode get a new AttributeNode
					// that carries only the attribute reference.
					var newVariable = new AttributeNode(contentContainer, contentContainer.FormDesignerPart) { Attribute = child.Attribute };
					contentContainer.AddNewChild(newVariable);
				}
			}
			// Only SDTVariableNode entries are moved; any other kind in GridSDTVariables is
			// dropped.
			foreach (var child in originalGrid.GridSDTVariables.OfType<SDTVariableNode>())
			{
				contentContainer.AddNewChild(child);
			}
			// Action nodes and action groups are moved as they are.
			foreach (var child in originalGrid.InGridActions)
			{
				if (child is ActionNode || child is ActionGroupNode)
					contentContainer.AddNewChild((BaseDesignerNode)child);
			}
		}

		/// <summary>
		/// The old InternalName is passed as CandidateInternalName, while
		/// InternalNameUsedInGenerator is copied directly. The listed properties go through
		/// CopyGridProperty.
		/// </summary>
		private static void CopyGridProperties(BaseGridNode origin, BaseGridNode target)
		{
			target.CandidateInternalName = origin.InternalName;
			target.InternalNameUsedInGenerator = origin.InternalNameUsedInGenerator;
			CopyGridProperty("HidePagingBarIfOnePage", origin, target);
			CopyGridProperty("AddUserSubroutinesToPagingEvents", origin, target);
			CopyGridProperty("Conditions", origin, target);
			CopyGridProperty("AdvancedConditions", origin, target);
			CopyGridProperty("AllowDrop", origin, target);
			CopyGridProperty("GenerateDropEvent", origin, target);
			CopyGridProperty("AllowDrag", origin, target);
			CopyGridProperty("GenerateDragEvent", origin, target);
			CopyGridProperty("Theme", origin, target);
			CopyGridProperty("GridContainerClass", origin, target);
			CopyGridProperty("Scroll", origin, target);
			CopyGridProperty("Height", origin, target);
			CopyGridProperty("Width", origin, target);
			CopyGridProperty("ForceMultirow", origin, target);
			CopyGridProperty("DefinedBy", origin, target);
			CopyGridProperty("Distinct", origin, target);
			CopyGridProperty("SaveGridState", origin, target);
			CopyGridProperty("DataProvider", origin, target);
			CopyGridProperty("BaseTrn", origin, target);
			CopyGridProperty("SdtOrBC", origin, target);
      CopyGridProperty("SdtOrBcLevel", origin, target);
      CopyGridProperty("GetSdtOrBcOnGridPaging", origin, target);
			CopyGridProperty("GenerateSelectionSummary", origin, target);
			CopyGridProperty("Unique", origin, target);
		}
		/// <summary>
		/// Only properties set away from their default are copied, so the target keeps its own
		/// defaults for the rest.
		/// </summary>
		private static void CopyGridProperty(string name, BaseGridNode origin, BaseGridNode target)
		{
			if (!origin.Attributes.IsPropertyDefault(name))
				target.Attributes.SetPropertyValue(name, origin.Attributes.GetPropertyValue(name));
		}

		/// <summary>
		/// Any grid that is neither a GridNode nor a FreeStyleGridNode counts as DynamicLayout.
		/// </summary>
		public static GridRenderEnum GetCurrentGridRender(BaseGridNode grid)
		{
			if (grid is GridNode)
				return GridRenderEnum.Grid;
			else if (grid is FreeStyleGridNode)
				return GridRenderEnum.FreeStyleGrid;
			else return GridRenderEnum.DynamicLayout;
		}

		/// <summary>
		/// The node must be an AttributeNode; any other type makes the cast null and the call
		/// throws.
		/// </summary>
		public static bool OrderExistsForAtrtibute(BaseDesignerNode node)
		{
			return (node as AttributeNode).OrderExistsForAttribute();
		}
	}
}
