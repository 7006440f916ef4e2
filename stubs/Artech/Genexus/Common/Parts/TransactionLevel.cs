// Stand-in for the host IDE SDK: a level of a transaction structure.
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
    public class TransactionLevel : StructureItem
    {
        public TransactionLevel(StructurePart structure)
        {
            Structure = structure;
        }

        public StructurePart Structure { get; }

        /// <summary>The level this one is nested in (null for the root level).</summary>
        public new TransactionLevel Parent => base.Parent as TransactionLevel;
        public override bool IsLeafItem => false;
        public string Description { get; set; }

        public IEnumerable<TransactionAttribute> Attributes => GetItems<TransactionAttribute>();

        public IList<TransactionLevel> Levels => GetItems<TransactionLevel>().ToList();

        /// <summary>The level's key attributes.</summary>
        public Artech.Common.Collections.BaseCollection<TransactionAttribute> PrimaryKey => new Artech.Common.Collections.BaseCollection<TransactionAttribute>(Attributes.Where(a => a.IsKey));

        /// <summary>The attribute that describes the level (null when none is marked).</summary>
        public TransactionAttribute DescriptionAttribute => Attributes.FirstOrDefault(a => a.IsDescriptionAttribute);

        /// <summary>The attribute that shows the level as an image (null when none is marked).</summary>
        public TransactionAttribute ImageAttribute => Attributes.FirstOrDefault(a => a.IsImageAttribute);

        /// <summary>The transaction whose structure holds the level.</summary>
        public Transaction Transaction => Structure?.KBObject as Transaction;

        /// <summary>The attribute of that name directly in this level.</summary>
        /// <summary>The level's foreign key attributes.</summary>
        public IList<TransactionAttribute> ForeignKeyAttributes => Attributes.Where(a => a.IsForeignKey).ToList();
        /// <summary>The level's inferred attributes.</summary>
        public IList<TransactionAttribute> InferredAttributes => Attributes.Where(a => a.IsInferred).ToList();
        public bool ContainsAttribute(Artech.Genexus.Common.Objects.Attribute attribute) => Attributes.Any(a => a.Attribute == attribute);
        /// <summary>Whether the attribute is in this level or, when asked, in one of its sublevels.</summary>
        public bool ContainsAttribute(Artech.Genexus.Common.Objects.Attribute attribute, bool includeSubLevels) => ContainsAttribute(attribute) || (includeSubLevels && Levels.Any(l => l.ContainsAttribute(attribute, true)));
        /// <summary>The table that stores the level (the table of the level's name; the root level is named after its transaction).</summary>
        public Table AssociatedTable => Table.Get(Structure?.Model, Parent == null ? Name ?? Structure?.KBObject?.Name : Name);
        /// <summary>
        /// The levels subordinated to this one: every level (of any transaction of the model, this one's own sublevels
        /// included) other than this level whose attributes hold all of this level's key.
        /// </summary>
        public IEnumerable<TransactionLevelRelation> GetSubordinations()
        {
            var key = PrimaryKey.Select(a => a.Attribute).ToList();
            if (key.Count == 0 || Structure?.Model == null)
                yield break;
            foreach (Transaction transaction in Transaction.GetAll(Structure.Model))
                foreach (TransactionLevel level in AllLevels(transaction.Structure.Root))
                    if (level != this && key.All(k => level.ContainsAttribute(k)))
                        yield return new TransactionLevelRelation(Transaction, this, transaction, level, key);
        }

        private static IEnumerable<TransactionLevel> AllLevels(TransactionLevel level)
        {
            if (level == null)
                yield break;
            yield return level;
            foreach (TransactionLevel sub in level.Levels)
                foreach (TransactionLevel l in AllLevels(sub))
                    yield return l;
        }

        public TransactionAttribute GetAttribute(string name) => Attributes.FirstOrDefault(a => string.Equals(a.Name, name, StringComparison.OrdinalIgnoreCase));
    }
}
