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
        // Media attributes (used by 011's code).
        Image,
        Video
    }
}
