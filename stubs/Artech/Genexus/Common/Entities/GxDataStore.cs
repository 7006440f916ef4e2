// Stand-in for the host IDE SDK: a data store of an environment.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;
using Artech.Common.Properties;

namespace Artech.Genexus.Common.Entities
{
    public class GxDataStore : PropertiesObject
    {
        public GxDataStore(string name)
        {
            Name = name;
            Category = new DataStoreCategory(name);
        }

        public DataStoreCategory Category { get; set; }
        /// <summary>The database management system the data store uses.</summary>
        public string Dbms { get; set; }

        public string Name { get; set; }
        public PropertiesObject Properties => this;
        public override string ToString() => Name;
    }
}
