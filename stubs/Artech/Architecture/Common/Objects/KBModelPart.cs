// Stand-in for the host IDE SDK: a part of a model (data stores, generators …).
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Common.Properties;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Descriptors;

namespace Artech.Architecture.Common.Objects
{
    public abstract class KBModelPart : PropertiesObject
    {
        protected KBModelPart(KBModel model)
        {
            Model = model;
            model?.Parts.Add(this);
        }

        public KBModel Model { get; }
    }
}
