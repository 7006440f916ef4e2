// Stand-in for the host IDE SDK: a property bag that knows the object owning it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Common.Properties
{
    public class PropertyManager : PropertiesObject
    {
        public object Owner { get; set; }

        /// <summary>The property bag whose properties are being resolved.</summary>
        public PropertiesObject PropertiesObject { get; set; }
    }
}
