// Stand-in for the host IDE SDK: resolves object names while importing.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Architecture.Common.Objects
{
    public interface IReferenceResolver
    {
        KBObject GetKBObject(KBModel model, Module module, Guid type, string name);
    }
}
