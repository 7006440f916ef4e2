// Stand-in for the host IDE SDK: an object typed by a domain.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Genexus.Common
{
    public interface IDomainTypedObject : ITypedObject
    {
        Artech.Genexus.Common.Objects.Domain DomainBasedOn { get; set; }
    }
}
