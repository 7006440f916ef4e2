/*
 * Holds three fixed default texts for a designer node property, one each for Spanish, Portuguese
 * and English, given once per property.
 */
using System;

namespace Jalnora.SELDAZO.ObjectDesigner.Interop
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class BaseDesignerNodeDefaultLanguageValueResolverAttribute : Attribute
    {
        /// <summary>
        /// The arguments come in Spanish, Portuguese, English order, while the assignments below
        /// set English before Portuguese, so callers must follow the parameter order.
        /// </summary>
        public BaseDesignerNodeDefaultLanguageValueResolverAttribute(string spanishValue, string portugueseValue, string englishValue)
        {
            SpanishValue = spanishValue;
            EnglishValue = englishValue;
            PortugueseValue = portugueseValue;
        }

        public string SpanishValue { get; set; }

        public string PortugueseValue { get; set; }

        public string EnglishValue { get; set; }
    }
}
