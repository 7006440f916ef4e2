// Stand-in for the host IDE SDK: whether an attribute is stored or calculated.
namespace Artech.Genexus.Common
{
    public enum AttributeClass
    {
        Normal,
        Calculated,
        ParametrizedCalculated,
        Counter,
        Autonumber,
        SDTKeyField,
        SDTSimpleField,
        // Added for part 011: media attributes.
        Image,
        Video
    }
}
