using Artech.Architecture.Common.Descriptors;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Helpers;
using System.Linq;
using Artech.Udm.Framework;

namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
	/// <summary>
	/// Helper functions for description
	/// </summary>
	public static class DescriptionHelpers
	{
		/// <summary>
		/// returns the attribute description following this logic:
		/// 1. If tAtt is an inferred attribute, the attribute is taken from the main transaction of the table of the specified attribute 
		/// (the transaction TAX.InferredIn.RelatedTransaction of the attribute). Both cases are supported: 
		///         a. When tAtt is the Description attribute, the description of the main transaction is returned
		///         b. When tAtt is assigned to a group (subtype attribute), the description of the group is returned
		/// 2. In other cases, the description of the attribute is returned
		/// </summary>
		/// <param name="tAtt">Transaction attribute</param>
		/// <param name="descType">Description type (long description or information description)</param>
		/// <returns>the description of the attribute</returns>
		public static string GetAttributeDescription(TransactionAttribute tAtt, AttributeTitle descType)
		{
			if (tAtt.IsInferred && tAtt.InferredIn != null)
			{
				// The related table's main transaction is looked up first, because both checks
				// below compare against its description attribute.
				Transaction inferredTransaction = GetInferredRelatedTableMainTransaction(tAtt);
				if (inferredTransaction.Structure.Root.DescriptionAttribute != null)
				{
					if (inferredTransaction.Structure.Root.DescriptionAttribute.Name == tAtt.Name)
					{
						//It is the description attribute
						return inferredTransaction.Description;
					}
					// A subtype of the description attribute takes its group's caption, so
					// subtypes show a caption different from the transaction name.
					if (tAtt.Attribute.IsSubtypeOf(inferredTransaction.Structure.Root.DescriptionAttribute.Attribute))
					{
						//It is a subtype o the description attribute
						return GroupDescription(tAtt.Attribute);
					}
				}
			}
			// Also reached when the related transaction has no description attribute.
			return tAtt.GetTitle(descType);
		}

		/// <summary>
		/// Follows the inference chain to the last transaction the attribute is inferred from. If
		/// the chain is deeper than about seven steps, it stops and returns the current attribute's
		/// own transaction, which guards against cycles.
		/// </summary>
		private static Transaction GetInferredRelatedTableMainTransaction(TransactionAttribute tAtt, int inCount = 0)
		{
			TransactionAttribute related = tAtt.InferredIn.RelatedTransaction.Structure.Root.GetAttribute(tAtt.Attribute.Name);
			if (related != null && related.IsInferred && related.InferredIn != null)
			{
				// inCount starts at 0, so the eighth nested level gives up rather than recursing
				// further.
				if (inCount > 6) return tAtt.Transaction;
				return GetInferredRelatedTableMainTransaction(related, inCount + 1);
			}
			// When the attribute is not inferred again in the related transaction, that
			// transaction is the main one.
			return tAtt.InferredIn.RelatedTransaction;
		}

		/// <summary>
		/// Returns the description of the first group holding the attribute together with its
		/// supertype. If no group matches, it returns an empty string rather than null.
		/// </summary>
		private static string GroupDescription(Attribute att)
		{
			foreach (Group group in Group.GetWithAttribute(att))
			{
				if (group.GetAttributes().Contains(att.SuperType))
				{
					return group.Description;
				}
			}
			return string.Empty;
		}
	}
}
