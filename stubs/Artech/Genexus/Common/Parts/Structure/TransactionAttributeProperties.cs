// Stand-in for the host IDE SDK: the property bag of an attribute in a transaction structure (it owns itself and knows its attribute).
using Artech.Common.Properties;

namespace Artech.Genexus.Common.Parts.Structure
{
    public class TransactionAttributeProperties : PropertyManager
    {
        public TransactionAttributeProperties(TransactionAttribute attribute)
        {
            Attribute = attribute;
            Owner = this;
            // Shown in the default forms, with its autolink, unless set otherwise.
            AddDefinitions(new[] { new PropDefinition("IncludeInForms", typeof(bool), "General", "Show in default forms", true), new PropDefinition("AutoLink", typeof(bool), "General", "Autolink", true) });
        }

        public TransactionAttribute Attribute { get; }
    }
}
