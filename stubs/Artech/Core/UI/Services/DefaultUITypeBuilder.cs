// Stand-in for the host IDE SDK: the default object builder: creates an object of the type, and opens it as its default action.
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;

namespace Artech.Core.UI.Services
{
    public class DefaultUITypeBuilder : IUIObjectBuilder
    {
        public KBObject Construct(KBObjectDescriptor type, string name, string description, IKBObjectParent parent, KBCategory inCategory)
        {
            KBObject obj = KBObject.Create(parent.Model, type.Id);
            obj.Name = name;
            obj.Description = description;
            obj.Parent = parent.Object;
            if (inCategory != null)
                obj.AddCategory(inCategory);
            return obj;
        }

        public void DoDefaultAction(KBObject kbObject) => UIServices.DocumentManager.OpenDocument(kbObject, OpenDocumentOptions.CurrentVersion);
    }
}
