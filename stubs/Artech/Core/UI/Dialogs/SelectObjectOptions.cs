// Stand-in for the host IDE SDK: what the object selection dialog offers (object types, one or many).
using System.Collections.Generic;
using Artech.Architecture.Common.Descriptors;

namespace Artech.Core.UI.Dialogs
{
    public class SelectObjectOptions
    {
        public List<KBObjectDescriptor> ObjectTypes { get; } = new List<KBObjectDescriptor>();

        public bool MultipleSelection { get; set; } = true;
    }
}
