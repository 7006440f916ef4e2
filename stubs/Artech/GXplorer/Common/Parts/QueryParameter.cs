// Stand-in for the host IDE SDK: a parameter of a query: its name and type (own or based on an attribute or domain).
using System;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.GXplorer.Common.CustomTypes;

namespace Artech.GXplorer.Common.Parts
{
    public class QueryParameter
    {
        public QueryParameter(QueryStructurePart structure)
        {
            Structure = structure;
        }

        public QueryStructurePart Structure { get; }
        public string Name { get; set; }
        public QueryParameterBasedOn BasedOn { get; set; }
        public eDBType Type { get; set; }
        public int Length { get; set; }
        public Domain DomainBasedOn { get; set; }
        public bool IsCollection { get; set; }
    }
}
