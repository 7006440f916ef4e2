// Stand-in for the host IDE SDK: an attribute as stored in a table (whether it is a formula).
namespace Artech.Genexus.Common.Parts
{
    public class TableAttribute
    {
        public TableAttribute(Artech.Genexus.Common.Objects.Attribute attribute)
        {
            Attribute = attribute;
        }

        public Artech.Genexus.Common.Objects.Attribute Attribute { get; }
        public bool IsFormula => !string.IsNullOrEmpty(Attribute?.Formula);
    }
}
