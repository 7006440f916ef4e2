// Stand-in for the host IDE SDK: the objects service; its cache reads the model's objects of a type.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;

namespace Artech.Architecture.UI.Framework.Services
{
    public class ObjectsService : IObjectsCache
    {
        public IObjectsCache Cache => this;

        public IEnumerable<KBObject> GetAll(KBModel model, Guid type) => model == null ? Enumerable.Empty<KBObject>() : model.Objects.GetAll(type);
    }
}
