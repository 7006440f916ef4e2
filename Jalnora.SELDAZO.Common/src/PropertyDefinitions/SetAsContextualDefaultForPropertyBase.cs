/*
 * Defines the base for a property that points a filter at an attribute, making the filter's value
 * the contextual default for it. The reference accepts only attributes and may be empty. A static
 * Validate checks a chosen attribute against its transaction and reports one error to the output
 * for the first failing rule.
 */
using System;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using LanviRa.Utils.PropertiesDefinition;
using Artech.Genexus.Common;
using LanviRa.Resources;
using Artech.Common.Location;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public abstract class SetAsContextualDefaultForPropertyBase : KBObjectReferenceProperty
	{
        public const string Name = "SetAsContextualDefaultFor";
        public const string DisplayName = "Set as contextual default for";

        protected SetAsContextualDefaultForPropertyBase() : base(Name, DisplayName)
        {
            Description = "Set the value of this filter as the default for the referenced attribute. See also " + ContextualDefaultProperty.DisplayName + " property.";
            ObjectTypes = new Guid[] { ObjClass.Attribute };
            // Allows the reference to be left empty. Validate still reports that case as an error
            // whenever a transaction is known.
            ReferenceAttribute.AllowNone = true;
            // Returns the value actually stored rather than a resolved default.
            ReturnDefault = ReturnDefaultOption.ActualValue;
        }

        /// <summary>
        /// Checks in a fixed order and stops at the first failure, adding exactly one error and
        /// returning false. With no transaction, only the related-transaction error appears, even
        /// if the attribute is also null. Otherwise a null attribute reports a missing reference.
        /// Next, an attribute absent from the transaction's structure is reported. Finally, one
        /// whose contextual default property is off is reported. Only an attribute that is present
        /// and has contextual default enabled returns true, with no message.
        /// </summary>
        public static bool Validate(Artech.Genexus.Common.Objects.Attribute att, Artech.Genexus.Common.Objects.Transaction trn, IPosition position, OutputMessages output)
        {
            if (trn != null)
            {
                if (att != null)
                {
                    var trnAtt = trn.Structure.GetAttribute(att);
                    if (trnAtt == null)
                    {
                        output.Add(new OutputError(string.Format(Messages.AttributeNotInTransaction, att.QualifiedNameString, trn.QualifiedNameString), MessageLevel.Error, position));
                        return false;
                    }
                    // The contextual default flag is read from the transaction's own copy of the
                    // attribute, not from the attribute object itself.
                    if (!ContextualDefaultProperty.Instance.GetValue(trnAtt.Properties))
                    {
                        output.Add(new OutputError(string.Format(Messages.AttributeWithoutContextualDefaultInTransaction, att.QualifiedNameString, trn.QualifiedNameString), MessageLevel.Error, position));
                        return false;
                    }
                }
                else
                {
                    output.Add(new OutputError(string.Format(Messages.ReferencedAttributedDoesNotExist), MessageLevel.Error, position));
                    return false;
                }
            }
            else
            {
                output.Add(new OutputError(string.Format(Messages.CannotDetermineRelatedTransaction), MessageLevel.Error, position));
                return false;
            }

            return true;
        }
    }
}
