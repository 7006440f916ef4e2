// Stand-in for the host IDE SDK: a mapping of an exported object identity.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;
using Artech.Common.Properties;
using Artech.Architecture.Common.Descriptors;

namespace Artech.Architecture.Common.Services
{
    public class IdentityMapItem
    {
        public Guid ObjectGuid { get; set; }
        public EntityKey Key { get; set; }
    }
}
