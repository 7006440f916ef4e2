// Stand-in for the host IDE SDK: what the object selection dialog offers (object types, one or many).
using System;
using System.Collections.Generic;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;

namespace Artech.Core.UI.Dialogs
{
    public class SelectObjectOptions
    {
        public List<KBObjectDescriptor> ObjectTypes { get; } = new List<KBObjectDescriptor>();

        public bool MultipleSelection { get; set; } = true;

        /// <summary>Only the objects every filter accepts are listed.</summary>
        public List<Func<IKBObject, bool>> Filters { get; } = new List<Func<IKBObject, bool>>();
    }
}
