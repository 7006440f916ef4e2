/*
 * A ParseableString subtype whose constructors build an empty value or a value from a parent
 * object and its text.
 */
using System.ComponentModel;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Language.Parser;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.ObjectDesigner.TypeConverters;

namespace Jalnora.SELDAZO.ObjectDesigner.Types
{
    /// <summary>
    /// A parseable string edited through SELDAZOParseableStringConverter.
    /// </summary>
    [TypeConverter(typeof (SELDAZOParseableStringConverter))]
    public class SELDAZOParseableStringType : ParseableString
    {
        public SELDAZOParseableStringType()
        { }


        public SELDAZOParseableStringType(KBObject kbObject, string data)
            : base(kbObject, data)
        { }

        /// <summary>
        /// Builds a new value that takes its parent and data from the given ParseableString.
        /// </summary>
        public SELDAZOParseableStringType(ParseableString parseableString, ParserType parserType)
            : base(parseableString.Parent, parseableString.Data)
        { }
    }
}
