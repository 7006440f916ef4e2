// Stand-in for the host IDE SDK: the IDE's cache of a model's objects.
using System;
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;

namespace Artech.Architecture.UI.Framework.Services
{
    public interface IObjectsCache
    {
        IEnumerable<KBObject> GetAll(KBModel model, Guid type);
    }
}
