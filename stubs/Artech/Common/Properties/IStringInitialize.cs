// Stand-in for the host IDE SDK: a text form of property values (the kind of text written when properties are stored or exported).
namespace Artech.Common.Properties
{
    public interface IStringInitialize
    {
        string Data { get; set; }
    }
}
