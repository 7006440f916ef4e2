/*
 * Turns a singular noun into its plural for the knowledge base's translation language. The model
 * overload reads the language name from a KB property and hands it to the string overload, which
 * dispatches on it. Spanish and Portuguese go through an exception-table lookup followed by
 * ordered suffix rules, English goes to the library Pluralizer, and any other or missing language
 * returns the input unchanged. Both rule sets lowercase the word, build the plural in lowercase,
 * then restore casing from the original through AdjustCase.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.Language;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Udm.Framework;

namespace LanviRa.Utils.Language
{
	public static class PluralizerResolver
	{
		public const string SPANISH = "Spanish";
		public const string PORTUGUESE = "Portuguese";
		public const string ENGLISH = "English";

		/// <summary>
		/// Keys are lowercase singulars, because lookups use the lowercased input. Values are
		/// plurals, and for words that do not change the value equals the key.
		/// </summary>
		private static readonly Dictionary<string, string> _portugueseExceptions;
		private static readonly Dictionary<string, string> _spanishExceptions;

		public static string GetPluralDescription(string nameToPluralize)
		{
			// Resolves the language from the model held by Context.Model.
			return GetPluralDescription(Context.Model, nameToPluralize);
		}

		public static string GetPluralDescription(this KBModel model, string nameToPluralize)
		{
			// If the property value is null, name is null and the switch below takes the default
			// case, returning the word unchanged.
			string name = ((Artech.Genexus.Common.CustomTypes.LanguageReference)model.KB.Properties.GetPropertyValue("TranslateToLanguageId"))?.ObjName;
			return GetPluralDescription(nameToPluralize, name);
		}

		public static string GetPluralDescription(string nameToPluralize, string languageName)
		{
			// The comparison is exact and case-sensitive against the constants, so "spanish" takes
			// the default path.
			switch (languageName)
			{
				case SPANISH:
					return GetSpanishPluralDescription(nameToPluralize);

				case PORTUGUESE:
					return GetPortuguesPluralDescription(nameToPluralize);

				case ENGLISH:
					// A word already detected as plural breaks out and reaches the final return
					// unchanged.
					if (!Pluralizer.IsNounPlural(nameToPluralize))
					{
						return Pluralizer.ToPlural(nameToPluralize);
					}
					break;

				default:
					return nameToPluralize;
			}
			return nameToPluralize;
		}

		/// <summary>
		/// Runs once before first use, so both tables are filled before any lookup.
		/// </summary>
		static PluralizerResolver()
		{
			_portugueseExceptions = InitializePortugueseExceptions();
			_spanishExceptions = InitializeSpanishExceptions();
		}

		private static Dictionary<string, string> InitializePortugueseExceptions()
		{
			return new Dictionary<string, string>()
			{
			   { "órfão", "órfãos"},
			   { "sótão", "sótãos"},
			   { "órgão", "órgãos"},
			   { "cidadão", "cidadãos"},
			   { "irmão", "irmãos"},
			   { "cristão", "cristãos"},
			   { "capitão", "capitães"},
			   { "pão", "pães"},
			   { "alemão", "alemães"},
			   { "charlatão", "charlatães"},
			   { "lápis", "lápis"},
			   { "atlas", "atlas"},
			   { "pires", "pires"},
			   { "ônibus", "ônibus"},
			   { "vírus", "vírus"}
			};
		}

		/// <summary>
		/// Rules are tried in order and the first match wins. "il" is tested before the other "l"
		/// endings, so "funil" gives "funis" while "animal" gives "animais". A word matching no
		/// rule, such as one ending in "x", is returned as given, in its original casing.
		/// </summary>
		private static string GetPortuguesPluralDescription(string nameToPluralize)
		{
			string lowerNameToPluralize = nameToPluralize.ToLowerInvariant();

			if (_portugueseExceptions.ContainsKey(lowerNameToPluralize))
			{
				return AdjustCase(_portugueseExceptions[lowerNameToPluralize], nameToPluralize);
			}

			else if (lowerNameToPluralize.EndsWith("il"))
			{
				return AdjustCase(lowerNameToPluralize.Substring(0, lowerNameToPluralize.Length - 1) + "s", nameToPluralize);
			}

			else if (lowerNameToPluralize.EndsWith("al")
					|| lowerNameToPluralize.EndsWith("el")
					|| lowerNameToPluralize.EndsWith("ol")
					|| lowerNameToPluralize.EndsWith("ul"))
			{
				return AdjustCase(lowerNameToPluralize.Substring(0, lowerNameToPluralize.Length - 1) + "is", nameToPluralize);
			}

			else if (lowerNameToPluralize.EndsWith("ão"))
			{
				// Drops "ão" and adds "ões", so "canção" gives "canções". Words whose plural ends
				// in "ãos" or "ães" are caught earlier by the exception table.
				return AdjustCase(lowerNameToPluralize.Substring(0, lowerNameToPluralize.Length - 2) + "ões", nameToPluralize);
			}

			else if (lowerNameToPluralize.EndsWith("m"))
			{
				// Replaces the final "m" with "ns", so "homem" gives "homens".
				return AdjustCase(lowerNameToPluralize.Substring(0, lowerNameToPluralize.Length - 1) + "ns", nameToPluralize);
			}

			else if (lowerNameToPluralize.EndsWith("r")
					|| lowerNameToPluralize.EndsWith("z")
					|| lowerNameToPluralize.EndsWith("s"))
			{
				// "flor" gives "flores" and "luz" gives "luzes".
				return AdjustCase(lowerNameToPluralize + "es", nameToPluralize);
			}

			else if (lowerNameToPluralize.EndsWith("a")
					|| lowerNameToPluralize.EndsWith("e")
					|| lowerNameToPluralize.EndsWith("i")
					|| lowerNameToPluralize.EndsWith("o")
					|| lowerNameToPluralize.EndsWith("u")
					|| lowerNameToPluralize.EndsWith("n"))
			{
				return AdjustCase(lowerNameToPluralize + "s", nameToPluralize);
			}

			return nameToPluralize;
		}
		/// <summary>
		/// Copies casing from the original word. An all-uppercase template uppercases the plural, a
		/// capital first letter capitalizes it, and anything else keeps the lowercase form. So
		/// "CANÇÃO" yields "CANÇÕES" and "Animal" yields "Animais". Any non-letter, such as a
		/// digit, makes All false, so "ABC1" falls to the first-letter rule.
		/// </summary>
		private static string AdjustCase(string toAdjust, string template)
		{
			// all chars are uppercase
			if (template.All(c => char.IsUpper(c)))
			{
				return toAdjust.ToUpperInvariant();
			}

			// only first char is uppercase
			if (char.IsUpper(template[0]))
			{
				return char.ToUpperInvariant(toAdjust[0]) + toAdjust.Substring(1);
			}
			return toAdjust;
		}

		private static Dictionary<string, string> InitializeSpanishExceptions()
		{
			return new Dictionary<string, string>()
			{
			   { "crisis", "crisis"},
			   { "lentes", "lentes"},
			   { "lunes", "lunes"},
			   { "martes", "martes"},
			   { "miércoles", "miércoles"},
			   { "jueves", "jueves"},
			   { "viernes", "viernes"},
			   { "paraguas", "paraguas"},
			   { "tijeras", "tijeras"},
			   { "gafas", "gafas"},
			   { "vacaciones", "vacaciones"},
			   { "víveres", "víveres"},
			   { "cumpleaños", "cumpleaños"},
			   { "virus", "virus"},
			   { "atlas", "atlas"},
			   { "sms", "sms"},
			   { "auriculares", "auriculares"},
			   { "curriculum", "currículos"},
			   { "espécimen", "especímenes"},
			   { "memorándum", "memorandos"},
			   { "orden", "órdenes"},
			   { "referéndum", "referendos"}
			};
		}		

		/// <summary>
		/// Ordered suffix rules follow the exception lookup, and the first match wins. Unlike the
		/// Portuguese rules, a word matching none of them still gets "es" appended at the end, so
		/// "papel" gives "papeles".
		/// </summary>
		private static string GetSpanishPluralDescription(string nameToPluralize)
		{
			string lowerNameToPluralize = nameToPluralize.ToLowerInvariant();

			if (_spanishExceptions.ContainsKey(lowerNameToPluralize))
			{
				return AdjustCase(_spanishExceptions[lowerNameToPluralize], nameToPluralize);
			}
			else if (lowerNameToPluralize.EndsWith("ing"))
			{
				// This test runs before the vowel and default rules, so "meeting" gives
				// "meetings".
				return AdjustCase(lowerNameToPluralize + "s", nameToPluralize);
			}

			else if (lowerNameToPluralize.EndsWith("ín"))
			{
				// Drops the accented ending and writes it without the accent, so "jardín" gives
				// "jardines". The next rule likewise turns "canción" into "canciones".
				return AdjustCase(lowerNameToPluralize.Substring(0, lowerNameToPluralize.Length - 2) + "ines", nameToPluralize);
			}

			else if (lowerNameToPluralize.EndsWith("ón"))
			{
				return AdjustCase(lowerNameToPluralize.Substring(0, lowerNameToPluralize.Length - 2) + "ones", nameToPluralize);
			}

			else if (lowerNameToPluralize.EndsWith("ís"))
			{
				return AdjustCase(lowerNameToPluralize.Substring(0, lowerNameToPluralize.Length - 2) + "ises", nameToPluralize);
			}

			else if (lowerNameToPluralize.EndsWith("és") ||
				lowerNameToPluralize.EndsWith("es"))
			{
				// Both endings drop two characters and add "eses": "inglés" gives "ingleses" and
				// "mes" gives "meses". Invariant words such as "lunes" escape this only because
				// the exception table is checked first.
				return AdjustCase(lowerNameToPluralize.Substring(0, lowerNameToPluralize.Length - 2) + "eses", nameToPluralize);
			}


			else if (lowerNameToPluralize.EndsWith("z"))
			{
				// "luz" gives "luces".
				return AdjustCase(lowerNameToPluralize.Substring(0, lowerNameToPluralize.Length - 1) + "ces", nameToPluralize);
			}

			else if (lowerNameToPluralize.EndsWith("ay")
					|| lowerNameToPluralize.EndsWith("ey")
					|| lowerNameToPluralize.EndsWith("iy")
					|| lowerNameToPluralize.EndsWith("oy")
					|| lowerNameToPluralize.EndsWith("uy"))
			{
				// "rey" gives "reyes".
				return AdjustCase(lowerNameToPluralize + "es", nameToPluralize);
			}

			else if (lowerNameToPluralize.EndsWith("a")
					|| lowerNameToPluralize.EndsWith("e")
					|| lowerNameToPluralize.EndsWith("i")
					|| lowerNameToPluralize.EndsWith("o")
					|| lowerNameToPluralize.EndsWith("u")
					|| lowerNameToPluralize.EndsWith("á")
					|| lowerNameToPluralize.EndsWith("ó")
					|| lowerNameToPluralize.EndsWith("í")
					|| lowerNameToPluralize.EndsWith("ú")
					|| lowerNameToPluralize.EndsWith("é"))
			{
				// Vowel endings, accented or not, take "s": "casa" gives "casas" and "café" gives
				// "cafés".
				return AdjustCase(lowerNameToPluralize + "s", nameToPluralize);
			}

			return AdjustCase(lowerNameToPluralize + "es", nameToPluralize);
		}
	}
}
