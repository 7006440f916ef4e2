/*
 * Extends the platform ConditionType with a converter that validates condition text before storing
 * it. GetConditionTypePropertyValue reads a property bag value into this type.
 * ConditionsConverter.ConvertFrom picks a parent object and code document, validates the text
 * against them, and returns a new ConditionType or throws.
 */
using System;
using System.ComponentModel;

using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Converters;

namespace Jalnora.SELDAZO.Common.Types
{
    [TypeConverter(typeof(ConditionsConverter))]
    public class ConditionType : Artech.Genexus.Common.CustomTypes.ConditionType
    {    
        public ConditionType(Artech.Genexus.Common.CustomTypes.ParseableString parseable, Artech.Architecture.Language.Parser.ParserType parserType)
            : base(parseable, parserType)
        {
        }
           
        public ConditionType(KBObject parent, string data) : base(parent, data)
        {
        }

        /// <summary>
        /// Any base-type value, which includes instances of this subclass, is rebuilt from its
        /// Parent and Data, so the caller gets a new object. Whitespace-only Data is set to null on
        /// that new object. A missing or other-typed property gives null.
        /// </summary>
        public static ConditionType GetConditionTypePropertyValue(Artech.Common.Properties.IPropertyBag ptyBag, string propertyName )
        {
            ConditionType retVal = null;
            object o = ptyBag.GetPropertyValue(propertyName);
            Artech.Genexus.Common.CustomTypes.ConditionType cndTyp = o as Artech.Genexus.Common.CustomTypes.ConditionType;
            if (cndTyp != null)
            {
                retVal = new ConditionType(cndTyp.Parent, cndTyp.Data);
            }
            else
            {
                ConditionType condType = o as ConditionType;
                if (condType != null)
                {
                    retVal = condType;
                }
            }
            if (retVal != null && String.IsNullOrWhiteSpace(retVal.Data))
            {
                retVal.Data = null;
            }
            return retVal;
        }

    }

    public class ConditionsConverter : Artech.Genexus.Common.Converters.ConditionsConverter
    {
        /// <summary>
        /// The text is taken from a string, from KMString.Data, from the base ConditionType's Data,
        /// or from ToString for any other value.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            string data;
            if(value is string)
            {
                data = value as string;
            }
            else if(value is Artech.Common.Properties.KMString)
            {
                data = (value as Artech.Common.Properties.KMString).Data;
            }
            else if (value is Artech.Common.Properties.StringStorage)
            {
                // StringStorage goes straight to the base converter and skips the parent lookup
                // and validation below.
                return base.ConvertFrom(context, culture, value);
            }
            else if(value is Artech.Genexus.Common.CustomTypes.ConditionType)
            {
                data = (value as Artech.Genexus.Common.CustomTypes.ConditionType).Data;
            }
            else
            {
                data = value.ToString();
            }

            KBObject parent = ParseableStringConverter.GetParentFromContext(context);
            Helpers.ConditionsHelper.ToolsCodeDocument codeDoc;
            // With no parent in the context, or with a pattern instance as parent, the cached code
            // document for the model is used and its KBObject replaces the parent. The returned
            // condition then belongs to that object.
            if (parent == null)
            {
                codeDoc = Helpers.ConditionsHelper.CachedToolsCodeDocument.Instance.GetValue(LanviRa.Utils.Context.Model);
                parent = codeDoc.KBObject;
            }
            else if (parent is Artech.Packages.Patterns.Objects.PatternInstance)
            {
                codeDoc = Helpers.ConditionsHelper.CachedToolsCodeDocument.Instance.GetValue(parent.Model);

                parent = codeDoc.KBObject;
            }
            else
            {
                codeDoc = new Helpers.ConditionsHelper.ToolsCodeDocument(parent);
            }

            // The stored and validated text is the result of AddSemicolon, not the raw input.
            data = Helpers.ConditionsHelper.AddSemicolon(data);
            
            var outputMessages = new Artech.Common.Diagnostics.OutputMessages();

            // Validation uses parent.Model, so a parent is required by this point. A failure
            // throws ValidationException carrying the collected output messages instead of
            // returning a value.
            if (!LanviRa.Utils.ExpressionValidation.ValidConditions(parent.Model, data, codeDoc, outputMessages))
            {
                throw new Artech.Common.Diagnostics.ValidationException(LanviRa.Resources.Messages.ConditionValidationError, outputMessages);
            }

            return new ConditionType(parent, data);
        }

    }
}
