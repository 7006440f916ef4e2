// Stand-in for the host IDE SDK: hides a property.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Common.Properties;

namespace Artech.Common.Properties.Resolvers
{
    public class InvisibleResolver : IVisibleResolver
    {
        public bool IsVisible(IPropertyBag properties) => false;
        public string[] GetDependencies() => new string[0];
    }
}
