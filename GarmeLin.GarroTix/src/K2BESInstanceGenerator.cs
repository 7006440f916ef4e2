/*
 * Builds the default content of a pattern instance from a transaction. It creates a work-with grid
 * for the main transaction and an entity manager whose components are the transaction's parallel
 * and subordinated transactions. Control runs from the public Generate override into private
 * helpers that fill in grid attributes, orders and filters, fixed data and components. The helpers
 * write into a GarroTixInstance wrapper, which is saved back to the pattern instance only after
 * every element has been built. Attribute visibility, order de-duplication and unique names and
 * tab codes are worked out here, through shared name lists and lookups on the components already
 * added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Collections;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.Structure;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using GarmeLin.GarroTix.Editor;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.CommonElements;
using Artech.Udm.Framework;
using LanviRa.Utils;
using LanviRa.Utils.Helpers;
using PerformanceHelper = LanviRa.Utils.Helpers.PerformanceHelper;
using PropertiesDefinition = LanviRa.Utils.PropertiesDefinition;
using Attribute = Artech.Genexus.Common.Objects.Attribute;
#pragma warning disable 612

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Default instance generator for WEP pattern.
	/// </summary>
	internal class K2BESInstanceGenerator : DefaultInstanceGenerator
	{
        /// <summary>
        /// Runs once per type, before first use, and registers GenericFilterAttService as both an
        /// attribute service and a physical attribute service, with an empty entity service list.
        /// </summary>
        static K2BESInstanceGenerator()
        {
            Artech.Architecture.UI.Framework.PluginServiceCoordinator.RegisterServices(new List<IEntityService>(),
new List<IAttributeService> { new GenericFilterAttService() },
new List<IPhysicalAttributeService> { new GenericFilterAttService() });
        }

        /// <summary>
        /// Description attribute types that may not serve as the entity manager's caption or fixed
        /// data; SetEntityManager checks the description attribute's type against this array.
        /// </summary>
        private static readonly eDBType[] unSupportedDATypesInEM = new eDBType[] { eDBType.LONGVARCHAR, eDBType.BLOB, eDBType.IMAGE, eDBType.BITMAP, eDBType.GEOPOINT };
        #region Public methods

        /// <summary>
        /// This method is execute when the pattern property window is closed, or when a dependent object is modified.
        /// </summary>
        /// <param name="instance">The object instance that is being processed.</param>
        /// <param name="baseObject">The base object that was used in the instance context menu.</param>
        public override void Generate(KBObject baseObject, Artech.Packages.Patterns.Objects.PatternInstance instance)
        {
            // The timer is ended only on the full generation path; the early returns below leave
            // it open.
            PerformanceHelper perfH = new PerformanceHelper(instance, "Default Instance Generator");
            // Any base object other than a transaction stops generation with a pattern exception
            // rather than returning silently.
            if (!(baseObject is Transaction))
            {
                throw new PatternApplicationException(Resources.Messages.ParentMustBeTransactionOrEntity);
            }

            // A transaction with no resolvable main transaction produces nothing and leaves the
            // instance untouched.
            if (ParentResolver.MainTransaction(baseObject) == null)
                return;

            // When the instance being saved belongs to this same base object, regeneration runs
            // only if the instance's AutoUpdate property is true; otherwise the existing content
            // is kept as is.
            if ((EventsHandlers.GetInstanceBeingSavedParentKey() == baseObject.Key) && (!instance.GetPropertyValue<bool>("AutoUpdate")))
            {
                return;
            }

            // Generation works on a wrapper copy and writes it back with SaveTo only at the end,
            // so a failure part way through leaves the instance unchanged.
            GarroTixInstance newInstance = new GarroTixInstance(instance);
            SELDAZOGeneralSettings generalSettings = SELDAZOGeneralSettings.Get(instance.Model);
            Generate(baseObject, newInstance, generalSettings);
            newInstance.SaveTo(instance);
            perfH.End();
        }

        /// <summary>
        /// Adds no dependencies to the list and always reports success.
        /// </summary>
        public override bool GetDependencies(IList<KBObjectDescriptor> dependencies)
        {
            return true;
        }

        #endregion // Public methods


        /// <summary>
        /// Generates the deployment for the given instance.
        /// </summary>
        /// <param name="parentObject">Parent object.</param>
        /// <param name="instance">Instance.</param>
        private void Generate(KBObject parentObject, GarroTixInstance instance, SELDAZOGeneralSettings generalSettings)
        {
            // The main transaction node is the only content produced; every other element hangs
            // under it.
            AddMainTransactionNodes(parentObject, instance, generalSettings);
        }

        /// <summary>
        /// Order matters: the transaction element must exist and have its Transaction set before
        /// the work-with and the entity manager read it.
        /// </summary>
        private void AddMainTransactionNodes(KBObject parentObject, GarroTixInstance esInstance, SELDAZOGeneralSettings generalSettings)
        {
            TransactionElement trnElem = esInstance.AddTransaction();
            trnElem.Transaction = ParentResolver.MainTransaction(parentObject);
            AddWorkWith(trnElem.Transaction, trnElem, generalSettings);

            EntityManagerElement entityManagerElement = trnElem.AddEntityManager();
            SetEntityManager(trnElem.Transaction, entityManagerElement, esInstance, generalSettings);
        }

        /// <summary>
        /// Recursively searches the subordination tree below trn for suborTransaction, stopping
        /// once the depth passes 4, so only levels 0 to 4 are searched. A deeper match returns
        /// false.
        /// </summary>
        private bool IsSubordinatedTransaction(Transaction trn, Transaction suborTransaction, int suborLevel)
        {
            if (suborLevel > 4)
            {
                return false;
            }
            foreach (TransactionLevelRelation rel in trn.Structure.Root.GetSubordinations())
            {
                if (rel.RelatedTransaction == suborTransaction)
                {
                    return true;
                }
                if (IsSubordinatedTransaction(rel.RelatedTransaction, suborTransaction, suborLevel + 1))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The name comes from the Objects.WorkWith template with &lt;TrnName&gt; replaced, so a
        /// template such as "WW&lt;TrnName&gt;" with transaction Customer gives WWCustomer.
        /// </summary>
        private void AddWorkWith(Transaction trn, TransactionElement transactionElement, SELDAZOGeneralSettings generalSettings)
        {
            WorkWithElement workWithElement = transactionElement.AddWorkWith();
            workWithElement.Name = transactionElement.Instance.Settings.Objects.WorkWith.Replace("<TrnName>", trn.Name);
            workWithElement.Attributes = new AttributesElement();
            // Grid attributes are added before filters because AddGridFilter, through
            // ShouldGenerateDetailedFilters, looks at the grid's attributes to decide whether a
            // lone filter is kept.
            AddTransactionAttributes(workWithElement.Attributes, trn.Structure.Root, trn.Structure.Root.Attributes, AttributeTitle.AttributeNameOrDescription, ElementRelativePositionEnum.None);
            AddGridOrders(workWithElement, trn, null);
            AddGridFilter(workWithElement, trn, null, generalSettings);
        }

        /// <summary>
        /// Linear scan by exact, case-sensitive name over the level's own attributes; returns null
        /// when no attribute matches.
        /// </summary>
        private TransactionAttribute getTransactionAttribute(string name, TransactionLevel level)
        {
            foreach (TransactionAttribute att in level.Attributes)
            {
                if (att.Name.Equals(name))
                {
                    return att;
                }
            }
            return null;
        }

        /// <summary>
        /// Appends the index to the suggested name until it is not in the list. The same index
        /// value is passed to the recursive call, so with Name and Name1 both taken the next try is
        /// Name11.
        /// </summary>
        private string GetNameId(IList<string> list, string suggestName, int index)
        {
            if (list.Contains(suggestName))
            {
                return GetNameId(list, suggestName + index.ToString(), index++);
            }
            return suggestName;
        }

        /// <summary>
        /// One name list is shared by all three steps so that compound orders from the primary key
        /// and from indexes get distinct names. Primary key orders come first, then the description
        /// attribute, then indexes.
        /// </summary>
        private void AddGridOrders(IGridElement gridObject, Transaction trn, TransactionLevelRelation relation)
        {
            TransactionLevel rootLevel = trn.Structure.Root;
            IList<string> usedCompoundOrderNames = new List<string>();

            AddOrdersForPK(gridObject, rootLevel, usedCompoundOrderNames);
            AddOrderForDA(gridObject, relation, rootLevel);
            AddOrderForIndexes(gridObject, relation, rootLevel, usedCompoundOrderNames);
        }

        /// <summary>
        /// Looks only at user-defined indexes of the root level's table, and skips any index with a
        /// GEOPOINT member.
        /// </summary>
        private void AddOrderForIndexes(IGridElement gridObject, TransactionLevelRelation relation, TransactionLevel rootLevel, IList<string> usedCompoundOrderNames)
        {
            if (rootLevel.AssociatedTable != null && rootLevel.AssociatedTable.TableIndexes != null && rootLevel.AssociatedTable.TableIndexes.Indexes != null)
            {
                foreach (TableIndex index in rootLevel.AssociatedTable.TableIndexes.Indexes)
                {
                    if (index.Index.Source == IndexSource.Defined)
                    {
                        if (index.Index.IndexStructure.Members.All(iatt => iatt.Attribute.Type != eDBType.GEOPOINT))
                        {
                            // A multi-member index becomes a compound order. Members not found at
                            // the root level, or instantiated by the relation, are left out. The
                            // order's name ends up as the title of the last member that was added.
                            if (index.Index.IndexStructure.Members.Count > 1)
                            {
                                OrderElement orderElement = new OrderElement();
                                foreach (IndexMember lInxAtt in index.Index.IndexStructure.Members)
                                {
                                    bool ascending = (lInxAtt.Order == IndexOrder.Ascending);
                                    TransactionAttribute att = getTransactionAttribute(lInxAtt.Name, rootLevel);
                                    if (att != null && !InstanceGeneratorHelpers.IsInstantiatedAttribute(att.Attribute, relation))
                                    {
                                        AddOrderAttribute(orderElement, att, att.Attribute.ContextualTitleProperty, ascending);
                                        orderElement.Name = lInxAtt.Attribute.ContextualTitleProperty;
                                    }
                                }
                                // AddOrder drops the compound order if every member was left out,
                                // and drops it as well if an equal order already exists.
                                AddOrder(gridObject, orderElement, usedCompoundOrderNames);
                            }
                            else
                            {
                                // A single-member index becomes a simple order. AddSimpleOrder
                                // ignores it if its attribute already has a simple order, for
                                // example when it is the primary key.
                                SimpleOrderElement order = new SimpleOrderElement();
                                order.Attribute = index.Index.IndexStructure.Members.First().Attribute;
                                AddSimpleOrder(gridObject, order);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A simple order on the description attribute is added only when its type is not long
        /// text, blob or geopoint, it is not an SDT field, and the relation does not instantiate
        /// it.
        /// </summary>
        private void AddOrderForDA(IGridElement gridObject, TransactionLevelRelation relation, TransactionLevel rootLevel)
        {
            TransactionAttribute daAtt = rootLevel.DescriptionAttribute;
            if (daAtt != null
                && (daAtt.Attribute.Type != eDBType.LONGVARCHAR && daAtt.Attribute.Type != eDBType.BLOB && daAtt.Attribute.Type != eDBType.GEOPOINT)
                && daAtt.Attribute.Class != AttributeClass.SDTKeyField && daAtt.Attribute.Class != AttributeClass.SDTSimpleField
                 && (!InstanceGeneratorHelpers.IsInstantiatedAttribute(daAtt.Attribute, relation)))
            {
                SimpleOrderElement order = new SimpleOrderElement();
                order.Attribute = daAtt.Attribute;
                AddSimpleOrder(gridObject, order);
            }
        }

        private void AddOrdersForPK(IGridElement gridObject, TransactionLevel rootLevel, IList<string> usedCompoundOrderNames)
        {
            // Eligible primary key attributes exclude long text, blob and geopoint types and SDT
            // key or simple fields. The query is lazy and is run again by each Count call.
            IEnumerable<TransactionAttribute> pkTrnAtts = rootLevel.PrimaryKey.Where(
                pkAttribute => pkAttribute.Attribute.Type != eDBType.LONGVARCHAR
                                              && pkAttribute.Attribute.Type != eDBType.BLOB
                                              && pkAttribute.Attribute.Type != eDBType.GEOPOINT
                                              && pkAttribute.Attribute.Class != AttributeClass.SDTKeyField
                                              && pkAttribute.Attribute.Class != AttributeClass.SDTSimpleField);

            // With more than one eligible key attribute a compound ascending order is built by
            // iterating rootLevel.PrimaryKey itself. Its name is the title of the last key
            // attribute.
            if (pkTrnAtts.Count() > 1)
            {
                OrderElement orderElement = new OrderElement();
                foreach (TransactionAttribute pkAtt in rootLevel.PrimaryKey)
                {
                    AddOrderAttribute(orderElement, pkAtt, pkAtt.Attribute.ContextualTitleProperty, true);
                    orderElement.Name = pkAtt.Attribute.ContextualTitleProperty;
                }
                AddOrder(gridObject, orderElement, usedCompoundOrderNames);
            }
            else if (pkTrnAtts.Count() == 1)
            {
                SimpleOrderElement order = new SimpleOrderElement();
                order.Attribute = pkTrnAtts.First().Attribute;
                AddSimpleOrder(gridObject, order);
            }
        }

        private void AddSimpleOrder(IGridElement gridObject, SimpleOrderElement simpleOrder)
        {
            // The orders container is created on first use, so a grid that gets no orders keeps
            // Orders null.
            if (gridObject.Orders == null)
            {
                gridObject.Orders = new OrdersElement();
            }

            // De-duplicates by attribute key, so the primary key, description and single-index
            // steps never add the same attribute twice.
            if (!gridObject.Orders.SimpleOrders.Any(so => so.Attribute.Key == simpleOrder.Attribute.Key))
            {
                gridObject.Orders.Add(simpleOrder);    
            }
        }

        private void AddOrder(IGridElement gridObject, OrderElement orderElement, IList<string> names)
        {
            // Empty compound orders are discarded before the container is created.
            if (orderElement.Attributes.Count > 0)
            {
                if (gridObject.Orders == null)
                {
                    gridObject.Orders = new OrdersElement();
                }
                
                // Equality here is whatever PlainContains decides over the
                // IComparable<CommonOrder> view. The name is made unique and recorded only when
                // the order is really added.
                if (!gridObject.Orders.Orders.ConvertEnumerable<IComparable<CommonOrder>>().PlainContains(orderElement) && orderElement.Attributes.Count > 0)
                {
                    orderElement.Name = GetNameId(names, orderElement.Name, 1);
                    names.Add(orderElement.Name);
                    gridObject.Orders.Add(orderElement);
                }
            }
        }

        /// <summary>
        /// Appends one attribute, with its description and direction, to a compound order.
        /// </summary>
        private void AddOrderAttribute(OrderElement orderElement, TransactionAttribute att, string description, bool ascending)
        {
            OrderAttributeElement orderAttributeElement = orderElement.AddOrderAttribute();
            orderAttributeElement.Attribute = att.Attribute;
            orderAttributeElement.Description = description;
            orderAttributeElement.Ascending = ascending;
        }

        private void AddGridFilter(IGridElement gridObject, Transaction trn, TransactionLevelRelation relation, SELDAZOGeneralSettings generalSettings)
        {
            AddGridFilterAttributes(gridObject, trn, relation, generalSettings);
        }

        /// <summary>
        /// Returns false only when the general settings enable a generic filter and the filter
        /// holds exactly one attribute-based, non-time attribute that is already covered by the
        /// grid's generic filter. In that case the lone detailed filter would repeat the generic
        /// one.
        /// </summary>
        private bool ShouldGenerateDetailedFilters(IGridElement gridObject, FilterElement filterElement, SELDAZOGeneralSettings generalSettings)
        {
            if (InstanceGeneratorHelpers.HasGenericFilter(generalSettings))
            {
                if (filterElement.FilterAttributes.Count() == 1)
                {
                    var filterAttribute = filterElement.FilterAttributes.First();

                    // A single date or time filter is always kept even under a generic filter.
                    if (filterAttribute.TypedObject.IsTimeBasedTypedObject())
                    {
                        return true;
                    }

                    if (filterAttribute.BasedOn != null && filterAttribute.BasedOn is Artech.Genexus.Common.Objects.Attribute)
                    {
                        return !IsAttributeContainedInGenericFilterConditionAttributes(gridObject, filterAttribute.BasedOn as Attribute);

                    }
                }
            }
            return true;
        }
        
        /// <summary>
        /// Builds a fresh filter element: a description attribute filter first, then date filters,
        /// then filters on foreign description attributes. Attributes instantiated by the relation
        /// get none.
        /// </summary>
        private void AddGridFilterAttributes(IGridElement gridObject, Transaction trn, TransactionLevelRelation relation, SELDAZOGeneralSettings generalSettings)
        {
            FilterElement filterElement = new FilterElement();
            TransactionLevel rootLevel = trn.Structure.Root;

            if (InstanceGeneratorHelpers.HasDAFilter(rootLevel, relation))
            {
                // Filter names get the suffix _Filter in AddFilterAttribute, so this one becomes
                // <DAName>_Filter.
                AddFilterAttribute(filterElement, trn.Model, rootLevel.DescriptionAttribute.Name, "", rootLevel.DescriptionAttribute.Attribute, string.Empty, ElementRelativePositionEnum.None);
            }

            foreach (TransactionAttribute att in rootLevel.Attributes)
            {
                if (!InstanceGeneratorHelpers.IsInstantiatedAttribute(att.Attribute, relation))
                {
                    if (InstanceGeneratorHelpers.GenerateDateFilter(att, relation, generalSettings))
                    {
                        // Without the date-range setting, or without smooth UX, a date attribute
                        // OrderDate gives two filters, FromOrderDate_Filter and
                        // ToOrderDate_Filter, labelled with the From/To labels plus the attribute
                        // title and defaulted from the settings.
                        if (generalSettings.GetPropertyValue<bool>("UseDateRangeFiltersInGridGeneration") == false || !generalSettings.HasSmoothUX())
                        {
                            AddFilterAttribute(filterElement, trn.Model, string.Format("From{0}", att.Name), string.Format("{0} {1}", generalSettings.GetPropertyValue<string>("LabelDateFrom"), att.Attribute.ContextualTitleProperty), att.Attribute, generalSettings.GetPropertyValue<string>("DefaultDateFrom"), ElementRelativePositionEnum.New);
                            AddFilterAttribute(filterElement, trn.Model, string.Format("To{0}", att.Name), string.Format("{0} {1}", generalSettings.GetPropertyValue<string>("LabelDateTo"), att.Attribute.ContextualTitleProperty), att.Attribute, generalSettings.GetPropertyValue<string>("DefaultDateTo"), ElementRelativePositionEnum.New);
                        }
                        else
                        {
                            // With date ranges and smooth UX one Range filter named <Att>_Filter
                            // is added directly, without the duplicate check used by
                            // AddFilterAttribute.
                            FilterAttributeElement filterAtt = new FilterAttributeElement(att.Name + "_Filter");
                            filterAtt.BasedOn = att.Attribute;
                            filterAtt.FilterType = FilterType.Range.ToString();
                            filterElement.Add(filterAtt);
                        }
                    }
                    else if (InstanceGeneratorHelpers.IsForeingDAAttribute(att, rootLevel))
                    {
                        AddFilterAttribute(filterElement, trn.Model, att.Name, "", att.Attribute, string.Empty, ElementRelativePositionEnum.None);
                    }
                }
            }

            // When the detailed filter is not wanted the grid still gets an empty FilterElement
            // rather than null.
            if (ShouldGenerateDetailedFilters(gridObject, filterElement, generalSettings))
            {
                gridObject.Filter = filterElement;
            }
            else
            {
                gridObject.Filter = new FilterElement();
            }
        }

        /// <summary>
        /// True only when the grid has attributes, the resolver accepts the attribute for the
        /// generic filter, and the grid lists that very attribute.
        /// </summary>
        private bool IsAttributeContainedInGenericFilterConditionAttributes(IGridElement gridObject, Attribute lastAttribute)
        {
            return gridObject.Attributes != null 
                && gridObject.Attributes.Attributes != null
                && GenericFilterConditionAttributesResolver.AddAttributeToGenericFilter(lastAttribute)
                && gridObject.Attributes.Attributes.Where(att => att.Attribute == lastAttribute).Any();
        }


        private void AddFilterAttribute(FilterElement filterElement, KBModel model, string name, string description, ITypedObject typedObject, string defaultValue, ElementRelativePositionEnum elementRelativePositionValue)
        {
            // The element is named name + "_Filter" and is added only if no equal filter attribute
            // is already present, so repeated calls for one attribute leave a single filter.
            FilterAttributeElement filterAtt = new FilterAttributeElement(name + "_Filter");
            // Avoid repited generation
            if (!filterElement.FilterAttributes.ConvertEnumerable<IComparable<CommonFilterAttribute>>().PlainContains(filterAtt))
            {
                // The element is added before its properties are set; a null or empty description
                // leaves its description as it was.
                filterElement.Add(filterAtt);
                if (!string.IsNullOrEmpty(description))
                {
                    filterAtt.Description = description;
                }
                filterAtt.BasedOn = typedObject as KBObject;
                filterAtt.Default = defaultValue;
                filterAtt.ElementRelativePosition = elementRelativePositionValue;

                //Check if its an attribute
                var att = defaultValue != null ? (PropertiesObject)typedObject : Artech.Genexus.Common.Objects.Attribute.Get(model, name);
                if (att != null && att.GetPropertyValue<int>("ControlType") == 0)
                {
                    filterAtt.AllValue = true;
                }
            }
        }

        /// <summary>
        /// Fills the entity manager: name from the EntityManager template, a new fixed data
        /// section, a components container with code Components, a General component and then
        /// related components.
        /// </summary>
        private void SetEntityManager(Transaction trn, EntityManagerElement entityManager, GarroTixInstance esInstance, SELDAZOGeneralSettings generalSettings)
        {
            TransactionLevel rootLevel = trn.Structure.Root;
            entityManager.Name = esInstance.Settings.Objects.EntityManager.Replace("<TrnName>", trn.Name);

            entityManager.FixedData = new FixedDataElement();
            entityManager.Components.Code = "Components";

            //Caption and DA are the same attribute, which will be visible on FixedData and Header element.
            IList<Artech.Genexus.Common.Parts.TransactionAttribute> fixedAtts = new List<Artech.Genexus.Common.Parts.TransactionAttribute>();

            // Description Attribute
            if (rootLevel.DescriptionAttribute != null && !unSupportedDATypesInEM.Contains(rootLevel.DescriptionAttribute.Attribute.Type))
            {
                // The description attribute doubles as the caption and as the only fixed data
                // attribute; with no description attribute, or an unsupported type, both are left
                // empty.
                fixedAtts.Add(rootLevel.DescriptionAttribute);
                entityManager.CaptionAtt = rootLevel.DescriptionAttribute.Attribute;
            }

            AddFixedDataAttributes(entityManager.FixedData, fixedAtts);

            AddGeneral(entityManager.Components);
            // The General component's name is set after AddGeneral, from the GeneralComponent
            // template with <TrnName> replaced.
            entityManager.Components.General.Name = esInstance.Settings.Objects.GeneralComponent.Replace("<TrnName>", trn.Name);

            AddComponents(trn, entityManager.Components, esInstance, generalSettings);
        }

        /// <summary>
        /// Adds a General component with code General to the components container.
        /// </summary>
        private void AddGeneral(ComponentsElement componentsElement)
        {
            GeneralElement generalElement = new GeneralElement();
            generalElement.Code = "General";
            componentsElement.Add(generalElement);
        }

        private void AddFixedDataAttributes(FixedDataElement fixedDataNode, IList<TransactionAttribute> fixedAtts)
        {
            // A null level skips the relation map and foreign key checks, so each fixed attribute
            // stays visible unless its default-form property hides it. The first one is placed on
            // the same line.
            AddTransactionAttributes(fixedDataNode.Attributes, null, fixedAtts, AttributeTitle.AttributeDescription, ElementRelativePositionEnum.SameLine);  
		}

		/// <summary>
        /// Adds the parallel and subordinated transaction components.
		/// </summary>
		/// <param name="trn"></param>
		/// <param name="components"></param>
        public void AddComponents(Transaction trn, ComponentsElement components, GarroTixInstance esInstance, SELDAZOGeneralSettings generalSettings)
        {
            // MaxRelatedComponents works as a limit where 0 means no limit and 1 means none are
            // added. The counter starts at 1 before any related component is added.
            TransactionLevel root = (trn.Structure.Root);
            int maxComponents = esInstance.Settings.Template.MaxRelatedComponents;

            if (maxComponents == 1)
            {
                return;
            }

            // Example: with a limit of 3, one parallel transaction raises the counter to 2, the
            // first subordinated tab raises it to 3 and generation stops.
            int addCounter = 1;
            
            //Add parallel transactions
            if (esInstance.Settings.Template.TabsForParallelTransactions && root.AssociatedTable != null && (root.AssociatedTable.AssociatedTransactions.Count > 1))
            {
                // Parallel tabs are considered only when the template asks for them and more than
                // one transaction shares the root table; AddParallelTransaction also resets the
                // counter to 1 before counting.
                AddParallelTransaction(trn, components, maxComponents, out addCounter);
            }
            
            int i = 0;

            // Add subordinated transactions / components
            if (addCounter < maxComponents || maxComponents == 0)
            {
                // Only subordinations to other transactions are used: related levels inside this
                // transaction are skipped, as are transactions whose GenerateObject property is
                // false.
                foreach (TransactionLevelRelation rel in root.GetSubordinations())
                {
                    if (!root.Levels.Contains(rel.RelatedLevel) && rel.RelatedTransaction.GetPropertyValue<bool>("GenerateObject"))
                    {
                        i++;              
                        // The tab code is made unique against the entity manager, which is taken
                        // to be the components container's parent.
                        string tabId = this.GetUniqueTabId(rel, components.Parent as EntityManagerElement);

                        AddSubWorkWithTransaction(tabId, root, rel, components, generalSettings);
                        addCounter++;

                        if ((addCounter >= maxComponents) && (maxComponents != 0))
                        {
                            return;
                        }
                    }
                }
            }
            
        }
        /// <summary>
        /// Adds a sub work-with grid for a subordinated transaction, with parameters, attributes,
        /// filters and orders. Attributes come before filters for the reason given in AddWorkWith.
        /// </summary>
        private void AddSubWorkWithTransaction(string tabId, TransactionLevel level, TransactionLevelRelation relation, ComponentsElement componentsElement, SELDAZOGeneralSettings generalSettings)
        {
            GarroTixInstance esInstance = componentsElement.Instance;
            SubWorkWithElement subWorkWithElement = componentsElement.AddSubWorkWith();
            subWorkWithElement.RelatedTransaction = relation.RelatedTransaction;

            // Counts sub work-with components already pointing at the same related transaction,
            // minus the one just added. The first keeps its default name, the second is named from
            // the SubWorkWith template plus 1, the third plus 2.
            int equalTrnRefCounter = componentsElement.GetComponents().Count(c => c is SubWorkWithElement && (c as SubWorkWithElement).RelatedTransaction.Name == relation.RelatedTransaction.Name) - 1;
            if (equalTrnRefCounter > 0)
            {
                string MainTrnName = relation.BaseTransaction.Name;
                string TrnName = relation.RelatedTransaction.Name;

                //Check compatibility setting
                if (esInstance.Settings.Objects.Use90TransactionPrefixCompatibility)
                {
                    MainTrnName = GeneXus90ConversionHelper.Remove90TransactionPrefix(MainTrnName);
                    TrnName = GeneXus90ConversionHelper.Remove90TransactionPrefix(TrnName);
                }

                string formatName = esInstance.Settings.Objects.SubWorkWith.Replace("<MainTrnName>", MainTrnName).
                                                                   Replace("<TrnName>", TrnName);
                subWorkWithElement.Name = formatName + equalTrnRefCounter.ToString();
            }

            subWorkWithElement.Code = tabId;

            subWorkWithElement.Attributes = new AttributesElement();

            AddSubWorkWithParameters(subWorkWithElement, relation);

            BaseCollection<TransactionAttribute> attributes;
            attributes = new BaseCollection<TransactionAttribute>(relation.RelatedTransaction.Structure.Root.Attributes);
            // Non-key attributes that belong to the relation are removed, since the grid is
            // already filtered by them. Key attributes stay, and AddTransactionAttributes hides
            // those the relation instantiates.
            attributes.RemoveAll(trnAtt => relation.ContainsRelatedAttribute(trnAtt.Attribute) && trnAtt.IsKey == false);
            AddTransactionAttributes(subWorkWithElement.Attributes, relation.RelatedLevel, attributes, AttributeTitle.AttributeNameOrDescription, ElementRelativePositionEnum.None, relation);

            AddGridFilter(subWorkWithElement, relation.RelatedTransaction, relation, generalSettings);
            AddGridOrders(subWorkWithElement, relation.RelatedTransaction, relation);
        }

        /// <summary>
        /// Adds parameters only when at least one key pair of the relation joins differently keyed
        /// attributes, for example a base CustomerId against a related InvoiceCustomerId. All
        /// related key attributes are then added, including those with matching keys.
        /// </summary>
        public void AddSubWorkWithParameters(SubWorkWithElement subWorkWith, TransactionLevelRelation relation)
        {
            IList<Artech.Genexus.Common.Objects.Attribute> parAtts = new List<Artech.Genexus.Common.Objects.Attribute>();
            bool hasParameters = false;
            foreach (AttributeRelation attRelation in relation.KeyAttributes)
            {
                parAtts.Add(attRelation.Related);
                hasParameters = hasParameters || (attRelation.Base.Key != attRelation.Related.Key);
            }
            
            if (hasParameters)
            {
                if (subWorkWith.Parameters == null)
                {
                    subWorkWith.Parameters = new ParametersElement();
                }
                foreach (Artech.Genexus.Common.Objects.Attribute att in parAtts)
                {
                    AddParameter(subWorkWith.Parameters.Parameters, att.Name, true);
                }
            }
        }

        /// <summary>
        /// Uses the related level's name as the tab code. If it is taken, suffixes 1, 2 and so on
        /// are tried, so with Lines and Lines1 taken the code becomes Lines2.
        /// </summary>
        private string GetUniqueTabId(TransactionLevelRelation relation, EntityManagerElement entityManager)
        {
            string tabId = relation.RelatedLevel.Name;
            if (entityManager.TabCodeExists(tabId))
            {
                int counter = 1;
                while (entityManager.TabCodeExists(tabId + counter.ToString()))
                {
                    counter++;
                }
                tabId += counter.ToString();
            }
            return tabId;
        }

        /// <summary>
        /// Adds a component for each other transaction on the same table whose GenerateObject
        /// property is true, stopping once the counter reaches a non-zero limit. Returns whether
        /// any component was added.
        /// </summary>
        private bool AddParallelTransaction(Transaction trn, ComponentsElement componentsElements, int maxComponents, out int currentComponent)
        {
            currentComponent = 1;
            bool atLeastOneWasAdd = false;
            foreach (Transaction parallelTrn in trn.Structure.Root.AssociatedTable.AssociatedTransactions)
            {
                if (parallelTrn.Key != trn.Key &&
                    parallelTrn.GetPropertyValue<bool>("GenerateObject"))
                {
                    ParalelTransactionElement paralelTransaction = componentsElements.AddParalelTransaction();
                    paralelTransaction.RelatedTransaction = parallelTrn;

                    string MainTrnName = trn.Name;
                    string TrnName = parallelTrn.Name;

                    //Check compatibility setting
                    if (componentsElements.Instance.Settings.Objects.Use90TransactionPrefixCompatibility)
                    {
                        MainTrnName = GeneXus90ConversionHelper.Remove90TransactionPrefix(MainTrnName);
                        TrnName = GeneXus90ConversionHelper.Remove90TransactionPrefix(TrnName);
                    }

                    string formatName = componentsElements.Instance.Settings.Objects.ParalelTransactionComponent.Replace("<MainTrnName>", MainTrnName).
                                                                   Replace("<TrnName>", TrnName);
                    // The code starts as the parallel transaction's name. While more than one
                    // component has that code, suffixes 1, 2 and so on are added, and the name
                    // takes the same suffix after the ParalelTransactionComponent template.
                    paralelTransaction.Code = parallelTrn.Name;
                    string code = paralelTransaction.Code;
                    int codeCounter = 1;
                    while (componentsElements.GetComponents().Count(ac => ac.GetCode() == paralelTransaction.Code) > 1)
                    {
                        paralelTransaction.Code = code + codeCounter.ToString();
                        paralelTransaction.Name = formatName + codeCounter.ToString();
                        codeCounter++;
                    }
                        
                    atLeastOneWasAdd = true;
                    // Each added component raises the out counter; with a limit of 2 the first
                    // addition reaches it and the loop breaks.
                    currentComponent += 1;
                    if ((currentComponent >= maxComponents) && (maxComponents != 0))
                    {
                        break;
                    }
                }
            }
            return atLeastOneWasAdd;
        }

        
       
        /// <summary>
        /// Adds attributes to a grid with a visibility rule for each and decides which show on
        /// extra-small screens. Any failure is rethrown as an ApplicationException whose message is
        /// the original stack trace.
        /// </summary>
        private void AddTransactionAttributes(AttributesElement attributesElement, TransactionLevel level, IEnumerable<TransactionAttribute> attris, AttributeTitle descType, ElementRelativePositionEnum elementRelativePosition, TransactionLevelRelation relation = null)
        {
            try
            {

                IDictionary<TransactionAttribute, Artech.Genexus.Common.Objects.Attribute> mapAttributes = null;
                bool isFirstAttribute = true;
                bool isRemainingAttributes = true;


                if (level != null)
                {
                    // The relation map is computed only when a level is given. An attribute whose
                    // mapped attribute is also present in the level is hidden.
                    mapAttributes = DefaultFormHelper.CalculateRelations(level);
                }

                var hasDA = attris.Any(att => att.IsDescriptionAttribute);

                foreach (TransactionAttribute att in attris)
                {
                    bool visibleAttribute = true;
                    if (mapAttributes != null && mapAttributes.ContainsKey(att))
                    {
                        Attribute currentAttributeKey = mapAttributes[att];
                        if ((level != null) && (level.ContainsAttribute(currentAttributeKey)))
                        {
                            visibleAttribute = false;
                        }

                    }

                    // A foreign key attribute that is not in the primary key and not a description
                    // is hidden when its referenced level's description attribute is inferred into
                    // this level, so the description is shown in its place.
                    if (level != null && level.ForeignKeyAttributes != null && level.ForeignKeyAttributes.Contains(att) && level.PrimaryKey != null && !level.PrimaryKey.Contains(att) && !att.IsDescriptionAttribute && att.ForeignKeyTo != null
                        && att.ForeignKeyTo.RelatedLevel != null && att.ForeignKeyTo.RelatedLevel.DescriptionAttribute != null && level.InferredAttributes != null
                        && containsAttribute(level.InferredAttributes, att.ForeignKeyTo.RelatedLevel.DescriptionAttribute.Attribute))
                    {
                        visibleAttribute = false;
                    }

                    if (InstanceGeneratorHelpers.IsInstantiatedAttribute(att.Attribute, relation))
                    {
                        visibleAttribute = false;
                    }

                    // If the list holds a description attribute only that one shows on extra
                    // small. Otherwise each attribute up to and including the first visible one
                    // does: with hidden A, visible B and visible C, A and B show and C does not.
                    var showInExtraSmall = hasDA ? att.IsDescriptionAttribute : isRemainingAttributes;

                    // Only the first attribute receives the requested relative position; every
                    // later one gets None.
                    AddTransactionAttribute(attributesElement, att, visibleAttribute, false, isFirstAttribute ? elementRelativePosition : ElementRelativePositionEnum.None, showInExtraSmall);
                    isFirstAttribute = false;
                    isRemainingAttributes = visibleAttribute ? false : isRemainingAttributes;
                }
            }
            catch (Exception e)
            {
                throw new ApplicationException(e.StackTrace);
            }
        }

        /// <summary>
        /// Same visibility and extra-small rules for a form section, without the relation check.
        /// The same flag also decides runtime column selection.
        /// </summary>
        private void AddTransactionAttributes(AttributesInFormSectionElement attributesElement, TransactionLevel level, IEnumerable<TransactionAttribute> attris, AttributeTitle descType, ElementRelativePositionEnum firstAttributeRelativePosition)
        {
            try
            {

                IDictionary<TransactionAttribute, Attribute> mapAttributes = null;
                bool isFirstAttribute = true;
                bool isRemainingAttributes = true;


                if (level != null)
                {
                    mapAttributes = DefaultFormHelper.CalculateRelations(level);
                }

                var hasDA = attris.Any(att => att.IsDescriptionAttribute);

                foreach (TransactionAttribute att in attris)
                {
                    bool visibleAttribute = true;
                    if (mapAttributes != null && mapAttributes.ContainsKey(att))
                    {
                        Attribute currentAttributeKey = mapAttributes[att];
                        if ((level != null) && (level.ContainsAttribute(currentAttributeKey)))
                        {
                            visibleAttribute = false;
                        }

                    }

                    if (level != null && level.ForeignKeyAttributes != null && level.ForeignKeyAttributes.Contains(att) && level.PrimaryKey != null && !level.PrimaryKey.Contains(att) && !att.IsDescriptionAttribute && att.ForeignKeyTo != null
                        && att.ForeignKeyTo.RelatedLevel != null && att.ForeignKeyTo.RelatedLevel.DescriptionAttribute != null && level.InferredAttributes != null
                        && containsAttribute(level.InferredAttributes, att.ForeignKeyTo.RelatedLevel.DescriptionAttribute.Attribute))
                    {
                        visibleAttribute = false;
                    }

                    var showInExtraSmall = hasDA ? att.IsDescriptionAttribute : isRemainingAttributes;
                    var allowRuntimeColumnSelection = hasDA ? att.IsDescriptionAttribute : isRemainingAttributes;

                    AddTransactionAttribute(attributesElement, att, visibleAttribute, false, isFirstAttribute ? firstAttributeRelativePosition : ElementRelativePositionEnum.None, showInExtraSmall, allowRuntimeColumnSelection);
                    isFirstAttribute = false;
                    isRemainingAttributes = visibleAttribute ? false : isRemainingAttributes;
                }
            }
            catch (Exception e)
            {
                throw new ApplicationException(e.StackTrace);
            }
        }

        /// <summary>
        /// Matches the attribute itself or any attribute that is a subtype of it; an empty list
        /// gives false.
        /// </summary>
        private bool containsAttribute(IList<TransactionAttribute> iList, Attribute att)
        {
            foreach(TransactionAttribute ta in iList)
            {
                if (ta.Attribute == att || ta.Attribute.IsSubtypeOf(att))
                    return true;
            }
            return false;
        }


        /// <summary>
        /// Key attributes are added even when the default-form property excludes them, but then
        /// they stay hidden. Any other attribute is added only when that property allows it, and is
        /// visible only when the computed flag also allows it.
        /// </summary>
        private void AddTransactionAttribute(AttributesElement attributesElement, TransactionAttribute att, bool visible, bool forbidAutolink, ElementRelativePositionEnum elementRelativePosition, bool showInExtraSmall)
        {
            if (LanviRa.Utils.PropertiesDefinition.ShowInDefaultFormProperty.Instance.GetValue(att) || att.IsKey)
            {
                AttributeElement attributeElem = attributesElement.AddAttribute(att.Attribute);
                if (visible && LanviRa.Utils.PropertiesDefinition.ShowInDefaultFormProperty.Instance.GetValue(att))
                {
                    attributeElem.Visible = true;
                }
                else
                {
                    attributeElem.Visible = false;
                }
                attributeElem.Autolink = !forbidAutolink;
                attributeElem.ElementRelativePosition = elementRelativePosition;
                attributeElem.ShowInExtraSmall = showInExtraSmall;
            }
        }

        private void AddTransactionAttribute(AttributesInFormSectionElement attributesElement, TransactionAttribute att, bool visible, bool forbidAutolink, ElementRelativePositionEnum elementRelativePosition, bool showInExtraSmall, bool allowRuntimeColumnSelection)
        {
            // In a form section only the default-form property decides inclusion; key attributes
            // have no exception here.
            if (LanviRa.Utils.PropertiesDefinition.ShowInDefaultFormProperty.Instance.GetValue(att))
            {
                AttributeElement attributeElem = attributesElement.AddAttribute(att.Attribute);
                attributeElem.Visible = visible;
                
                attributeElem.Autolink = !forbidAutolink;
                attributeElem.ElementRelativePosition = elementRelativePosition;
                attributeElem.ShowInExtraSmall = showInExtraSmall;
                attributeElem.AllowRuntimeColumnSelection = allowRuntimeColumnSelection;
            }
        }

        //----- Methods for generating the XML ---------

        private void AddParameters(EntityManagerElement entityManagerElement, bool addMode, IList<TransactionAttribute> attris)
        {
            // Passes an empty not-null list, so every attribute parameter is treated as nullable.
            AddParameters(entityManagerElement.Parameters.Parameters, addMode, attris, new List<TransactionAttribute>());
        }

        /// <summary>
        /// When addMode is set, &amp;Mode is added first, and attribute parameters follow in list
        /// order. Attributes found in notNullAttris are marked not nullable.
        /// </summary>
        private void AddParameters(IBaseCollection<ParameterElement> parametersElement, bool addMode, IList<TransactionAttribute> attris, IList<TransactionAttribute> notNullAttris)
        {
            // Add mode is only used for Entity Manager
            if (addMode)
            {
                AddParameter(parametersElement, "&Mode", true);
            }

            foreach (TransactionAttribute trnAtt in attris)
            {
                bool nullableAttribute = true;
                if (notNullAttris != null && notNullAttris.Contains(trnAtt))
                {
                    nullableAttribute = false;
                }
                AddParameter(parametersElement, trnAtt.Name, nullableAttribute);
            }
        }

        /// <summary>
        /// Builds a parameter element from the value and appends it to the collection.
        /// </summary>
        private void AddParameter(IBaseCollection<ParameterElement> parametersElement, string parValue, bool nullAttri)
        {
            ParameterElement parElem = new ParameterElement(parValue);
            parametersElement.Add(parElem);
        }

        private string FormatString(string formatStr, string obj)
        {
            // Replaces every <Object> placeholder in the format with the given text.
            return formatStr.Replace("<Object>", obj);
        }

        private string FormatString(string formatStr, string obj, string strToRep)
        {
            // Replaces every occurrence of the given placeholder with the given text.
            return formatStr.Replace(strToRep, obj);
        }
    }
}
