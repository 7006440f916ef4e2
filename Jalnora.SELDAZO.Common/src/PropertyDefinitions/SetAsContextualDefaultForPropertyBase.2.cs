/*
 * Checks that an attribute can serve as a contextual default within a transaction. The checks run
 * in order: transaction present, attribute present, attribute in the transaction structure, and
 * ContextualDefault enabled. The first failure adds one error to output and returns false.
 */
using System.Runtime.CompilerServices;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using LanviRa.Resources;
using LanviRa.Utils.PropertiesDefinition;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public abstract class SetAsContextualDefaultForPropertyBase : KBObjectReferenceProperty
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool Validate(Jalnora.Genexus.Common.Objects.Attribute att, Transaction trn, Jalnora.Common.Location.IPosition position, OutputMessages output)
		{
			if (trn == null)
			{
				// Each error uses MessageLevel 1 and the caller's position, so it is reported
				// where the reference appears.
				output.Add(new OutputError(string.Format(Messages.CannotDetermineRelatedTransaction), (MessageLevel)1, position));
				return false;
			}
			if (att == null)
			{
				output.Add(new OutputError(string.Format(Messages.ReferencedAttributedDoesNotExist), (MessageLevel)1, position));
				return false;
			}
			// Looks the attribute up in the transaction's structure; the cast keeps null when the
			// attribute is absent.
			TransactionAttribute transactionAttribute = (TransactionAttribute)trn.Structure.GetAttribute(att);
			if (transactionAttribute == null)
			{
				output.Add(new OutputError(string.Format(Messages.AttributeNotInTransaction, att.QualifiedNameString, trn.QualifiedNameString), (MessageLevel)1, position));
				return false;
			}
			// The flag is read from the transaction-level attribute properties, not from the
			// attribute object itself.
			if (!ContextualDefaultProperty.Instance.GetValue(transactionAttribute.Properties))
			{
				output.Add(new OutputError(string.Format(Messages.AttributeWithoutContextualDefaultInTransaction, att.QualifiedNameString, trn.QualifiedNameString), (MessageLevel)1, position));
				return false;
			}
			return true;
		}
	}
}
