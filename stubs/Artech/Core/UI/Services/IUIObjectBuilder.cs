// Stand-in for the host IDE SDK: builds a new object of a type from the "new object" dialog, and runs its default action (e.g. opens it).
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;

namespace Artech.Core.UI.Services
{
    public interface IUIObjectBuilder
    {
        KBObject Construct(KBObjectDescriptor type, string name, string description, IKBObjectParent parent, KBCategory inCategory);

        void DoDefaultAction(KBObject kbObject);
    }
}
