/*
 * Declares the transaction attribute boolean property "IncludeInForms" as a singleton, with a
 * helper that reads it directly from a TransactionAttribute.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common.Parts;

namespace LanviRa.Utils.PropertiesDefinition
{
    public class ShowInDefaultFormProperty : Property<bool>
    {
        public static readonly ShowInDefaultFormProperty Instance = new ShowInDefaultFormProperty();

        private ShowInDefaultFormProperty() : base("IncludeInForms", Artech.Genexus.Common.Properties.TransactionAttribute.ShowInDefaultForms_DisplayName) { }

        /// <summary>
        /// This reads from the attribute's own property bag; a null trnAtt throws before any
        /// lookup.
        /// </summary>
        public bool GetValue(TransactionAttribute trnAtt)
        {
            return GetValue(trnAtt.Properties);
        }
    }

}
