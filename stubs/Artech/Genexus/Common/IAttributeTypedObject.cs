// Stand-in for the host IDE SDK: an object typed by an attribute or domain.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Genexus.Common
{
    public interface IAttributeTypedObject : IDomainTypedObject
    {
        Artech.Genexus.Common.Objects.Attribute AttributeBasedOn { get; set; }
    }
}
