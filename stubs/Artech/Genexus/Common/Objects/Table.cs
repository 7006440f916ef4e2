// Stand-in for the host IDE SDK: a table object.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Objects.Themes;

namespace Artech.Genexus.Common.Objects
{
    [System.Runtime.InteropServices.Guid("a7e1c0de-0000-4000-8000-00000000001c")]
    public partial class Table : KBObject
    {
        public Table(KBModel model) : base(model) { }

        public static Table Get(KBModel model, QualifiedName name) => model?.Objects.GetAll<Table>().FirstOrDefault(o => o.QualifiedName.Equals(name));

        public static Table Get(KBModel model, string name) => Get(model, new QualifiedName(name));

        public static Table Get(KBModel model, EntityKey key) => model?.Objects.Get(key) as Table;

        public static Table Get(KBModel model, int id) => model?.Objects.GetAll<Table>().FirstOrDefault(o => o.Id == id);

        public static Table Get(KBModel model, Guid objectGuid) => model?.Objects.GetAll<Table>().FirstOrDefault(o => o.Guid == objectGuid);

        public static IEnumerable<Table> GetAll(KBModel model) => model.Objects.GetAll<Table>();

        public Artech.Genexus.Common.Parts.TableIndexes TableIndexes { get; } = new Artech.Genexus.Common.Parts.TableIndexes();

        /// <summary>The transaction levels stored in this table (the levels of the table's name; a root level unnamed takes its transaction's), root levels first.</summary>
        private IEnumerable<TransactionLevel> Levels =>
            Transaction.GetAll(Model).Where(t => t.Structure != null).SelectMany(t => t.Structure.Root.GetAllItems<TransactionLevel>())
                .Where(l => string.Equals(l.Parent == null ? l.Name ?? l.Transaction?.Name : l.Name, Name, StringComparison.OrdinalIgnoreCase))
                .OrderBy(l => l.Parent == null ? 0 : 1);

        /// <summary>The attributes stored in the table (those of its levels that are not inferred).</summary>
        public List<Attribute> GetAttributes() =>
            Levels.SelectMany(l => l.Attributes).Where(a => !a.IsInferred && a.Attribute != null).Select(a => a.Attribute).Distinct().ToList();

        public TableStructure TableStructure =>
            new TableStructure(Levels.SelectMany(l => l.Attributes).Where(a => a.IsKey && a.Attribute != null).Select(a => a.Attribute).Distinct());

        /// <summary>The tables this one depends on: those its foreign keys point to, and the table of the level above each of its levels.</summary>
        public IEnumerable<TableRelation> SuperordinatedTables
        {
            get
            {
                var related = new List<Table>();
                foreach (TransactionLevel level in Levels)
                {
                    foreach (TransactionAttribute att in level.Attributes.Where(a => a.IsForeignKey && a.ForeignKeyTo?.TableRelation?.RelatedTable != null))
                        related.Add(att.ForeignKeyTo.TableRelation.RelatedTable);
                    if (level.Parent is TransactionLevel upper && upper.AssociatedTable != null)
                        related.Add(upper.AssociatedTable);
                }
                return related.Where(t => t != this).Distinct().Select(t => new TableRelation { RelatedTable = t }).ToList();
            }
        }

        /// <summary>The transaction that best stands for the table: one where it is the root level's table, else any that stores it (null when none).</summary>
        public Transaction BestAssociatedTransaction => Levels.Select(l => l.Transaction).FirstOrDefault();

        /// <summary>The transactions with a level that stores the table.</summary>
        public IList<Transaction> AssociatedTransactions => Levels.Select(l => l.Transaction).Where(t => t != null).Distinct().ToList();
    }
}
