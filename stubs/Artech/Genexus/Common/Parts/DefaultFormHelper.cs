// Stand-in for the host IDE SDK: helpers of the default form of a transaction.
using System.Collections.Generic;

namespace Artech.Genexus.Common.Parts
{
    public static class DefaultFormHelper
    {
        /// <summary>Each foreign key attribute of the level, with the description attribute of the level it points to.</summary>
        public static Dictionary<TransactionAttribute, Artech.Genexus.Common.Objects.Attribute> CalculateRelations(TransactionLevel level)
        {
            var relations = new Dictionary<TransactionAttribute, Artech.Genexus.Common.Objects.Attribute>();
            foreach (TransactionAttribute attribute in level.ForeignKeyAttributes)
            {
                TransactionAttribute description = attribute.ForeignKeyTo?.RelatedLevel?.DescriptionAttribute;
                if (description?.Attribute != null)
                    relations[attribute] = description.Attribute;
            }
            return relations;
        }
    }
}
