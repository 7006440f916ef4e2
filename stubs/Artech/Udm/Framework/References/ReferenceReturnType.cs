// Stand-in for the host IDE SDK: how a reference property returns its default (the spelling is the host's).
namespace Artech.Udm.Framework.References
{
    public enum ReferenceReturnType
    {
        None,
        Quialified,
    }
}
