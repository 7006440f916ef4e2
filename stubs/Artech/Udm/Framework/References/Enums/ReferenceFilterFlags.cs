// Stand-in for the host IDE SDK: which references to list (references to objects only).
namespace Artech.Udm.Framework.References.Enums
{
    [System.Flags]
    public enum ReferenceFilterFlags
    {
        Objects = 1,
    }
}
