// Stand-in for the host IDE SDK: which title of an attribute is asked for.
namespace Artech.Genexus.Common.Parts
{
    public enum AttributeTitle
    {
        Form,
        Column,
        TitleAttribute,
        AttributeDescription,
        AttributeNameOrDescription,
    }
}
