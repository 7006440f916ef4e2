// Stand-in for the host IDE SDK: the structure part of a transaction.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common.CustomTypes;

namespace Artech.Genexus.Common.Parts
{
    [System.Runtime.InteropServices.Guid("a7e1c0de-0000-4000-9000-000000000007")]
    public class StructurePart : KBObjectPart
    {
        public StructurePart(KBObject obj) : base(obj)
        {
            Root = new TransactionLevel(this) { Name = obj?.Name };
        }

        public TransactionLevel Root { get; }

        /// <summary>The level of the structure stored in that table (the level of the table's name); null when none.</summary>
        public TransactionLevel GetLevelOfTable(Artech.Genexus.Common.Objects.Table table) =>
            table == null ? null : Root.GetAllItems<TransactionLevel>().FirstOrDefault(l => string.Equals(l.Name, table.Name, StringComparison.OrdinalIgnoreCase));

        /// <summary>The attribute anywhere in the structure (null when the transaction does not have it).</summary>
        /// <summary>Every attribute of the structure, in all levels.</summary>
        public IEnumerable<TransactionAttribute> GetAttributes() => Root.GetAllItems<TransactionAttribute>().ToList();

        public TransactionAttribute GetAttribute(Artech.Genexus.Common.Objects.Attribute attribute) => Root.GetAllItems<TransactionAttribute>().FirstOrDefault(a => a.Attribute == attribute);

        /// <summary>The attribute of that name anywhere in the structure (null when the transaction does not have it).</summary>
        public TransactionAttribute GetAttribute(string name) => Root.GetAllItems<TransactionAttribute>().FirstOrDefault(a => string.Equals(a.Name, name, StringComparison.OrdinalIgnoreCase));
    }
}
