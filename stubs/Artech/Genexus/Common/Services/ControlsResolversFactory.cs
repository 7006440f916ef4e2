// Stand-in for the host IDE SDK: shared resolvers for property definitions.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;
using Artech.Common.Properties;

namespace Artech.Genexus.Common.Services
{
    public static class ControlsResolversFactory
    {
        public static readonly IReadOnlyResolver ReadOnly = new AlwaysReadOnly();
        public static readonly IVisibleResolver NoVisible = new NeverVisible();

        private class AlwaysReadOnly : IReadOnlyResolver
        {
            public bool IsReadOnly(IPropertyBag properties) => true;
            public string[] GetDependencies() => new string[0];
        }

        private class NeverVisible : IVisibleResolver
        {
            public bool IsVisible(IPropertyBag properties) => false;
            public string[] GetDependencies() => new string[0];
        }
    }
}
