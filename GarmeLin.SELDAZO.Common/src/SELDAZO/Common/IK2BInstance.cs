/*
 * An instance that exposes its knowledge base model and whether responsive generation is on.
 */
using Artech.Architecture.Common.Objects;
namespace GarmeLin.SELDAZO.Common
{
    public interface IK2BInstance
    {
        KBModel Model { get; }

        bool IsGeneratingResponsive { get; }
    }
}
