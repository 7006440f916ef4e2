/*
 * Builds flat candidate lists of attributes, orders and filters from a knowledge base object's
 * structure, for use by a designer. ObjectStructureHelper chooses an inference class from the
 * object's type and the requested data source. DataProviderStructureInference reads a data
 * provider's output SDT or transaction, its order-by parameters and its other parameters into the
 * plain Abstract* holder classes. ObjectStructureInferenceBase picks the key, description and
 * image attributes out of whatever list a subclass's GetCandidateAttributes returns.
 */
using System;
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Artech.Common;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.Types;
using System.Linq;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Exception;     
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using LanviRa.Resources;
using BasedOnReference = Jalnora.SELDAZO.Common.Types.BasedOnReference;

namespace Jalnora.SELDAZO.ObjectDesigner
{
    /// <summary>
    /// One candidate attribute. The data provider reader sets only BasedOn, CandidateInternalName,
    /// Name and VisibleDefault, so its key, description and image flags stay false and
    /// GetSignificantAttributes finds no key, description or image among them.
    /// </summary>
    public class AbstractAttribute
    {
        public string CandidateInternalName { get; set; }
        public string Name { get; set; }
        public Boolean IsPrimaryKey { get; set; }
        public Boolean IsDescriptionAttribute { get; set; }
        public Boolean IsImageAttribute { get; set; }
        public Boolean VisibleDefault { get; set; }
        public BasedOnReference BasedOn { get; set; }
        public string Field { get; set; }
    }

    /// <summary>
    /// One candidate filter. Description stays null for a filter based on a domain, and BasedOn
    /// also stays null for a parameter object that is not attribute-typed.
    /// </summary>
    public class AbstractFilter
    {
        public string CandidateInternalName { get; set; }
        public string Description { get; set; }
        public BasedOnReference BasedOn { get; set; }
        public Boolean IsMultiple { get; set; }
    }

    public class AbstractOrderAttribute
    {
        public KBObjectReference Attribute { get; set; }
        public string Description { get; set; }
    }

    public class AbstractOrder
    {
        /// <summary>
        /// Attributes starts as an empty list so that callers can add to it without a null check;
        /// the data provider's two fixed orders leave it empty.
        /// </summary>
        public AbstractOrder()
        {
            Attributes = new List<AbstractOrderAttribute>();
        }
        public string Name { get; set; }
        public string CandidateInternalName { get; set; }
        public List<AbstractOrderAttribute> Attributes { get; set; }
    }
    

    public static class ObjectStructureHelper
    {

        /// <summary>
        /// Passes Datasource_Enum.Any, so a transaction gets TransactionStructureInference rather
        /// than the business component reading.
        /// </summary>
        public static IStructureInference GetStructureInference(KBObject kbo)
        {
            return GetStructureInference(kbo, Datasource_Enum.Any);
        }

        /// <summary>
        /// A transaction used as a business component is read through its SDT-style structure. Any
        /// other type not listed throws.
        /// </summary>
        public static IStructureInference GetStructureInference(KBObject kbo,Datasource_Enum source)
        {
            // The checks run in order: transaction, then data provider, then SDT. The variable o
            // is reused only to test each cast.
            KBObject o = kbo as Transaction;
            if (o != null)
            {
                if (source == Datasource_Enum.BusinessComponent)
                    return new SDTStructureInference(kbo);
                else
                    return new TransactionStructureInference(kbo);
            }
            o = kbo as DataProvider;
            if (o != null)
                return new DataProviderStructureInference(kbo);
            o = kbo as SDT;
            if (o != null)
                return new SDTStructureInference(kbo);
            throw new SELDAZOObjectDesignerException(Messages.FormDesignerUnsupportedKBObjectStructureInference);
            
        }
    }

    public abstract class ObjectStructureInferenceBase
    {
        /// <summary>
        /// Each subclass supplies the list; GetSignificantAttributes calls it once and reads only
        /// its flags.
        /// </summary>
        public abstract List<AbstractAttribute> GetCandidateAttributes();

        /// <summary>
        /// Every primary key attribute is collected. If several attributes are flagged as
        /// description or image, the last one wins.
        /// </summary>
        public void GetSignificantAttributes(out List<AbstractAttribute> pkAtts, out AbstractAttribute datt,out AbstractAttribute iatt)
        {
            // The list is fetched once so that all three results come from the same list. For
            // example, A(key, description) and B(description, image) give pkAtts [A], datt B and
            // iatt B. An empty list gives an empty pkAtts and two nulls.
            List<AbstractAttribute> atts = GetCandidateAttributes();
            pkAtts = new List<AbstractAttribute>();
            datt = null;
            iatt = null;
            pkAtts.AddRange(atts.Where(att => att.IsPrimaryKey));
            foreach (AbstractAttribute att in atts)
            {
                if (att.IsDescriptionAttribute)
                    datt = att;
                if (att.IsImageAttribute)
                    iatt = att;
            }
        }
    }

    

    public class DataProviderStructureInference : ObjectStructureInferenceBase, IStructureInference
    {
        /// <summary>
        /// Held as a general KBObject; each method below casts it to DataProvider with as.
        /// </summary>
        private readonly KBObject m_Object;

        public DataProviderStructureInference(KBObject o)
        {
            m_Object = o;
        }

        #region IStructureInference Members

        public string GetCandidateInternalName()
        {
            // For example, a data provider named "Customers" gives "GridCustomers".
            return string.Format("Grid{0}",m_Object.Name);
            
        }

        public override List<AbstractAttribute> GetCandidateAttributes()
        {
            DataProvider dp = m_Object as DataProvider;
            List<AbstractAttribute> atts = new List<AbstractAttribute>();

            // Its output SDT reference must resolve to something. Only leaf SDT items that have a
            // base are used; a transaction output uses its stored attributes that are not
            // formulas.
            KBObject o = dp.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(dp.Model);
            SDT SDTd = o as SDT;
            if (SDTd != null)
            {
                // Group items are skipped. Leaf items are skipped when BasedOn or its Key is null,
                // so the SDT can yield fewer attributes than it has leaves.
                foreach (SDTItem item in SDTd.SDTStructure.Root.GetItems<SDTItem>().Where(i => i.IsLeafItem))
                {
                    if (item.BasedOn != null && item.BasedOn.Key != null)
                    {
                        // The item name serves as both the internal name and the display name;
                        // every attribute is visible by default.
                        AbstractAttribute abstractAtt = new AbstractAttribute()
                        {
                            BasedOn = new BasedOnReference(item.BasedOn.Key),
                            CandidateInternalName = item.Name,
                            Name = item.Name,
                            VisibleDefault = true
                        };
                        atts.Add(abstractAtt);
                    }
                }
            }
            else
            {
                //asumo que es una transaccion
                Transaction t = o as Transaction;
                if (t != null)
                {
                    // Attributes are read from the root level of the transaction structure; a
                    // formula is detected through its idATTISFORMULA property being true.
                    foreach (Artech.Genexus.Common.Parts.TransactionAttribute att in t.Structure.Root.Attributes.Where(a => !a.IsInferred && !a.Attribute.GetPropertyValue<bool>("idATTISFORMULA")))
                    {
                        AbstractAttribute abstractAtt = new AbstractAttribute()
                            {
                                BasedOn = new BasedOnReference(att.Key),
                                CandidateInternalName = att.Name,
                                Name = att.Name,
                                VisibleDefault = true
                            };
                        atts.Add(abstractAtt);
                    }
                }
            }



            // The order follows the SDT items or transaction attributes as they are enumerated.
            return atts;
        }

        /// <summary>
        /// When the data provider takes order-by parameters, exactly two fixed orders are offered,
        /// with no attributes.
        /// </summary>
        public List<AbstractOrder> GetCandidateOrders()
        {
            DataProvider dp = m_Object as DataProvider;
            List<AbstractOrder> orders = new List<AbstractOrder>();

            // Without order-by parameters the result is an empty list.
            if (ParametersHelper.ContainsOrderByParameters(dp))
            {
                //first order
                AbstractOrder order = new AbstractOrder()
                    {
                        CandidateInternalName = "FirstOrder",
                        Name = "First Order"
                    };
                // The same variable is reused for the second order after the first has been added.
                orders.Add(order);

                order = new AbstractOrder()
                    {
                        CandidateInternalName = "SecondOrder",
                        Name = "Second Order"
                    };
                orders.Add(order);
            }
            return orders;
        }

        /// <summary>
        /// One filter for each parameter that is not predefined. An attribute parameter takes the
        /// attribute's title and key. A variable takes its base attribute, or else its domain,
        /// which carries no description. Anything else throws.
        /// </summary>
        public List<AbstractFilter> GetCandidateFilters()
        {
            DataProvider dp = m_Object as DataProvider;
            List<AbstractFilter> filters = new List<AbstractFilter>();
            // One filter per parameter, in the order that NotPredefinedParameters returns them.
            foreach (Artech.Genexus.Common.Objects.Parameter param in Jalnora.SELDAZO.Common.Helpers.Parameters.DataProviders.NotPredefinedParameters(dp))
            {
                AbstractFilter af = new AbstractFilter();
                // The internal name comes from the parameter helper, not from the parameter's own
                // name.
                af.CandidateInternalName = ParametersHelper.CandidateParameterName(param);
                if (param.IsAttribute)
                {
                    // The attribute is looked up again by the parameter object's name in the data
                    // provider's model, which gives its contextual title and key.
                    var att = Artech.Genexus.Common.Objects.Attribute.Get(dp.Model, param.Object.Name);
                    af.Description = att.ContextualTitleProperty;
                    af.BasedOn = new BasedOnReference(att.Key);
                    
                }
                else
                {
                    // A parameter object that is not attribute-typed skips this block, so its
                    // filter gets only the internal name and IsMultiple.
                    IAttributeTypedObject iaso = param.Object as IAttributeTypedObject;
                    if (iaso != null)
                    {
                        Artech.Genexus.Common.Objects.Attribute att = iaso.AttributeBasedOn;
                        if (att != null)
                        {
                            af.Description = att.ContextualTitleProperty;
                            af.BasedOn = new BasedOnReference(att.Key);
                        }
                        else
                        {
                            // The domain is consulted only when there is no base attribute, so a
                            // variable that has both uses the attribute.
                            Artech.Genexus.Common.Objects.Domain domain = (param.Object as IDomainTypedObject).DomainBasedOn;
                            if (domain != null)
                            {
                                af.BasedOn = new BasedOnReference(domain.Key);
                                
                            }
                            else
                            {
                                // Throwing here stops the whole loop, so no filters are returned
                                // for the data provider; the message is formatted with the
                                // parameter's name.
                                throw new System.Exception(string.Format(Messages.DataproviderParameterMustBeBasedOnAttributeOrDomain, param.Name));
                            }
                        }
                    }
                }
                // Set for every parameter, including those that got no base.
                af.IsMultiple = param.Object.IsCollection;

                // Filters are added even when Description or BasedOn was left null.
                filters.Add(af);
            }
            // A data provider whose parameters are all predefined gives an empty list.
            return filters;
        }
        #endregion
    }
}
