// Element and attribute-property names of the pattern definition; each value is the name after the prefix, as the SELDAZO versions of the callers spell them. Its callers are ResolversBasicFunctions and AggregateByProperty.
namespace GarmeLin.SELDAZO.Common
{
    public static class PatternKeys
    {
        public const string Element_general = "general";
        public const string Element_EntityManager = "EntityManager";
        public const string Element_AttributesSection = "AttributesSection";
        public const string Element_workWith = "workWith";
        public const string Element_subWorkWith = "subWorkWith";
        public const string Element_prompt = "prompt";
        public const string Element_transaction = "transaction";
        public const string Element_modes = "modes";
        public const string AttributeProperty_includeAggregation = "includeAggregation";
    }
}
