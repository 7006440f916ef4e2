// Stand-in for the host IDE SDK: the data types the model offers (base types and domains).
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;

namespace Artech.Genexus.Common.Types
{
    public class DataTypeProvider
    {
        private readonly eDBType m_type;

        private DataTypeProvider(eDBType type) { m_type = type; }

        public static DataTypeProvider GetTypeByType(eDBType type) => new DataTypeProvider(type);

        public static DataTypeProvider GetProvider(KBModel model) => new DataTypeProvider(eDBType.NUMERIC);

        public eDBType Type => m_type;

        public string GetDescription(KBModel model) => m_type.ToString();

        /// <summary>The domains of the model that an object of the given kind may use.</summary>
        public IEnumerable<Domain> GetDomainsTypes(KBModel model, Type ownerType) => model?.Objects.OfType<Domain>().ToList() ?? new List<Domain>();
    }
}
