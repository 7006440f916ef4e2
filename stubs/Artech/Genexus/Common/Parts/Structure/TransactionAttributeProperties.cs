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

        /// <summary>An attribute is shown in the transaction's default forms unless set otherwise ("IncludeInForms").</summary>
        public override PropDefinition GetPropertyDefinition(string name) => name == "IncludeInForms" ? s_includeInForms : base.GetPropertyDefinition(name);

        static readonly PropDefinition s_includeInForms = new PropDefinition("IncludeInForms", typeof(bool)) { DefaultValue = true };
    }
}
