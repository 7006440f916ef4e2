/*
 * Picks the text shown for an attribute of the knowledge base model, as a title or a column
 * heading. Both public GetAttributeDescription overloads end in the Transaction-and-Attribute
 * form. For an inferred attribute, it first tries a description from elsewhere: a group's
 * description or the description of a transaction found through the metadata manager. If that
 * finds nothing, it falls back to GetSingleAttributeDescription.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.Structure;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Metadata;
using System;
using System.Runtime.CompilerServices;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace GarmeLin.SELDAZO.Common
{
	public static class DescriptionResolver
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string GetAttributeDescription(TransactionAttribute trnAtt, KBModel model, bool isTitle)
		{
			Transaction trn = trnAtt.Transaction;
			Attribute att = trnAtt.Attribute;

			return GetAttributeDescription(trn, att, model, isTitle);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string GetSingleAttributeDescription(Attribute att, KBModel model, bool isTitle)
		{
			// When this general setting is on, the contextual title wins no matter what isTitle
			// says. Otherwise true gives Title and false gives ColumnTitle.
			if (SELDAZOGeneralSettings.Get(model).GetPropertyValue<bool>("UseContextualTitleForDescriptions"))
				return att.ContextualTitleProperty;

			else if (isTitle)
				return att.Title;
			else
				return att.ColumnTitle;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string GetAttributeDescription(Transaction trn, Attribute att, KBModel model, bool isTitle)
		{
			// A null result, like an attribute that is not inferred, skips straight to the plain
			// description at the end.
			TransactionAttribute trnAtt = trn.Structure.GetAttribute(att);
			if (trnAtt != null && trnAtt.IsInferred)
			{
				// With a supertype, only the supertype's name is checked for a transaction.
				// Without one, the attribute's own name is checked.
				if (att.SuperType != null)
				{
					if (MetadataManager.GetConsistentMetadataInstance(model).GetTransactionFromDA(att.SuperType.Name, model) != null)
						return GroupDescription(att);
				}
				else
				{
					Transaction parentTrans = MetadataManager.GetConsistentMetadataInstance(model).GetTransactionFromDA(att.Name, model);
					if (parentTrans != null)
						return parentTrans.Description;
				}
			}

			return GetSingleAttributeDescription(att, model, isTitle);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static Transaction GetInferredRelatedTableMainTransaction(TransactionAttribute tAtt, int inCount)
		{
			Transaction relatedTransaction = tAtt.InferredIn.RelatedTransaction;
			TransactionAttribute att = relatedTransaction.Structure.Root.GetAttribute(tAtt.Attribute.Name);
			if (att == null || !att.IsInferred || att.InferredIn == null)
				return relatedTransaction;

			if (inCount <= 6)
				return GetInferredRelatedTableMainTransaction(att, inCount + 1);

			return tAtt.Transaction;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static string GroupDescription(Attribute att)
		{
			// The first group whose attributes include the supertype supplies the text. If no
			// group matches, the empty string is returned to the caller as is, with no fallback to
			// the plain description.
			foreach (Group group in Group.GetWithAttribute(att))
			{
				if (group.GetAttributes().Contains(att.SuperType))
					return group.Description;
			}
			return "";
		}
	}
}
