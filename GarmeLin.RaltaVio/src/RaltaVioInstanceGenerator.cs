/*
 * Builds the prompt section of a RaltaVio pattern instance from a GeneXus transaction. Generate
 * checks the base object, wraps the pattern instance, fills one Transaction node holding one
 * Prompt, and writes the result back with SaveTo. The prompt is filled in a fixed order: in-out
 * parameters from the root primary key, grid attributes from the root level, grid orders, then
 * filters. That order matters because the filter step looks at the grid attributes already added
 * to decide whether to keep its detailed filters. The order helpers share the prompt's Orders node
 * and a list of used compound order names, which they use to skip duplicates and keep names
 * unique.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.Structure;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.CommonElements;
using LanviRa.Resources;
using LanviRa.Utils.PropertiesDefinition;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace GarmeLin.RaltaVio
{
	/// <summary>
	/// Overrides Generate and GetDependencies of DefaultInstanceGenerator; every other method here
	/// is a private step called, directly or indirectly, from Generate.
	/// </summary>
	class RaltaVioInstanceGenerator : DefaultInstanceGenerator
	{	
		/// <summary>
		/// Generates a RaltaVio Grid Instance based on a Transaction.
		/// It generates the prompt for the transaction.
		/// </summary>
		/// <param name="baseObject">GX transaction object</param>
		/// <param name="instance">RaltaVio instance</param>
		public override void Generate(KBObject baseObject, PatternInstance instance)
		{
			// A null base object is not an error: the instance is left untouched and nothing is
			// saved.
			if (baseObject == null)
				return;

			if (!(baseObject is Transaction))
				throw new PatternException(Messages.ParentMustBeATransaction);

			// The typed wrapper is filled in memory and is only written back to the pattern
			// instance by the SaveTo call at the end.
			var raltaVioInstance = new RaltaVioInstance(instance);

			// Settings are read once per model and passed down, so the date filter and generic
			// filter decisions all use the same values.
			var generalSettings = SELDAZOGeneralSettings.Get(instance.Model);

			Generate((Transaction)baseObject, raltaVioInstance, generalSettings);

			raltaVioInstance.SaveTo(instance);
		}

        public override bool GetDependencies(IList<KBObjectDescriptor> dependencies)
        {
            // Adds no descriptors to the list and reports success.
            return true;
        }

		#region Main methods

		/// <param name="parentObject">GX transaction object</param>
		/// <param name="instance">RaltaVio instance</param>
		/// <param name="generalSettings">RaltaVio general settings</param>
        private void Generate(Transaction parentObject, RaltaVioInstance instance, SELDAZOGeneralSettings generalSettings)
        {
            AddMainTransactionNodes(parentObject, instance, generalSettings);
        }

		/// <param name="parentObject">GX transaction object</param>
		/// <param name="instance">RaltaVio instance</param>
		/// <param name="generalSettings">RaltaVio general settings</param>
        private void AddMainTransactionNodes(Transaction parentObject, RaltaVioInstance instance, SELDAZOGeneralSettings generalSettings)
        {
            // A new TransactionElement is assigned each time, replacing any Transaction node the
            // wrapper already held.
            instance.Transaction = new TransactionElement();
            instance.Transaction.Transaction = parentObject;
            AddPrompt(instance.Transaction.Transaction, instance.Transaction, instance, generalSettings);
        }

		/// <param name="trn">GX transaction object</param>
		/// <param name="transactionElement">Transaction node</param>
		/// <param name="instance">RaltaVio instance</param>
		/// <param name="generalSettings">RaltaVio general settings</param>
        private void AddPrompt(Transaction trn, TransactionElement transactionElement, RaltaVioInstance instance, SELDAZOGeneralSettings generalSettings)
        {
            PromptElement promptElement = transactionElement.AddPrompt();
            AddParameters(promptElement, trn);
            // Must run before AddGridFilter, because ShouldGenerateDetailedFilters checks
            // promptElement.Attributes to decide whether a lone filter is redundant.
            AddTransactionAttributes(promptElement.Attributes, trn.Structure.Root, trn.Structure.Root.Attributes, ElementRelativePositionEnum.None);
            // A null relation is passed to the order and filter helpers here, so the
            // IsInstantiatedAttribute checks they make receive null for this prompt.
            AddGridOrders(promptElement, trn, null);
            AddGridFilter(promptElement, trn, null, generalSettings);
        }

		#region Prompt sections

		/// <param name="prompt">Prompt node</param>
		/// <param name="trn">GX transaction object</param>
        private void AddParameters(PromptElement prompt, Transaction trn)
        {
            // Replaces any existing parameters, then adds one in-out parameter per root primary
            // key attribute, in key order; a two-attribute key therefore gives two parameters.
            prompt.Parameters = new InOutParametersElement();

            foreach (TransactionAttribute att in trn.Structure.Root.PrimaryKey)
            {
                prompt.Parameters.AddInOutParameter(att.Name);
            }
        }

		/// <param name="attributesElement">'Attributes' node</param>
		/// <param name="level">Transaction level</param>
		/// <param name="attris">Collection of attributes</param>
		/// <param name="elementRelativePosition">Relative position of the element (for Frame views builder)</param>
        private void AddTransactionAttributes(AttributesElement attributesElement, TransactionLevel level, IEnumerable<TransactionAttribute> attris, ElementRelativePositionEnum elementRelativePosition)
        {
            try
            {
                // The relation map is built only when a level is given; with a null level no
                // attribute is hidden by either rule below.
                var relations = level != null ? DefaultFormHelper.CalculateRelations(level) : null;

                var first = true;
                foreach (TransactionAttribute att in attris)
                {
                    var visible = true;

                    // An attribute that maps to another attribute already present in the same
                    // level is hidden, so that the related value is not shown twice.
                    if (relations != null && relations.ContainsKey(att))
                    {
                        Attribute toRelate = relations[att];

                        if (level != null && level.ContainsAttribute(toRelate, false))
                            visible = false;
                    }

                    // Hides a foreign key that is not part of the local primary key when the
                    // description attribute of the level it points to is already inferred into
                    // this level; containsAttribute also accepts subtypes of that description
                    // attribute.
                    if (level != null &&
                        level.ForeignKeyAttributes != null && level.ForeignKeyAttributes.Contains(att) && // es FK dentro del mismo level
                        level.PrimaryKey != null && !level.PrimaryKey.Contains(att) &&               // No es parte de la PK localmente
                        !att.IsDescriptionAttribute &&                         // La def no se muestra originalmente
                        att.ForeignKeyTo != null &&                            // Tiene FK
                        att.ForeignKeyTo.RelatedLevel != null &&               // Tiene un level relacionado
                        att.ForeignKeyTo.RelatedLevel.DescriptionAttribute != null && // Tiene un atributo Descripcion asociado
                        level.InferredAttributes != null &&
                        containsAttribute(level.InferredAttributes, att.ForeignKeyTo.RelatedLevel.DescriptionAttribute.Attribute)  // el atributo con la description del level relacionado forma pare de los atributos inferidos
                        )
                    {
                        visible = false;
                    }

                    // The relative position is applied only to the first attribute in the
                    // sequence; every later attribute gets None.
                    AddTransactionAttribute(attributesElement, att, visible, false, first ? elementRelativePosition : ElementRelativePositionEnum.None);

                    first = false;
                }
            }
            catch (Exception e)
            {
                // Any exception is rethrown as ApplicationException whose message is the original
                // stack trace text.
                throw new System.ApplicationException(e.StackTrace);
            }
        }

		/// <param name="attributesElement">'Attributes' node</param>
		/// <param name="att">GX transaction attribute</param>
		/// <param name="visible">Indicate whether the control should be visible or not</param>
		/// <param name="forbidAutolink">Indicate whether the control can have Autolink or not</param>
		/// <param name="elementRelativePosition">Relative position of the element (for Frame views builder)</param>
        private void AddTransactionAttribute(AttributesElement attributesElement, TransactionAttribute att, bool visible, bool forbidAutolink, ElementRelativePositionEnum elementRelativePosition)
        {
			// Key attributes are always added even when ShowInDefaultForm is off, but then they
			// are added hidden; other attributes are added only when that property is on.
			if (ShowInDefaultFormProperty.Instance.GetValue(att) || att.IsKey)
			{
				var attributeElement = attributesElement.AddAttribute(att.Attribute);
				// Visible only when both the caller's flag and ShowInDefaultForm allow it.
				attributeElement.Visible = visible && ShowInDefaultFormProperty.Instance.GetValue(att);
				attributeElement.Autolink = !forbidAutolink;
                // Only description attributes return a value when clicked in the grid.
                attributeElement.ReturnOnClick = att.IsDescriptionAttribute;
                attributeElement.ElementRelativePosition = elementRelativePosition;
            }
        }

		/// <param name="promptElement">Prompt node</param>
		/// <param name="trn">GX transaction</param>
		/// <param name="relation">Structure field relations</param>
		#region Grid orders

        private void AddGridOrders(PromptElement promptElement, Transaction trn, TransactionLevelRelation relation)
        {
            // Orders come from the root level only: first the primary key, then the description
            // attribute, then user-defined indexes.
            TransactionLevel rootLevel = trn.Structure.Root;

            // Shared by the primary key and index steps so that two compound orders cannot end up
            // with the same name.
            IList<string> usedCompoundOrderNames = new List<string>();

            AddOrdersForPK(promptElement, rootLevel, usedCompoundOrderNames);

            // The description attribute order is simple; AddSimpleOrder drops it if the key step
            // already added a simple order on the same attribute.
            AddOrderForDA(promptElement, relation, rootLevel);

            AddOrderForIndexes(promptElement, relation, rootLevel, usedCompoundOrderNames);
        }

		/// <param name="promptElement">Prompt node</param>
		/// <param name="relation">Structure field relations</param>
		/// <param name="rootLevel">Root transaction level</param>
		/// <param name="usedCompoundOrderNames">Collection of used order names</param>
        private void AddOrderForIndexes(PromptElement promptElement, TransactionLevelRelation relation, TransactionLevel rootLevel, IList<string> usedCompoundOrderNames)
        {
            if (rootLevel.AssociatedTable != null && rootLevel.AssociatedTable.TableIndexes != null && rootLevel.AssociatedTable.TableIndexes.Indexes != null)
            {
                foreach (var index in rootLevel.AssociatedTable.TableIndexes.Indexes)
                {
                    // Only indexes whose source is Defined are used, and only when none of their
                    // members is a BITMAP attribute.
                    if (index.Index.Source == IndexSource.Defined)
                    {
                        if (index.Index.IndexStructure.Members.All(iatt => iatt.Attribute.Type != eDBType.BITMAP))
                        {
                            // Indexes with two or more members become compound orders; a
                            // one-member index becomes a simple order on that member.
                            if (index.Index.IndexStructure.Members.Count > 1)
                            {
                                OrderElement orderElement = new OrderElement();

                                foreach (IndexMember att in index.Index.IndexStructure.Members)
                                {
                                    bool ascending = att.Order == IndexOrder.Ascending;

                                    // Members are matched to root-level attributes by name; a
                                    // member with no match, or one instantiated by the relation,
                                    // is left out of the compound order.
                                    TransactionAttribute transoriginalAtt = getTransactionAttribute(att.Name, rootLevel);

                                    if (transoriginalAtt != null && !InstanceGeneratorHelpers.IsInstantiatedAttribute(transoriginalAtt.Attribute, relation))
                                    {
                                        AddOrderAttribute(orderElement, transoriginalAtt, transoriginalAtt.Attribute.ContextualTitleProperty, ascending);

                                        // Reassigned on each matched member, so the suggested
                                        // order name is the title of the last member added.
                                        orderElement.Name = att.Attribute.ContextualTitleProperty;
                                    }
                                }

                                // If no member matched, the order has no attributes and AddOrder
                                // discards it.
                                AddOrder(promptElement, orderElement, usedCompoundOrderNames);
                            }
                            else
                            {
                                var so = new SimpleOrderElement();

                                so.Attribute = index.Index.IndexStructure.Members.First().Attribute;

                                AddSimpleOrder(promptElement, so);
                            }
                        }
                    }
                }
            }
        }

		/// <param name="promptElement">Prompt node</param>
		/// <param name="relation">Structure field relations</param>
		/// <param name="rootLevel">Root transaction level</param>
        private void AddOrderForDA(PromptElement promptElement, TransactionLevelRelation relation, TransactionLevel rootLevel)
        {
            TransactionAttribute descAttribute = rootLevel.DescriptionAttribute;
            // Binary, geographic, bitmap, image and video description attributes cannot be ordered
            // on, so no order is added for them.
            if (descAttribute != null &&
                descAttribute.Attribute.Type != eDBType.BLOB &&
                descAttribute.Attribute.Type != eDBType.GEOGRAPHY &&
                descAttribute.Attribute.Type != eDBType.BITMAP &&
                descAttribute.Attribute.Class != AttributeClass.Image &&
                descAttribute.Attribute.Class != AttributeClass.Video &&
                !InstanceGeneratorHelpers.IsInstantiatedAttribute(descAttribute.Attribute, relation))
            {
                var so = new SimpleOrderElement();

                so.Attribute = descAttribute.Attribute;

                AddSimpleOrder(promptElement, so);
            }
        }

		/// <param name="promptElement">Prompt node</param>
		/// <param name="rootLevel">Root transaction level</param>
		/// <param name="usedCompoundOrderNames">Collection of used order names</param>
        private void AddOrdersForPK(PromptElement promptElement, TransactionLevel rootLevel, IList<string> usedCompoundOrderNames)
        {
            // Lazy query: it is re-evaluated by each Count and First call below.
            var primaryKeys = rootLevel.PrimaryKey.Where(pkAttribute => pkAttribute.Attribute.Type != eDBType.BLOB &&
                    pkAttribute.Attribute.Type != eDBType.GEOGRAPHY &&
                    pkAttribute.Attribute.Type != eDBType.BITMAP &&
                    pkAttribute.Attribute.Class != AttributeClass.Image &&
                    pkAttribute.Attribute.Class != AttributeClass.Video);

            // With two or more orderable key attributes a compound order is built; with exactly
            // one, a simple order; with none, no key order at all.
            if (primaryKeys.Count() > 1)
            {
                OrderElement orderElement = new OrderElement();

                // La PK se agrega al order como conjunto
                foreach (TransactionAttribute att in rootLevel.PrimaryKey)
                {
                    AddOrderAttribute(orderElement, att, att.Attribute.ContextualTitleProperty, true);

                    orderElement.Name = att.Attribute.ContextualTitleProperty;
                }

                AddOrder(promptElement, orderElement, usedCompoundOrderNames);
            }
            else if (primaryKeys.Count() == 1)
            {
                var so = new SimpleOrderElement();

                so.Attribute = primaryKeys.First().Attribute;

                AddSimpleOrder(promptElement, so);
            }
        }

		/// <param name="promptElement">Prompt node</param>
		/// <param name="simpleOrder">Simple order element</param>
        private void AddSimpleOrder(PromptElement promptElement, SimpleOrderElement simpleOrder)
        {
            // The Orders node is created lazily by whichever order helper runs first.
            if (promptElement.Orders == null)
            {
                promptElement.Orders = new OrdersElement();
            }

            // Simple orders are compared by attribute key, so a second simple order on the same
            // attribute is ignored.
            if (!promptElement.Orders.SimpleOrders.Any(so => so.Attribute.Key == simpleOrder.Attribute.Key))
            {
                promptElement.Orders.Add(simpleOrder);
            }
        }

		/// <param name="promptElement">Prompt node</param>
		/// <param name="orderElement">Order element</param>
		/// <param name="names">List of used names for order objects</param>
        private void AddOrder(PromptElement promptElement, OrderElement orderElement, IList<string> names)
        {
            // Empty compound orders are never stored and take no name.
            if (orderElement.Attributes.Count > 0)
            {
                if (promptElement.Orders == null)
                {
                    promptElement.Orders = new OrdersElement();
                }

                // An order already present, as judged by PlainContains over the existing orders,
                // is skipped and its name is not reserved.
                if (!promptElement.Orders.Orders.ConvertEnumerable<IComparable<CommonOrder>>().PlainContains<CommonOrder>(orderElement) && orderElement.Attributes.Count > 0)
                {
                    // The name is made unique against the names used so far and then reserved, so
                    // the next compound order cannot take it.
                    orderElement.Name = GetNameId(names, orderElement.Name, 1);
                    names.Add(orderElement.Name);
                    promptElement.Orders.Add(orderElement);
                }
            }
        }

		/// <param name="orderElement">Order element</param>
		/// <param name="att">GX transaction attribute</param>
		/// <param name="attDescription">Attribute description</param>
		/// <param name="ascending">Indicate if order is ascending</param>
        private void AddOrderAttribute(OrderElement orderElement, TransactionAttribute att, string attDescription, bool ascending)
        {
            // Adds a new order attribute to the order element and sets its attribute, description
            // and direction.
            var orderAttribute = orderElement.AddOrderAttribute();
            orderAttribute.Attribute = att.Attribute;
            orderAttribute.Description = attDescription;
            orderAttribute.Ascending = ascending;
        }
		#endregion // Grid orders

		/// <param name="prompt">Prompt node</param>
		/// <param name="trn">GX transaction object</param>
		/// <param name="relation">Structure field relations</param>
		/// <param name="generalSettings">RaltaVio general settings</param>
		#region Grid Filter

        private void AddGridFilter(PromptElement prompt, Transaction trn, TransactionLevelRelation relation, SELDAZOGeneralSettings generalSettings)
        {
            // Filters are collected into a new element first and assigned to the prompt only after
            // ShouldGenerateDetailedFilters decides to keep them.
            FilterElement filterElement = new FilterElement();
            TransactionLevel rootLevel = trn.Structure.Root;

            // When HasDAFilter allows it, the description attribute filter goes first, under its
            // own name, with no description and an empty default.
            if (InstanceGeneratorHelpers.HasDAFilter(rootLevel, relation))
            {
                AddFilterAttribute(filterElement, trn.Model, rootLevel.DescriptionAttribute.Name, "", rootLevel.DescriptionAttribute.Attribute, string.Empty, ElementRelativePositionEnum.None);
            }

            foreach (TransactionAttribute att in rootLevel.Attributes)
            {
                // Attributes instantiated by the relation get no filter at all.
                if (InstanceGeneratorHelpers.IsInstantiatedAttribute(att.Attribute, relation))
                    continue;

                if (InstanceGeneratorHelpers.GenerateDateFilter(att, relation, generalSettings))
                {
                    // Without both the date range setting and SmoothUX, a date attribute gets two
                    // filters, e.g. FromOrderDate and ToOrderDate, labelled with the configured
                    // From and To labels plus the attribute title and using the configured
                    // defaults; the To filter is marked FilterToAttribute.
                    if (!generalSettings.GetPropertyValue<bool>("UseDateRangeFiltersInGridGeneration") || !generalSettings.HasSmoothUX())
                    {
                        AddFilterAttribute(filterElement, trn.Model, string.Format("From{0}", att.Name), string.Format("{0} {1}", generalSettings.GetPropertyValue<string>("LabelDateFrom"), att.Attribute.ContextualTitleProperty), att.Attribute, generalSettings.GetPropertyValue<string>("DefaultDateFrom"), ElementRelativePositionEnum.None);
                        AddFilterAttribute(filterElement, trn.Model, string.Format("To{0}", att.Name), string.Format("{0} {1}", generalSettings.GetPropertyValue<string>("LabelDateTo"), att.Attribute.ContextualTitleProperty), att.Attribute, generalSettings.GetPropertyValue<string>("DefaultDateTo"), ElementRelativePositionEnum.FilterToAttribute);
                    }
                    else
                    {
                        // Otherwise one Range filter named after the attribute is added directly,
                        // without the duplicate-name check that AddFilterAttribute makes.
                        filterElement.Add(new FilterAttributeElement(att.Name)
                        {
                            BasedOn = att.Attribute,
                            FilterType = FilterType.Range.ToString()
                        });
                    }
                    // A date attribute never also gets the foreign description attribute filter
                    // below.
                    continue;
                }

                if (InstanceGeneratorHelpers.IsForeingDAAttribute(att, rootLevel))
                {
                    AddFilterAttribute(filterElement, trn.Model, att.Name, "", att.Attribute, string.Empty, ElementRelativePositionEnum.None);
                }
            }

            // When the detailed filters are rejected, the prompt still gets a Filter node, but an
            // empty one.
            if (ShouldGenerateDetailedFilters(prompt, filterElement, generalSettings))
                prompt.Filter = filterElement;
            else
                prompt.Filter = new FilterElement();
        }

        /// <summary>
        /// Drops the detailed filters only when a generic filter is configured, there is exactly
        /// one filter attribute, it is not time-based, and it is based on an attribute that the
        /// generic filter already covers; e.g. a lone description attribute filter on an attribute
        /// shown in the grid gives an empty filter node.
        /// </summary>
        private bool ShouldGenerateDetailedFilters(PromptElement promptElement, FilterElement filterElement, SELDAZOGeneralSettings generalSettings)
        {
            if (InstanceGeneratorHelpers.HasGenericFilter(generalSettings) && filterElement.FilterAttributes.Count() == 1)
            {
                var filterAttribute = filterElement.FilterAttributes.First();

                if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsTimeBasedTypedObject(filterAttribute.TypeInfo))
                {
                    return true;
                }

                if (filterAttribute.BasedOn != null && filterAttribute.BasedOn is Attribute)
                {
                    return !IsAttributeContainedInGenericFilterConditionAttributes(promptElement, filterAttribute.BasedOn as Attribute);
                }
            }
            return true;
        }

        private bool IsAttributeContainedInGenericFilterConditionAttributes(PromptElement promtElement, Attribute lastAttribute)
        {
            if(promtElement.Attributes != null && promtElement.Attributes.Attributes != null)
            {
                // True only when the resolver accepts the attribute and that same attribute object
                // is one of the prompt grid attributes.
                return Editor.GenericFilterConditionAttributesResolver.AddAttributeToGenericFilter(lastAttribute) && promtElement.Attributes.Attributes.Where(att => att.Attribute == lastAttribute).Any();
            }
            // Without grid attributes the attribute is treated as not covered, so the caller keeps
            // the filters.
            return false;
        }

        /// <param name="filterElement">Filter node</param>
        /// <param name="model">Model object</param>
        /// <param name="name">Filter attribute name</param>
        /// <param name="description">Filter attribute description</param>
        /// <param name="typedObject">Typed Object which the filter attribute is based on</param>
        /// <param name="defaultValue">Default value of the filter attribute</param>
        /// <param name="elementRelativePosition">Relative position of the element (for Frame views builder)</param>
        private void AddFilterAttribute(FilterElement filterElement, KBModel model, string name, string description, ITypedObject typedObject, string defaultValue, ElementRelativePositionEnum elementRelativePosition)
        {
            FilterAttributeElement filterAtt = new FilterAttributeElement(name);

            // Filter attributes are compared through PlainContains, so a filter matching one
            // already present is not added and none of its properties are set.
            if(!filterElement.FilterAttributes.ConvertEnumerable<IComparable<CommonFilterAttribute>>().PlainContains<CommonFilterAttribute>(filterAtt))
            { 
                filterElement.Add(filterAtt);

                // An empty description leaves whatever description the new filter element already
                // has.
                if (description != string.Empty)
                    filterAtt.Description = description;

                // Typed objects that are not KB objects leave BasedOn null.
                filterAtt.BasedOn = typedObject as KBObject;
                filterAtt.Default = defaultValue;
                filterAtt.ElementRelativePosition = elementRelativePosition;

                // With a non-null default the ControlType is read from the typed object itself;
                // with a null default an attribute is looked up in the model by the filter name,
                // which may find none.
                PropertiesObject att = defaultValue != null ? (PropertiesObject)typedObject : Attribute.Get(model, name);

                // AllValue is set only when the ControlType property read is 0; if no object was
                // found it stays unset.
                if (att != null && att.GetPropertyValue<int>("ControlType") == 0)
                {
                    filterAtt.AllValue = true;
                }
            }
        }

		/// <param name="iList">List of transaction attributes</param>
		/// <param name="att">GX attribute</param>
        private bool containsAttribute(IList<TransactionAttribute> iList, Attribute att)
        {
            foreach (TransactionAttribute tatt in iList)
            {
                // Matches the attribute itself or any of its subtypes, returning at the first hit.
                if (tatt.Attribute == att || tatt.Attribute.IsSubtypeOf(att))
                {
                    return true;
                }

            }

            return false;
        }

		/// <param name="name">Attribute name</param>
		/// <param name="level">Transaction level</param>
		/// <returns>Transaction attribute</returns>
        private TransactionAttribute getTransactionAttribute(string name, TransactionLevel level)
        {
            foreach (TransactionAttribute att in level.Attributes)
            {
                // Exact, case-sensitive match on the name; the first match wins and null is
                // returned when the level has no such attribute.
                if (att.Name.Equals(name))
                {
                    return att;
                }
            }

            return null;
        }

		/// <param name="list">List of used names</param>
		/// <param name="suggestName">Suggested name</param>
		/// <param name="index">Counter</param>
		/// <returns>A name id</returns>
        private string GetNameId(IList<string> list, string suggestName, int index)
        {
            // Recurses, appending the counter each time a name is taken; the counter passed on is
            // the same 1, so with "Id" and "Id1" already used the suggestion "Id" becomes "Id11".
            if (list.Contains(suggestName))
            {
                return GetNameId(list, string.Format("{0}{1}", suggestName, index.ToString()), index++);
            }
            else
            {
                return suggestName;
            }
        }
		#endregion
		#endregion // Prompt sections
		#endregion // Main methods
	}
}
