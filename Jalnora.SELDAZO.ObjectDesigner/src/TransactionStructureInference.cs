/*
 * Infers grid attributes, filters and orders from a transaction's root level. Attributes cover
 * every root attribute, with visibility switched off by two relation checks. Filters come from the
 * description attribute, date and datetime attributes, and attributes matching a foreign key's
 * related description attribute. Orders come from primary key members, the description attribute
 * and database-sourced table indexes. GetAttributeDescription walks inferred attributes back to
 * the transaction they come from to choose a title. Every instance method requires the wrapped
 * object to be a transaction.
 */
using System.Collections.Generic;
using System.Linq;
using Artech.Common.Properties;

namespace Jalnora.SELDAZO.ObjectDesigner
{
    public class TransactionStructureInference : ObjectStructureInferenceBase, IStructureInference
    {
        private readonly Artech.Architecture.Common.Objects.KBObject m_Object;

        public TransactionStructureInference(Artech.Architecture.Common.Objects.KBObject o)
        {
            m_Object = o;
        }

        /// <summary>
        /// Example: a transaction named Customer gives "GridCustomer".
        /// </summary>
        public string GetCandidateInternalName()
            => $"Grid{m_Object.Name}";

        public override List<AbstractAttribute> GetCandidateAttributes()
        {
            // The as cast yields null for a non-transaction, and the member access then throws.
            Artech.Genexus.Common.Parts.TransactionLevel rootTrn = (m_Object as Artech.Genexus.Common.Objects.Transaction).Structure.Root;

            // The relation dictionary maps level attributes to attributes; it is consulted below
            // only when it is non-null.
            var IGDictionary = Artech.Genexus.Common.Parts.DefaultFormHelper.CalculateRelations(rootTrn);

            List<AbstractAttribute> candidateAtts = new List<AbstractAttribute>();
            foreach (Artech.Genexus.Common.Parts.TransactionAttribute tatt in rootTrn.Attributes)
            {
                // Each attribute starts visible, and the two checks below can only switch it off.
                bool visible = true;
                // Verify if the fk table is in the Level
                if (IGDictionary != null && IGDictionary.ContainsKey(tatt))
                {
                    // When the mapped attribute is itself in the root level, the current attribute
                    // is hidden.
                    Artech.Genexus.Common.Objects.Attribute att = IGDictionary[tatt];
                    if (rootTrn.ContainsAttribute(att))
                        visible = false;
                }
                
                // Verify if is a fk to other level
                if (rootTrn.ForeignKeyAttributes != null && rootTrn.ForeignKeyAttributes.Contains(tatt) && rootTrn.PrimaryKey != null && !rootTrn.PrimaryKey.Contains(tatt) && !tatt.IsDescriptionAttribute)
                {
                    // Only foreign keys that are neither primary key members nor description
                    // attributes reach here. Example: CountryId points to a Country level whose
                    // description is CountryName; if CountryName, or a subtype of it, is inferred
                    // into this level, CountryId is hidden.
                    Artech.Genexus.Common.Parts.TransactionAttribute inferredLevelDA = null;
                    if (tatt.ForeignKeyTo != null && tatt.ForeignKeyTo.RelatedLevel != null)
                    {
                        // The assignment inside the condition captures the related level's
                        // description attribute for the check below.
                        if ((inferredLevelDA = tatt.ForeignKeyTo.RelatedLevel.DescriptionAttribute) != null)
                        {
                            if (rootTrn.InferredAttributes != null && rootTrn.InferredAttributes.Any(infAtt => infAtt.Attribute == inferredLevelDA.Attribute || infAtt.Attribute.IsSubtypeOf(inferredLevelDA.Attribute)))
                                visible = false;
                        }
                    }
                }
                // Key, description and image flags are copied from the level attribute, and
                // BasedOn uses the underlying attribute's key.
                AbstractAttribute abstractAtt = new AbstractAttribute()
                {
                    Name = tatt.Name,
                    CandidateInternalName = tatt.Name,
                    IsDescriptionAttribute = tatt.IsDescriptionAttribute,
                    IsImageAttribute = tatt.IsImageAttribute,
                    IsPrimaryKey = tatt.IsKey,
                    BasedOn = new Common.Types.BasedOnReference(tatt.Attribute.Key),
                    VisibleDefault = visible
                };
                candidateAtts.Add(abstractAtt);
            }
            return candidateAtts;
        }

        public List<AbstractFilter> GetCandidateFilters()
        {
            Artech.Genexus.Common.Parts.TransactionLevel rootTrn = (m_Object as Artech.Genexus.Common.Objects.Transaction).Structure.Root;

            List<AbstractFilter> candidateFilters = new List<AbstractFilter>();
            // A date or datetime description attribute is skipped here because the loop below
            // already adds it as a date filter, so it is not offered twice.
            if (rootTrn.DescriptionAttribute != null && rootTrn.DescriptionAttribute.Attribute.Type != Artech.Genexus.Common.eDBType.DATE && rootTrn.DescriptionAttribute.Attribute.Type != Artech.Genexus.Common.eDBType.DATETIME)
            {
                // Example: a description attribute CustomerName gives a filter named
                // "CustomerName_Filter" titled with its form title.
                AbstractFilter abstractFilter = new AbstractFilter()
                {
                    CandidateInternalName = $"{rootTrn.DescriptionAttribute.Name}_Filter",
                    Description = GetAttributeDescription(rootTrn.DescriptionAttribute,
                        Artech.Genexus.Common.Parts.AttributeTitle.Form),
                    BasedOn = new Common.Types.BasedOnReference(rootTrn.DescriptionAttribute.Attribute.Key),
                    IsMultiple = false
                };
                candidateFilters.Add(abstractFilter);
            }

            foreach (Artech.Genexus.Common.Parts.TransactionAttribute tatt in rootTrn.Attributes)
            {
                if (tatt.Attribute.Type == Artech.Genexus.Common.eDBType.DATE || tatt.Attribute.Type == Artech.Genexus.Common.eDBType.DATETIME)
                {
                    // Date filters use the attribute's contextual title rather than
                    // GetAttributeDescription.
                    AbstractFilter abstractFilter = new AbstractFilter()
                    {
                        CandidateInternalName = $"{tatt.Name}_Filter",
                        Description = tatt.Attribute.ContextualTitleProperty,
                        BasedOn = new Common.Types.BasedOnReference(tatt.Attribute.Key),
                        IsMultiple = false
                    };
                    candidateFilters.Add(abstractFilter);
                }
                else
                {
                    // A non-date attribute gets a filter for each foreign key whose related
                    // level's description attribute it equals or subtypes, so two keys resolving
                    // to the same description add two filters.
                    foreach (Artech.Genexus.Common.Parts.TransactionAttribute fkAtt in rootTrn.ForeignKeyAttributes)
                    {
                        // The null-conditional chain skips keys that have no related level or no
                        // description attribute.
                        if (fkAtt?.ForeignKeyTo?.RelatedLevel?.DescriptionAttribute != null)
                        {
                            if (tatt.Attribute == fkAtt.ForeignKeyTo.RelatedLevel.DescriptionAttribute.Attribute ||
                                tatt.Attribute.IsSubtypeOf(fkAtt.ForeignKeyTo.RelatedLevel.DescriptionAttribute.Attribute))
                            {
                                AbstractFilter abstractFilter = new AbstractFilter()
                                {
                                    CandidateInternalName = $"{tatt.Name}_Filter",
                                    Description = GetAttributeDescription(tatt,
                                        Artech.Genexus.Common.Parts.AttributeTitle.Form),
                                    BasedOn = new Common.Types.BasedOnReference(tatt.Attribute.Key),
                                    IsMultiple = false
                                };
                                candidateFilters.Add(abstractFilter);
                            }
                        }
                    }
                }
            }
            return candidateFilters;
        }

        public List<AbstractOrder> GetCandidateOrders()
        {
            Artech.Genexus.Common.Objects.Transaction trn = m_Object as Artech.Genexus.Common.Objects.Transaction;
            Artech.Genexus.Common.Parts.TransactionLevel rootTrn = trn.Structure.Root;

            List<AbstractOrder> candidateOrders = new List<AbstractOrder>();
            // Each primary key member that is not longvarchar, blob, boolean, calculated or
            // parametrized calculated gets its own single-attribute order, for example
            // "Order_CustomerId".
            foreach (Artech.Genexus.Common.Parts.TransactionAttribute tatt in rootTrn.PrimaryKey)
            {
                if (tatt.Attribute.Type != Artech.Genexus.Common.eDBType.LONGVARCHAR && tatt.Attribute.Type != Artech.Genexus.Common.eDBType.BLOB && tatt.Attribute.Type != Artech.Genexus.Common.eDBType.Boolean && tatt.Attribute.Class != Artech.Genexus.Common.AttributeClass.Calculated && tatt.Attribute.Class != Artech.Genexus.Common.AttributeClass.ParametrizedCalculated)
                {
                    AbstractOrder order = new AbstractOrder()
                    {
                        CandidateInternalName = $"Order_{tatt.Name}"
                    };
                    AbstractOrderAttribute abstractOrdAtt = new AbstractOrderAttribute()
                    {
                        Attribute = new Artech.Architecture.Common.Objects.KBObjectReference(tatt),
                        Description = tatt.Name
                    };
                    order.Attributes.Add(abstractOrdAtt);

                    candidateOrders.Add(order);
                }
            }
            if (rootTrn.DescriptionAttribute != null)
            {
                // The same type and class exclusions apply, and a description attribute that is
                // already a key member is skipped so the same order is not offered twice.
                if (rootTrn.DescriptionAttribute.Attribute.Type != Artech.Genexus.Common.eDBType.LONGVARCHAR &&
                    rootTrn.DescriptionAttribute.Attribute.Type != Artech.Genexus.Common.eDBType.BLOB &&
                    rootTrn.DescriptionAttribute.Attribute.Type != Artech.Genexus.Common.eDBType.Boolean &&
                    rootTrn.DescriptionAttribute.Attribute.Class != Artech.Genexus.Common.AttributeClass.Calculated &&
                    rootTrn.DescriptionAttribute.Attribute.Class != Artech.Genexus.Common.AttributeClass.ParametrizedCalculated
                    && !(trn.Structure.Root.PrimaryKey).Contains(rootTrn.DescriptionAttribute)
                )
                {
                    var tatt = rootTrn.DescriptionAttribute;
                    AbstractOrder order = new AbstractOrder()
                    {
                        CandidateInternalName = $"Order_{tatt.Name}"
                    };
                    AbstractOrderAttribute abstractOrdAtt = new AbstractOrderAttribute()
                    {
                        Attribute = new Artech.Architecture.Common.Objects.KBObjectReference(tatt),
                        Description = tatt.Name
                    };
                    order.Attributes.Add(abstractOrdAtt);

                    candidateOrders.Add(order);
                }
            }

            // Each table index gets one order when its source is the database and none of its
            // members is boolean. The order is named after the index and lists its members in
            // index order.
            foreach (Artech.Genexus.Common.Parts.TableIndex tableIndex in rootTrn.AssociatedTable.TableIndexes.Indexes)
            {
                if (tableIndex.Index.Source == Artech.Genexus.Common.IndexSource.DataBase)
                {
                    if (tableIndex.Index.IndexStructure.Members.All(iatt => iatt.Attribute.Type != Artech.Genexus.Common.eDBType.Boolean))
                    {
                        AbstractOrder order = new AbstractOrder()
                        {
                            CandidateInternalName = $"Order_{tableIndex.Index.Name}"
                        };

                        foreach (Artech.Genexus.Common.Parts.IndexMember iAtt in tableIndex.Index.IndexStructure.Members)
                        {
                            AbstractOrderAttribute abstractOrdAtt = new AbstractOrderAttribute()
                            {
                                Attribute = new Artech.Architecture.Common.Objects.KBObjectReference(iAtt.Attribute),
                                Description = iAtt.Attribute.Name
                            };
                            order.Attributes.Add(abstractOrdAtt);
                        }
                        candidateOrders.Add(order);
                    }
                }
            }
            return candidateOrders;
        }

        /// <summary>
        /// An inferred attribute is traced to its originating transaction. If it is that
        /// transaction's description attribute, matched by name, the transaction's description is
        /// returned; if it is a subtype of it, the matching group's description is returned. Every
        /// other case falls back to the attribute's title of the requested kind.
        /// </summary>
        public static string GetAttributeDescription(Artech.Genexus.Common.Parts.TransactionAttribute tAtt,
            Artech.Genexus.Common.Parts.AttributeTitle descType)
        {
            if (tAtt.IsInferred && tAtt.InferredIn != null)
            {
                Artech.Genexus.Common.Objects.Transaction ancestor = GetInferredRelatedTableMainTransaction(tAtt, 0);
                if (ancestor.Structure.Root.DescriptionAttribute != null)
                {
                    if (ancestor.Structure.Root.DescriptionAttribute.Name == tAtt.Name)
                    {
                        return ancestor.Description;
                    }

                    if (tAtt.Attribute.IsSubtypeOf(ancestor.Structure.Root.DescriptionAttribute.Attribute))
                    {
                        return GroupDescription(tAtt.Attribute);
                    }
                }
            }

            return tAtt.GetTitle(descType);
        }

        /// <summary>
        /// Follows InferredIn.RelatedTransaction while the same-named attribute is also inferred
        /// there. The related transaction is returned once the attribute is found held directly or
        /// is not found at all. Depth starts at 0 and recursion continues up to depth 6; if the
        /// chain is still inferred at depth 7, the transaction holding the current attribute is
        /// returned instead.
        /// </summary>
        private static Artech.Genexus.Common.Objects.Transaction GetInferredRelatedTableMainTransaction(Artech.Genexus.Common.Parts.TransactionAttribute tAtt, int inCount)
        {
            Artech.Genexus.Common.Parts.TransactionAttribute relTrnAtt =
                tAtt.InferredIn.RelatedTransaction.Structure.Root.GetAttribute(tAtt.Attribute.Name);
            if (relTrnAtt != null)
            {
                if (relTrnAtt.IsInferred && relTrnAtt.InferredIn != null)
                {
                    if (inCount > 6)
                    {
                        return tAtt.Transaction;
                    }

                    return GetInferredRelatedTableMainTransaction(relTrnAtt, inCount + 1);
                }
            }

            return tAtt.InferredIn.RelatedTransaction;
        }

        private static string GroupDescription(Artech.Genexus.Common.Objects.Attribute att)
        {
            // The first group containing the attribute that also contains the attribute's
            // supertype supplies the description.
            foreach (Artech.Genexus.Common.Objects.Group grp in Artech.Genexus.Common.Objects.Group.GetWithAttribute(att))
            {
                if (grp.GetAttributes().Contains(att.SuperType))
                {
                    return grp.Description;
                }
            }
            // With no such group, the description is an empty string.
            return string.Empty;
        }
    }
}
