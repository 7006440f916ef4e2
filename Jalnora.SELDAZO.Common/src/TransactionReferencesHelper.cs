/*
 * Static queries over a transaction level's attributes and a table's indexes. They find the tables
 * that foreign keys point to, the attributes pointing at a given table, the attributes inferred
 * through a foreign key, and the primary key attribute sets of a table. Each method builds and
 * returns a new collection.
 */
using Artech.Common.Collections;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using System.Collections.Generic;
using Artech.Genexus.Common.Parts;

namespace Jalnora.SELDAZO.Common
{
	public static class TransactionReferencesHelper
	{
		#region Static methods
		public static IBaseCollection<Table> ForeignKeyTables(TransactionLevel level)
		{
			BaseCollection<Table> res = new BaseCollection<Table>();
			foreach (TransactionAttribute att in level.Attributes)
			{
				// The Contains check keeps each related table once, in order of first appearance,
				// even when several attributes point at it.
				if (att.IsForeignKey && !res.Contains(att.ForeignKeyTo.TableRelation.RelatedTable))
				{
					res.Add(att.ForeignKeyTo.TableRelation.RelatedTable);
				}
			}
			return res;
		}

		public static IBaseCollection<Attribute[]> GetTableCKS(Table table)
		{
			IBaseCollection<Attribute[]> cks = new BaseCollection<Attribute[]>();
			foreach (TableIndex index in table.TableIndexes.Indexes)
			{
				// Only regular primary indexes count, and each one adds a single array of its
				// member attributes in index order.
				if (index.Index.IndexType == IndexType.Primary && index.Index.Source == IndexSource.Regular)
				{
					Attribute[] atts = new Attribute[index.Index.IndexStructure.Members.Count];
					int i = 0;
					foreach (IndexMember member in index.Index.IndexStructure.Members)
					{
						atts[i++] = member.Attribute;
					}
					cks.Add(atts);
				}
			}
			return cks;
		}

		public static IBaseCollection<TransactionAttribute> ForeignKeyToTable(TransactionLevel level, Table table)
		{
			IBaseCollection<TransactionAttribute> res = new BaseCollection<TransactionAttribute>();
			foreach (TransactionAttribute att in level.Attributes)
			{
				if (att.IsForeignKey && att.ForeignKeyTo.TableRelation.RelatedTable == table)
				{
					res.Add(att);
				}
			}
			return res;
		}

		public static IBaseCollection<TransactionAttribute> GetRelatedAttsToFK(TransactionLevel level, TransactionAttribute fk)
		{
			IBaseCollection<TransactionAttribute> res = new BaseCollection<TransactionAttribute>();
			foreach (TransactionAttribute att in level.Attributes)
			{
				// fk is read through ForeignKeyTo, so it must be a foreign key. The fk attribute
				// itself is skipped, and the result holds the attributes inferred from the same
				// table it points to.
				if (att != fk && att.IsInferred && att.InferredIn.TableRelation.RelatedTable == fk.ForeignKeyTo.TableRelation.RelatedTable)
				{
					res.Add(att);
				}
			}
			return res;
		}
		#endregion
	}
}
