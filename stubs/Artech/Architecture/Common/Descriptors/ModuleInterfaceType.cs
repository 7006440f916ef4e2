// Stand-in for the host IDE SDK: how an object type is exposed by its module.
namespace Artech.Architecture.Common.Descriptors
{
    public enum ModuleInterfaceType
    {
        None,
        BusinessComponent,
        Public,
        SpecifyAtDesignTime,
    }
}
