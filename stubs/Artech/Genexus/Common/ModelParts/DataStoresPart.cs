// Stand-in for the host IDE SDK: the data stores of a model.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;
using Artech.Common.Properties;
using Artech.Genexus.Common.Entities;

namespace Artech.Genexus.Common.ModelParts
{
    public class DataStoresPart : KBModelPart
    {
        public DataStoresPart(KBModel model) : base(model) { }

        public List<GxDataStore> DataStores { get; } = new List<GxDataStore>();

        public GxDataStore AddDataStore(string name, string dbms)
        {
            var dataStore = new GxDataStore(name) { Dbms = dbms };
            DataStores.Add(dataStore);
            return dataStore;
        }

        public GxDataStore GetDataStore(string name) => DataStores.FirstOrDefault(d => string.Equals(d.Name, name, StringComparison.OrdinalIgnoreCase));
    }
}
