/*
 * Builds the plural of a name in the language set by the knowledge base's "TranslateToLanguageId"
 * property. English goes to the library Pluralizer. Portuguese and Spanish first look up a fixed
 * exception table, then try ordered suffix rules on the lowercased name, and finally AdjustCase
 * restores the input's capitalization. The static constructor builds both tables before any lookup
 * runs. A name in any other language comes back unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.Language;
using Artech.Genexus.Common.CustomTypes;
using Artech.Common.Properties;
using System.Runtime.CompilerServices;

namespace GarmeLin.SELDAZO.Common
{
    public static class PluralizerResolver
    {
        private static readonly Dictionary<string, string> _portugueseExceptions;
        private static readonly Dictionary<string, string> _spanishExceptions;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetPluralDescription(KBModel model, string nameToPluralize)
        {
            // The property value is cast to LanguageReference, and its ObjName is compared to the
            // exact strings below, so any other spelling falls through to the unchanged return.
            string language = ((LanguageReference)model.KB.Properties.GetPropertyValue("TranslateToLanguageId")).ObjName;
            switch (language)
            {
                case "English":
                    // A noun that the library already sees as plural is returned as it is, so it
                    // is not pluralized twice.
                    if (Pluralizer.IsNounPlural(nameToPluralize)) return nameToPluralize;
                    return Pluralizer.ToPlural(nameToPluralize);
                case "Portuguese":
                    return GetPortuguesPluralDescription(nameToPluralize);
                case "Spanish":
                    return GetSpanishPluralDescription(nameToPluralize);
            }
            return nameToPluralize;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static PluralizerResolver()
        {
            // Both tables are built once. Their keys are all lowercase, which is why each lookup
            // first lowercases the input.
            _portugueseExceptions = InitializePortugueseExceptions();
            _spanishExceptions = InitializeSpanishExceptions();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Dictionary<string, string> InitializePortugueseExceptions()
        {
            // A pair whose key and value are the same marks a word with the same singular and
            // plural form.
            return new Dictionary<string, string>
            {
                { "órfão", "órfãos" },
                { "sótão", "sótãos" },
                { "órgão", "órgãos" },
                { "cidadão", "cidadãos" },
                { "irmão", "irmãos" },
                { "cristão", "cristãos" },
                { "capitão", "capitães" },
                { "pão", "pães" },
                { "alemão", "alemães" },
                { "charlatão", "charlatães" },
                { "lápis", "lápis" },
                { "atlas", "atlas" },
                { "pires", "pires" },
                { "ônibus", "ônibus" },
                { "vírus", "vírus" }
            };
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetPortuguesPluralDescription(object nameToPluralize)
        {
            // Every rule builds its result from this lowercased copy, and AdjustCase then maps the
            // original casing back on. The first matching rule wins, so the order of the checks
            // matters.
            string toCompare = ((string)nameToPluralize).ToLowerInvariant();

            if (_portugueseExceptions.ContainsKey(toCompare)) return AdjustCase(_portugueseExceptions[toCompare], nameToPluralize);

            // "funil" becomes "funi" + "s", giving "funis".
            if (toCompare.EndsWith("il")) return AdjustCase(toCompare.Substring(0, toCompare.Length - 1) + "s", nameToPluralize);
            // "animal" becomes "anima" + "is", giving "animais".
            if (toCompare.EndsWith("al") || toCompare.EndsWith("el") || toCompare.EndsWith("ol") || toCompare.EndsWith("ul")) return AdjustCase(toCompare.Substring(0, toCompare.Length - 1) + "is", nameToPluralize);
            // "ão" words not in the table take "ões", so "canção" becomes "canções".
            if (toCompare.EndsWith("ão")) return AdjustCase(toCompare.Substring(0, toCompare.Length - 2) + "ões", nameToPluralize);
            // "item" becomes "ite" + "ns", giving "itens".
            if (toCompare.EndsWith("m")) return AdjustCase(toCompare.Substring(0, toCompare.Length - 1) + "ns", nameToPluralize);
            if (toCompare.EndsWith("r")) return AdjustCase(toCompare + "es", nameToPluralize);
            if (toCompare.EndsWith("z")) return AdjustCase(toCompare + "es", nameToPluralize);
            if (toCompare.EndsWith("s")) return AdjustCase(toCompare + "es", nameToPluralize);

            if (toCompare.EndsWith("u") || toCompare.EndsWith("i") || toCompare.EndsWith("o") || toCompare.EndsWith("a") || toCompare.EndsWith("e")) return AdjustCase(toCompare + "s", nameToPluralize);
            // "hífen" becomes "hífe" + "ns", giving "hífens".
            if (toCompare.EndsWith("n")) return AdjustCase(toCompare.Substring(0, toCompare.Length - 1) + "ns", nameToPluralize);

            // A name with any other final letter is returned as given, with its original casing.
            return (string)nameToPluralize;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string AdjustCase(object toAdjust, object template)
        {
            string adjusted = (string)toAdjust;
            string templateText = (string)template;

            // If every character is uppercase, the whole result is uppercased, so "PAPEL" gives
            // "PAPEIS". A digit or space counts as not uppercase and falls through to the next
            // check. An empty template passes this check, because All is true for an empty
            // sequence.
            if (templateText.All(c => Char.IsUpper(c)))
                return adjusted.ToUpperInvariant();

            char firstChar = templateText[0];
            // A name that starts in lowercase gets the lowercase result back as it is.
            if (!Char.IsUpper(firstChar))
                return adjusted;

            // Only the first letter is raised, so inner capitals are lost: "ClienteTipo" gives
            // "Clientetipos".
            firstChar = Char.ToUpperInvariant(adjusted[0]);
            return firstChar + adjusted.Substring(1);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Dictionary<string, string> InitializeSpanishExceptions()
        {
            return new Dictionary<string, string>
            {
                { "crisis", "crisis" },
                { "lentes", "lentes" },
                { "lunes", "lunes" },
                { "martes", "martes" },
                { "miércoles", "miércoles" },
                { "jueves", "jueves" },
                { "viernes", "viernes" },
                { "paraguas", "paraguas" },
                { "tijeras", "tijeras" },
                { "gafas", "gafas" },
                { "vacaciones", "vacaciones" },
                { "víveres", "víveres" },
                { "cumpleaños", "cumpleaños" },
                { "virus", "virus" },
                { "atlas", "atlas" },
                { "sms", "sms" },
                { "auriculares", "auriculares" },
                { "curriculum", "currículos" },
                { "espécimen", "especímenes" },
                { "memorándum", "memorandos" },
                { "orden", "órdenes" },
                { "referéndum", "referendos" }
            };
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetSpanishPluralDescription(object nameToPluralize)
        {
            // As in Portuguese, the first matching rule wins. Unlike Portuguese, a name that
            // matches no rule still gets "es" at the end.
            string toCompare = ((string)nameToPluralize).ToLowerInvariant();

            if (_spanishExceptions.ContainsKey(toCompare)) return AdjustCase(_spanishExceptions[toCompare], nameToPluralize);

            // Words ending in "ing" just take "s", so "marketing" becomes "marketings".
            if (toCompare.EndsWith("ing")) return AdjustCase(toCompare + "s", nameToPluralize);
            // These four rules drop the written accent: "jardín" becomes "jardines", "canción"
            // becomes "canciones", "inglés" becomes "ingleses", and "país" becomes "paises".
            if (toCompare.EndsWith("ín")) return AdjustCase(toCompare.Substring(0, toCompare.Length - 2) + "ines", nameToPluralize);
            if (toCompare.EndsWith("ón")) return AdjustCase(toCompare.Substring(0, toCompare.Length - 2) + "ones", nameToPluralize);
            if (toCompare.EndsWith("ís")) return AdjustCase(toCompare.Substring(0, toCompare.Length - 2) + "ises", nameToPluralize);
            if (toCompare.EndsWith("és")) return AdjustCase(toCompare.Substring(0, toCompare.Length - 2) + "eses", nameToPluralize);
            // "mes" becomes "meses".
            if (toCompare.EndsWith("es")) return AdjustCase(toCompare + "es", nameToPluralize);

            // "luz" becomes "lu" + "ces", giving "luces".
            if (toCompare.EndsWith("z")) return AdjustCase(toCompare.Substring(0, toCompare.Length - 1) + "ces", nameToPluralize);

            // A vowel followed by "y" takes "es", so "rey" becomes "reyes".
            if (toCompare.EndsWith("oy") || toCompare.EndsWith("ay") || toCompare.EndsWith("ey") || toCompare.EndsWith("uy") || toCompare.EndsWith("iy"))
                return AdjustCase(toCompare + "es", nameToPluralize);

            if (toCompare.EndsWith("u") || toCompare.EndsWith("i") || toCompare.EndsWith("o") || toCompare.EndsWith("a") || toCompare.EndsWith("e")) return AdjustCase(toCompare + "s", nameToPluralize);

            // A stressed final vowel takes "s", so "sofá" becomes "sofás".
            if (toCompare.EndsWith("á")) return AdjustCase(toCompare + "s", nameToPluralize);
            if (toCompare.EndsWith("ó")) return AdjustCase(toCompare + "s", nameToPluralize);
            if (toCompare.EndsWith("í")) return AdjustCase(toCompare + "s", nameToPluralize);
            if (toCompare.EndsWith("ú")) return AdjustCase(toCompare + "s", nameToPluralize);
            if (toCompare.EndsWith("é")) return AdjustCase(toCompare + "s", nameToPluralize);

            // Any other ending takes "es", so "papel" becomes "papeles".
            return AdjustCase(toCompare + "es", nameToPluralize);
        }
    }
}
