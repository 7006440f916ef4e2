// Stand-in for the host IDE SDK: shows a property only on design models.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;
using Artech.Common.Properties;

namespace Artech.Genexus.Common.Resolvers
{
    public class OnlyDesignModelVisibleResolver : IVisibleResolver
    {
        public bool IsVisible(IPropertyBag properties)
        {
            KBModel model = ResolverHelper.GetModel(properties);
            return model != null && model.IsDesignModel;
        }

        public string[] GetDependencies() => new string[0];
    }
}
