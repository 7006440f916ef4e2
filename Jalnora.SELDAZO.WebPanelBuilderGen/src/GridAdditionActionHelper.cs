/*
 * Builds a grid subtree under a designer node from the inferred structure of a chosen
 * knowledge-base object, then attaches filter and order subtrees to that grid.
 * GenerateGridStructure is the entry point: it obtains one structure inference, creates one of
 * three grid node kinds with its content child, and then passes the same inference to
 * UpdateFilters and UpdateOrders. Filters on date or datetime values from a table source become a
 * single date-range variable or a from/to pair, depending on settings and smooth UX. Other filters
 * become simple variables. When a generic filter already covers a lone filter attribute, the grid
 * gets an empty filters node instead. No state is kept between calls; every result lives in the
 * node tree.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
    using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
    using System.Collections.Generic;
    using LanviRa.Utils.PropertiesDefinition;
    using System.Runtime.CompilerServices;
    using Jalnora.SELDAZO.ObjectDesigner;
    using Jalnora.SELDAZO.Common.Entities;
    using Jalnora.SELDAZO.Common.Types;
    using Jalnora.SELDAZO.Common.Helpers;
    using Artech.Genexus.Common.Objects;
    using Artech.Architecture.Common.Objects;
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.Common.PropertyDefinitions;
    using System.Linq;
    using Artech.Genexus.Common;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;

    /// <summary>
    /// Stateless helper. Each method works only on the node tree and settings it is given, so calls
    /// for different grids do not affect each other.
    /// </summary>
    public static class GridAdditionActionHelper
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void GenerateGridStructure(BaseDesignerNode node, Datasource_Enum selectedSource, KBObject selectedKBObj, bool generateAttributes,
                                                                GridRenderEnum gridRenderEnum, DynamicLayoutDefinition layoutDefinition)
        {
            IStructureInference structureInfererer;
            BaseGridNode result;

            // Attribute-based fields are only possible for a table source. For any other source
            // the flag is forced off, which makes the grid content below use variables instead.
            if (selectedSource != Datasource_Enum.Table)
            {
                generateAttributes = false;
            }

            // The same inference object feeds the grid content, the filters and the orders. All
            // three therefore describe one structure of the selected object.
            structureInfererer = (IStructureInference)ObjectStructureHelper.GetStructureInference(selectedKBObj);

            // The grid must already be built and attached before the filter and order steps,
            // because both add their nodes as children of this grid. Filters are added first, so
            // the filters child comes before the orders child.
            result = GenerateGridNode(node, selectedSource, selectedKBObj, gridRenderEnum, generateAttributes, layoutDefinition, structureInfererer);

            UpdateFilters(structureInfererer, selectedSource, result);
            UpdateOrders(structureInfererer, result);
        }

        #region Private methods

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static BaseGridNode GenerateGridNode(BaseDesignerNode node, Datasource_Enum selectedSource, KBObject selectedKBObj,
                                                                    GridRenderEnum gridRenderEnum, bool useAttributes, DynamicLayoutDefinition layoutDefinition,
                                                                    IStructureInference structureInfererer)
        {
            BaseGridNode result = null;

            // Each branch follows the same sequence: create the grid node, name it from the
            // inference, attach it to the parent, set its base object, and then add the content
            // child. Only the kind of content child differs.
            switch (gridRenderEnum)
            {
                case GridRenderEnum.DynamicLayout:                    
                    result = new LayoutGridNode(node, node.FormDesignerPart);
                    result.CandidateInternalName = structureInfererer.GetCandidateInternalName();
                    node.AddNewChild(result);
                    SetBaseObject(selectedSource, selectedKBObj, result);
                        //Layout Content
                        LayoutContentNode layoutContent = new LayoutContentNode(result, result.FormDesignerPart);
                        result.AddNewChild(layoutContent);
                        // The default variable source follows the attribute flag. A non-table
                        // source, forced to false above, yields Variable here.
                        layoutContent.DefaultSource = (useAttributes ? DynamicLayoutVariableSourceEnum.Attribute : DynamicLayoutVariableSourceEnum.Variable);
                        layoutContent.DynamicLayout = layoutDefinition.DynamicLayoutObject;
                        // The change notification is raised only after both DefaultSource and
                        // DynamicLayout have been assigned.
                        layoutContent.OnDynamicLayoutChanged();
                    break;
                case GridRenderEnum.FreeStyleGrid:
                    result = new FreeStyleGridNode(node, node.FormDesignerPart);
                    result.CandidateInternalName = structureInfererer.GetCandidateInternalName();
                    node.AddNewChild(result);
                    SetBaseObject(selectedSource, selectedKBObj, result);
                        FreeStyleSectionNode freeSection = new FreeStyleSectionNode(result, result.FormDesignerPart);
                        result.AddNewChild(freeSection);
                        // The section's fields are inferred from the candidate attributes of the
                        // inference, as attribute fields or variable fields depending on the flag.
                        freeSection.InferGridContentFromAttributes(structureInfererer.GetCandidateAttributes(), useAttributes ? Services.GridFieldsType.Attribute : Services.GridFieldsType.Variable);
                    break;
                case GridRenderEnum.Grid:
                    result = new GridNode(node, node.FormDesignerPart);
                    result.CandidateInternalName = structureInfererer.GetCandidateInternalName();
                    node.AddNewChild(result);
                    SetBaseObject(selectedSource, selectedKBObj, result);
                        GridColumnsNode columnsNode = new GridColumnsNode(result, result.FormDesignerPart);
                        result.AddNewChild(columnsNode);
                        // Grid columns are inferred exactly like the free-style section, but into
                        // a columns node.
                        columnsNode.InferGridContentFromAttributes(structureInfererer.GetCandidateAttributes(), useAttributes ? Services.GridFieldsType.Attribute : Services.GridFieldsType.Variable);
                    break;
            }

            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void SetBaseObject(Datasource_Enum selectedSource, KBObject selectedKBObj, BaseGridNode result)
        {
            // Exactly one reference is set, and which one depends on the data source. A source
            // outside these three cases leaves BaseTrn, DataProvider and SdtOrBC all unassigned.
            switch (selectedSource)
            {
                case Datasource_Enum.Table:
                    result.BaseTrn = new KBObjectReference(selectedKBObj);

                    break;
                case Datasource_Enum.Extension:
                    result.DataProvider = new KBObjectReference(selectedKBObj);

                    break;
                case Datasource_Enum.SDT:
                    result.SdtOrBC = new KBObjectReference(selectedKBObj);

                    break;
             }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void UpdateOrders(object structureInfererer, object grid)
        {
            List<AbstractOrder> orders;
            OrdersNode ordersNode;

            // A null or empty list of candidate orders leaves the grid without any orders node.
            orders = ((IStructureInference)structureInfererer).GetCandidateOrders();
            
            if (orders != null && orders.Count > 0)
            {
                // The orders node is created with the grid as its parent, but it is only added to
                // the grid after every order has been processed.
                ordersNode = new OrdersNode((BaseDesignerNode)grid, ((BaseDesignerNode)grid).FormDesignerPart);
                foreach (AbstractOrder order in orders)
                {
                    // An order with two or more attributes becomes a composite OrderNode. Each
                    // attribute gets its own child, and every child is marked ascending whatever
                    // the source order says.
                    if (order.Attributes.Count > 1)
                    {
                        OrderNode orderNode = new OrderNode(ordersNode, ordersNode.FormDesignerPart);
                        ordersNode.AddNewChild(orderNode);
                        OrderAttributeNode attributeNode;
                        foreach (AbstractOrderAttribute att in order.Attributes)
                        {
                            attributeNode = new OrderAttributeNode(orderNode, orderNode.FormDesignerPart);
                            // The reference is built from the attribute's entity key, while the
                            // description is copied from the order attribute.
                            attributeNode.Attribute = new KBObjectReference(att.Attribute.EntityKey);
                            attributeNode.Description = att.Description;
                            attributeNode.Ascending = true;
                            orderNode.AddNewChild(attributeNode);
                        }
                    }
                    else if (order.Attributes.Count == 1)
                    {
                        // An order with exactly one attribute becomes a SimpleOrderNode that holds
                        // only the attribute reference. Orders with zero attributes match neither
                        // branch and are skipped.
                        SimpleOrderNode soNode = new SimpleOrderNode(ordersNode, ordersNode.FormDesignerPart);                            
                        soNode.Attribute = new KBObjectReference(order.Attributes.First().Attribute.EntityKey);
                        ordersNode.AddNewChild(soNode);
                    }
                }

                (grid as BaseDesignerNode).AddNewChild(ordersNode);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void UpdateFilters(object structureInfererer, Datasource_Enum selectedSource, object grid)
        {
            // The settings read here control date-range use, date labels, and the date filter
            // switches used further down.
            WebPanelDesignerSettings settings = ((FormDesignerPart)((BaseDesignerNode)grid).FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
            bool useDateRangeFilters = settings.UseDateRangeFiltersInGridGeneration;
            KBModel model = (KBModel)((BaseDesignerNode)grid).FormDesignerPart.Model;
            List<AbstractFilter> candidateFilters = ((IStructureInference)structureInfererer).GetCandidateFilters();
            FiltersNode filtersNode;
            VariableNode fromVar, toVar, rangeVar, simpleVar;

            // A null or empty candidate list adds no filters node at all. This differs from the
            // empty node added at the end when detailed filters are suppressed.
            if (candidateFilters != null && candidateFilters.Count > 0)
            {
                filtersNode = new FiltersNode((BaseDesignerNode)grid, ((BaseDesignerNode)grid).FormDesignerPart);

                foreach (AbstractFilter filter in candidateFilters)
                {
                    // Date handling applies only to table sources. Date-typed filters from any
                    // other source fall through to the simple-variable branch.
                    if (selectedSource == Datasource_Enum.Table && IsBasedOnDateFilter(filter, model))
                    {
                        // When the settings disable this kind of date filter, the filter is
                        // dropped completely and no variable is created for it.
                        if (!GenerateDateFilter(filter, model, settings))
                            continue;

                        // A single range variable is used only when the setting is on and the root
                        // web form reports smooth UX. Otherwise the filter is split into two
                        // variables.
                        if (useDateRangeFilters && (((FormDesignerPart)((BaseDesignerNode)grid).FormDesignerPart).RootElement as WebFormNode).HasSmoothUX())
                        {
                            rangeVar = new VariableNode(filtersNode, filtersNode.FormDesignerPart);
                            // The inferred internal name is copied only when it is non-empty.
                            // Otherwise the variable keeps the name it was given by default.
                            if (!string.IsNullOrEmpty(filter.CandidateInternalName))
                                rangeVar.CandidateInternalName = filter.CandidateInternalName;
                            rangeVar.BasedOn = filter.BasedOn;
                            rangeVar.Type = FilterType.DateRange;
                            filtersNode.AddNewChild(rangeVar);
                        }
                        else
                        {
                            // Example: an internal name of Ship with the from label "From" and
                            // description "Ship date" gives the variable Ship_From, described as
                            // "From Ship date". Its partner becomes Ship_To, described with the to
                            // label.
                            fromVar = new VariableNode(filtersNode, filtersNode.FormDesignerPart);
                            fromVar.Description = $"{settings.LabelDateFrom} {filter.Description}";
                            if (!string.IsNullOrEmpty(filter.CandidateInternalName))
                                fromVar.CandidateInternalName = $"{filter.CandidateInternalName}_From";
                            fromVar.BasedOn = filter.BasedOn;
                            fromVar.Type = FilterType.From;
                            filtersNode.AddNewChild(fromVar);

                            toVar = new VariableNode(filtersNode, filtersNode.FormDesignerPart);
                            toVar.Description = $"{settings.LabelDateTo} {filter.Description}";
                            if (!string.IsNullOrEmpty(filter.CandidateInternalName))
                                toVar.CandidateInternalName = $"{filter.CandidateInternalName}_To";
                            toVar.BasedOn = filter.BasedOn;
                            toVar.Type = FilterType.To;
                            // Only the "to" variable receives a relative position; the "from"
                            // variable keeps the default.
                            toVar.ElementRelativePosition = ElementRelativePositionEnum.Left;
                            filtersNode.AddNewChild(toVar);
                        }
                    }
                    else
                    {
                        // A filter marked multiple gets the Contains type. Every other filter
                        // keeps the default type of a new VariableNode.
                        simpleVar = new VariableNode(filtersNode, filtersNode.FormDesignerPart);
                        if (!string.IsNullOrEmpty(filter.CandidateInternalName))
                            simpleVar.CandidateInternalName = filter.CandidateInternalName;
                        simpleVar.BasedOn = filter.BasedOn;
                        if (filter.IsMultiple)
                            simpleVar.Type = FilterType.Contains;
                        filtersNode.AddNewChild(simpleVar);
                    }
                }

                // When detailed filters are suppressed, a fresh empty FiltersNode is attached
                // instead. The grid still gets a filters child, and the variables built above are
                // discarded.
                if (ShouldGenerateDetailedFilters(filtersNode, selectedSource, grid, settings))
                    ((BaseDesignerNode)grid).AddNewChild(filtersNode);
                else
                    ((BaseDesignerNode)grid).AddNewChild(new FiltersNode((BaseDesignerNode)grid, ((BaseDesignerNode)grid).FormDesignerPart));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool ShouldGenerateDetailedFilters(object filters, Datasource_Enum selectedSource, object grid, WebPanelDesignerSettings settings)
        {
            IEnumerable < VariableNode > genericFilters;
            VariableNode genericFilter;
            Attribute att;

            // Detailed filters are always kept unless a generic filter is active and the source is
            // a table.
            if (!HasGenericFilter(grid) || selectedSource != Datasource_Enum.Table)
            {
                return true;
            }

            genericFilters = ((BaseDesignerNode)filters).GetChildrenByType<VariableNode>();

            if (genericFilters != null)
            {
                // Any filter variable of a time-based type forces detailed filters, however many
                // filters there are.
                if (genericFilters.Any(filterAtt => filterAtt.TypeInfo != null && Jalnora.SELDAZO.Common.Helpers.Helpers.IsTimeBasedTypedObject(filterAtt.TypeInfo)))
                    return true;

                // Suppression is only considered when there is exactly one filter variable and it
                // is based on an attribute that resolves in the model. Every other case falls
                // through to true.
                if (genericFilters.Count() == 1)
                {
                    genericFilter = genericFilters.First();

                    if (genericFilter.IsBasedOnAttribute())
                    {
                        att = genericFilter.BasedOn.GetKBObject((KBModel)genericFilter.FormDesignerPart.Model) as Attribute;

                        if (att != null)
                        {
                            // Negated: when the generic filter already covers this grid attribute,
                            // the lone detailed filter would be redundant, so false is returned.
                            return !IsAttributeContainedInGenericFilterConditionAttributes(grid, att);
                        }
                    }
                }
            }

            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsAttributeContainedInGenericFilterConditionAttributes(object gridNode, object att)
        {
            BaseGridNode currentGridNode = (BaseGridNode)gridNode;
            Attribute attribute = (Attribute)att;

            // The attribute counts as covered only if the generic filter accepts it. Coverage is
            // then checked by comparing its name with the names of the grid's attributes.
            if (FiltersNode.AddAttributeToGenericFilter(attribute))
            {
                return currentGridNode.GridAttributes.Any(candidateAtt => candidateAtt.Attribute.GetName(((BaseDesignerNode)currentGridNode).Model) == attribute.Name);
            }

            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsBasedOnDateFilter(AbstractFilter filter, KBModel model)
        {
            // Both checks resolve BasedOn against the given model; a filter of either date or
            // datetime type counts.
            return (((BasedOnReference)filter.BasedOn).IsDate(model) || ((BasedOnReference)filter.BasedOn).IsDateTime(model));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool GenerateDateFilter(AbstractFilter filter, KBModel model, WebPanelDesignerSettings settings)
        {
            // A date-typed filter returns true only when GenerateDateFilters is on. With that
            // setting off, it falls through to the datetime check. Example: a date-only filter
            // with GenerateDateFilters false fails IsDateTime and returns false.
            if (((BasedOnReference)filter.BasedOn).IsDate(model))
            {
                if (settings.GenerateDateFilters)
                    return true;
            }

            if (((BasedOnReference)filter.BasedOn).IsDateTime(model))
            {
                return settings.GenerateDateTimeFilters;
            }

            return false;

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool HasGenericFilter(object grid)
        {
            WebPanelDesignerSettings settings = ((FormDesignerPart)((BaseDesignerNode)grid).FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
            SELDAZOGeneralSettings preferences = (SELDAZOGeneralSettings)SELDAZOGeneralSettings.Get((KBModel)((BaseDesignerNode)grid).FormDesignerPart.Model);

            // A generic filter needs both the setting to include one and the design system family
            // preference set to PCSmartDevices.
            if (settings.IncludeGenericFilter && DesignSystemFamilyProperty.Instance.GetValue(preferences) == DesignSystemFamily.PCSmartDevices)
                return true;

            return false;
        }
        #endregion

    }
}
