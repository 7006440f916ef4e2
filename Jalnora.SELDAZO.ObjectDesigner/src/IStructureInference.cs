/*
 * Contract for supplying candidate attributes, orders, filters and an internal name. It also
 * supplies significant attributes through three out parameters, which every implementation must
 * assign.
 */
using System.Collections.Generic;

namespace Jalnora.SELDAZO.ObjectDesigner
{
    using Artech.Common.Properties;
    using System.Collections.Generic;

    public interface IStructureInference
    {
        List<AbstractAttribute> GetCandidateAttributes();
        List<AbstractOrder> GetCandidateOrders();
        string GetCandidateInternalName();
        void GetSignificantAttributes(out List<AbstractAttribute> pkAtts, out AbstractAttribute datt, out AbstractAttribute iatt);
        List<AbstractFilter> GetCandidateFilters();

    }
}
