/*
 * Turns an SDT or a transaction into candidate grid attributes, one per SDT leaf item or per
 * root-level transaction attribute, each visible by default. Filters and orders are not inferred
 * and come back as null.
 */
using System.Collections.Generic;
using System.Linq;

namespace Jalnora.SELDAZO.ObjectDesigner
{
    public class SDTStructureInference : ObjectStructureInferenceBase, IStructureInference
    {
        private readonly Artech.Architecture.Common.Objects.KBObject m_Object;

        public SDTStructureInference(Artech.Architecture.Common.Objects.KBObject o)
        {
            m_Object = o;
        }

        /// <summary>
        /// Example: an object named Customer gives "GridCustomer".
        /// </summary>
        public string GetCandidateInternalName()
            => $"Grid{m_Object.Name}";

        /// <summary>
        /// Any object that is neither an SDT nor a transaction yields an empty list.
        /// </summary>
        public override List<AbstractAttribute> GetCandidateAttributes()
        {
            List<AbstractAttribute> candidateAtts = new List<AbstractAttribute>();

            if (m_Object is Artech.Genexus.Common.Objects.SDT sdt)
            {
                // Only leaf items become attributes, so group items are skipped and only their
                // leaves appear.
                foreach (Artech.Genexus.Common.Parts.SDT.SDTItem item in sdt.SDTStructure.Root.GetItems<Artech.Genexus.Common.Parts.SDT.SDTItem>().Where(i => i.IsLeafItem))
                {
                    AbstractAttribute abstractAtt = new AbstractAttribute();

                        // The candidate is based on the item's BasedOn key when it has one;
                        // otherwise BasedOn is null.
                        if (item.BasedOn != null)
                        {
                            abstractAtt.BasedOn = new Common.Types.BasedOnReference(item.BasedOn.Key);
                        }
                        else 
                        {
                            abstractAtt.BasedOn = null;
                        }

                    abstractAtt.CandidateInternalName = item.Name;
                    abstractAtt.Field = item.Name;
                    abstractAtt.Name = item.Name;
                    abstractAtt.VisibleDefault = true;
                    candidateAtts.Add(abstractAtt);
                }
            }
            else if(m_Object is Artech.Genexus.Common.Objects.Transaction trn)
            {
                // Only the root level's attributes are taken, each based on its own attribute key.
                foreach (Artech.Genexus.Common.Parts.TransactionAttribute tat in trn.Structure.Root.Attributes)
                {
                    
                    AbstractAttribute abstractAtt = new AbstractAttribute
                    {
                        BasedOn = new Common.Types.BasedOnReference(tat.Attribute.Key),
                        CandidateInternalName = tat.Attribute.Name,
                        Field = tat.Attribute.Name,
                        Name = tat.Attribute.Name,
                        VisibleDefault = true
                    };
                    candidateAtts.Add(abstractAtt);

                }
            }

            return candidateAtts;
        }

        /// <summary>
        /// Returns null rather than an empty list, so callers must check for null.
        /// </summary>
        public List<AbstractFilter> GetCandidateFilters()
        {
            return null;
        }

        public List<AbstractOrder> GetCandidateOrders()
        {
            return null;
        }
    }

}
