/*
 * Defines a field that is an attribute, passing every constructor's arguments through to
 * FieldDefinition, and can find the matching attribute in a model by name. The overloads that take
 * an Attribute reuse its definition, and the one without a name also uses the attribute's own
 * name.
 */
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;

namespace LanviRa.Utils
{
    public class AttributeDefinition : FieldDefinition
    {
        public AttributeDefinition(string Name) : base(Name) { }

        public AttributeDefinition(string Name, string DataType) : base(Name, DataType) { }

        /// <summary>
        /// The enum member's name is passed as the data type text, for example a Numeric value
        /// becomes "Numeric".
        /// </summary>
        public AttributeDefinition(string Name, DataTypes Datatype) : base(Name, Datatype.ToString()) { }

        public AttributeDefinition(string Name, DataTypes Datatype, int length) : base(Name, Datatype, length) { }

        public AttributeDefinition(string Name, DataTypes Datatype, int precision, int scale) : base(Name, Datatype, precision, scale) { }

        public AttributeDefinition(string name, Artech.Genexus.Common.Objects.Attribute att) : base(name, att) { }

        public AttributeDefinition(Artech.Genexus.Common.Objects.Attribute att) : base(att.Name, att) { }

        public Artech.Genexus.Common.Objects.Attribute Get(Artech.Architecture.Common.Objects.KBModel model)
        {
            // The lookup uses only Name, so the definition's data type does not affect which
            // attribute is returned.
            return Artech.Genexus.Common.Objects.Attribute.Get(model, Name);
        }
    }
}
