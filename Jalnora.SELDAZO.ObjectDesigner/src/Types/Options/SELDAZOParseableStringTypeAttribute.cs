/*
 * Carries a ParserType for a property. As an IOptionAttribute, GetPropertiesDefinitions copies it
 * into that property's definition attributes.
 */
using System;
using Artech.Architecture.Language.Parser;

namespace Jalnora.SELDAZO.ObjectDesigner.Types.Options
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class SELDAZOParseableStringTypeAttribute : Attribute, IOptionAttribute
    {
        private readonly ParserType _parserType;

        public SELDAZOParseableStringTypeAttribute(ParserType parserType)
        {
            _parserType = parserType;
        }

        public ParserType ParserType
        {
            get { return _parserType; }
        }
    }
}
