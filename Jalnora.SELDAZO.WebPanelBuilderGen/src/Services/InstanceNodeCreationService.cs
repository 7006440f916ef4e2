/*
 * Builds the node tree of a web panel designer from a chosen knowledge base object: grids,
 * attribute groups, filters, orders and the SDT used for multiple selection. Public entry points
 * take a parent designer node and attach new children to it through AddNewChild, so generated
 * nodes hang beneath that parent in the order they are created. Grid generation from an inferred
 * structure runs GenerateGridNode, then UpdateFilters, then UpdateOrders, and all three read one
 * shared IStructureInference. The transaction path runs GenerateGrid, AddTransactionAttributes,
 * AddGridFilters and AddGridOrders instead. SDT and transaction structures are walked recursively,
 * turning collection levels into grids and plain levels into attribute nodes; the class keeps no
 * state besides one fixed list of blocked filter types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Common.Helpers.Structure;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Resources;
using LanviRa.Utils;
using Messages = LanviRa.Resources.Messages;
using BasedOnReference = Jalnora.SELDAZO.Common.Types.BasedOnReference;
using PropertiesDefinition = LanviRa.Utils.PropertiesDefinition;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Services
{
    /// <summary>
    /// Methods read designer settings and the model through the FormDesignerPart of the nodes
    /// passed to them, so a node must already belong to a designer part before it is used as a
    /// parent here.
    /// </summary>
    public static class InstanceNodeCreationService
    {

        /// <summary>
        /// Data Providers, DataTypeProperties.DataTypeClass.DateTime and 'Integer Date/Time'
        /// </summary>
        private static readonly eDBType[] _daFilterTypeBlockList = {
                                                        eDBType.DATA_PROVIDER, eDBType.DATETIME, eDBType.STYPE_INTDATETIMEWITHMS, eDBType.STYPE_INTDATETIMEWITHNOMS
                                                    };

        public static void GenerateGridStructure(BaseDesignerNode node, Datasource_Enum selectedSource, KBObject selectedKBObj, GridFieldsType fieldsType,
                                                  GridRenderEnum gridRenderEnum, DynamicLayoutDefinition layoutDefinition)
        {
            // The inference is created once and passed to grid, filter and order generation, so
            // all three work from the same candidate structure.
            IStructureInference structureInfererer = ObjectStructureHelper.GetStructureInference(selectedKBObj, selectedSource);

            // The grid is attached to node and gets its columns, section or layout content first;
            // filters and then orders are added after it as further children of the grid, so the
            // grid's child order is content, filters, orders.
            var grid = GenerateGridNode(node, selectedSource, selectedKBObj, gridRenderEnum, fieldsType, layoutDefinition, structureInfererer);

            UpdateFilters(structureInfererer, selectedSource, grid);
            UpdateOrders(structureInfererer, grid);
        }

        /// <summary>
        /// Turns each candidate order into a child of a new orders node. An order with several
        /// attributes becomes an OrderNode with one OrderAttributeNode per attribute, an order with
        /// one attribute becomes a SimpleOrderNode, and an order with no attributes is skipped.
        /// When there are no candidates, or the list is null, the grid gets no orders node at all.
        /// </summary>
        internal static void UpdateOrders(IStructureInference structureInfererer, BaseGridNode grid)
        {
            var orders = structureInfererer.GetCandidateOrders();

            if (orders != null && orders.Count > 0)
            {
                // The orders node is filled first and attached to the grid only after the loop has
                // run.
                var ordersNode = new OrdersNode(grid, grid.FormDesignerPart);

                foreach (var order in orders)
                {
                    if (order.Attributes.Count > 1)
                    {
                        var orderNode = new OrderNode(ordersNode, ordersNode.FormDesignerPart);
                        ordersNode.AddNewChild(orderNode);
                        foreach (var att in order.Attributes)
                        {
                            // Ascending is set to true for every attribute here, whatever the
                            // candidate order carries.
                            var attNode = new OrderAttributeNode(orderNode, orderNode.FormDesignerPart)
                                              {
                                                  Attribute = new KBObjectReference(att.Attribute.EntityKey),
                                                  Description = att.Description,
                                                  Ascending = true
                                              };
                            orderNode.AddNewChild(attNode);
                        }
                    }
                    else if (order.Attributes.Count == 1)
                    {
                        var simpleOrderNode = new SimpleOrderNode(ordersNode, ordersNode.FormDesignerPart);
                        {
                            // A simple order holds only the attribute reference, taken from the
                            // first and only attribute, with no description or direction set.
                            simpleOrderNode.Attribute = new KBObjectReference(order.Attributes.First().Attribute.EntityKey);
                        }
                        ordersNode.AddNewChild(simpleOrderNode);
                    }
                }
                grid.AddNewChild(ordersNode);
            }
        }

        internal static bool HasGenericFilter(BaseGridNode grid)
        {
            // Designer settings come from the form's own part, while the general settings are read
            // for the whole model.
            var webformSettings = grid.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            SELDAZOGeneralSettings generalSettings = SELDAZOGeneralSettings.Get(grid.FormDesignerPart.Model);

            // True only when the designer asks for a generic filter and the design system family
            // is SmoothUX; either condition alone returns false.
            if (webformSettings.IncludeGenericFilter && PropertiesDefinition.DesignSystemFamilyProperty.Instance.GetValue(generalSettings) == PropertiesDefinition.DesignSystemFamily.SmoothUX)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns false in one case only: a generic filter is active, the source is Base, no
        /// filter variable is time based, there is exactly one filter variable, it resolves to an
        /// Attribute in the model, and that attribute is already a generic filter condition
        /// attribute. Every other path returns true.
        /// </summary>
        internal static bool ShouldGenerateDetailedFilters(FiltersNode filters, Datasource_Enum selectedSource, BaseGridNode grid)
        {
            if (HasGenericFilter(grid) && (selectedSource == Datasource_Enum.Base))
            {
                var variablesChild = filters.GetChildrenByType<VariableNode>();
                if (variablesChild != null)
                {
                    // One time-based variable is enough to keep the detailed filters, before the
                    // single-variable check is reached.
                    if (variablesChild.Any(filterAtt => filterAtt.TypeInfo.IsTimeBasedTypedObject()))
                    {
                        return true;
                    }
                    if (variablesChild.Count() == 1)
                    {
                        VariableNode firstFilterAtt = variablesChild.First();
                        // The lone variable must be based on an attribute that resolves in the
                        // model; if it does not, the method falls through to true.
                        if (firstFilterAtt.IsBasedOnAttribute() && firstFilterAtt.BasedOn.GetKBObject(firstFilterAtt.FormDesignerPart.Model) != null)
                        {
                            if (firstFilterAtt.BasedOn.GetKBObject(firstFilterAtt.FormDesignerPart.Model) is Artech.Genexus.Common.Objects.Attribute)
                            {
                                var att = firstFilterAtt.BasedOn.GetKBObject(firstFilterAtt.FormDesignerPart.Model) as Artech.Genexus.Common.Objects.Attribute;

                                // False means the single attribute filter is already covered by
                                // the generic filter, so UpdateFilters attaches an empty filters
                                // node in place of the filled one.
                                return !IsAttributeContainedInGenericFilterConditionAttributes(grid, att);
                            }
                        }
                    }
                }
            }

            return true;
        }
        
        internal static bool IsAttributeContainedInGenericFilterConditionAttributes(BaseGridNode gridNode, Artech.Genexus.Common.Objects.Attribute att)
        {
            // Both parts must hold: FiltersNode.AddAttributeToGenericFilter accepts the attribute,
            // and the grid lists an attribute with the same name, where grid attribute names are
            // resolved through the grid's model.
            return FiltersNode.AddAttributeToGenericFilter(att) && gridNode.GridAttributes.Any(candidateAtt => candidateAtt.Attribute.GetName(gridNode.Model) == att.Name);
        }

        internal static bool IsBasedOnDateFilter(AbstractFilter filter, KBModel model)
        {
            // Date and date-time both count here whatever the settings say; GenerateDateFilter is
            // where the settings are applied.
            return (filter.BasedOn.IsDate(model) || filter.BasedOn.IsDateTime(model));
        }

        internal static bool GenerateDateFilter(AbstractFilter filter, KBModel model, WebPanelDesignerSettings settings)
        {
            // Each kind has its own switch: a date filter needs GenerateDateFilters and a
            // date-time filter needs GenerateDateTimeFilters, so turning one off does not affect
            // the other.
            return (filter.BasedOn.IsDate(model) && settings.GenerateDateFilters) || (filter.BasedOn.IsDateTime(model) && settings.GenerateDateTimeFilters);
        }

        /// <summary>
        /// Builds one filters node from the candidate filters. With a Base source, a date or
        /// date-time candidate becomes one DateInterval variable, a From and To pair, or nothing
        /// when its generate setting is off; every other candidate becomes one variable, typed
        /// Multiple when the candidate is multiple. The filled node is attached only when
        /// ShouldGenerateDetailedFilters agrees, otherwise an empty filters node takes its place;
        /// with no candidates nothing is attached.
        /// </summary>
        internal static void UpdateFilters(IStructureInference structureInfererer, Datasource_Enum selectedSource, BaseGridNode grid)
        {
            WebPanelDesignerSettings settings = grid.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            var useDateRanges = settings.UseDateRangeFiltersInGridGeneration;

            KBModel model = grid.FormDesignerPart.Model;
            var filters = structureInfererer.GetCandidateFilters();
            if (filters != null && filters.Count > 0)
            {
                var filtersNode = new FiltersNode(grid, grid.FormDesignerPart);

                foreach (var filter in filters)
                {
                    // Date handling applies only to Base sources; for any other source date
                    // candidates go through the plain branch below as single variables.
                    if (selectedSource == Datasource_Enum.Base && IsBasedOnDateFilter(filter, model))
                    {
                        if (GenerateDateFilter(filter, model, settings))
                        {
                            // A single interval variable needs both the range setting and a
                            // SmoothUX root form; when either is missing two separate variables
                            // are created.
                            if (useDateRanges && (grid.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX())
                            {
                                var filterNode = new VariableNode(filtersNode, filtersNode.FormDesignerPart);

                                if (!string.IsNullOrEmpty(filter.CandidateInternalName))
                                {
                                    filterNode.CandidateInternalName = filter.CandidateInternalName;
                                }
                                filterNode.BasedOn = filter.BasedOn;
                                filterNode.Type = FilterType.DateInterval;
                                filtersNode.AddNewChild(filterNode);
                            }
                            else
                            {
                                // For example, if LabelDateFrom were "From" and the description
                                // "Order Date", this variable is labelled "From Order Date"; with
                                // a candidate name "OrderDate" its internal name becomes
                                // "OrderDate_From".
                                var filterNodeStart = new VariableNode(filtersNode, filtersNode.FormDesignerPart)
                                {
                                    Description = settings.LabelDateFrom + " " + filter.Description,
                                    BasedOn = filter.BasedOn,
                                    Type = FilterType.Normal,
                                };
                                if (!string.IsNullOrEmpty(filter.CandidateInternalName))
                                {
                                    // The suffixes keep the two internal names of the pair apart;
                                    // with no candidate name, neither variable gets one here.
                                    filterNodeStart.CandidateInternalName = filter.CandidateInternalName + "_From";
                                }

                                filtersNode.AddNewChild(filterNodeStart);

                                var filterNodeEnd = new VariableNode(filtersNode, filtersNode.FormDesignerPart)
                                {
                                    Description = settings.LabelDateTo + " " + filter.Description,
                                    BasedOn = filter.BasedOn,
                                    Type = FilterType.Normal,
                                };

                                if (!string.IsNullOrEmpty(filter.CandidateInternalName))
                                {
                                    filterNodeEnd.CandidateInternalName = filter.CandidateInternalName + "_To";
                                }

                                // Only the To variable starts a new column, while the From
                                // variable keeps the default position.
                                filterNodeEnd.ElementRelativePosition = ElementRelativePositionEnum.InitiateColumn;

                                filtersNode.AddNewChild(filterNodeEnd);
                            }
                        }
                    }
                    else
                    {
                        var filterNode = new VariableNode(filtersNode, filtersNode.FormDesignerPart);

                        if (!string.IsNullOrEmpty(filter.CandidateInternalName))
                        {
                            filterNode.CandidateInternalName = filter.CandidateInternalName;
                        }

                        filterNode.BasedOn = filter.BasedOn;
                        // A candidate that is not multiple keeps whatever type a new VariableNode
                        // has by default.
                        if (filter.IsMultiple)
                        {
                            filterNode.Type = FilterType.Multiple;
                        }
                        filtersNode.AddNewChild(filterNode);
                    }  
                }

                // The check runs on the filled node, since it inspects the VariableNode children
                // just added.
                if (ShouldGenerateDetailedFilters(filtersNode, selectedSource, grid))
                {
                    grid.AddNewChild(filtersNode);
                }
                else
                {
                    var noDetailedFiltersNode = new FiltersNode(grid, grid.FormDesignerPart);
                    grid.AddNewChild(noDetailedFiltersNode);
                }
            }
        }

        /// <summary>
        /// Creates the grid kind chosen by gridRenderEnum, named from the inference, attaches it to
        /// node and sets its base object, then adds its content: columns for Grid and a section for
        /// FreeStyleGrid, both filled from the candidate attributes, or a layout content for
        /// DynamicLayout. Any other render value adds nothing and returns null.
        /// </summary>
        private static BaseGridNode GenerateGridNode(BaseDesignerNode node, Datasource_Enum selectedSource, KBObject selectedKBObj, GridRenderEnum gridRenderEnum, GridFieldsType fieldsType, DynamicLayoutDefinition layoutDefinition, IStructureInference structureInfererer)
        {
            BaseGridNode result = null;
            switch (gridRenderEnum)
            {
                case GridRenderEnum.Grid:
                    result = new GridNode(node, node.FormDesignerPart)
                    {
                        CandidateInternalName = structureInfererer.GetCandidateInternalName()
                    };
                    node.AddNewChild(result);
                    // The grid is attached to node before its base object and content are set, in
                    // all three cases.
                    SetBaseObject(selectedSource, selectedKBObj, result);

                    var gridColumnsNode = new GridColumnsNode(result, result.FormDesignerPart);
                    result.AddNewChild(gridColumnsNode);
                    // Columns are inferred from the candidate attributes, as attributes or
                    // variables depending on fieldsType.
                    gridColumnsNode.InferGridContentFromAttributes(structureInfererer.GetCandidateAttributes(), fieldsType);
                    break;
                case GridRenderEnum.FreeStyleGrid:
                    result = new FreeStyleGridNode(node, node.FormDesignerPart)
                    {
                        CandidateInternalName = structureInfererer.GetCandidateInternalName()
                    };
                    node.AddNewChild(result);
                    SetBaseObject(selectedSource, selectedKBObj, result);

                    var section = new FreeStyleSectionNode(result, result.FormDesignerPart);
                    result.AddNewChild(section);
                    section.InferGridContentFromAttributes(structureInfererer.GetCandidateAttributes(), fieldsType);
                    break;

                case GridRenderEnum.DynamicLayout:
                    result = new LayoutGridNode(node, node.FormDesignerPart)
                    {
                        CandidateInternalName = structureInfererer.GetCandidateInternalName()
                    };
                    node.AddNewChild(result);
                    SetBaseObject(selectedSource, selectedKBObj, result);
                    var content = new LayoutContentNode(result, result.FormDesignerPart);
                    result.AddNewChild(content);
                    // A DynamicLayout grid ignores the candidate attributes; fieldsType only
                    // selects the layout's default source, and both properties are assigned before
                    // OnDynamicLayoutChanged is raised.
                    content.DefaultSource = fieldsType == GridFieldsType.Attribute ? DynamicLayoutVariableSourceEnum.Attribute : DynamicLayoutVariableSourceEnum.Variable;
                    content.DynamicLayout = layoutDefinition.DynamicLayoutObject;
                    content.OnDynamicLayoutChanged();
                    break;
            }
            return result;
        }

        /// <summary>
        /// Stores the selected object in the reference matching the source: BaseTrn for Base,
        /// DataProvider for DataProvider, and SdtOrBC for both SDT and BusinessComponent. A source
        /// not listed leaves all three references unset.
        /// </summary>
        private static void SetBaseObject(Datasource_Enum selectedSource, KBObject selectedKBObj, BaseGridNode result)
        {
            switch (selectedSource)
            {
                case Datasource_Enum.Base:
                    result.BaseTrn = new KBObjectReference(selectedKBObj);
                    break;
                case Datasource_Enum.DataProvider:
                    result.DataProvider = new KBObjectReference(selectedKBObj);
                    break;
                case Datasource_Enum.SDT:
                case Datasource_Enum.BusinessComponent:
                    result.SdtOrBC = new KBObjectReference(selectedKBObj);
                    break;
            }
        }

        /// <summary>
        /// Adds either an AttributesNode filled from the candidate attributes or a
        /// LayoutContentNode driven by the dynamic layout, and returns that new node to the caller.
        /// A null selectedKBObj skips inference, so InferAttributesContentFromAttributes then
        /// receives null.
        /// </summary>
        public static BaseDesignerNode GenerateAttributesStructure(BaseDesignerNode node, Datasource_Enum selectedSource, KBObject selectedKBObj, GridFieldsType fieldsType, bool useAttributesNode, DynamicLayoutDefinition layoutDefinition)
        {
            BaseDesignerNode result;
            IStructureInference structureInfererer = selectedKBObj != null ? ObjectStructureHelper.GetStructureInference(selectedKBObj, selectedSource) : null;
            if (useAttributesNode)
            {
                var atts = new AttributesNode(node, node.FormDesignerPart);
                result = atts;
                node.AddNewChild(atts);
                // Only SDT and BusinessComponent sources give the attributes node a base; Base and
                // DataProvider sources rely on the inferred attributes alone.
                if (selectedSource == Datasource_Enum.SDT || selectedSource == Datasource_Enum.BusinessComponent)
                {
                    atts.BasedOnSDT = new KBObjectReference(selectedKBObj);
                }
                atts.InferAttributesContentFromAttributes(structureInfererer != null ? structureInfererer.GetCandidateAttributes() : null, fieldsType);
            }
            else
            {
                var layout = new LayoutContentNode(node, node.FormDesignerPart);
                result = layout;
                node.AddNewChild(layout);

                // Unlike the attributes branch, the layout keeps a reference for every listed
                // source kind, in BaseTrn, DataProvider or BasedOnSDT.
                switch (selectedSource)
                {
                    case Datasource_Enum.Base:
                        layout.BaseTrn = new KBObjectReference(selectedKBObj);
                        break;
                    case Datasource_Enum.DataProvider:
                        layout.DataProvider = new KBObjectReference(selectedKBObj);
                        break;
                    case Datasource_Enum.SDT:
                    case Datasource_Enum.BusinessComponent:
                        layout.BasedOnSDT = new KBObjectReference(selectedKBObj);
                        break;
                }

                // Both the layout object and the default source are set before
                // OnDynamicLayoutChanged is raised; this order is the reverse of the grid case,
                // but both finish before the change handler runs.
                layout.DynamicLayout = layoutDefinition.DynamicLayoutObject;
                layout.DefaultSource = fieldsType == GridFieldsType.Attribute ? DynamicLayoutVariableSourceEnum.Attribute : DynamicLayoutVariableSourceEnum.Variable;
                layout.OnDynamicLayoutChanged();

            }
            return result;
        }

        public static void GenerateAttributes(BaseDesignerNode node, KBObject selectedKBObj, bool attAsVar)
        {
            // The direct cast throws InvalidCastException for an object that is not a Transaction;
            // only the root level's attributes are added, under one new AttributesNode.
            var trn = (Transaction)selectedKBObj;
            var attsNode = new AttributesNode(node, node.FormDesignerPart);
            node.AddNewChild(attsNode);

            // Create all atts
            AddTransactionAttributes(attsNode, trn.Structure.Root, attAsVar);
        }

        /// <summary>
        /// Adds one node per attribute of the level, deciding for each whether it is visible,
        /// whether it shows on extra small screens and whether runtime column selection is allowed.
        /// An attribute is hidden when the attribute CalculateRelations maps it to is also in the
        /// level, or when it is a non-key foreign key whose related level's description attribute,
        /// or a subtype of it, is among the inferred attributes. Nested levels are not visited.
        /// </summary>
        private static void AddTransactionAttributes(BaseDesignerNode parent, TransactionLevel trnlevel, bool attAsVar)
        {
            // The result maps some attributes to another attribute; it may be null, which the loop
            // checks before each lookup.
            var atts = DefaultFormHelper.CalculateRelations(trnlevel);

            // Stays true until the first visible attribute has been processed and drives both
            // per-attribute flags below.
            bool showInExtraSmall = true;
            // When the level has a description attribute, extra small display is switched off for
            // all attributes and column selection depends only on whether the attribute is that
            // description attribute.
            bool containsDescAtt = trnlevel.Attributes.Any(att => att.IsDescriptionAttribute);
            foreach (TransactionAttribute trnAtt in trnlevel.Attributes)
            {
                bool visible = true;
                if (atts != null && atts.ContainsKey(trnAtt))
                {
                    var foreignKeyAtt = atts[trnAtt];
                    if (trnlevel.ContainsAttribute(foreignKeyAtt, false))
                    {
                        visible = false;
                    }
                }

                // The second hiding rule covers foreign keys only, and skips primary key and
                // description attributes.
                if (trnlevel.ForeignKeyAttributes != null && trnlevel.ForeignKeyAttributes.Contains(trnAtt) && trnlevel.PrimaryKey != null &&
                    !trnlevel.PrimaryKey.Contains(trnAtt) && !trnAtt.IsDescriptionAttribute)
                {
                    // Also, if the attribute is a foreign key related to a description attribute from a common related transaction (2-way table)
                    if (trnAtt.ForeignKeyTo != null && trnAtt.ForeignKeyTo.RelatedLevel != null && 
                        trnAtt.ForeignKeyTo.RelatedLevel.DescriptionAttribute != null)
                    {
                        if (trnlevel.InferredAttributes != null && ContainsAttribute(trnlevel.InferredAttributes, trnAtt.ForeignKeyTo.RelatedLevel.DescriptionAttribute.Attribute))
                        {
                            visible = false;
                        }
                    }
                }

                // Example with no description attribute and attributes A hidden, B visible, C
                // visible: A gets false since it is hidden, B gets true as the first visible one,
                // and C gets false because the flag has dropped by then.
                var showInSmallForTransactionAttribute = !containsDescAtt && showInExtraSmall && visible;
                // With a description attribute, only that attribute loses column selection.
                // Without one, the value is the negation of the flag, so in the A, B, C example A
                // and B get false and C gets true.
                var allowRuntimeColumnSelectionForTransactionAttribute = !(containsDescAtt ? trnAtt.IsDescriptionAttribute : showInExtraSmall);
                AddTransactionAttribute(parent, trnAtt, visible, attAsVar, showInSmallForTransactionAttribute, allowRuntimeColumnSelectionForTransactionAttribute);
                // The flag survives only hidden attributes, so it turns false right after the
                // first visible one.
                showInExtraSmall = !visible && showInExtraSmall;
            }
        }

        /// <summary>
        /// True when any entry holds the attribute itself or a subtype of it; an empty list returns
        /// false.
        /// </summary>
        private static bool ContainsAttribute(IList<TransactionAttribute> iList, Artech.Genexus.Common.Objects.Attribute att)
        {
            foreach (TransactionAttribute trnAtt in iList)
            {
                if (trnAtt.Attribute == att || trnAtt.Attribute.IsSubtypeOf(att))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Adds one child for the attribute: a VariableNode based on its key when attAsVar is set,
        /// otherwise an AttributeNode referencing it. Both branches mark key attributes as
        /// SelectedKey, and ShowInExtraSmall is only ever assigned true here, never false.
        /// </summary>
        private static void AddTransactionAttribute(BaseDesignerNode parentNode, TransactionAttribute tAtt, bool visible, bool attAsVar, bool showInExtraSmall, bool allowRuntimeColumnSelection)
        {
            if (attAsVar)
            {
                var varNode = new VariableNode(parentNode, parentNode.FormDesignerPart)
                {
                    BasedOn = new BasedOnReference(tAtt.Attribute.Key),
                    Visible = visible,
                    AllowRuntimeColumnSelection = allowRuntimeColumnSelection
                };
                if (tAtt.IsKey)
                {
                    varNode.SelectedKey = true;
                }
                if (showInExtraSmall)
                {
                    varNode.ShowInExtraSmall = showInExtraSmall;
                }
                parentNode.AddNewChild(varNode);
            }
            else
            {
                var newAttributeNode = new AttributeNode(parentNode, parentNode.FormDesignerPart)
                {
                    Attribute = new KBObjectReference(tAtt.Attribute),
                    Visible = visible,
                    AllowRuntimeColumnSelection = allowRuntimeColumnSelection
                };

                if (tAtt.IsKey)
                {
                    newAttributeNode.SelectedKey = true;
                }

                if (showInExtraSmall)
                {
                    newAttributeNode.ShowInExtraSmall = showInExtraSmall;
                }

                parentNode.AddNewChild(newAttributeNode);
            }
        }

        internal static void GenerateGrid(BaseDesignerNode node, KBObject selectedKBObj, bool attAsVar)
        {
            // The direct cast throws InvalidCastException for an object that is not a Transaction.
            // The grid is named "Grid" plus the transaction name, so a transaction named Customer
            // gives "GridCustomer", and its children are added as columns, then filters, then
            // orders.
            var trn = (Transaction)selectedKBObj;
            var grid = new GridNode(node, node.FormDesignerPart)
            {
                CandidateInternalName = string.Format("Grid{0}", trn.Name),
                BaseTrn = new KBObjectReference(trn)
            };
            node.AddNewChild(grid);

            // Create columns
            var columnsNode = new GridColumnsNode(grid, grid.FormDesignerPart);
            grid.AddNewChild(columnsNode);

            // Create all atts
            AddTransactionAttributes(columnsNode, trn.Structure.Root, attAsVar);

            // Add filters
            AddGridFilters(grid, trn);

            // Add default order
            AddGridOrders(grid, trn);
        }

        /// <summary>
        /// Fills an orders node, attached to the grid before filling, from the root level: primary
        /// key orders, then a description attribute order, then one order per user-defined index of
        /// the level's table.
        /// </summary>
        private static void AddGridOrders(BaseGridNode gridNode, Transaction trn)
        {
            TransactionLevel level = trn.Structure.Root;
            var orders = new OrdersNode(gridNode, gridNode.FormDesignerPart);
            gridNode.AddNewChild(orders);

            // A composite key does not make one composite order; a key of CountryId and CityId
            // gives two OrderNodes, each holding one ascending attribute.
            if (level.PrimaryKey.Count > 1)
            {
                // Add an order for each primary key attribute
                foreach (TransactionAttribute att in level.PrimaryKey)
                {
                    // Attributes of type LONGVARCHAR or BLOB, or of class Counter or Autonumber,
                    // get no key order; the single key case below makes no such check.
                    if (att.Attribute.Type != eDBType.LONGVARCHAR && att.Attribute.Type != eDBType.BLOB &&
                        att.Attribute.Class != AttributeClass.Counter && att.Attribute.Class != AttributeClass.Autonumber)
                    {
                        var orderNode = new OrderNode(orders, gridNode.FormDesignerPart);
                        orders.AddNewChild(orderNode);

                        AddOrderAttribute(orderNode, att, true);
                    }
                }
            }
            else if (level.PrimaryKey.Count == 1)
            {
                // Add an order for the primary key attribute
                var order = new SimpleOrderNode(orders, orders.FormDesignerPart)
                {
                    Attribute = new KBObjectReference(level.PrimaryKey.First().Attribute.Key)
                };
                orders.AddNewChild(order);
            }

            // The description attribute gets its own simple order when it passes the same type and
            // class check and is not part of the root primary key.
            if (level.DescriptionAttribute !=  null && 
                level.DescriptionAttribute.Attribute.Type != eDBType.LONGVARCHAR && 
                level.DescriptionAttribute.Attribute.Type != eDBType.BLOB && 
                level.DescriptionAttribute.Attribute.Class != AttributeClass.Counter && 
                level.DescriptionAttribute.Attribute.Class != AttributeClass.Autonumber &&
                !trn.Structure.Root.PrimaryKey.Contains(level.DescriptionAttribute))
            {
                var order = new SimpleOrderNode(orders, orders.FormDesignerPart)
                {
                    Attribute = new KBObjectReference(level.DescriptionAttribute.Key)
                };
                orders.AddNewChild(order);
            }

            // Only indexes whose source is Defined add orders; a multi-member index keeps each
            // member's direction.
            foreach (TableIndex tableIndex in level.AssociatedTable.TableIndexes.Indexes)
            {
                if (tableIndex.Index.Source == IndexSource.Defined)
                {
                    if (tableIndex.Index.IndexStructure.Members.Count > 1)
                    {
                        var order = new OrderNode(orders, gridNode.FormDesignerPart);
                        orders.AddNewChild(order);
                        foreach (IndexMember member in tableIndex.Index.IndexStructure.Members)
                        {
                            // Index members not found among the level's attributes are skipped.
                            TransactionAttribute att = GetTransactionAttribute(member.Attribute, level);
                            if (att != null)
                                AddOrderAttribute(order, att, member.Order == IndexOrder.Ascending ? true : false);
                        }
                    }
                    else if (tableIndex.Index.IndexStructure.Members.Count == 1)
                    {
                        // A single-member index uses the member's attribute key directly and
                        // ignores its direction.
                        var order = new SimpleOrderNode(orders, orders.FormDesignerPart)
                        {
                            Attribute = new KBObjectReference(tableIndex.Index.IndexStructure.Members.First().AttributeKey)
                        };
                        orders.AddNewChild(order);
                    }
                }
            }
        }

        private static void AddOrderAttribute(OrderNode orderNode, TransactionAttribute att, bool ascending)
        {
            // The description comes from DynamicDescriptionResolver for the attribute within its
            // own transaction.
            var attNode = new OrderAttributeNode(orderNode, orderNode.FormDesignerPart)
                              {
                                  Attribute = new KBObjectReference(att.Attribute),
                                  Description = DynamicDescriptionResolver.GetDescriptionValue(att.Transaction, att.Attribute, true),
                                  Ascending = ascending,
                              };
            orderNode.AddNewChild(attNode);
        }

        /// <summary>
        /// Linear search of the level's attributes by key; returns null when the level does not
        /// hold the attribute.
        /// </summary>
        private static TransactionAttribute GetTransactionAttribute(Artech.Genexus.Common.Objects.Attribute att, TransactionLevel level)
        {
            foreach (TransactionAttribute trnAtt in level.Attributes)
            {
                if (trnAtt.Attribute.Key == att.Key)
                {
                    return trnAtt;
                }
            }
            return null;
        }

        /// <summary>
        /// Fills a filters node, attached to the grid before filling, from the root level: a filter
        /// on the description attribute unless its type is blocked, date filters for date and
        /// date-time attributes when the settings allow them, and filters on attributes that are
        /// the description attribute of a level reached through a foreign key.
        /// </summary>
        private static void AddGridFilters(BaseGridNode gridNode, Transaction trn)
        {
            TransactionLevel level = trn.Structure.Root;
            var filters = new FiltersNode(gridNode, gridNode.FormDesignerPart);
            gridNode.AddNewChild(filters);

            if (level.DescriptionAttribute != null && !_daFilterTypeBlockList.Contains(level.DescriptionAttribute.Attribute.Type))
            {
                AddFilterAttribute(filters, level.DescriptionAttribute, DescriptionHelpers.GetAttributeDescription(level.DescriptionAttribute, AttributeTitle.TitleAttribute), ElementRelativePositionEnum.Default);
            }
            
            var settings = gridNode.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            var useDateRanges = settings.UseDateRangeFiltersInGridGeneration;

            foreach (TransactionAttribute att in level.Attributes)
            {
                // Any attribute that is not a date or date-time with its setting switched on,
                // including a date whose setting is off, falls through to the foreign key check
                // below.
                if ((att.Attribute.Type == eDBType.DATE && settings.GenerateDateFilters) ||
                    (att.Attribute.Type == eDBType.DATETIME && settings.GenerateDateTimeFilters))
                {
                    // Without range support, two variables labelled with the LabelDateFrom and
                    // LabelDateTo settings and the resolved description are created, the second
                    // one starting a new column.
                    if (!useDateRanges || !(gridNode.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX())
                    {
                        AddFilterAttribute(filters, att, string.Format("{0} {1}", settings.LabelDateFrom, DynamicDescriptionResolver.GetDescriptionValue(att.Transaction, att.Attribute, true)), ElementRelativePositionEnum.Default);
                        AddFilterAttribute(filters, att, string.Format("{0} {1}", settings.LabelDateTo, DynamicDescriptionResolver.GetDescriptionValue(att.Transaction, att.Attribute, true)), ElementRelativePositionEnum.InitiateColumn);
                    }
                    else
                    {
                        // The interval variable's internal name is the attribute name plus
                        // "_Filter", so OrderDate becomes "OrderDate_Filter".
                        var filter = new VariableNode(filters, filters.FormDesignerPart)
                        {
                            Description = att.Attribute.ContextualTitleProperty,
                            CandidateInternalName = att.Attribute.Name + "_Filter",
                            BasedOn = new BasedOnReference(att.Attribute.Key),
                            Type = FilterType.DateInterval
                        };

                        filters.AddNewChild(filter);
                    }
                }
                else
                {
                    // The attribute gets a filter once per foreign key whose related level's
                    // description attribute is this attribute or one of its supertypes.
                    foreach (TransactionAttribute multiAtt in level.ForeignKeyAttributes)
                    {
                        if (multiAtt.ForeignKeyTo != null && multiAtt.ForeignKeyTo.RelatedLevel != null && multiAtt.ForeignKeyTo.RelatedLevel.DescriptionAttribute != null)
                        {
                            if (att.Attribute == multiAtt.ForeignKeyTo.RelatedLevel.DescriptionAttribute.Attribute || att.Attribute.IsSubtypeOf(multiAtt.ForeignKeyTo.RelatedLevel.DescriptionAttribute.Attribute))
                            {
                                AddFilterAttribute(filters, att, DescriptionHelpers.GetAttributeDescription(att, AttributeTitle.TitleAttribute), ElementRelativePositionEnum.Default);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates a filter variable based on the attribute's key, with the given label and layout
        /// position.
        /// </summary>
        private static void AddFilterAttribute(FiltersNode filtersNode, Artech.Genexus.Common.Objects.Attribute attribute, string description, ElementRelativePositionEnum elementRelativePosition)
        {
            var filterNode = new VariableNode(filtersNode, filtersNode.FormDesignerPart)
                                 {
                                     Description = description,
                                     BasedOn = new BasedOnReference(attribute.Key),
                                     ElementRelativePosition = elementRelativePosition
                                 };
            filtersNode.AddNewChild(filterNode);
        }
        /// <summary>
        /// Overload that unwraps the transaction attribute and delegates to the attribute version.
        /// </summary>
        private static void AddFilterAttribute(FiltersNode filtersNode, TransactionAttribute transactionAttribute, string description, ElementRelativePositionEnum elementRelativePosition)
        {
            AddFilterAttribute(filtersNode, transactionAttribute.Attribute, description, elementRelativePosition);
        }

        /// <summary>
        /// Returns the depth of nested levels below an item: 0 for a leaf, 1 for a level holding
        /// only leaves, and one more for each further level, following the deepest branch. A
        /// non-leaf item that is not an SDTLevel throws WebPanelDesignerException.
        /// </summary>
        private static int GetSDTSublevelQuantity(ISDTStructureItem structure)
        {
            if (structure.IsLeafItem)
            {
                return 0;
            }
            var level = structure as SDTLevel;
            if (level != null)
            {
                int max = 0;
                foreach (ISDTStructureItem item in level.Items)
                {
                    int tmp = GetSDTSublevelQuantity(item);
                    max = tmp > max ? tmp : max;
                }
                // For Root holding Orders, which holds Lines with only leaves, Lines gives 1,
                // Orders gives 2 and Root gives 3.
                return max + 1;
            }
            throw new WebPanelDesignerException(Messages.WPDSDTNonLeafMustBeLevel);
        }

        /// <summary>
        /// Maps one SDT structure item to designer nodes. A leaf becomes an SDTVariableNode that is
        /// returned without being attached; a collection level becomes a free-style grid or a plain
        /// grid; any other level becomes an AttributesNode. Non-leaf results are attached to parent
        /// inside the call and also returned.
        /// </summary>
        private static BaseDesignerNode GetNodesForSDTStructure(ISDTStructureItem structure, BaseDesignerNode parent, string FieldSpecifierPrefix, bool isFirstLevel )
        {
            if (structure.IsLeafItem)
            {
                var sdtVarNode = new SDTVariableNode(parent, parent.FormDesignerPart)
                                     {
                                         SDT = new KBObjectReference(structure.SDT),
                                         Field = structure.Name,
                                     };
                // The candidate name joins the SDT name and the field specifier with an
                // underscore.
                sdtVarNode.CandidateInternalName = string.Format("{0}_{1}", sdtVarNode.SDT.GetName(parent.FormDesignerPart.Model), sdtVarNode.FieldSpecifier);
                return sdtVarNode;
            }

            // The field specifier is the dotted path to this level and stays null on the first
            // level; for example, under the root, level Orders gets "Orders" and its sublevel
            // Lines gets "Orders.Lines".
            string fieldSpecifier = null;
            if (!isFirstLevel)
            {
                if (!string.IsNullOrEmpty(FieldSpecifierPrefix))
                {
                    fieldSpecifier = string.Format("{0}.{1}", FieldSpecifierPrefix, structure.Name);
                }
                else
                {
                    fieldSpecifier = structure.Name;
                }
            }

            var level = structure as SDTLevel;
            if (level.IsCollection)
            {
                // A collection with further levels below it gets a free-style grid; a flat
                // collection gets a plain grid.
                if (GetSDTSublevelQuantity(structure) > 1)
                {
                    var freeStyleGrid = new FreeStyleGridNode(parent, parent.FormDesignerPart)
                    {
                        CandidateInternalName = structure.Name,
                        SdtOrBC = new KBObjectReference(structure.SDT)
                    };
                    // The first level is the SDT root, which gets no level path.
                    if (!isFirstLevel)
                    {
                        freeStyleGrid.SdtOrBcLevel = fieldSpecifier;
                    }
                    parent.AddNewChild(freeStyleGrid);
                    var section = new FreeStyleSectionNode(freeStyleGrid, freeStyleGrid.FormDesignerPart);
                    freeStyleGrid.AddNewChild(section);
                    var attributes = new AttributesNode(section, section.FormDesignerPart);
                    section.AddNewChild(attributes);
                    foreach (ISDTStructureItem item in level.Items)
                    {
                        // Leaves go into the section's attributes node, while nested levels attach
                        // themselves to the section inside the recursive call, so their return
                        // value is not added again.
                        if (item.IsLeafItem)
                        {
                            var node = GetNodesForSDTStructure(item, attributes, fieldSpecifier, false);
                            attributes.AddNewChild(node);
                        }
                        else
                        {
                            GetNodesForSDTStructure(item, section, fieldSpecifier, false);
                        }
                    }
                    return freeStyleGrid; //Free Style Grid
                }
                var grid = new GridNode(parent, parent.FormDesignerPart)
                {
                    CandidateInternalName = structure.Name,
                    SdtOrBC = new KBObjectReference(structure.SDT)
                };
                if (!isFirstLevel)
                {
                    grid.SdtOrBcLevel = fieldSpecifier;
                }
                parent.AddNewChild(grid);
                var gridColumns = new GridColumnsNode(grid, grid.FormDesignerPart);
                grid.AddNewChild(gridColumns);
                foreach (ISDTStructureItem item in level.Items)
                {
                    var node = GetNodesForSDTStructure(item, gridColumns, fieldSpecifier, false);
                    gridColumns.AddNewChild(node);
                }
                return grid; //Grid
            }
            // A level that is not a collection becomes an AttributesNode based on the SDT.
            var att = new AttributesNode(parent, parent.FormDesignerPart)
                          {
                              CandidateInternalName = structure.Name,
                              BasedOnSDT = new KBObjectReference(structure.SDT)
                          };

            if (!isFirstLevel)
            {
                att.BasedOnSDTLevel = fieldSpecifier;
            }
            parent.AddNewChild(att);
            foreach (ISDTStructureItem item in level.Items)
            {
                // Leaf nodes are returned for this loop to add, while nested levels add themselves
                // to att inside the recursive call.
                if (item.IsLeafItem)
                {
                    att.AddNewChild(GetNodesForSDTStructure(item, att, fieldSpecifier, false));
                }
                else
                {
                    GetNodesForSDTStructure(item, att, fieldSpecifier, false);
                }
            }
            return att;// Attributes
        }

        public static void GenerateFromSDT(BaseDesignerNode node, KBObject selectedKBObj)
        {
            // An SDT is walked from the root of its structure part as the first level, a
            // transaction is walked from its root level, and any other object adds nothing.
            var sdt = selectedKBObj as Artech.Genexus.Common.Objects.SDT;
            if (sdt != null)
            {
                var sdtStructure = sdt.Parts.Get<SDTStructurePart>();
                GetNodesForSDTStructure(sdtStructure.Root, node, "", true);
            }
            else
            {
                var trn = selectedKBObj as Transaction;
                if (trn != null)
                {
                    GenerateNodesForTransactionStructure(trn.Structure.Root, node);
                }
            }
        }

        /// <summary>
        /// Maps one transaction level to nodes and recurses into its sublevels. The root becomes an
        /// AttributesNode; a level with sublevels becomes a free-style grid with a section and an
        /// attributes node; a level without sublevels becomes a grid with columns. parentNode is
        /// where sublevels go and node is where attributes go.
        /// </summary>
        private static void GenerateNodesForTransactionStructure(TransactionLevel trnLevel, BaseDesignerNode parentNode)
        {
            BaseDesignerNode node;
            if (trnLevel == trnLevel.Structure.Root)
            {
                var attributes = new AttributesNode(parentNode, parentNode.FormDesignerPart)
                {
                    CandidateInternalName = trnLevel.Name,
                    BasedOnSDT = new KBObjectReference(trnLevel.Transaction)
                };
                parentNode.AddNewChild(attributes);
                parentNode = attributes;
                node = attributes;
            }
            else if (trnLevel.GetItems<TransactionLevel>().Any())
            {
                var gridNode = new FreeStyleGridNode(parentNode, parentNode.FormDesignerPart)
                {
                    CandidateInternalName = trnLevel.Name,
                    SdtOrBC = new KBObjectReference(trnLevel.Transaction)
                };
                // The level path is built upward and stops before the root, so a level Lines under
                // Orders under the root gets "Orders.Lines".
                string subTypeLevelName = trnLevel.Name;
                TransactionLevel currentLevel = trnLevel.Parent;
                while (currentLevel != trnLevel.Structure.Root)
                {
                    subTypeLevelName = currentLevel.Name + "." + subTypeLevelName;
                    currentLevel = currentLevel.Parent;
                }
                gridNode.SdtOrBcLevel = subTypeLevelName;
                parentNode.AddNewChild(gridNode);

                //Section
                var section = new FreeStyleSectionNode(gridNode, gridNode.FormDesignerPart);
                gridNode.AddNewChild(section);

                //Attributes
                var attributes = new AttributesNode(section, section.FormDesignerPart);
                section.AddNewChild(attributes);

                // Sublevels go into the section while attributes go into the attributes node, so
                // parentNode and node differ only in this case.
                parentNode = section;
                node = attributes;
            }
            else
            {
                var gridNode = new GridNode(parentNode, parentNode.FormDesignerPart)
                {
                    CandidateInternalName = trnLevel.Name,
                    SdtOrBC = new KBObjectReference(trnLevel.Transaction)
                };
                string subTypeLevelName = trnLevel.Name;
                TransactionLevel currentLevel = trnLevel.Parent;
                while (currentLevel != trnLevel.Structure.Root)
                {
                    subTypeLevelName = currentLevel.Name + "." + subTypeLevelName;
                    currentLevel = currentLevel.Parent;
                }
                gridNode.SdtOrBcLevel = subTypeLevelName;
                parentNode.AddNewChild(gridNode);

                var columns = new GridColumnsNode(gridNode, gridNode.FormDesignerPart);
                gridNode.AddNewChild(columns);

                parentNode = columns;
                node = columns;
            }
            // Sublevels recurse under parentNode; each attribute becomes an SDTVariableNode under
            // node whose field is the attribute name only.
            foreach (IStructureItem item in trnLevel.GetItems<IStructureItem>())
            {
                var subLevel = item as TransactionLevel;
                if (subLevel != null)
                {
                    GenerateNodesForTransactionStructure(subLevel, parentNode);
                    continue;
                }
                var att = item as TransactionAttribute;
                if (att != null)
                {
                    var sdtVariable = new SDTVariableNode(node, node.FormDesignerPart)
                    {
                        Field = att.Attribute.Name
                    };
                    node.AddNewChild(sdtVariable);
                }
            }
        }

        public static void AddMultipleSelection(BaseDesignerNode node, KBObject selectedKBObj)
        {
            var msNode = new MultipleSelectionNode(node, node.FormDesignerPart);
            node.AddNewChild(msNode);
            // attAsVar is true so the grid columns are VariableNodes, which GenerateSDTFromGrid
            // reads to build the SDT items.
            GenerateGrid(msNode, selectedKBObj, true);
            GenerateSDTForMultipleSelection(msNode);
        }

        public static void GenerateSDTForMultipleSelection(MultipleSelectionNode msNode)
        {
            // The node must already hold a grid child; the generated SDT is saved to the knowledge
            // base before being referenced.
            Artech.Genexus.Common.Objects.SDT sdt = GenerateSDTFromGrid(msNode.GetChildByType<BaseGridNode>());
            msNode.SDT = new KBObjectReference(sdt);
        }

        /// <summary>
        /// Creates and saves a new SDT whose root is a collection with one item per multirow
        /// VariableNode of the grid, named after the grid and placed in the module and, when
        /// possible, folder of the designer's object.
        /// </summary>
        private static Artech.Genexus.Common.Objects.SDT GenerateSDTFromGrid(BaseGridNode gridNode)
        {
            var sdt = new Artech.Genexus.Common.Objects.SDT(gridNode.FormDesignerPart.Model);
            sdt.SDTStructure.Root = new SDTLevel(sdt.SDTStructure)
            {
                IsCollection = true
            };
            foreach (VariableNode var in gridNode.GetMultirowSDTVariables().OfType<VariableNode>())
            {
                // Each item takes the variable's internal name and is based on the same object key
                // as the variable.
                var item = new SDTItem(sdt.SDTStructure)
                               {
                                   Name = var.InternalName,
                                   BasedOn = new Artech.Genexus.Common.Parts.SDT.BasedOnReference(var.BasedOn.ObjKey)
                               };

                sdt.SDTStructure.Root.AddItem(item);
            }

            string name = string.Format("{0}SDT", gridNode.InternalName);
            string sugestedName = name;

            Artech.Architecture.Common.Objects.Module module = gridNode.FormDesignerPart.KBObject.Module;

            int counter = 1;
            // The name is the grid's internal name plus "SDT", with a counter added while the name
            // is taken in the module; for grid GridCustomer the tries are "GridCustomerSDT", then
            // "GridCustomerSDT1", then "GridCustomerSDT2".
            while (gridNode.FormDesignerPart.Model.Objects.Get(KBObjectDescriptor.Get<Artech.Genexus.Common.Objects.SDT>().Namespace, new QualifiedName(module, sugestedName)) != null)
            {
                sugestedName = string.Format("{0}{1}", name, counter++);
            }

            sdt.Name = sugestedName;
            sdt.Module = module;

            // The SDT is placed in the designer object's folder only when that object's parent is
            // a Folder; otherwise its parent is left as created.
            if (gridNode.FormDesignerPart.KBObject.Parent is Folder)
            {
                sdt.Parent = gridNode.FormDesignerPart.KBObject.Parent;
            }

            // Saving happens after name, module and parent are set, so the SDT is stored with its
            // final values.
            sdt.Save();

            return sdt;
        }

        public static void ChangeLayoutContentLaoyut(LayoutContentNode node, KBObjectReference selectedKBObj)
        {
            // Assigns the layout and then raises OnDynamicLayoutChanged, the same pair of steps
            // used when layout content is first created above.
            node.DynamicLayout = selectedKBObj;
            node.OnDynamicLayoutChanged();
        }
    }
}
